namespace GUIClient.Connections.Client
{
    public partial class UCClientConnectionEditor
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelUCSerialNumber;
        private System.Windows.Forms.Label labelUCPasscode;
        private System.Windows.Forms.TextBox textBoxUCSerialNumber;
        private System.Windows.Forms.TextBox textBoxUCPasscode;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCClientConnectionEditor));
            this.labelUCSerialNumber = new System.Windows.Forms.Label();
            this.labelUCPasscode = new System.Windows.Forms.Label();
            this.textBoxUCSerialNumber = new System.Windows.Forms.TextBox();
            this.textBoxUCPasscode = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labelUCSerialNumber
            // 
            resources.ApplyResources(this.labelUCSerialNumber, "labelUCSerialNumber");
            this.labelUCSerialNumber.Name = "labelUCSerialNumber";
            // 
            // labelUCPasscode
            // 
            resources.ApplyResources(this.labelUCPasscode, "labelUCPasscode");
            this.labelUCPasscode.Name = "labelUCPasscode";
            // 
            // textBoxUCSerialNumber
            // 
            resources.ApplyResources(this.textBoxUCSerialNumber, "textBoxUCSerialNumber");
            this.textBoxUCSerialNumber.Name = "textBoxUCSerialNumber";
            // 
            // textBoxUCPasscode
            // 
            resources.ApplyResources(this.textBoxUCPasscode, "textBoxUCPasscode");
            this.textBoxUCPasscode.Name = "textBoxUCPasscode";
            // 
            // UCClientConnectionEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxUCPasscode);
            this.Controls.Add(this.textBoxUCSerialNumber);
            this.Controls.Add(this.labelUCPasscode);
            this.Controls.Add(this.labelUCSerialNumber);
            this.Name = "UCClientConnectionEditor";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
