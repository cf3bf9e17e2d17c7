namespace ZENBEZA.Plugin.Forms
{
    partial class MasterEncryptionKeyEditor
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.TextBox newKeyTb;
        private System.Windows.Forms.TextBox currentKeyTb;
        private System.Windows.Forms.Label currentKeyLabel;
        private System.Windows.Forms.TextBox labelTb;
        private System.Windows.Forms.Label newKeyLabel;
        private System.Windows.Forms.TextBox hintTb;
        private System.Windows.Forms.Label hintLabel;

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MasterEncryptionKeyEditor));
            this.btCancel = new System.Windows.Forms.Button();
            this.btOk = new System.Windows.Forms.Button();
            this.newKeyTb = new System.Windows.Forms.TextBox();
            this.currentKeyTb = new System.Windows.Forms.TextBox();
            this.currentKeyLabel = new System.Windows.Forms.Label();
            this.labelTb = new System.Windows.Forms.TextBox();
            this.newKeyLabel = new System.Windows.Forms.Label();
            this.hintTb = new System.Windows.Forms.TextBox();
            this.hintLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();

            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btCancel, ResourceStringDecoder.GetString(-523754836));
            this.btCancel.Name = ResourceStringDecoder.GetString(-523754836);
            this.btCancel.UseVisualStyleBackColor = true;

            this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btOk, ResourceStringDecoder.GetString(-523753703));
            this.btOk.Name = ResourceStringDecoder.GetString(-523753703);
            this.btOk.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.newKeyTb, ResourceStringDecoder.GetString(-523754870));
            this.newKeyTb.Name = ResourceStringDecoder.GetString(-523754870);
            this.newKeyTb.TextChanged += new System.EventHandler(this.ControlOnTextChanged);

            resources.ApplyResources(this.currentKeyTb, ResourceStringDecoder.GetString(-523754911));
            this.currentKeyTb.Name = ResourceStringDecoder.GetString(-523754911);
            this.currentKeyTb.TextChanged += new System.EventHandler(this.ControlOnTextChanged);

            resources.ApplyResources(this.currentKeyLabel, ResourceStringDecoder.GetString(-523754940));
            this.currentKeyLabel.Name = ResourceStringDecoder.GetString(-523754940);

            resources.ApplyResources(this.labelTb, ResourceStringDecoder.GetString(-523753682));
            this.labelTb.Name = ResourceStringDecoder.GetString(-523753682);
            this.labelTb.ReadOnly = true;

            resources.ApplyResources(this.newKeyLabel, ResourceStringDecoder.GetString(-523754831));
            this.newKeyLabel.Name = ResourceStringDecoder.GetString(-523754831);

            resources.ApplyResources(this.hintTb, ResourceStringDecoder.GetString(-523753680));
            this.hintTb.Name = ResourceStringDecoder.GetString(-523753680);
            this.hintTb.TextChanged += new System.EventHandler(this.ControlOnTextChanged);

            resources.ApplyResources(this.hintLabel, ResourceStringDecoder.GetString(-523753638));
            this.hintLabel.Name = ResourceStringDecoder.GetString(-523753638);

            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, ResourceStringDecoder.GetString(-523754668));
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.hintTb);
            this.Controls.Add(this.hintLabel);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.newKeyTb);
            this.Controls.Add(this.currentKeyTb);
            this.Controls.Add(this.currentKeyLabel);
            this.Controls.Add(this.labelTb);
            this.Controls.Add(this.newKeyLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = ResourceStringDecoder.GetString(-523753629);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
