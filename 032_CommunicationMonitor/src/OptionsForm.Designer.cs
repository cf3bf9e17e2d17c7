namespace CommunicationMonitor
{
    partial class OptionsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
            this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblRefresh = new System.Windows.Forms.Label();
            this.lblSeconds = new System.Windows.Forms.Label();
            this.nUpdateInterval = new System.Windows.Forms.NumericUpDown();
            this.langCombo = new System.Windows.Forms.ComboBox();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.checkBoxShowLastLogin = new System.Windows.Forms.CheckBox();
            this.flpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUpdateInterval)).BeginInit();
            this.SuspendLayout();
            // 
            // flpButtons
            // 
            this.flpButtons.Controls.Add(this.btnCancel);
            this.flpButtons.Controls.Add(this.btnOK);
            resources.ApplyResources(this.flpButtons, "flpButtons");
            this.flpButtons.Name = "flpButtons";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblRefresh
            // 
            resources.ApplyResources(this.lblRefresh, "lblRefresh");
            this.lblRefresh.Name = "lblRefresh";
            // 
            // lblSeconds
            // 
            resources.ApplyResources(this.lblSeconds, "lblSeconds");
            this.lblSeconds.Name = "lblSeconds";
            // 
            // nUpdateInterval
            // 
            resources.ApplyResources(this.nUpdateInterval, "nUpdateInterval");
            this.nUpdateInterval.Maximum = new decimal(new int[] {
            120,
            0,
            0,
            0});
            this.nUpdateInterval.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nUpdateInterval.Name = "nUpdateInterval";
            this.nUpdateInterval.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.nUpdateInterval.ValueChanged += new System.EventHandler(this.nUpdateInterval_ValueChanged);
            // 
            // langCombo
            // 
            this.langCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.langCombo.FormattingEnabled = true;
            resources.ApplyResources(this.langCombo, "langCombo");
            this.langCombo.Name = "langCombo";
            this.langCombo.SelectedValueChanged += new System.EventHandler(this.nUpdateInterval_ValueChanged);
            // 
            // lblLanguage
            // 
            resources.ApplyResources(this.lblLanguage, "lblLanguage");
            this.lblLanguage.Name = "lblLanguage";
            // 
            // checkBoxShowLastLogin
            // 
            resources.ApplyResources(this.checkBoxShowLastLogin, "checkBoxShowLastLogin");
            this.checkBoxShowLastLogin.Name = "checkBoxShowLastLogin";
            this.helpProvider.SetShowHelp(this.checkBoxShowLastLogin, ((bool)(resources.GetObject("checkBoxShowLastLogin.ShowHelp"))));
            this.checkBoxShowLastLogin.UseVisualStyleBackColor = true;
            // 
            // OptionsForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.checkBoxShowLastLogin);
            this.Controls.Add(this.langCombo);
            this.Controls.Add(this.lblLanguage);
            this.Controls.Add(this.nUpdateInterval);
            this.Controls.Add(this.lblSeconds);
            this.Controls.Add(this.lblRefresh);
            this.Controls.Add(this.flpButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "OptionsForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.flpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nUpdateInterval)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flpButtons;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblRefresh;
        private System.Windows.Forms.Label lblSeconds;
        private System.Windows.Forms.NumericUpDown nUpdateInterval;
        private System.Windows.Forms.ComboBox langCombo;
        private System.Windows.Forms.Label lblLanguage;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.CheckBox checkBoxShowLastLogin;
    }
}
