namespace ATS1000APlugin
{
    partial class DiagnosticsView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnosticsView));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.toggleDevicesState = new System.Windows.Forms.CheckBox();
            this.schedulerReportList = new System.Windows.Forms.CheckedListBox();
            this.groupBoxDevices = new System.Windows.Forms.GroupBox();
            this.groupBoxPreview = new System.Windows.Forms.GroupBox();
            this.togglePreviewState = new System.Windows.Forms.CheckBox();
            this.reportList = new System.Windows.Forms.CheckedListBox();
            this.flowLayoutPanel1.SuspendLayout();
            this.groupBoxDevices.SuspendLayout();
            this.groupBoxPreview.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.cancelButton);
            this.flowLayoutPanel1.Controls.Add(this.okButton);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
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
            // toggleDevicesState
            // 
            resources.ApplyResources(this.toggleDevicesState, "toggleDevicesState");
            this.toggleDevicesState.Name = "toggleDevicesState";
            this.toggleDevicesState.UseVisualStyleBackColor = true;
            this.toggleDevicesState.CheckedChanged += new System.EventHandler(this.ToggleDevicesState);
            // 
            // schedulerReportList
            // 
            this.schedulerReportList.BackColor = System.Drawing.SystemColors.Control;
            this.schedulerReportList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.schedulerReportList.CheckOnClick = true;
            this.schedulerReportList.FormattingEnabled = true;
            resources.ApplyResources(this.schedulerReportList, "listDevices");
            this.schedulerReportList.Name = "listDevices";
            // 
            // groupBoxDevices
            // 
            this.groupBoxDevices.Controls.Add(this.toggleDevicesState);
            this.groupBoxDevices.Controls.Add(this.schedulerReportList);
            resources.ApplyResources(this.groupBoxDevices, "groupBoxDevices");
            this.groupBoxDevices.Name = "groupBoxDevices";
            this.groupBoxDevices.TabStop = false;
            // 
            // groupBoxPreview
            // 
            this.groupBoxPreview.Controls.Add(this.togglePreviewState);
            this.groupBoxPreview.Controls.Add(this.reportList);
            resources.ApplyResources(this.groupBoxPreview, "groupBoxPreview");
            this.groupBoxPreview.Name = "groupBoxPreview";
            this.groupBoxPreview.TabStop = false;
            // 
            // togglePreviewState
            // 
            resources.ApplyResources(this.togglePreviewState, "togglePreviewState");
            this.togglePreviewState.Name = "togglePreviewState";
            this.togglePreviewState.UseVisualStyleBackColor = true;
            this.togglePreviewState.CheckedChanged += new System.EventHandler(this.TogglePreviewState);
            // 
            // reportList
            // 
            this.reportList.BackColor = System.Drawing.SystemColors.Control;
            this.reportList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.reportList.CheckOnClick = true;
            resources.ApplyResources(this.reportList, "listPreview");
            this.reportList.FormattingEnabled = true;
            this.reportList.Name = "listPreview";
            // 
            // DiagnosticsView
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.groupBoxPreview);
            this.Controls.Add(this.groupBoxDevices);
            this.Controls.Add(this.flowLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DiagnosticsView";
            this.ShowIcon = false;
            this.flowLayoutPanel1.ResumeLayout(false);
            this.groupBoxDevices.ResumeLayout(false);
            this.groupBoxDevices.PerformLayout();
            this.groupBoxPreview.ResumeLayout(false);
            this.groupBoxPreview.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.CheckBox toggleDevicesState;
        internal System.Windows.Forms.CheckedListBox schedulerReportList;
        private System.Windows.Forms.GroupBox groupBoxDevices;
        private System.Windows.Forms.GroupBox groupBoxPreview;
        internal System.Windows.Forms.CheckedListBox reportList;
        private System.Windows.Forms.CheckBox togglePreviewState;
    }
}
