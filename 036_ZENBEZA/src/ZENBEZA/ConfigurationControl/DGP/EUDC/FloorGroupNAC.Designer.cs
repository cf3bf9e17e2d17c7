namespace ZENBEZA.ConfigurationControl.DGP.EUDC
{
    partial class FloorGroupNAC
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegionNAC));
            this.chkNAC = new System.Windows.Forms.CheckBox();
            this.comNAC = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // chkNAC
            // 
            resources.ApplyResources(this.chkNAC, StringTable.GetString2(908870597));
            this.chkNAC.Name = StringTable.GetString2(908870597);
            this.chkNAC.UseVisualStyleBackColor = true;
            this.chkNAC.CheckedChanged += new System.EventHandler(this.chkNAC_CheckedChanged);
            // 
            // comNAC
            // 
            resources.ApplyResources(this.comNAC, StringTable.GetString2(908870612));
            this.comNAC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comNAC.FormattingEnabled = true;
            this.comNAC.Name = StringTable.GetString2(908870612);
            // 
            // FloorGroupNAC
            // 
            resources.ApplyResources(this, StringTable.GetString2(908908028));
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkNAC);
            this.Controls.Add(this.comNAC);
            this.Name = StringTable.GetString2(908870626);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox chkNAC;
        private System.Windows.Forms.ComboBox comNAC;
    }
}
