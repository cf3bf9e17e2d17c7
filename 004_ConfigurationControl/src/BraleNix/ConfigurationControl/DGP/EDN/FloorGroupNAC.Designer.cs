// Joined from ZENBEZA 036_ZENBEZA/src/ZENBEZA/ConfigurationControl/DGP/EUDC/FloorGroupNAC.Designer.cs.
using BraleNix.ConfigurationControl.DGP.EUDC;

namespace BraleNix.ConfigurationControl.DGP.EDN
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
            resources.ApplyResources(this.chkNAC, ZenbezaText(908870597));
            this.chkNAC.Name = ZenbezaText(908870597);
            this.chkNAC.UseVisualStyleBackColor = true;
            this.chkNAC.CheckedChanged += new System.EventHandler(this.chkNAC_CheckedChanged);
            // 
            // comNAC
            // 
            resources.ApplyResources(this.comNAC, ZenbezaText(908870612));
            this.comNAC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comNAC.FormattingEnabled = true;
            this.comNAC.Name = ZenbezaText(908870612);
            // 
            // FloorGroupNAC
            // 
            resources.ApplyResources(this, ZenbezaText(908908028));
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkNAC);
            this.Controls.Add(this.comNAC);
            this.Name = ZenbezaText(908870626);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox chkNAC;
        private System.Windows.Forms.ComboBox comNAC;
    }
}
