namespace OperatorManager
{
    partial class OperatorForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperatorForm));
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.gbNotes = new System.Windows.Forms.GroupBox();
            this.tbNotes = new System.Windows.Forms.TextBox();
            this.btnChangePassword = new System.Windows.Forms.Button();
            this.btnPermissions = new System.Windows.Forms.Button();
            this.lvOperators = new System.Windows.Forms.ListView();
            this.headerLogin = new System.Windows.Forms.ColumnHeader();
            this.headerName = new System.Windows.Forms.ColumnHeader();
            this.headerSurname = new System.Windows.Forms.ColumnHeader();
            this.headerGroup = new System.Windows.Forms.ColumnHeader();
            this.headerValid = new System.Windows.Forms.ColumnHeader();
            this.headerCustomer = new System.Windows.Forms.ColumnHeader();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.miOperatorGroups = new System.Windows.Forms.ToolStripButton();
            this.miCustomerAndSites = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCategories = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.miActivityReport = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonActivityCleanup = new System.Windows.Forms.ToolStripButton();
            this.tsEnable = new System.Windows.Forms.ToolStripButton();
            this.tsSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.miOptions = new System.Windows.Forms.ToolStripButton();
            this.miAbout = new System.Windows.Forms.ToolStripButton();
            this.miHelp = new System.Windows.Forms.ToolStripButton();
            this.miExit = new System.Windows.Forms.ToolStripButton();
            this.pMain = new System.Windows.Forms.Panel();
            this.groupOperators = new System.Windows.Forms.GroupBox();
            this.groupFilters = new System.Windows.Forms.GroupBox();
            this.tsFilter = new System.Windows.Forms.ToolStrip();
            this.lblLogin = new System.Windows.Forms.ToolStripLabel();
            this.tbLogin = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.cCustomers = new System.Windows.Forms.ToolStripComboBox();
            this.lblSite = new System.Windows.Forms.ToolStripLabel();
            this.cSites = new System.Windows.Forms.ToolStripComboBox();
            this.lblRight = new System.Windows.Forms.ToolStripLabel();
            this.cRights = new System.Windows.Forms.ToolStripCheckedComboBox();
            this.btnFilter = new System.Windows.Forms.ToolStripButton();
            this.btnClearFilter = new System.Windows.Forms.ToolStripButton();
            this.gbNotes.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.pMain.SuspendLayout();
            this.groupOperators.SuspendLayout();
            this.groupFilters.SuspendLayout();
            this.tsFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbNotes
            // 
            resources.ApplyResources(this.gbNotes, "gbNotes");
            this.gbNotes.Controls.Add(this.tbNotes);
            this.gbNotes.Name = "gbNotes";
            this.helpProvider.SetShowHelp(this.gbNotes, ((bool)(resources.GetObject("gbNotes.ShowHelp"))));
            this.gbNotes.TabStop = false;
            // 
            // tbNotes
            // 
            this.tbNotes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.tbNotes, "tbNotes");
            this.tbNotes.Name = "tbNotes";
            this.tbNotes.ReadOnly = true;
            this.helpProvider.SetShowHelp(this.tbNotes, ((bool)(resources.GetObject("tbNotes.ShowHelp"))));
            // 
            // btnChangePassword
            // 
            resources.ApplyResources(this.btnChangePassword, "btnChangePassword");
            this.btnChangePassword.Name = "btnChangePassword";
            this.helpProvider.SetShowHelp(this.btnChangePassword, ((bool)(resources.GetObject("btnChangePassword.ShowHelp"))));
            this.btnChangePassword.UseVisualStyleBackColor = true;
            this.btnChangePassword.Click += new System.EventHandler(this.btnChangePassword_Click);
            // 
            // btnPermissions
            // 
            resources.ApplyResources(this.btnPermissions, "btnPermissions");
            this.btnPermissions.Name = "btnPermissions";
            this.helpProvider.SetShowHelp(this.btnPermissions, ((bool)(resources.GetObject("btnPermissions.ShowHelp"))));
            this.btnPermissions.UseVisualStyleBackColor = true;
            this.btnPermissions.Click += new System.EventHandler(this.btnPermissions_Click);
            // 
            // lvOperators
            // 
            resources.ApplyResources(this.lvOperators, "lvOperators");
            this.lvOperators.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.headerLogin,
            this.headerName,
            this.headerSurname,
            this.headerGroup,
            this.headerValid,
            this.headerCustomer});
            this.lvOperators.FullRowSelect = true;
            this.lvOperators.HideSelection = false;
            this.lvOperators.MultiSelect = false;
            this.lvOperators.Name = "lvOperators";
            this.lvOperators.ShowGroups = false;
            this.helpProvider.SetShowHelp(this.lvOperators, ((bool)(resources.GetObject("lvOperators.ShowHelp"))));
            this.lvOperators.UseCompatibleStateImageBehavior = false;
            this.lvOperators.View = System.Windows.Forms.View.Details;
            this.lvOperators.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvOperators_ColumnClick);
            this.lvOperators.SelectedIndexChanged += new System.EventHandler(this.lvOperators_SelectedIndexChanged);
            this.lvOperators.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvOperators_MouseDoubleClick);
            // 
            // headerLogin
            // 
            resources.ApplyResources(this.headerLogin, "headerLogin");
            // 
            // headerName
            // 
            resources.ApplyResources(this.headerName, "headerName");
            // 
            // headerSurname
            // 
            resources.ApplyResources(this.headerSurname, "headerSurname");
            // 
            // headerGroup
            // 
            resources.ApplyResources(this.headerGroup, "headerGroup");
            // 
            // headerValid
            // 
            resources.ApplyResources(this.headerValid, "headerValid");
            // 
            // headerCustomer
            // 
            resources.ApplyResources(this.headerCustomer, "headerCustomer");
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.helpProvider.SetShowHelp(this.btnAdd, ((bool)(resources.GetObject("btnAdd.ShowHelp"))));
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnEdit
            // 
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.Name = "btnEdit";
            this.helpProvider.SetShowHelp(this.btnEdit, ((bool)(resources.GetObject("btnEdit.ShowHelp"))));
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.helpProvider.SetShowHelp(this.btnDelete, ((bool)(resources.GetObject("btnDelete.ShowHelp"))));
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // toolStrip
            // 
            this.toolStrip.AllowMerge = false;
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.CanOverflow = false;
            this.toolStrip.GripMargin = new System.Windows.Forms.Padding(0);
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miOperatorGroups,
            this.miCustomerAndSites,
            this.toolStripButtonCategories,
            this.toolStripSeparator1,
            this.miActivityReport,
            this.toolStripButtonActivityCleanup,
            this.tsEnable,
            this.tsSeparator1,
            this.miOptions,
            this.miAbout,
            this.miHelp,
            this.miExit});
            this.toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip.Name = "toolStrip";
            this.helpProvider.SetShowHelp(this.toolStrip, ((bool)(resources.GetObject("toolStrip.ShowHelp"))));
            // 
            // miOperatorGroups
            // 
            this.miOperatorGroups.Image = global::OperatorManager.Properties.Resources.GroupImage;
            resources.ApplyResources(this.miOperatorGroups, "miOperatorGroups");
            this.miOperatorGroups.Name = "miOperatorGroups";
            this.miOperatorGroups.Click += new System.EventHandler(this.miOperatorGroups_Click);
            // 
            // miCustomerAndSites
            // 
            this.miCustomerAndSites.Image = global::OperatorManager.Properties.Resources.CustomerImage;
            resources.ApplyResources(this.miCustomerAndSites, "miCustomerAndSites");
            this.miCustomerAndSites.Name = "miCustomerAndSites";
            this.miCustomerAndSites.Click += new System.EventHandler(this.miCustomerAndSites_Click);
            // 
            // toolStripButtonCategories
            // 
            resources.ApplyResources(this.toolStripButtonCategories, "toolStripButtonCategories");
            this.toolStripButtonCategories.Name = "toolStripButtonCategories";
            this.toolStripButtonCategories.Click += new System.EventHandler(this.toolStripButtonCategories_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // miActivityReport
            // 
            this.miActivityReport.Image = global::OperatorManager.Properties.Resources.CustomerImage;
            resources.ApplyResources(this.miActivityReport, "miActivityReport");
            this.miActivityReport.Name = "miActivityReport";
            this.miActivityReport.Click += new System.EventHandler(this.miActivityReport_Click);
            // 
            // toolStripButtonActivityCleanup
            // 
            this.toolStripButtonActivityCleanup.Image = global::OperatorManager.Properties.Resources.TrashcanImage;
            resources.ApplyResources(this.toolStripButtonActivityCleanup, "toolStripButtonActivityCleanup");
            this.toolStripButtonActivityCleanup.Name = "toolStripButtonActivityCleanup";
            this.toolStripButtonActivityCleanup.Click += new System.EventHandler(this.toolStripButtonActivityCleanup_Click);
            // 
            // tsEnable
            // 
            this.tsEnable.CheckOnClick = true;
            this.tsEnable.Image = global::OperatorManager.Properties.Resources.EnableImage;
            resources.ApplyResources(this.tsEnable, "tsEnable");
            this.tsEnable.Name = "tsEnable";
            this.tsEnable.Click += new System.EventHandler(this.tsEnable_Click);
            // 
            // tsSeparator1
            // 
            this.tsSeparator1.Name = "tsSeparator1";
            resources.ApplyResources(this.tsSeparator1, "tsSeparator1");
            // 
            // miOptions
            // 
            this.miOptions.Image = global::OperatorManager.Properties.Resources.parameter;
            resources.ApplyResources(this.miOptions, "miOptions");
            this.miOptions.Name = "miOptions";
            this.miOptions.Click += new System.EventHandler(this.miOptions_Click);
            // 
            // miAbout
            // 
            this.miAbout.Image = global::OperatorManager.Properties.Resources.AboutImage;
            resources.ApplyResources(this.miAbout, "miAbout");
            this.miAbout.Name = "miAbout";
            this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
            // 
            // miHelp
            // 
            this.miHelp.Image = global::OperatorManager.Properties.Resources.HelpImage;
            resources.ApplyResources(this.miHelp, "miHelp");
            this.miHelp.Name = "miHelp";
            this.miHelp.Click += new System.EventHandler(this.miHelp_Click);
            // 
            // miExit
            // 
            this.miExit.Image = global::OperatorManager.Properties.Resources.CloseImage;
            resources.ApplyResources(this.miExit, "miExit");
            this.miExit.Name = "miExit";
            this.miExit.Click += new System.EventHandler(this.miExit_Click);
            // 
            // pMain
            // 
            this.pMain.Controls.Add(this.groupOperators);
            this.pMain.Controls.Add(this.btnPermissions);
            this.pMain.Controls.Add(this.btnChangePassword);
            this.pMain.Controls.Add(this.groupFilters);
            this.pMain.Controls.Add(this.gbNotes);
            this.pMain.Controls.Add(this.btnAdd);
            this.pMain.Controls.Add(this.btnEdit);
            this.pMain.Controls.Add(this.btnDelete);
            resources.ApplyResources(this.pMain, "pMain");
            this.pMain.Name = "pMain";
            this.helpProvider.SetShowHelp(this.pMain, ((bool)(resources.GetObject("pMain.ShowHelp"))));
            // 
            // groupOperators
            // 
            resources.ApplyResources(this.groupOperators, "groupOperators");
            this.groupOperators.Controls.Add(this.lvOperators);
            this.groupOperators.Name = "groupOperators";
            this.groupOperators.TabStop = false;
            // 
            // groupFilters
            // 
            resources.ApplyResources(this.groupFilters, "groupFilters");
            this.groupFilters.Controls.Add(this.tsFilter);
            this.groupFilters.Name = "groupFilters";
            this.helpProvider.SetShowHelp(this.groupFilters, ((bool)(resources.GetObject("groupFilters.ShowHelp"))));
            this.groupFilters.TabStop = false;
            // 
            // tsFilter
            // 
            this.tsFilter.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsFilter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblLogin,
            this.tbLogin,
            this.toolStripLabel1,
            this.cCustomers,
            this.lblSite,
            this.cSites,
            this.lblRight,
            this.cRights,
            this.btnFilter,
            this.btnClearFilter});
            resources.ApplyResources(this.tsFilter, "tsFilter");
            this.tsFilter.Name = "tsFilter";
            this.helpProvider.SetShowHelp(this.tsFilter, ((bool)(resources.GetObject("tsFilter.ShowHelp"))));
            // 
            // lblLogin
            // 
            resources.ApplyResources(this.lblLogin, "lblLogin");
            this.lblLogin.Name = "lblLogin";
            // 
            // tbLogin
            // 
            this.tbLogin.Name = "tbLogin";
            resources.ApplyResources(this.tbLogin, "tbLogin");
            // 
            // toolStripLabel1
            // 
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            this.toolStripLabel1.Name = "toolStripLabel1";
            // 
            // cCustomers
            // 
            this.cCustomers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cCustomers.Name = "cCustomers";
            resources.ApplyResources(this.cCustomers, "cCustomers");
            this.cCustomers.SelectedIndexChanged += new System.EventHandler(this.cCustomers_SelectedIndexChanged);
            // 
            // lblSite
            // 
            resources.ApplyResources(this.lblSite, "lblSite");
            this.lblSite.Name = "lblSite";
            // 
            // cSites
            // 
            this.cSites.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cSites.DropDownWidth = 100;
            this.cSites.Name = "cSites";
            resources.ApplyResources(this.cSites, "cSites");
            // 
            // lblRight
            // 
            resources.ApplyResources(this.lblRight, "lblRight");
            this.lblRight.Name = "lblRight";
            // 
            // cRights
            // 
            this.cRights.DropDownHeight = 430;
            this.cRights.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cRights.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.cRights.Name = "cRights";
            resources.ApplyResources(this.cRights, "cRights");
            // 
            // btnFilter
            // 
            this.btnFilter.CheckOnClick = true;
            this.btnFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFilter.Image = global::OperatorManager.Properties.Resources.FilterImage;
            resources.ApplyResources(this.btnFilter, "btnFilter");
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);
            // 
            // btnClearFilter
            // 
            this.btnClearFilter.CheckOnClick = true;
            this.btnClearFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnClearFilter.Image = global::OperatorManager.Properties.Resources.NoFilterImage;
            resources.ApplyResources(this.btnClearFilter, "btnClearFilter");
            this.btnClearFilter.Name = "btnClearFilter";
            this.btnClearFilter.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // OperatorForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pMain);
            this.Controls.Add(this.toolStrip);
            this.Name = "OperatorForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OperatorForm_FormClosing);
            this.gbNotes.ResumeLayout(false);
            this.gbNotes.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.pMain.ResumeLayout(false);
            this.groupOperators.ResumeLayout(false);
            this.groupFilters.ResumeLayout(false);
            this.groupFilters.PerformLayout();
            this.tsFilter.ResumeLayout(false);
            this.tsFilter.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.Panel pMain;
        private System.Windows.Forms.GroupBox gbNotes;
        private System.Windows.Forms.TextBox tbNotes;
        private System.Windows.Forms.Button btnChangePassword;
        private System.Windows.Forms.Button btnPermissions;
        private System.Windows.Forms.ListView lvOperators;
        private System.Windows.Forms.ColumnHeader headerLogin;
        private System.Windows.Forms.ColumnHeader headerGroup;
        private System.Windows.Forms.ColumnHeader headerValid;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnEdit;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.ToolStrip tsFilter;
        private System.Windows.Forms.ToolStripLabel lblLogin;
        private System.Windows.Forms.ToolStripTextBox tbLogin;
        private System.Windows.Forms.ToolStripLabel lblRight;
        private System.Windows.Forms.ToolStripLabel lblSite;
        private System.Windows.Forms.ToolStripButton btnFilter;
        private System.Windows.Forms.ToolStripButton btnClearFilter;
        private System.Windows.Forms.ToolStripButton miActivityReport;
        private System.Windows.Forms.ToolStripButton miOperatorGroups;
        private System.Windows.Forms.ToolStripButton miCustomerAndSites;
        private System.Windows.Forms.ToolStripSeparator tsSeparator1;
        private System.Windows.Forms.ToolStripButton miAbout;
        private System.Windows.Forms.ToolStripButton miHelp;
        private System.Windows.Forms.ToolStripButton miExit;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripCheckedComboBox cRights;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripComboBox cSites;
        private System.Windows.Forms.ToolStripComboBox cCustomers;
        private System.Windows.Forms.ColumnHeader headerCustomer;
        private System.Windows.Forms.ToolStripButton toolStripButtonActivityCleanup;
        private System.Windows.Forms.GroupBox groupFilters;
        private System.Windows.Forms.GroupBox groupOperators;
        private System.Windows.Forms.ToolStripButton miOptions;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ColumnHeader headerName;
        private System.Windows.Forms.ColumnHeader headerSurname;
        private System.Windows.Forms.ToolStripButton toolStripButtonCategories;
        private System.Windows.Forms.ToolStripButton tsEnable;
    }
}
