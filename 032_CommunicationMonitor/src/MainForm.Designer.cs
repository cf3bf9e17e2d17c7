namespace CommunicationMonitor
{
    partial class MainForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmiDetails = new System.Windows.Forms.ToolStripMenuItem();
            this.cmiDisconnect = new System.Windows.Forms.ToolStripMenuItem();
            this.cmiCancel = new System.Windows.Forms.ToolStripMenuItem();
            this.cmiRelease = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.toolStripDetails = new System.Windows.Forms.ToolStripButton();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsDetails = new System.Windows.Forms.ToolStripButton();
            this.tsCancel = new System.Windows.Forms.ToolStripButton();
            this.tsDisconnect = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsRefresh = new System.Windows.Forms.ToolStripButton();
            this.tsOptions = new System.Windows.Forms.ToolStripButton();
            this.tsChangePass = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.tsAbout = new System.Windows.Forms.ToolStripButton();
            this.tsHelp = new System.Windows.Forms.ToolStripButton();
            this.tsExit = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.pagePanels = new System.Windows.Forms.TabPage();
            this.lvPanels = new System.Windows.Forms.ListView();
            this.columnPanelHeader = new System.Windows.Forms.ColumnHeader();
            this.columnPanelID = new System.Windows.Forms.ColumnHeader();
            this.columnPanelChannel = new System.Windows.Forms.ColumnHeader();
            this.columnPanelName = new System.Windows.Forms.ColumnHeader();
            this.columnPanelModel = new System.Windows.Forms.ColumnHeader();
            this.columnPanelVersion = new System.Windows.Forms.ColumnHeader();
            this.columnPanelStatus = new System.Windows.Forms.ColumnHeader();
            this.columnPanelService = new System.Windows.Forms.ColumnHeader();
            this.columnOperator = new System.Windows.Forms.ColumnHeader();
            this.pageServices = new System.Windows.Forms.TabPage();
            this.lvServices = new System.Windows.Forms.ListView();
            this.columnServiceAddress = new System.Windows.Forms.ColumnHeader();
            this.columnServiceStatus = new System.Windows.Forms.ColumnHeader();
            this.serviceContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmiRestart = new System.Windows.Forms.ToolStripMenuItem();
            this.cmiRestartService = new System.Windows.Forms.ToolStripMenuItem();
            this.cmiRestartModems = new System.Windows.Forms.ToolStripMenuItem();
            this.controlModemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pageDebugLog = new System.Windows.Forms.TabPage();
            this.lvDebugLog = new System.Windows.Forms.ListView();
            this.columnHeaderDebugLogID = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDebugLogDate = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDebugLogAppType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDebugLogText = new System.Windows.Forms.ColumnHeader();
            this.lvLog = new System.Windows.Forms.ListView();
            this.columnHeaderTime = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderPanelId = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDeviceName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderMessage = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderOperator = new System.Windows.Forms.ColumnHeader();
            this.toolStripLogFilter = new System.Windows.Forms.ToolStrip();
            this.lblPanel = new System.Windows.Forms.ToolStripLabel();
            this.tbPanelId = new System.Windows.Forms.ToolStripTextBox();
            this.tsFilter = new System.Windows.Forms.ToolStripButton();
            this.tsFilterClear = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.logTimer = new System.Windows.Forms.Timer(this.components);
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.contextMenuStrip.SuspendLayout();
            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.pagePanels.SuspendLayout();
            this.pageServices.SuspendLayout();
            this.serviceContextMenu.SuspendLayout();
            this.pageDebugLog.SuspendLayout();
            this.toolStripLogFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip
            // 
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Name = "statusStrip";
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmiDetails,
            this.cmiDisconnect,
            this.cmiCancel,
            this.cmiRelease});
            this.contextMenuStrip.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // cmiDetails
            // 
            resources.ApplyResources(this.cmiDetails, "cmiDetails");
            this.cmiDetails.Image = global::CommunicationMonitor.Properties.Resources.DetailImage;
            this.cmiDetails.Name = "cmiDetails";
            this.cmiDetails.Click += new System.EventHandler(this.tsDetails_Click);
            // 
            // cmiDisconnect
            // 
            resources.ApplyResources(this.cmiDisconnect, "cmiDisconnect");
            this.cmiDisconnect.Name = "cmiDisconnect";
            this.cmiDisconnect.Click += new System.EventHandler(this.tsDisconnect_Click);
            // 
            // cmiCancel
            // 
            this.cmiCancel.Image = global::CommunicationMonitor.Properties.Resources.DeleteImage;
            this.cmiCancel.Name = "cmiCancel";
            resources.ApplyResources(this.cmiCancel, "cmiCancel");
            this.cmiCancel.Click += new System.EventHandler(this.tsCancel_Click);
            // 
            // cmiRelease
            // 
            this.cmiRelease.Name = "cmiRelease";
            resources.ApplyResources(this.cmiRelease, "cmiRelease");
            this.cmiRelease.Click += new System.EventHandler(this.cmiRelease_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "ok.ico");
            this.imageList.Images.SetKeyName(1, "marker.ico");
            this.imageList.Images.SetKeyName(2, "redbull.gif");
            this.imageList.Images.SetKeyName(3, "sync.gif");
            this.imageList.Images.SetKeyName(4, "panel.gif");
            this.imageList.Images.SetKeyName(5, "panelSet.png");
            this.imageList.Images.SetKeyName(6, "ApplicationLog.png");
            this.imageList.Images.SetKeyName(7, "yellowbull.gif");
            // 
            // toolStripDetails
            // 
            resources.ApplyResources(this.toolStripDetails, "toolStripDetails");
            this.toolStripDetails.Name = "toolStripDetails";
            this.toolStripDetails.Click += new System.EventHandler(this.tsDetails_Click);
            // 
            // toolStrip
            // 
            this.toolStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsDetails,
            this.tsCancel,
            this.tsDisconnect,
            this.toolStripSeparator5,
            this.tsRefresh,
            this.tsOptions,
            this.tsChangePass,
            this.toolStripSeparator6,
            this.tsAbout,
            this.tsHelp,
            this.tsExit});
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.Name = "toolStrip";
            // 
            // tsDetails
            // 
            this.tsDetails.Image = global::CommunicationMonitor.Properties.Resources.DetailImage;
            resources.ApplyResources(this.tsDetails, "tsDetails");
            this.tsDetails.Name = "tsDetails";
            this.tsDetails.Click += new System.EventHandler(this.tsDetails_Click);
            // 
            // tsCancel
            // 
            this.tsCancel.Image = global::CommunicationMonitor.Properties.Resources.DeleteImage;
            resources.ApplyResources(this.tsCancel, "tsCancel");
            this.tsCancel.Name = "tsCancel";
            this.tsCancel.Click += new System.EventHandler(this.tsCancel_Click);
            // 
            // tsDisconnect
            // 
            resources.ApplyResources(this.tsDisconnect, "tsDisconnect");
            this.tsDisconnect.Name = "tsDisconnect";
            this.tsDisconnect.Click += new System.EventHandler(this.tsDisconnect_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // tsRefresh
            // 
            this.tsRefresh.Image = global::CommunicationMonitor.Properties.Resources.RefreshImage;
            resources.ApplyResources(this.tsRefresh, "tsRefresh");
            this.tsRefresh.Name = "tsRefresh";
            this.tsRefresh.Click += new System.EventHandler(this.tsRefresh_Click);
            // 
            // tsOptions
            // 
            this.tsOptions.Image = global::CommunicationMonitor.Properties.Resources.OptionsImage;
            resources.ApplyResources(this.tsOptions, "tsOptions");
            this.tsOptions.Name = "tsOptions";
            this.tsOptions.Click += new System.EventHandler(this.tsOptions_Click);
            // 
            // tsChangePass
            // 
            this.tsChangePass.Image = global::CommunicationMonitor.Properties.Resources.PasswordImage;
            resources.ApplyResources(this.tsChangePass, "tsChangePass");
            this.tsChangePass.Name = "tsChangePass";
            this.tsChangePass.Click += new System.EventHandler(this.tsChangePass_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // tsAbout
            // 
            this.tsAbout.Image = global::CommunicationMonitor.Properties.Resources.AboutImage;
            resources.ApplyResources(this.tsAbout, "tsAbout");
            this.tsAbout.Name = "tsAbout";
            this.tsAbout.Click += new System.EventHandler(this.tsAbout_Click);
            // 
            // tsHelp
            // 
            this.tsHelp.Image = global::CommunicationMonitor.Properties.Resources.HelpImage;
            resources.ApplyResources(this.tsHelp, "tsHelp");
            this.tsHelp.Name = "tsHelp";
            this.tsHelp.Click += new System.EventHandler(this.tsHelp_Click);
            // 
            // tsExit
            // 
            this.tsExit.Image = global::CommunicationMonitor.Properties.Resources.CloseImage;
            resources.ApplyResources(this.tsExit, "tsExit");
            this.tsExit.Name = "tsExit";
            this.tsExit.Click += new System.EventHandler(this.tsExit_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // tsSeparator1
            // 
            this.tsSeparator1.Name = "tsSeparator1";
            resources.ApplyResources(this.tsSeparator1, "tsSeparator1");
            // 
            // tsSeparator2
            // 
            this.tsSeparator2.Name = "tsSeparator2";
            resources.ApplyResources(this.tsSeparator2, "tsSeparator2");
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.tabControl);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.lvLog);
            this.splitContainer.Panel2.Controls.Add(this.toolStripLogFilter);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.pagePanels);
            this.tabControl.Controls.Add(this.pageServices);
            this.tabControl.Controls.Add(this.pageDebugLog);
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            this.tabControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tabControl_KeyDown);
            // 
            // pagePanels
            // 
            this.pagePanels.Controls.Add(this.lvPanels);
            resources.ApplyResources(this.pagePanels, "pagePanels");
            this.pagePanels.Name = "pagePanels";
            this.pagePanels.UseVisualStyleBackColor = true;
            // 
            // lvPanels
            // 
            this.lvPanels.AutoArrange = false;
            this.lvPanels.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnPanelHeader,
            this.columnPanelID,
            this.columnPanelChannel,
            this.columnPanelName,
            this.columnPanelModel,
            this.columnPanelVersion,
            this.columnPanelStatus,
            this.columnPanelService,
            this.columnOperator});
            this.lvPanels.ContextMenuStrip = this.contextMenuStrip;
            resources.ApplyResources(this.lvPanels, "lvPanels");
            this.lvPanels.FullRowSelect = true;
            this.lvPanels.HideSelection = false;
            this.lvPanels.Name = "lvPanels";
            this.lvPanels.StateImageList = this.imageList;
            this.lvPanels.UseCompatibleStateImageBehavior = false;
            this.lvPanels.View = System.Windows.Forms.View.Details;
            this.lvPanels.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvPanels_ColumnClick);
            this.lvPanels.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvPanels_MouseDoubleClick);
            // 
            // columnPanelHeader
            // 
            resources.ApplyResources(this.columnPanelHeader, "columnPanelHeader");
            // 
            // columnPanelID
            // 
            resources.ApplyResources(this.columnPanelID, "columnPanelID");
            // 
            // columnPanelChannel
            // 
            resources.ApplyResources(this.columnPanelChannel, "columnPanelChannel");
            // 
            // columnPanelName
            // 
            resources.ApplyResources(this.columnPanelName, "columnPanelName");
            // 
            // columnPanelModel
            // 
            resources.ApplyResources(this.columnPanelModel, "columnPanelModel");
            // 
            // columnPanelVersion
            // 
            resources.ApplyResources(this.columnPanelVersion, "columnPanelVersion");
            // 
            // columnPanelStatus
            // 
            resources.ApplyResources(this.columnPanelStatus, "columnPanelStatus");
            // 
            // columnPanelService
            // 
            resources.ApplyResources(this.columnPanelService, "columnPanelService");
            // 
            // columnOperator
            // 
            resources.ApplyResources(this.columnOperator, "columnOperator");
            // 
            // pageServices
            // 
            this.pageServices.Controls.Add(this.lvServices);
            resources.ApplyResources(this.pageServices, "pageServices");
            this.pageServices.Name = "pageServices";
            this.pageServices.UseVisualStyleBackColor = true;
            // 
            // lvServices
            // 
            this.lvServices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnServiceAddress,
            this.columnServiceStatus});
            this.lvServices.ContextMenuStrip = this.serviceContextMenu;
            resources.ApplyResources(this.lvServices, "lvServices");
            this.lvServices.FullRowSelect = true;
            this.lvServices.HideSelection = false;
            this.lvServices.MultiSelect = false;
            this.lvServices.Name = "lvServices";
            this.lvServices.UseCompatibleStateImageBehavior = false;
            this.lvServices.View = System.Windows.Forms.View.Details;
            this.lvServices.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvServices_ColumnClick);
            // 
            // columnServiceAddress
            // 
            resources.ApplyResources(this.columnServiceAddress, "columnServiceAddress");
            // 
            // columnServiceStatus
            // 
            resources.ApplyResources(this.columnServiceStatus, "columnServiceStatus");
            // 
            // serviceContextMenu
            // 
            this.serviceContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmiRestart,
            this.controlModemsToolStripMenuItem});
            this.serviceContextMenu.Name = "serviceContextMenu";
            resources.ApplyResources(this.serviceContextMenu, "serviceContextMenu");
            this.serviceContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.serviceContextMenu_Opening);
            // 
            // cmiRestart
            // 
            this.cmiRestart.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmiRestartService,
            this.cmiRestartModems});
            this.cmiRestart.Image = global::CommunicationMonitor.Properties.Resources.RestartImage;
            this.cmiRestart.Name = "cmiRestart";
            resources.ApplyResources(this.cmiRestart, "cmiRestart");
            // 
            // cmiRestartService
            // 
            this.cmiRestartService.Name = "cmiRestartService";
            resources.ApplyResources(this.cmiRestartService, "cmiRestartService");
            this.cmiRestartService.Click += new System.EventHandler(this.miRestart_Click);
            // 
            // cmiRestartModems
            // 
            this.cmiRestartModems.Name = "cmiRestartModems";
            resources.ApplyResources(this.cmiRestartModems, "cmiRestartModems");
            this.cmiRestartModems.Click += new System.EventHandler(this.miRestartModems_Click);
            // 
            // controlModemsToolStripMenuItem
            // 
            this.controlModemsToolStripMenuItem.Name = "controlModemsToolStripMenuItem";
            resources.ApplyResources(this.controlModemsToolStripMenuItem, "controlModemsToolStripMenuItem");
            this.controlModemsToolStripMenuItem.Click += new System.EventHandler(this.controlModemsToolStripMenuItem_Click);
            // 
            // pageDebugLog
            // 
            this.pageDebugLog.Controls.Add(this.lvDebugLog);
            resources.ApplyResources(this.pageDebugLog, "pageDebugLog");
            this.pageDebugLog.Name = "pageDebugLog";
            this.pageDebugLog.UseVisualStyleBackColor = true;
            // 
            // lvDebugLog
            // 
            this.lvDebugLog.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderDebugLogID,
            this.columnHeaderDebugLogDate,
            this.columnHeaderDebugLogAppType,
            this.columnHeaderDebugLogText});
            resources.ApplyResources(this.lvDebugLog, "lvDebugLog");
            this.lvDebugLog.FullRowSelect = true;
            this.lvDebugLog.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvDebugLog.MultiSelect = false;
            this.lvDebugLog.Name = "lvDebugLog";
            this.lvDebugLog.UseCompatibleStateImageBehavior = false;
            this.lvDebugLog.View = System.Windows.Forms.View.Details;
            this.lvDebugLog.DoubleClick += new System.EventHandler(this.lvDebugLog_DoubleClick);
            // 
            // columnHeaderDebugLogID
            // 
            resources.ApplyResources(this.columnHeaderDebugLogID, "columnHeaderDebugLogID");
            // 
            // columnHeaderDebugLogDate
            // 
            resources.ApplyResources(this.columnHeaderDebugLogDate, "columnHeaderDebugLogDate");
            // 
            // columnHeaderDebugLogAppType
            // 
            resources.ApplyResources(this.columnHeaderDebugLogAppType, "columnHeaderDebugLogAppType");
            // 
            // columnHeaderDebugLogText
            // 
            resources.ApplyResources(this.columnHeaderDebugLogText, "columnHeaderDebugLogText");
            // 
            // lvLog
            // 
            this.lvLog.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTime,
            this.columnHeaderPanelId,
            this.columnHeaderDeviceName,
            this.columnHeaderMessage,
            this.columnHeaderOperator});
            resources.ApplyResources(this.lvLog, "lvLog");
            this.lvLog.FullRowSelect = true;
            this.lvLog.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvLog.MultiSelect = false;
            this.lvLog.Name = "lvLog";
            this.lvLog.UseCompatibleStateImageBehavior = false;
            this.lvLog.View = System.Windows.Forms.View.Details;
            this.lvLog.VirtualMode = true;
            this.lvLog.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.listViewLog_RetrieveVirtualItem);
            this.lvLog.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvLog_MouseDoubleClick);
            // 
            // columnHeaderTime
            // 
            resources.ApplyResources(this.columnHeaderTime, "columnHeaderTime");
            // 
            // columnHeaderPanelId
            // 
            resources.ApplyResources(this.columnHeaderPanelId, "columnHeaderPanelId");
            // 
            // columnHeaderDeviceName
            // 
            resources.ApplyResources(this.columnHeaderDeviceName, "columnHeaderDeviceName");
            // 
            // columnHeaderMessage
            // 
            resources.ApplyResources(this.columnHeaderMessage, "columnHeaderMessage");
            // 
            // columnHeaderOperator
            // 
            resources.ApplyResources(this.columnHeaderOperator, "columnHeaderOperator");
            // 
            // toolStripLogFilter
            // 
            this.toolStripLogFilter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblPanel,
            this.tbPanelId,
            this.tsFilter,
            this.tsFilterClear});
            resources.ApplyResources(this.toolStripLogFilter, "toolStripLogFilter");
            this.toolStripLogFilter.Name = "toolStripLogFilter";
            this.helpProvider.SetShowHelp(this.toolStripLogFilter, ((bool)(resources.GetObject("toolStripLogFilter.ShowHelp"))));
            // 
            // lblPanel
            // 
            this.lblPanel.Name = "lblPanel";
            resources.ApplyResources(this.lblPanel, "lblPanel");
            // 
            // tbPanelId
            // 
            this.tbPanelId.Name = "tbPanelId";
            resources.ApplyResources(this.tbPanelId, "tbPanelId");
            this.tbPanelId.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbPanelId_KeyDown);
            // 
            // tsFilter
            // 
            this.tsFilter.CheckOnClick = true;
            this.tsFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsFilter.Image = global::CommunicationMonitor.Properties.Resources.FilterImage;
            resources.ApplyResources(this.tsFilter, "tsFilter");
            this.tsFilter.Name = "tsFilter";
            this.tsFilter.Click += new System.EventHandler(this.tsFilter_Click);
            // 
            // tsFilterClear
            // 
            this.tsFilterClear.Checked = true;
            this.tsFilterClear.CheckOnClick = true;
            this.tsFilterClear.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsFilterClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsFilterClear.Image = global::CommunicationMonitor.Properties.Resources.NoFilterImage;
            resources.ApplyResources(this.tsFilterClear, "tsFilterClear");
            this.tsFilterClear.Name = "tsFilterClear";
            this.tsFilterClear.Click += new System.EventHandler(this.tsFilterClear_Click);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            // 
            // logTimer
            // 
            this.logTimer.Interval = 4000;
            this.logTimer.Tick += new System.EventHandler(this.logTimer_Tick);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Name = "MainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.contextMenuStrip.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.pagePanels.ResumeLayout(false);
            this.pageServices.ResumeLayout(false);
            this.serviceContextMenu.ResumeLayout(false);
            this.pageDebugLog.ResumeLayout(false);
            this.toolStripLogFilter.ResumeLayout(false);
            this.toolStripLogFilter.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ToolStripButton toolStripDetails;
        private System.Windows.Forms.ToolStripButton tsExit;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton tsDetails;
        private System.Windows.Forms.ToolStripButton tsCancel;
        private System.Windows.Forms.ToolStripSeparator tsSeparator2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem cmiDetails;
        private System.Windows.Forms.ToolStripMenuItem cmiCancel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.ListView lvPanels;
        private System.Windows.Forms.ColumnHeader columnPanelHeader;
        private System.Windows.Forms.ColumnHeader columnPanelName;
        private System.Windows.Forms.ColumnHeader columnPanelID;
        private System.Windows.Forms.ColumnHeader columnPanelModel;
        private System.Windows.Forms.ColumnHeader columnPanelVersion;
        private System.Windows.Forms.ColumnHeader columnPanelStatus;
        private System.Windows.Forms.ListView lvLog;
        private System.Windows.Forms.ColumnHeader columnHeaderTime;
        private System.Windows.Forms.ColumnHeader columnHeaderMessage;
        private System.Windows.Forms.ToolStripButton tsRefresh;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage pagePanels;
        private System.Windows.Forms.TabPage pageServices;
        private System.Windows.Forms.ListView lvServices;
        private System.Windows.Forms.ColumnHeader columnServiceAddress;
        private System.Windows.Forms.ColumnHeader columnServiceStatus;
        private System.Windows.Forms.ColumnHeader columnPanelService;
        private System.Windows.Forms.ContextMenuStrip serviceContextMenu;
        private System.Windows.Forms.ToolStripMenuItem cmiRestart;
        private System.Windows.Forms.ToolStripButton tsHelp;
        private System.Windows.Forms.ToolStripButton tsOptions;
        private System.Windows.Forms.ToolStripSeparator tsSeparator1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ColumnHeader columnPanelChannel;
        private System.Windows.Forms.Timer logTimer;
        private System.Windows.Forms.ToolStripButton tsDisconnect;
        private System.Windows.Forms.ToolStripMenuItem cmiDisconnect;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.ToolStripButton tsAbout;
        private System.Windows.Forms.ColumnHeader columnHeaderDeviceName;
        private System.Windows.Forms.ToolStrip toolStripLogFilter;
        private System.Windows.Forms.ToolStripLabel lblPanel;
        private System.Windows.Forms.ColumnHeader columnHeaderPanelId;
        private System.Windows.Forms.ToolStripButton tsFilterClear;
        private System.Windows.Forms.ToolStripTextBox tbPanelId;
        private System.Windows.Forms.ToolStripButton tsFilter;
        private System.Windows.Forms.ToolStripMenuItem cmiRestartService;
        private System.Windows.Forms.ToolStripMenuItem cmiRestartModems;
        private System.Windows.Forms.ToolStripButton tsChangePass;
        private System.Windows.Forms.ColumnHeader columnHeaderOperator;
        private System.Windows.Forms.ColumnHeader columnOperator;
        private System.Windows.Forms.ToolStripMenuItem cmiRelease;
        private System.Windows.Forms.ToolStripMenuItem controlModemsToolStripMenuItem;
        private System.Windows.Forms.TabPage pageDebugLog;
        private System.Windows.Forms.ListView lvDebugLog;
        private System.Windows.Forms.ColumnHeader columnHeaderDebugLogID;
        private System.Windows.Forms.ColumnHeader columnHeaderDebugLogDate;
        private System.Windows.Forms.ColumnHeader columnHeaderDebugLogAppType;
        private System.Windows.Forms.ColumnHeader columnHeaderDebugLogText;
    }
}
