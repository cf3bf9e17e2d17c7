namespace GUIClient
{
    using ConfigurationConfig.Api;
    using ConfigurationConfig.Categories;
    using ConfigurationConfig.Customers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using RalroLin.Api;
    using UdPluginApi;
    using UdPluginApi.Data;
    using UdPluginApi.Framework;
    using UdPluginApi.Plugin;
    using UdPluginApi.Utilities;
    using UdPluginApi.Utilities.CommonUsers;
    using ZalvaRel.IoC;

    /// <summary>
    /// Windows form for adding and editing basic device properties.
    /// </summary>
    internal class PanelForm : Form
    {
        /// <summary>
        /// This list holds the credentials image for the parameters button. Only the
        /// existing-device constructor fills it.
        /// </summary>
        private readonly ImageList imageList = new ImageList();

        private readonly GUIClient.Api.IHelpFile helpFile;
        private readonly GUIClient.CommonUsers.IApplicationTypeId applicationTypeId;
        private readonly ICustomerSitePresenter customerSitePresenter;
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly IContextFactory contextFactory;
        private readonly IRunningPlugins plugins;
        private readonly IApplicationSession appSession;
        private readonly IUdFailureLog failureLog;
        private readonly IAuthorizationManager authorizationManager;
        private readonly IUdEnvironmentInfo environmentInfo;
        private readonly IUdAuthorizationParametersHelper authorizationHelper;
        private readonly ILog log;
        /// <summary>
        /// Every public constructor passes through the private one, which always overwrites this
        /// value.
        /// </summary>
        private readonly bool canAddPanel = true;
        private readonly SysPanelData panelData;
        /// <summary>
        /// This is the site the dialog opened with. OkClick compares it to selectedSite to detect a
        /// site change.
        /// </summary>
        private readonly NameIdPair initialSite;
        private readonly ValidateConfigurationParameters configValidator;

        private NameIdPair selectedSite;

        /// <summary>
        /// Null means the plugin has no connection parameters. The parameters button is then
        /// disabled.
        /// </summary>
        private IUdConfigurationParameters connectionParameters;

        private System.ComponentModel.IContainer components;
        private Label label1;
        private TextBox description;
        private ComboBox type;
        private Label label2;
        private FlowLayoutPanel flowLayoutPanel1;
        private FlowLayoutPanel flowLayoutPanel2;
        private FlowLayoutPanel flowLayoutPanel3;
        private Button button1;
        private Button button2;
        private FlowLayoutPanel flowLayoutPanel4;
        private Button siteBtn;
        private TextBox siteName;
        private ContextMenuStrip tagsContextMenuStrip;
        private ToolStripMenuItem addTagsToolStripMenuItem;
        private ToolStripMenuItem removeTaToolStripMenuItem;
        private FlowLayoutPanel flowLayoutPanel6;
        private Label label4;
        private TextBox location;
        private FlowLayoutPanel flowLayoutPanel5;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private TextBox notes;
        private ListView tagsList;
        private ErrorProvider errorProvider1;
        private Button buttonConnectionParameters;
        private HelpProvider helpProvider1;
        private ColumnHeader columnHeader1;
        private FlowLayoutPanel flowLayoutPanelCategory;
        private Label labelCategory;
        private TextBox textBoxCategory;
        private Button buttonCategory;

        /// <summary>
        /// Initializes a new instance of the <see cref="PanelForm"/> class
        /// for modifying data of existing device.
        /// </summary>
        /// <param name="helpFile">Interface for accessing instructions.</param>
        /// <param name="applicationTypeId">Interface for application type.</param>
        /// <param name="customerSitePresenter">Interface for showing customer and site selector.</param>
        /// <param name="appDbFactory">Interface for connecting to application database.</param>
        /// <param name="contextFactory">Interface for accessing security context.</param>
        /// <param name="plugins">List of installed plugins.</param>
        /// <param name="appSession">Application context interface.</param>
        /// <param name="failureLog">Interface to write tracing log events.</param>
        /// <param name="authorizationManager">Interface to check permissions and access user category.</param>
        /// <param name="environmentInfo">Interface to access environemnt properties.</param>
        /// <param name="authorizationHelper">Interface to read and write connection parameters.</param>
        /// <param name="log">Application log interface.</param>
        /// <param name="validator">Method for validating authorization parameters.</param>
        /// <param name="canAddPanel">Indicates whether new device could be created.</param>
        /// <param name="panelId">Identifier of existing device.</param>
        internal PanelForm(GUIClient.Api.IHelpFile helpFile, GUIClient.CommonUsers.IApplicationTypeId applicationTypeId, ICustomerSitePresenter customerSitePresenter, IUdDbConnectionFactory appDbFactory, IContextFactory contextFactory, IRunningPlugins plugins, IApplicationSession appSession, IUdFailureLog failureLog, IAuthorizationManager authorizationManager, IUdEnvironmentInfo environmentInfo, IUdAuthorizationParametersHelper authorizationHelper, ILog log, ValidateConfigurationParameters validator, bool canAddPanel, int panelId)
            : this(helpFile, applicationTypeId, customerSitePresenter, appDbFactory, contextFactory, plugins, appSession, failureLog, authorizationManager, environmentInfo, authorizationHelper, log, validator, canAddPanel)
        {
            // Grant access, when user could modify devices license and panel site.
            var licensingAuthorized = authorizationManager.IsAuthorized(UdPermissionType.WriteLicenses);
            var modifyPanelAuthorized = authorizationManager.IsAuthorized(UdPermissionType.ConfigConfigurationEdit);
            // Site permission is checked against the site stored for the device, not the one the
            // user may pick in this dialog.
            var siteAuthorized = authorizationManager.IsAuthorized(UdPermissionType.ModifyDevice, identifier: DeviceSiteMapping.GetSite(appDbFactory, panelId));

            this.panelData = SysPanelData.GetPanelData(this.appDbFactory, this.plugins, panelId);
            this.initialSite = this.panelData.Site;
            this.selectedSite = this.panelData.Site;
            this.panelData.Tags = SysPanelData.GetTags(this.appDbFactory, panelId);

            // Binding the list makes the combo box select its item and raise SelectedIndexChanged,
            // which runs InitializeParameters. That sets default connection parameters and the
            // user's category. The stored parameters read below and UpdateForm overwrite both, so
            // this binding must stay before them.
            this.type.DataSource = new List<PluginData> { this.PanelData.PluginData };
            this.type.SelectedItem = this.PanelData.PluginData;

            // Hide or grey out account code button and site change button if not authorized
            this.connectionParameters = this.authorizationHelper.Read(panelId);

            this.imageList.Images.Add(Properties.Resources.CredentialsImage);
            this.buttonConnectionParameters.ImageList = this.imageList;
            this.buttonConnectionParameters.ImageIndex = 0;
            // The button shows whenever the user holds either permission. It is enabled only when
            // the plugin also has connection parameters to edit.
            this.buttonConnectionParameters.Enabled = (licensingAuthorized || siteAuthorized) && this.connectionParameters != null;
            this.buttonConnectionParameters.Visible = licensingAuthorized || siteAuthorized;

            // Changing the site needs either licensing permission or permission to edit the
            // configuration.
            this.siteBtn.Enabled = licensingAuthorized || modifyPanelAuthorized;

            // Allow user to modify category only when licensing permissions are present.
            this.buttonCategory.Enabled = licensingAuthorized;

            this.UpdateForm(existingPanel: true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PanelForm"/> class
        /// for adding new device.
        /// </summary>
        /// <param name="helpFile">Interface for accessing instructions.</param>
        /// <param name="applicationTypeId">Interface for application type.</param>
        /// <param name="customerSitePresenter">Interface for showing customer and site selector.</param>
        /// <param name="appDbFactory">Interface for connecting to application database.</param>
        /// <param name="contextFactory">Interface for accessing security context.</param>
        /// <param name="plugins">List of installed plugins.</param>
        /// <param name="appSession">Application context interface.</param>
        /// <param name="failureLog">Interface to write tracing log events.</param>
        /// <param name="authorizationManager">Interface to check permissions and access user category.</param>
        /// <param name="environmentInfo">Interface to access environemnt properties.</param>
        /// <param name="authorizationHelper">Interface to read and write connection parameters.</param>
        /// <param name="log">Application log interface.</param>
        /// <param name="validator">Method for validating authorization parameters.</param>
        /// <param name="canAddPanel">Indicates whether new device could be created.</param>
        /// <param name="site">Initial device site.</param>
        internal PanelForm(GUIClient.Api.IHelpFile helpFile, GUIClient.CommonUsers.IApplicationTypeId applicationTypeId, ICustomerSitePresenter customerSitePresenter, IUdDbConnectionFactory appDbFactory, IContextFactory contextFactory, IRunningPlugins plugins, IApplicationSession appSession, IUdFailureLog failureLog, IAuthorizationManager authorizationManager, IUdEnvironmentInfo environmentInfo, IUdAuthorizationParametersHelper authorizationHelper, ILog log, ValidateConfigurationParameters validator, bool canAddPanel, NameIdPair site)
            : this(helpFile, applicationTypeId, customerSitePresenter, appDbFactory, contextFactory, plugins, appSession, failureLog, authorizationManager, environmentInfo, authorizationHelper, log, validator, canAddPanel)
        {
            // Binding selects the first plugin and raises SelectedIndexChanged.
            // InitializeParameters then runs again at the end of this constructor.
            this.type.DataSource = new List<PluginData>(plugins);

            this.panelData = new SysPanelData();
            this.initialSite = site;
            this.selectedSite = site;
            if (site != null)
            {
                var siteCustomer = SiteData.GetSiteCustomer(appDbFactory, site.Id);
                this.siteName.Text = string.Format(
                    "{0} ({1})",
                    site.Name,
                    siteCustomer);
                // A device created for a given site keeps that site. This also keeps OkClick from
                // treating it as a site change.
                this.siteBtn.Enabled = false;
            }

            this.InitializeParameters();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PanelForm"/> class.
        /// </summary>
        /// <param name="helpFile">Interface for accessing instructions.</param>
        /// <param name="applicationTypeId">Interface for application type.</param>
        /// <param name="customerSitePresenter">Interface for showing customer and site selector.</param>
        /// <param name="appDbFactory">Interface for connecting to application database.</param>
        /// <param name="contextFactory">Interface for accessing security context.</param>
        /// <param name="plugins">List of installed plugins.</param>
        /// <param name="appSession">Application context interface.</param>
        /// <param name="failureLog">Interface to write tracing log events.</param>
        /// <param name="authorizationManager">Interface to check permissions and access user category.</param>
        /// <param name="environmentInfo">Interface to access environemnt properties.</param>
        /// <param name="authorizationHelper">Interface to read and write connection parameters.</param>
        /// <param name="log">Application log interface.</param>
        /// <param name="configValidator">Method for validating authorization parameters.</param>
        /// <param name="canAddPanel">Indicates whether new device could be created.</param>
        private PanelForm(GUIClient.Api.IHelpFile helpFile, GUIClient.CommonUsers.IApplicationTypeId applicationTypeId, ICustomerSitePresenter customerSitePresenter, IUdDbConnectionFactory appDbFactory, IContextFactory contextFactory, IRunningPlugins plugins, IApplicationSession appSession, IUdFailureLog failureLog, IAuthorizationManager authorizationManager, IUdEnvironmentInfo environmentInfo, IUdAuthorizationParametersHelper authorizationHelper, ILog log, ValidateConfigurationParameters configValidator, bool canAddPanel)
        {
            this.helpFile = helpFile;
            this.applicationTypeId = applicationTypeId;
            this.customerSitePresenter = customerSitePresenter;
            this.appDbFactory = appDbFactory;
            this.contextFactory = contextFactory;
            this.plugins = plugins;
            this.appSession = appSession;
            this.failureLog = failureLog;
            this.authorizationManager = authorizationManager;
            this.environmentInfo = environmentInfo;
            this.authorizationHelper = authorizationHelper;
            this.log = log;
            this.canAddPanel = canAddPanel;
            this.configValidator = configValidator;
            this.InitializeComponent();
        }

        /// <summary>
        /// Event delegate for closing device control when customer changes.
        /// </summary>
        internal event Action<int> CloseDeviceControl;

        /// <summary>
        /// Gets or sets a value indicating whether property value is modified.
        /// </summary>
        public bool Modified { get; set; }

        /// <summary>
        /// Gets selected device database properties.
        /// </summary>
        public SysPanelData PanelData
        {
            get { return this.panelData; }
        }

        /// <summary>
        /// Gets selected device identifier.
        /// </summary>
        public int? PanelID
        {
            get { return this.panelData.Id; }
        }

        /// <summary>
        /// Gets selected plugin type.
        /// </summary>
        public PluginData GetPluginType
        {
            get
            {
                return (PluginData)this.type.SelectedItem;
            }
        }

        /// <summary>
        /// Gets selected device site properties.
        /// </summary>
        public NameIdPair GetSelectedSite
        {
            get
            {
                return this.selectedSite;
            }
        }

        /// <summary>
        /// Releases resources used by the form.
        /// </summary>
        /// <param name="disposing">Indicates whether managed resources should be released.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes account code.
        /// </summary>
        private void InitializeParameters()
        {
            // Category controls are only hidden here and never shown again. A single-user
            // environment therefore never offers category selection.
            if (!this.environmentInfo.IsMultiuser)
            {
                this.flowLayoutPanelCategory.Visible = false;
                this.textBoxCategory.Visible = false;
                this.labelCategory.Visible = false;
                this.buttonCategory.Visible = false;
            }

            // Configure with no name, parameters or validator returns the defaults of the selected
            // plugin. Changing the type therefore discards parameters edited for the previous
            // type.
            this.connectionParameters = this.GetPluginType.Resolve<IUdActivator>().Configure(null, null, null);
            this.buttonConnectionParameters.Enabled = this.connectionParameters != null;

            ITree<int, string> treeItem = new CategoryService(this.appDbFactory, null);
            // A new device starts in the user's own category. For an existing device UpdateForm
            // replaces this with the stored category.
            this.textBoxCategory.Text = treeItem.LoadItem(this.authorizationManager.Category);
            this.textBoxCategory.Tag = this.authorizationManager.Category;
        }

        /// <summary>
        /// Handles form load action to set help namespace.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void PanelForm_Load(object sender, EventArgs e)
        {
            this.helpProvider1.HelpNamespace = this.helpFile.Location;
        }

        /// <summary>
        /// Updates device form using device data.
        /// </summary>
        /// <param name="existingPanel">Indicates when existing device, not new being created.</param>
        private void UpdateForm(bool existingPanel)
        {
            // Setting these texts fires the TextChanged handlers. They write the same values back
            // into panelData.
            this.description.Text = this.panelData.Name;

            // Allow plugin type to be changed only when new device is being created.
            this.type.Enabled = !existingPanel;

            this.location.Text = this.panelData.Location;
            this.notes.Text = this.panelData.Notes;

            string siteCustomer = string.Empty;
            // Without a site the site text is left as it is.
            if (this.selectedSite != null)
            {
                siteCustomer = SiteData.GetSiteCustomer(this.appDbFactory, this.selectedSite.Id);
                this.siteName.Text = string.Format(
                    "{0} ({1})",
                    this.selectedSite.Name ?? string.Empty,
                    siteCustomer);
            }

            ITree<int, string> treeItem = new CategoryService(this.appDbFactory, null);
            this.textBoxCategory.Text = treeItem.LoadItem(this.panelData.Category);
            this.textBoxCategory.Tag = this.panelData.Category;

            this.tagsList.Items.Clear();

            ListViewItem item = null;

            // The list is cleared first, so a device without tags shows an empty list.
            if (this.panelData.Tags == null)
            {
                return;
            }

            foreach (var tag in this.panelData.Tags)
            {
                // The TagData object is kept on the item so TagsRemove can remove the same
                // instance from the device's tags.
                item = new ListViewItem(tag.Tag);
                item.Tag = tag;
                this.tagsList.Items.Add(item);
            }
        }

        /// <summary>
        /// Gets device sites from database.
        /// </summary>
        /// <param name="siteList">Known device sites.</param>
        /// <param name="siteId">Site identifier.</param>
        private void GetSites(out List<NameIdPair> siteList, out int? siteId)
        {
            siteList = SiteData.GetAllSites(this.appDbFactory);
            // Only sites the user is authorized to see are offered.
            siteList = this.authorizationManager.FilterSitesList(siteList).ToList();

            siteId = null;

            // The selector is preselected with the stored site of the device, not the site picked
            // earlier in this dialog.
            if (this.panelData != null && this.panelData.Site != null)
            {
                siteId = this.panelData.Site.Id;
            }
        }

        /// <summary>
        /// Shows pop-up for selecting device sites when site property is clicked.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void siteBtn_Click(object sender, EventArgs e)
        {
            List<NameIdPair> siteList = null;
            int? siteId = null;

            this.GetSites(out siteList, out siteId);

            var selector = new SiteCustomerSelector(this.customerSitePresenter, this.appDbFactory, this.failureLog, siteList, siteId, this.canAddPanel, this.authorizationManager);
            // The selector can reload the filtered site list through this method after it has
            // changed site data.
            selector.GetSites = this.GetSites;
            selector.StartPosition = FormStartPosition.CenterParent;
            if (selector.ShowDialog() == DialogResult.OK)
            {
                // Confirming with nothing selected removes the device from any site.
                if (selector.GetSelected == null)
                {
                    this.siteName.Text = null;
                    this.selectedSite = null;
                }
                else
                {
                    this.selectedSite = selector.GetSelected;
                    this.siteName.Text = string.Format(
                        "{0} ({1})",
                        selector.GetSelected.Name,
                        selector.GetCustomer);
                }
            }
            else if (this.selectedSite != null && SiteData.GetSite(
                    this.appDbFactory,
                    this.selectedSite.Id,
                    true).Name == null)
            {
                // On cancel the previous selection is kept, unless the database no longer gives
                // that site a name. The selection is then cleared so a missing site is not saved.
                this.siteName.Text = string.Empty;
                this.selectedSite = null;
            }

            // The site dialog can change data even when cancelled, so Modified follows its own
            // flag rather than the dialog result.
            if (selector.Modified)
            {
                this.Modified = true;
            }
        }

        /// <summary>
        /// Handles OK button action to add new device or change existing device properties.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void OkClick(object sender, EventArgs e)
        {
            // The name's error text is set by description_Validating. An empty string means no
            // error is shown.
            if (this.errorProvider1.GetError(this.description) != string.Empty)
            {
                return;
            }

            this.panelData.PluginData = this.GetPluginType;

            int id;

            var newPlugin = this.GetPluginType;
            this.panelData.PluginData = newPlugin;
            IUdCommonUsers resolvedCommonUsers;
            // commonUsers is null when the plugin does not provide the interface.
            IUdCommonUsers commonUsers = (newPlugin.TryResolve<IUdCommonUsers>(out resolvedCommonUsers) && resolvedCommonUsers != null) ? resolvedCommonUsers : null;
            // A service is looked up only for a site that is set. Without a site it is null.
            GUIClient.CommonUsers.CommonUserService previousService = this.initialSite != null ? GUIClient.CommonUsers.CommonUserService.ForSite(this.applicationTypeId, this.appDbFactory, this.contextFactory, this.plugins, this.appSession, this.failureLog, this.authorizationManager, this.environmentInfo, this.log, this.initialSite.Id) : null;
            GUIClient.CommonUsers.CommonUserService actualService = this.selectedSite != null ? GUIClient.CommonUsers.CommonUserService.ForSite(this.applicationTypeId, this.appDbFactory, this.contextFactory, this.plugins, this.appSession, this.failureLog, this.authorizationManager, this.environmentInfo, this.log, this.selectedSite.Id) : null;

            // A change means the site ids differ, and null counts as a value. For example, site 5
            // to no site is a change, while no site to no site is not. For a new device opened
            // with a site the site button stays disabled, so this is false and no Id.Value below
            // is read for an unsaved device.
            bool siteChanged = this.initialSite?.Id != this.selectedSite?.Id;

            // A plugin without IUdCommonUsers cannot be placed on a site that has a shared-user
            // service. The save is refused before anything is detached or stored.
            if ((commonUsers == null) && (actualService != null))
            {
                MessageBox.Show(this, Properties.Resources.CommonUsersSiteNotSupported, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if (siteChanged)
            {
                // The confirmation is asked only when the old site, the new site or both have a
                // shared-user service. The message states whether the device is moved between
                // services, detached or assigned. Answering No leaves everything unchanged.
                if ((previousService != null) || (actualService != null))
                {
                    string message = string.Empty;
                    if ((previousService != null) && (actualService != null))
                    {
                        message = Properties.Resources.CommonUsersChange;
                    }
                    else if (previousService != null)
                    {
                        message = Properties.Resources.CommonUsersDetach;
                    }
                    else
                    {
                        message = Properties.Resources.CommonUsersAssign;
                    }

                    if (MessageBox.Show(this, message, Properties.Resources.ConfirmTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }
                    else
                    {
                        // The open device control is closed only for a stored device, and only
                        // after the user has confirmed the site change.
                        if (this.panelData.Id.HasValue)
                        {
                            this.CloseDeviceControl?.Invoke(this.panelData.Id.Value);
                        }
                    }
                }
            }

            bool insertNewPanel = !this.panelData.Id.HasValue;
            // Detaching from the old site's service happens before the device is stored. If it
            // throws, the method returns and the database is left as it was.
            if (siteChanged && (previousService != null))
            {
                try
                {
                    int deviceUid = this.panelData.Id.Value;
                    previousService.DetachInstance(this.contextFactory.Find(deviceUid), this.initialSite.Id);
                }
                catch (Exception ex)
                {
                    if (this.failureLog.LogOn)
                    {
                        this.failureLog.Write(string.Format(
                            "GUIClient.PanelForm.OkClick detach from common users FAILED. Exception: {0}",
                            ex));
                    }

                    this.log.Add(new LogEvent(8529921, this.log.DefaultComponent, UdLogSeverity.Error, ex));

                    MessageBox.Show(this, ex.Message, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
            else if (siteChanged && (actualService != null) && !insertNewPanel)
            {
                // With no old service to detach from, the stale site assignment of an existing
                // device is cleared here. AssignInstance then writes the new one, since
                // skipSite is true.
                SiteData.ClearPanelSiteAssigment(this.appDbFactory, this.panelData.Id.Value);
            }

            try
            {
                this.panelData.Site = this.selectedSite;
                // The unboxing requires textBoxCategory.Tag to always hold an int. It is only ever
                // set from a category id, here, in UpdateForm, InitializeParameters and
                // buttonCategory_Click.
                this.panelData.Category = (int)this.textBoxCategory.Tag;

                // Where the new site has a shared-user service, its assignment writes the site.
                id = SysPanelData.StorePanelData(this.appDbFactory, this.panelData, skipSite: actualService != null);
            }
            catch (Exception ex)
            {
                this.log.Add(new LogEvent(2371584, this.log.DefaultComponent, UdLogSeverity.Error, ex));

                MessageBox.Show(ex.Message, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // Assigning to the new service needs the stored id, so it runs after StorePanelData. A
            // failure here only logs and shows a message. The form still writes parameters and
            // closes with OK, because the device is already saved.
            if (siteChanged && (actualService != null) && !insertNewPanel)
            {
                try
                {
                    IUdContext context = this.contextFactory.Find(id);
                    // Only a context opened here is closed in the finally block. A context
                    // returned by Find belongs to someone else and stays open.
                    bool mustClose = false;
                    try
                    {
                        if (context == null)
                        {
                            mustClose = true;
                            // The new context checks permissions against the newly selected site,
                            // not the site the device had before.
                            context = this.contextFactory.Standard(id, (x) => this.authorizationManager.IsAuthorized(x, identifier: this.selectedSite?.Id), this.authorizationManager.GetUserName());
                        }

                        actualService.AssignInstance(context, force: false, this.selectedSite.Id);
                    }
                    finally
                    {
                        if (mustClose)
                        {
                            this.contextFactory.Close(context);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (this.failureLog.LogOn)
                    {
                        this.failureLog.Write(string.Format(
                            "GUIClient.PanelForm.OkClick attach to common users FAILED. Exception: {0}",
                            ex));
                    }

                    this.log.Add(new LogEvent(983106, this.log.DefaultComponent, UdLogSeverity.Error, ex));

                    MessageBox.Show(this, ex.Message, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }

            // Handle connection parameters saving after setting the site.
            try
            {
                // If this fails the form stays open. The device, its site and any service
                // assignment have already been written.
                this.authorizationHelper.Write(this.connectionParameters, id);
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format(
                        "GUIClient.PanelForm.OkClick account code FAILED. Exception: {0}",
                        ex));
                }

                // Only the fixed validation message goes to the application log. The exception
                // text reaches the failure log, and only when LogOn is set.
                this.log.Add(new LogEvent(983105, this.log.DefaultComponent, UdLogSeverity.Error, Properties.Resources.AccountCodeValidationError));
                MessageBox.Show(this, Properties.Resources.AccountCodeValidationError, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Handles add tag button action and adds selected tags to device.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void TagsAdd(object sender, EventArgs e)
        {
            IEnumerable<TagData> selectedTags;
            if (this.customerSitePresenter.SelectTags(out selectedTags))
            {
                if (selectedTags == null)
                {
                    return;
                }

                if (this.panelData == null)
                {
                    return;
                }

                if (this.panelData.Tags == null)
                {
                    this.panelData.Tags = new List<TagData>();
                }

                // Tags are compared by Id, so a tag already on the device is not added twice. A
                // null Id also counts. If one existing tag has no Id, another selected tag without
                // an Id is skipped.
                var tagids = new HashSet<int?>(this.panelData.Tags.Select(o => o.Id));
                foreach (var tag in selectedTags)
                {
                    if (!tagids.Contains(tag.Id))
                    {
                        this.panelData.Tags.Add(tag);
                    }
                }
            }

            // The list is rebuilt even when the tag selection was cancelled.
            this.UpdateForm(existingPanel: false);
        }

        /// <summary>
        /// Handles remove tag button action and removes selected tags from device.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void TagsRemove(object sender, EventArgs e)
        {
            foreach (ListViewItem item in this.tagsList.SelectedItems)
            {
                // Removal is by the instance stored on the list item.
                this.panelData.Tags.Remove(((TagData)item.Tag));
            }

            this.UpdateForm(existingPanel: false);
        }

        /// <summary>
        /// Handles device name text change and updates value to change associated database field.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void description_TextChanged(object sender, EventArgs e)
        {
            this.panelData.Name = this.description.Text;
        }

        /// <summary>
        /// Handles text changes for device location and updates value to change associated database field.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void location_TextChanged(object sender, EventArgs e)
        {
            this.panelData.Location = this.location.Text;
        }

        /// <summary>
        /// Handles text changes for device notes and updates value to change associated database field.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void notes_TextChanged(object sender, EventArgs e)
        {
            this.panelData.Notes = this.notes.Text;
        }

        /// <summary>
        /// Handles Cancel button action and closes the form.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void CancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Handles device name validation whether it is valid.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void description_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only null or empty names are rejected. A name of spaces passes.
            if (string.IsNullOrEmpty(this.description.Text))
            {
                this.errorProvider1.SetError(this.description, Properties.Resources.EmptyName);
                return;
            }

            this.errorProvider1.SetError(this.description, string.Empty);
        }

        /// <summary>
        /// Update note field when device type changes.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void type_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.InitializeParameters();
        }

        /// <summary>
        /// Shows account code dialog when user clicks Account code button.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void buttonConnectionParameters_Click(object sender, EventArgs e)
        {
            // The current parameters are handed in for editing and replaced with whatever
            // Configure returns.
            this.connectionParameters = this.GetPluginType.Resolve<IUdActivator>().Configure(this.description.Text, this.connectionParameters, this.configValidator);
        }

        /// <summary>
        /// Enabled or disables tag selctor items in context menu when context menu opens.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void TagsOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The item is found by its Name string. This string must match the Name set in
            // InitializeComponent.
            this.tagsContextMenuStrip.Items["removeTaToolStripMenuItem"].Enabled = this.tagsList.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Updates device category when category configuration is clicked.
        /// </summary>
        /// <param name="sender">Event source, not used.</param>
        /// <param name="e">Event arguments, not used.</param>
        private void buttonCategory_Click(object sender, EventArgs e)
        {
            using (ISelectCategory<int, string> treeItem = CategoryService.GetSelector(this.appDbFactory, this.authorizationManager.Category))
            {
                try
                {
                    // The selector throws ArgumentException for an id outside its tree, which
                    // starts at the user's category. The user's own category is then preselected
                    // instead.
                    treeItem.SelectedId = (int)this.textBoxCategory.Tag;
                }
                catch (ArgumentException)
                {
                    treeItem.SelectedId = this.authorizationManager.Category;
                }

                var result = treeItem.Show(this);
                if (result == DialogResult.OK)
                {
                    this.textBoxCategory.Text = treeItem.SelectedValue;
                    // The name and the id are stored together. Tag must stay in step with Text,
                    // because OkClick saves the id from Tag.
                    this.textBoxCategory.Tag = treeItem.SelectedId;
                }
            }
        }

        /// <summary>
        /// Creates and lays out the form controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(PanelForm));
            this.label1 = new Label();
            this.description = new TextBox();
            this.type = new ComboBox();
            this.label2 = new Label();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.flowLayoutPanel2 = new FlowLayoutPanel();
            this.buttonConnectionParameters = new Button();
            this.flowLayoutPanel3 = new FlowLayoutPanel();
            this.button2 = new Button();
            this.button1 = new Button();
            this.flowLayoutPanel4 = new FlowLayoutPanel();
            this.siteBtn = new Button();
            this.siteName = new TextBox();
            this.tagsContextMenuStrip = new ContextMenuStrip(this.components);
            this.addTagsToolStripMenuItem = new ToolStripMenuItem();
            this.removeTaToolStripMenuItem = new ToolStripMenuItem();
            this.flowLayoutPanel6 = new FlowLayoutPanel();
            this.label4 = new Label();
            this.location = new TextBox();
            this.flowLayoutPanel5 = new FlowLayoutPanel();
            this.groupBox1 = new GroupBox();
            this.notes = new TextBox();
            this.groupBox2 = new GroupBox();
            this.tagsList = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.helpProvider1 = new HelpProvider();
            this.flowLayoutPanelCategory = new FlowLayoutPanel();
            this.labelCategory = new Label();
            this.textBoxCategory = new TextBox();
            this.buttonCategory = new Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel3.SuspendLayout();
            this.flowLayoutPanel4.SuspendLayout();
            this.tagsContextMenuStrip.SuspendLayout();
            this.flowLayoutPanel6.SuspendLayout();
            this.flowLayoutPanel5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.errorProvider1).BeginInit();
            this.flowLayoutPanelCategory.SuspendLayout();
            this.SuspendLayout();

            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            // description
            resources.ApplyResources(this.description, "description");
            this.description.Name = "description";
            this.description.TextChanged += this.description_TextChanged;
            this.description.Validating += this.description_Validating;

            // type
            this.type.DropDownStyle = ComboBoxStyle.DropDownList;
            this.type.FormattingEnabled = true;
            resources.ApplyResources(this.type, "type");
            this.type.Name = "type";
            this.type.SelectedIndexChanged += this.type_SelectedIndexChanged;

            // label2
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";

            // flowLayoutPanel1
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Controls.Add(this.description);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";

            // flowLayoutPanel2
            this.flowLayoutPanel2.Controls.Add(this.label2);
            this.flowLayoutPanel2.Controls.Add(this.type);
            this.flowLayoutPanel2.Controls.Add(this.buttonConnectionParameters);
            resources.ApplyResources(this.flowLayoutPanel2, "flowLayoutPanel2");
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";

            // buttonConnectionParameters
            resources.ApplyResources(this.buttonConnectionParameters, "buttonConnectionParameters");
            this.buttonConnectionParameters.Name = "buttonConnectionParameters";
            this.buttonConnectionParameters.UseVisualStyleBackColor = true;
            this.buttonConnectionParameters.Click += this.buttonConnectionParameters_Click;

            // flowLayoutPanel3
            this.flowLayoutPanel3.Controls.Add(this.button2);
            this.flowLayoutPanel3.Controls.Add(this.button1);
            resources.ApplyResources(this.flowLayoutPanel3, "flowLayoutPanel3");
            this.flowLayoutPanel3.Name = "flowLayoutPanel3";
            this.helpProvider1.SetShowHelp(this.flowLayoutPanel3, (bool)resources.GetObject("flowLayoutPanel3.ShowHelp"));

            // button2
            this.button2.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += this.CancelClick;

            // button1
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += this.OkClick;

            // flowLayoutPanel4
            this.flowLayoutPanel4.Controls.Add(this.siteBtn);
            this.flowLayoutPanel4.Controls.Add(this.siteName);
            resources.ApplyResources(this.flowLayoutPanel4, "flowLayoutPanel4");
            this.flowLayoutPanel4.Name = "flowLayoutPanel4";

            // siteBtn
            resources.ApplyResources(this.siteBtn, "siteBtn");
            this.siteBtn.Name = "siteBtn";
            this.siteBtn.UseVisualStyleBackColor = true;
            this.siteBtn.Click += this.siteBtn_Click;

            // siteName
            resources.ApplyResources(this.siteName, "siteName");
            this.siteName.Name = "siteName";
            this.siteName.ReadOnly = true;

            // tagsContextMenuStrip
            resources.ApplyResources(this.tagsContextMenuStrip, "tagsContextMenuStrip");
            this.tagsContextMenuStrip.Items.AddRange(new ToolStripItem[] { this.addTagsToolStripMenuItem, this.removeTaToolStripMenuItem });
            this.tagsContextMenuStrip.Name = "tagsContextMenuStrip";
            this.tagsContextMenuStrip.Opening += this.TagsOpening;

            // addTagsToolStripMenuItem
            this.addTagsToolStripMenuItem.Name = "addTagsToolStripMenuItem";
            resources.ApplyResources(this.addTagsToolStripMenuItem, "addTagsToolStripMenuItem");
            this.addTagsToolStripMenuItem.Click += this.TagsAdd;

            // removeTaToolStripMenuItem
            this.removeTaToolStripMenuItem.Name = "removeTaToolStripMenuItem";
            resources.ApplyResources(this.removeTaToolStripMenuItem, "removeTaToolStripMenuItem");
            this.removeTaToolStripMenuItem.Click += this.TagsRemove;

            // flowLayoutPanel6
            this.flowLayoutPanel6.Controls.Add(this.label4);
            this.flowLayoutPanel6.Controls.Add(this.location);
            resources.ApplyResources(this.flowLayoutPanel6, "flowLayoutPanel6");
            this.flowLayoutPanel6.Name = "flowLayoutPanel6";

            // label4
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";

            // location
            resources.ApplyResources(this.location, "location");
            this.location.Name = "location";
            this.helpProvider1.SetShowHelp(this.location, (bool)resources.GetObject("location.ShowHelp"));
            this.location.TextChanged += this.location_TextChanged;

            // flowLayoutPanel5
            this.flowLayoutPanel5.Controls.Add(this.groupBox1);
            this.flowLayoutPanel5.Controls.Add(this.groupBox2);
            resources.ApplyResources(this.flowLayoutPanel5, "flowLayoutPanel5");
            this.flowLayoutPanel5.Name = "flowLayoutPanel5";

            // groupBox1
            this.groupBox1.Controls.Add(this.notes);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;

            // notes
            resources.ApplyResources(this.notes, "notes");
            this.notes.Name = "notes";
            this.notes.TextChanged += this.notes_TextChanged;

            // groupBox2
            this.groupBox2.Controls.Add(this.tagsList);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;

            // tagsList
            this.tagsList.Columns.AddRange(new ColumnHeader[] { this.columnHeader1 });
            this.tagsList.ContextMenuStrip = this.tagsContextMenuStrip;
            resources.ApplyResources(this.tagsList, "tagsList");
            this.tagsList.FullRowSelect = true;
            this.tagsList.HeaderStyle = ColumnHeaderStyle.None;
            this.tagsList.Name = "tagsList";
            this.tagsList.UseCompatibleStateImageBehavior = false;
            this.tagsList.View = View.Details;

            // columnHeader1
            resources.ApplyResources(this.columnHeader1, "columnHeader1");

            // errorProvider1
            this.errorProvider1.ContainerControl = this;

            // flowLayoutPanelCategory
            resources.ApplyResources(this.flowLayoutPanelCategory, "flowLayoutPanelCategory");
            this.flowLayoutPanelCategory.Controls.Add(this.labelCategory);
            this.flowLayoutPanelCategory.Controls.Add(this.textBoxCategory);
            this.flowLayoutPanelCategory.Controls.Add(this.buttonCategory);
            this.flowLayoutPanelCategory.Name = "flowLayoutPanelCategory";
            this.helpProvider1.SetShowHelp(this.flowLayoutPanelCategory, (bool)resources.GetObject("flowLayoutPanelCategory.ShowHelp"));

            // labelCategory
            resources.ApplyResources(this.labelCategory, "labelCategory");
            this.labelCategory.Name = "labelCategory";

            // textBoxCategory
            resources.ApplyResources(this.textBoxCategory, "textBoxCategory");
            this.textBoxCategory.Name = "textBoxCategory";
            this.textBoxCategory.ReadOnly = true;
            this.helpProvider1.SetShowHelp(this.textBoxCategory, (bool)resources.GetObject("textBoxCategory.ShowHelp"));

            // buttonCategory
            resources.ApplyResources(this.buttonCategory, "buttonCategory");
            this.buttonCategory.Name = "buttonCategory";
            this.helpProvider1.SetShowHelp(this.buttonCategory, (bool)resources.GetObject("buttonCategory.ShowHelp"));
            this.buttonCategory.UseVisualStyleBackColor = true;
            this.buttonCategory.Click += this.buttonCategory_Click;

            // PanelForm
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.flowLayoutPanel5);
            this.Controls.Add(this.flowLayoutPanelCategory);
            this.Controls.Add(this.flowLayoutPanel6);
            this.Controls.Add(this.flowLayoutPanel4);
            this.Controls.Add(this.flowLayoutPanel3);
            this.Controls.Add(this.flowLayoutPanel2);
            this.Controls.Add(this.flowLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.helpProvider1.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this, (HelpNavigator)resources.GetObject("$this.HelpNavigator"));
            this.Name = "PanelForm";
            this.helpProvider1.SetShowHelp(this, (bool)resources.GetObject("$this.ShowHelp"));
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += this.PanelForm_Load;
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.flowLayoutPanel3.ResumeLayout(false);
            this.flowLayoutPanel4.ResumeLayout(false);
            this.flowLayoutPanel4.PerformLayout();
            this.tagsContextMenuStrip.ResumeLayout(false);
            this.flowLayoutPanel6.ResumeLayout(false);
            this.flowLayoutPanel6.PerformLayout();
            this.flowLayoutPanel5.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.errorProvider1).EndInit();
            this.flowLayoutPanelCategory.ResumeLayout(false);
            this.flowLayoutPanelCategory.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
