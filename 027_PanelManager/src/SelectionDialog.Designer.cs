partial class SelectionDialog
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectionDialog));
        this.cancelButton = new System.Windows.Forms.Button();
        this.okButton = new System.Windows.Forms.Button();
        this.panelModelLabel = new System.Windows.Forms.Label();
        this.panelModelCombo = new System.Windows.Forms.ComboBox();
        this.panelModeLabel = new System.Windows.Forms.Label();
        this.operatingModelLabel = new System.Windows.Forms.Label();
        this.firmwareCombo = new System.Windows.Forms.ComboBox();
        this.modelsListBox = new System.Windows.Forms.ListBox();
        this.SuspendLayout();
        // 
        // cancelButton
        // 
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.cancelButton, "cancelButton");
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.UseVisualStyleBackColor = true;
        // 
        // okButton
        // 
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.okButton, "okButton");
        this.okButton.Name = "okButton";
        this.okButton.UseVisualStyleBackColor = true;
        // 
        // panelModelLabel
        // 
        resources.ApplyResources(this.panelModelLabel, "panelModelLabel");
        this.panelModelLabel.Name = "panelModelLabel";
        // 
        // panelModelCombo
        // 
        this.panelModelCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.panelModelCombo.FormattingEnabled = true;
        resources.ApplyResources(this.panelModelCombo, "panelModelCombo");
        this.panelModelCombo.Name = "panelModelCombo";
        this.panelModelCombo.SelectedIndexChanged += new System.EventHandler(this.OnSelectionChanged);
        // 
        // panelModeLabel
        // 
        resources.ApplyResources(this.panelModeLabel, "panelModeLabel");
        this.panelModeLabel.Name = "panelModeLabel";
        // 
        // operatingModelLabel
        // 
        resources.ApplyResources(this.operatingModelLabel, "operatingModelLabel");
        this.operatingModelLabel.Name = "operatingModelLabel";
        // 
        // firmwareCombo
        // 
        this.firmwareCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.firmwareCombo.FormattingEnabled = true;
        resources.ApplyResources(this.firmwareCombo, "firmwareCombo");
        this.firmwareCombo.Name = "firmwareCombo";
        // 
        // modelsListBox
        // 
        this.modelsListBox.FormattingEnabled = true;
        resources.ApplyResources(this.modelsListBox, "modelsListBox");
        this.modelsListBox.Name = "modelsListBox";
        this.modelsListBox.SelectedIndexChanged += new System.EventHandler(this.OnModelSelected);
        // 
        // SelectionDialog
        // 
        this.AcceptButton = this.okButton;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.Controls.Add(this.modelsListBox);
        this.Controls.Add(this.firmwareCombo);
        this.Controls.Add(this.operatingModelLabel);
        this.Controls.Add(this.panelModeLabel);
        this.Controls.Add(this.panelModelCombo);
        this.Controls.Add(this.panelModelLabel);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "StartupFormTest";
        this.Load += new System.EventHandler(this.OnLoaded);
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Label panelModelLabel;
    private System.Windows.Forms.ComboBox panelModelCombo;
    private System.Windows.Forms.Label panelModeLabel;
    private System.Windows.Forms.Label operatingModelLabel;
    private System.Windows.Forms.ComboBox firmwareCombo;
    private System.Windows.Forms.ListBox modelsListBox;
}
