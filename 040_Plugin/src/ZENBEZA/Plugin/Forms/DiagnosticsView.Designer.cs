namespace ZENBEZA.Plugin.Forms
{
    partial class DiagnosticsView
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.FlowLayoutPanel buttonsPanel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.CheckBox selectCheck;
        internal System.Windows.Forms.CheckedListBox deviceList;
        private System.Windows.Forms.GroupBox devicesGroup;
        private System.Windows.Forms.GroupBox reportsGroup;
        internal System.Windows.Forms.CheckedListBox reportList;
        private System.Windows.Forms.CheckBox selectCheck1;

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnosticsView));
            this.buttonsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.selectCheck = new System.Windows.Forms.CheckBox();
            this.deviceList = new System.Windows.Forms.CheckedListBox();
            this.devicesGroup = new System.Windows.Forms.GroupBox();
            this.reportsGroup = new System.Windows.Forms.GroupBox();
            this.selectCheck1 = new System.Windows.Forms.CheckBox();
            this.reportList = new System.Windows.Forms.CheckedListBox();
            this.buttonsPanel.SuspendLayout();
            this.devicesGroup.SuspendLayout();
            this.reportsGroup.SuspendLayout();
            this.SuspendLayout();

            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Controls.Add(this.okButton);
            resources.ApplyResources(this.buttonsPanel, ResourceStringDecoder.GetString(-523754260));
            this.buttonsPanel.Name = ResourceStringDecoder.GetString(-523754260);

            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, ResourceStringDecoder.GetString(-523754250));
            this.cancelButton.Name = ResourceStringDecoder.GetString(-523754250);
            this.cancelButton.UseVisualStyleBackColor = true;

            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.okButton, ResourceStringDecoder.GetString(-523754234));
            this.okButton.Name = ResourceStringDecoder.GetString(-523754234);
            this.okButton.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.selectCheck, ResourceStringDecoder.GetString(-523754222));
            this.selectCheck.Name = ResourceStringDecoder.GetString(-523754222);
            this.selectCheck.UseVisualStyleBackColor = true;
            this.selectCheck.CheckedChanged += new System.EventHandler(this.SelectAll_CheckStateChanged);

            this.deviceList.BackColor = System.Drawing.SystemColors.Control;
            this.deviceList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.deviceList.CheckOnClick = true;
            this.deviceList.FormattingEnabled = true;
            resources.ApplyResources(this.deviceList, ResourceStringDecoder.GetString(-523754208));
            this.deviceList.Name = ResourceStringDecoder.GetString(-523754208);

            this.devicesGroup.Controls.Add(this.selectCheck);
            this.devicesGroup.Controls.Add(this.deviceList);
            resources.ApplyResources(this.devicesGroup, ResourceStringDecoder.GetString(-523754188));
            this.devicesGroup.Name = ResourceStringDecoder.GetString(-523754188);
            this.devicesGroup.TabStop = false;

            this.reportsGroup.Controls.Add(this.selectCheck1);
            this.reportsGroup.Controls.Add(this.reportList);
            resources.ApplyResources(this.reportsGroup, ResourceStringDecoder.GetString(-523754170));
            this.reportsGroup.Name = ResourceStringDecoder.GetString(-523754170);
            this.reportsGroup.TabStop = false;

            resources.ApplyResources(this.selectCheck1, ResourceStringDecoder.GetString(-523754154));
            this.selectCheck1.Name = ResourceStringDecoder.GetString(-523754154);
            this.selectCheck1.UseVisualStyleBackColor = true;
            this.selectCheck1.CheckedChanged += new System.EventHandler(this.SelectAll_CheckStateChanged1);

            this.reportList.BackColor = System.Drawing.SystemColors.Control;
            this.reportList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.reportList.CheckOnClick = true;
            resources.ApplyResources(this.reportList, ResourceStringDecoder.GetString(-523754115));
            this.reportList.FormattingEnabled = true;
            this.reportList.Name = ResourceStringDecoder.GetString(-523754115);

            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, ResourceStringDecoder.GetString(-523754668));
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.reportsGroup);
            this.Controls.Add(this.devicesGroup);
            this.Controls.Add(this.buttonsPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = ResourceStringDecoder.GetString(-523754111);
            this.ShowIcon = false;
            this.buttonsPanel.ResumeLayout(false);
            this.devicesGroup.ResumeLayout(false);
            this.devicesGroup.PerformLayout();
            this.reportsGroup.ResumeLayout(false);
            this.reportsGroup.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
