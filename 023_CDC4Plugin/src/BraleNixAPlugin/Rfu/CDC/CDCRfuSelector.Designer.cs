namespace BraleNixAPlugin.Rfu.CDC
{
    partial class CDCRfuSelector
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.CheckedListBox connectedCDCs;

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
            this.connectedCDCs = new System.Windows.Forms.CheckedListBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // connectedCDCs
            // 
            this.connectedCDCs.FormattingEnabled = true;
            this.connectedCDCs.Location = new System.Drawing.Point(12, 12);
            this.connectedCDCs.Name = ResourceStrings.GetString(-549371646);
            this.connectedCDCs.Size = new System.Drawing.Size(201, 424);
            this.connectedCDCs.TabIndex = 0;
            // 
            // btOK
            // 
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(219, 413);
            this.btOK.Name = ResourceStrings.GetString(-549371591);
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 1;
            this.btOK.Text = ResourceStrings.GetString(-549371608);
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(300, 413);
            this.btCancel.Name = ResourceStrings.GetString(-549371439);
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 2;
            this.btCancel.Text = ResourceStrings.GetString(-549371444);
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // CDCRfuSelector
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(389, 450);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.connectedCDCs);
            this.Name = ResourceStrings.GetString(-549371407);
            this.Text = ResourceStrings.GetString(-549371407);
            this.ResumeLayout(false);
        }
    }
}
