namespace SYTELOR.CommandControl
{
    partial class CDCCommandControlView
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CDCCommandControlView));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.flpButtonList = new System.Windows.Forms.FlowLayoutPanel();
            this.statusTimePanel = new System.Windows.Forms.Panel();
            this.syncTimeLabel = new System.Windows.Forms.Label();
            this.syncTime = new System.Windows.Forms.TextBox();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.productMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAskPassword = new System.Windows.Forms.ToolStripMenuItem();
            this.ledMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.privMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.menuBDAT = new System.Windows.Forms.ToolStripMenuItem();
            this.bdatpMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.menuBDATP = new System.Windows.Forms.ToolStripMenuItem();
            this.splitStatus = new System.Windows.Forms.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pnStatusData = new System.Windows.Forms.Panel();
            this.toolStatus = new System.Windows.Forms.ToolStrip();
            this.toolDevicesList = new System.Windows.Forms.ToolStripLabel();
            this.cboDeviceType = new System.Windows.Forms.ToolStripComboBox();
            this.cboDeviceList = new System.Windows.Forms.ToolStripComboBox();
            this.ddlStatus = new System.Windows.Forms.ToolStripLabel();
            this.txtMin = new System.Windows.Forms.ToolStripTextBox();
            this.ddlMax = new System.Windows.Forms.ToolStripLabel();
            this.txtMax = new System.Windows.Forms.ToolStripTextBox();
            this.btnAccept = new System.Windows.Forms.ToolStripButton();
            this.btnRestore = new System.Windows.Forms.ToolStripButton();
            this.pnStatusData2 = new System.Windows.Forms.Panel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.statusTimePanel.SuspendLayout();
            this.menuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitStatus)).BeginInit();
            this.splitStatus.Panel1.SuspendLayout();
            this.splitStatus.Panel2.SuspendLayout();
            this.splitStatus.SuspendLayout();
            this.pnStatusData.SuspendLayout();
            this.toolStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.splitContainer1.Panel1.Controls.Add(this.flpButtonList);
            this.splitContainer1.Panel1.Controls.Add(this.statusTimePanel);
            this.splitContainer1.Panel1.Controls.Add(this.menuStrip);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitStatus);
            // 
            // flpButtonList
            // 
            this.flpButtonList.BackColor = System.Drawing.SystemColors.Window;
            this.flpButtonList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.flpButtonList, "flpButtonList");
            this.flpButtonList.Name = "flpButtonList";
            // 
            // statusTimePanel
            // 
            this.statusTimePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.statusTimePanel.Controls.Add(this.syncTimeLabel);
            this.statusTimePanel.Controls.Add(this.syncTime);
            resources.ApplyResources(this.statusTimePanel, "statusTimePanel");
            this.statusTimePanel.Name = "statusTimePanel";
            // 
            // syncTimeLabel
            // 
            resources.ApplyResources(this.syncTimeLabel, "syncTimeLabel");
            this.syncTimeLabel.Name = "syncTimeLabel";
            // 
            // syncTime
            // 
            this.syncTime.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.syncTime, "syncTime");
            this.syncTime.Name = "syncTime";
            this.syncTime.ReadOnly = true;
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.productMenu});
            resources.ApplyResources(this.menuStrip, "menuStrip");
            this.menuStrip.Name = "menuStrip";
            // 
            // productMenu
            // 
            this.productMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAskPassword,
            this.privMenu,
            this.menuBDATP});
            this.productMenu.Name = "productMenu";
            resources.ApplyResources(this.productMenu, "productMenu");
            // 
            // menuAskPassword
            // 
            this.menuAskPassword.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ledMenu});
            this.menuAskPassword.Name = "menuAskPassword";
            resources.ApplyResources(this.menuAskPassword, "menuAskPassword");
            this.menuAskPassword.DropDownOpening += new System.EventHandler(this.AskPasswordToolStripMenuItem_DropDownOpening);
            // 
            // ledMenu
            // 
            this.ledMenu.Name = "ledMenu";
            resources.ApplyResources(this.ledMenu, "ledMenu");
            this.ledMenu.Click += new System.EventHandler(this.MenuLed_Click);
            // 
            // privMenu
            // 
            this.privMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuBDAT,
            this.bdatpMenu});
            this.privMenu.Name = "privMenu";
            resources.ApplyResources(this.privMenu, "privMenu");
            // 
            // menuBDAT
            // 
            this.menuBDAT.Name = "menuBDAT";
            resources.ApplyResources(this.menuBDAT, "menuBDAT");
            this.menuBDAT.Click += new System.EventHandler(this.MenuPowerControl_Click);
            // 
            // bdatpMenu
            // 
            this.bdatpMenu.Name = "bdatpMenu";
            resources.ApplyResources(this.bdatpMenu, "bdatpMenu");
            this.bdatpMenu.Click += new System.EventHandler(this.MenuRemoteCommands_Click);
            // 
            // menuBDATP
            // 
            this.menuBDATP.Name = "menuBDATP";
            resources.ApplyResources(this.menuBDATP, "menuBDATP");
            this.menuBDATP.Click += new System.EventHandler(this.MenuEngineeringControl_Click);
            // 
            // splitStatus
            // 
            resources.ApplyResources(this.splitStatus, "splitStatus");
            this.splitStatus.Name = "splitStatus";
            // 
            // splitStatus.Panel1
            // 
            this.splitStatus.Panel1.Controls.Add(this.panel1);
            this.splitStatus.Panel1.Controls.Add(this.pnStatusData);
            // 
            // splitStatus.Panel2
            // 
            this.splitStatus.Panel2.Controls.Add(this.pnStatusData2);
            this.splitStatus.Panel2Collapsed = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // pnStatusData
            // 
            this.pnStatusData.Controls.Add(this.toolStatus);
            resources.ApplyResources(this.pnStatusData, "pnStatusData");
            this.pnStatusData.Name = "pnStatusData";
            // 
            // toolStatus
            // 
            this.toolStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolDevicesList,
            this.cboDeviceType,
            this.cboDeviceList,
            this.ddlStatus,
            this.txtMin,
            this.ddlMax,
            this.txtMax,
            this.btnAccept,
            this.btnRestore});
            resources.ApplyResources(this.toolStatus, "toolStatus");
            this.toolStatus.Name = "toolStatus";
            // 
            // toolDevicesList
            // 
            this.toolDevicesList.Name = "toolDevicesList";
            resources.ApplyResources(this.toolDevicesList, "toolDevicesList");
            // 
            // cboDeviceType
            // 
            this.cboDeviceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDeviceType.Name = "cboDeviceType";
            resources.ApplyResources(this.cboDeviceType, "cboDeviceType");
            this.cboDeviceType.SelectedIndexChanged += new System.EventHandler(this.CboDevice_SelectedIndexChanged);
            // 
            // cboDeviceList
            // 
            this.cboDeviceList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDeviceList.Name = "cboDeviceList";
            resources.ApplyResources(this.cboDeviceList, "cboDeviceList");
            this.cboDeviceList.SelectedIndexChanged += new System.EventHandler(this.CboStatus_SelectedIndexChanged);
            // 
            // ddlStatus
            // 
            this.ddlStatus.Name = "ddlStatus";
            resources.ApplyResources(this.ddlStatus, "ddlStatus");
            // 
            // txtMin
            // 
            this.txtMin.Name = "txtMin";
            resources.ApplyResources(this.txtMin, "txtMin");
            this.txtMin.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtNumber_KeyPress);
            // 
            // ddlMax
            // 
            this.ddlMax.Name = "ddlMax";
            resources.ApplyResources(this.ddlMax, "ddlMax");
            // 
            // txtMax
            // 
            this.txtMax.Name = "txtMax";
            resources.ApplyResources(this.txtMax, "txtMax");
            this.txtMax.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtNumber_KeyPress);
            // 
            // btnAccept
            // 
            this.btnAccept.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnAccept, "btnAccept");
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Click += new System.EventHandler(this.BtnAccept_Click);
            // 
            // btnRestore
            // 
            this.btnRestore.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnRestore, "btnRestore");
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.Click += new System.EventHandler(this.BtnRestore_Click);
            // 
            // pnStatusData2
            // 
            resources.ApplyResources(this.pnStatusData2, "pnStatusData2");
            this.pnStatusData2.Name = "pnStatusData2";
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.Time_Tick);
            // 
            // CDCCommandControlView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.splitContainer1);
            this.Name = "CDCCommandControlView";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.statusTimePanel.ResumeLayout(false);
            this.statusTimePanel.PerformLayout();
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.splitStatus.Panel1.ResumeLayout(false);
            this.splitStatus.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitStatus)).EndInit();
            this.splitStatus.ResumeLayout(false);
            this.pnStatusData.ResumeLayout(false);
            this.pnStatusData.PerformLayout();
            this.toolStatus.ResumeLayout(false);
            this.toolStatus.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel pnStatusData;
        private System.Windows.Forms.ToolStrip toolStatus;
        private System.Windows.Forms.ToolStripLabel toolDevicesList;
        private System.Windows.Forms.ToolStripComboBox cboDeviceType;
        private System.Windows.Forms.ToolStripComboBox cboDeviceList;
        private System.Windows.Forms.ToolStripLabel ddlStatus;
        private System.Windows.Forms.ToolStripTextBox txtMin;
        private System.Windows.Forms.ToolStripLabel ddlMax;
        private System.Windows.Forms.ToolStripTextBox txtMax;
        private System.Windows.Forms.ToolStripButton btnAccept;
        private System.Windows.Forms.ToolStripButton btnRestore;
        private System.Windows.Forms.SplitContainer splitStatus;
        private System.Windows.Forms.Panel pnStatusData2;
        private System.Windows.Forms.Panel statusTimePanel;
        private System.Windows.Forms.Label syncTimeLabel;
        private System.Windows.Forms.TextBox syncTime;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.FlowLayoutPanel flpButtonList;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem productMenu;
        private System.Windows.Forms.ToolStripMenuItem menuAskPassword;
        private System.Windows.Forms.ToolStripMenuItem ledMenu;
        private System.Windows.Forms.ToolStripMenuItem privMenu;
        private System.Windows.Forms.ToolStripMenuItem menuBDAT;
        private System.Windows.Forms.ToolStripMenuItem bdatpMenu;
        private System.Windows.Forms.ToolStripMenuItem menuBDATP;
    }
}
