/*
 * A WinForms user control that shows the live status of one panel's devices. It shows them in a
 * grid, with flag indicators, a controller clock and a live event log, and it turns menu and
 * context-menu choices into operation, report, reconnect and log events raised through its public
 * handler fields. IPluginControl.Show reads the panel's model and firmware from the database,
 * loads records and locations for each device type through LoadTypeNames, builds a Types set and
 * calls InitControl. InitControl fills the menus, toolbar, context menus and grid and then sets
 * hasBeenInitialized. ShowDevice redraws rows for the current device, range mode and filter.
 * Callbacks such as LogEvent and UpdateDeviceFlags may come from other threads and are marshalled
 * onto the UI thread through small request objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BraleNix.Config;
using BraleNix.Utilities;
using Newtonsoft.Json;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

namespace BraleNix.CommandControl
{
    public partial class CommandControlView : UserControl, IPanelStatusObserver, ICommandControl, IPluginControl, IDeviceViewHost
    {
        /// <summary>
        /// Stands for "no specific device". Panel-wide operations (reset code, set time, walk test,
        /// switch, setup code) and SendVisibleRecords pass it as the device. ShowDevice(NoneDevice)
        /// stores it as the current device, and unless a status device has Id -1 it then finds no
        /// data and leaves the grid untouched.
        /// </summary>
        public static ATSDevices NoneDevice = (ATSDevices)(-1);

        #region Private Fields

        // DataBase Connection Factory
        private readonly IUdDbConnectionFactory dbConnectionFactory;
        /// <summary>
        /// Used only through GetFailureLog; every catch block in this class writes there when LogOn
        /// is set and then shows the exception message in a message box.
        /// </summary>
        private readonly IUdFailureLog failureLog;
        /// <summary>
        /// Returned by GetTypeMaker for the setup-code dialogs and passed to the view router in the
        /// constructor.
        /// </summary>
        private readonly TypeMaker fullTypeMaker;
        /// <summary>
        /// Optional and may be null; it is stored and handed back unchanged by GetContext.
        /// </summary>
        private readonly IUdContext optionalContext;
        /// <summary>
        /// Called with permission codes to decide menu visibility and enabled state, which
        /// context-menu commands appear, and which value commands ValueSelectDialog may offer.
        /// </summary>
        private readonly Predicate<UdPermissionType> isAuthorized;
        /// <summary>
        /// Created in the constructor but configured only at the end of InitControl, which passes
        /// the handlers and record descriptions. UpdateTime later gives it a time converter, and
        /// UpdateDeviceControlView forwards view-change events to it.
        /// </summary>
        private readonly ControlViewRouter viewRouter;

        /// <summary>
        /// Slider menu item limited to 2..254. Its value is sent as a short for the annunciator
        /// timeout and for a Display ModeVerbose command.
        /// </summary>
        private readonly SyncedSliderMenu numericTextBoxMsTimeout = new SyncedSliderMenu(ConfigValues.aeq(), 2, 254);
        /// <summary>
        /// Slider menu item limited to 1..255, so its value always fits the byte it is cast to when
        /// a Door TimeOpen command is sent. It is added only to Door context menus.
        /// </summary>
        private readonly SyncedSliderMenu numericTextBoxHoursToLeaveDoorsOpen = new SyncedSliderMenu(ConfigValues.agv(), 1, 255);

        // Save all the column orders, so that when we change pages, we can restore the column order
        private Dictionary<string, List<ColumnOrder>> columnOrders;

        /// <summary>
        /// Holds (user name, password) after a successful ReadCredentials. The password-only login
        /// stores a null key. Reconnect serializes this pair to JSON, so before any login it sends
        /// a pair of nulls.
        /// </summary>
        private KeyValuePair<string, string> credentials = new KeyValuePair<string, string>(null, null);

        /// <summary>
        /// Offset added to the current UTC time to get the controller's clock. It stays zero until
        /// UpdateTime is called.
        /// </summary>
        private TimeSpan timeControllerDifference;
        private DateTimePicker datePicker;
        private readonly int deviceIdentifier;

        // Access the file location caches
        private XmlLocationParser locationParser;

        // Live Event Log Live Data Content
        private readonly BindingList<LiveEventLogItem> liveEventLogData;

        /// <summary>
        /// Index 0 is UnitCode, 1 is Range and 2 is All. SetModes selects index 0, so the combo
        /// first shows UnitCode even though InitControl sets currentRangeType to All.
        /// </summary>
        private ModeOption[] rangeList = new ModeOption[3];
        private CommandToolbar commandToolbar;
        /// <summary>
        /// Despite its name, this holds the Id of the first device that was added to the device
        /// combo, not a list position. It stays -1 when every device became a flag panel, and
        /// ShowDevice then finds no data.
        /// </summary>
        private int firstDeviceIndex = -1;

        // Live Event Log DataGrid Table View
        private readonly DataGridView liveEventLogTable;

        /// <summary>
        /// One context menu per device type in the combo. A value is null when CreateContextMenu
        /// found neither command nor filter rights, and the grid is then given a null menu.
        /// </summary>
        private Dictionary<ATSDevices, ContextMenuStrip> contextMenus = new Dictionary<ATSDevices, ContextMenuStrip>();
        private ControlDefinition controlDefinition;
        private ATSDevices currentDeviceType;
        private RangeType currentRangeType;
        /// <summary>
        /// Created lazily by CreateGrid the first time InitControl runs and reused on later calls.
        /// </summary>
        private IStatusControl grid;

        // Data for all the Devices
        private List<StatusDeviceData> statusDeviceDataList;
        private DateTimePicker timePicker;

        private AtsTimeZoneInfo timeZoneInfo;

        private Types types;

        private CheckBox useUTC;

        /// <summary>
        /// When true, GetDeviceLocations returns null for device types 0 and 26, so those devices
        /// get no location list.
        /// </summary>
        private bool hasControllerClass;
        /// <summary>
        /// Operation code sent by the annunciator reset menu. It is 2 by default and becomes 5 in
        /// InitControl when a particular diagnostics item is present.
        /// </summary>
        private ControlStatus resetStatus = (ControlStatus)2;
        private ColumnFilter columnFilter;
        /// <summary>
        /// Built from the device with Id 14 in InitControl and handed to the view router.
        /// </summary>
        private ICollection<KeyValuePair<short, string>> recordDescriptions;

        /// <summary>
        /// Set only when InitControl completes. UpdateView and the mode combo handler return early
        /// before then, because setting SelectedIndex while filling the toolbar raises their events
        /// while the data is only half built.
        /// </summary>
        private bool hasBeenInitialized;

        #endregion Private Fields

        #region Designer Fields

        private IContainer components;
        private SplitContainer splitContainerMain;
        private SplitContainer splitContainer1;
        private Panel panelGrid;
        private Panel panelSearch;
        private ToolStrip toolStripSearch;
        private ToolStripLabel toolStripLabelDevice;
        private Label labelControllerTime;
        private TextBox textBoxControllerTime;
        private ToolStripComboBox toolStripComboDevice;
        private MenuStrip menuStrip;
        private ToolStripMenuItem mnuPanel;
        private ToolStripMenuItem mnuLogin;
        private ToolStripMenuItem mnuResetCode;
        private Panel panelControllerTime;
        private Panel panelFlags;
        private ContextMenuStrip contextMenuStripGrid;
        private ToolStripMenuItem toolStripMenuItemGrid;
        private ToolStripMenuItem mnuSetTime;
        private ToolStripComboBox toolStripComboPanel;
        private ToolStripLabel toolStripLabelStart;
        private ToolStripTextBox toolStripTextBoxStart;
        private ToolStripLabel toolStripLabelEnd;
        private ToolStripTextBox toolStripTextBoxEnd;
        private ToolStripButton toolStripButtonApply;
        private ToolStripMenuItem mnuFilter;
        private ContextMenuStrip liveEventLogContextMenuStrip;
        private ToolStripMenuItem mnuClearLiveEventLog;
        /// <summary>
        /// Ticks every 1000 ms once InitControl enables it, updating the controller clock and the
        /// date/time pickers.
        /// </summary>
        private System.Windows.Forms.Timer liveEventLogTimer;
        private ToolStripTextBox tsTextBoxPassword;
        private ToolStripMenuItem mnuLoginOk;
        private ToolStripTextBox tsTextBoxResetCode;
        private ToolStripTextBox tsTextBoxEngineerResetCode;
        private ToolStripMenuItem mnuSendResetCode;
        private FlowLayoutPanel panelMenus;
        private SplitContainer splitContainer2;
        private ToolStripMenuItem mnuRecordCommand;
        private StatusStrip toolStripStatus;
        private ContextMenuStrip contextMenuStrip1;
        private HelpProvider helpProvider;
        private ToolStripMenuItem mnuOperations;
        private ToolStripMenuItem mnuDeviceCommand;
        private ToolStripMenuItem resetToolmenu;
        private ToolStripMenuItem mnuSetTimeApply;
        private ToolStripMenuItem mnuReport;
        private ToolStripMenuItem reconnectToolMenu;
        private ToolStripMenuItem useCommonPoolPanel;
        private ToolStripMenuItem mnuPoolCommand1;
        private ToolStripMenuItem mnuPoolCommand2;
        private ToolStripMenuItem mnuWalkTest;
        private ToolStripMenuItem mnuWalkTestMode1;
        private ToolStripMenuItem mnuWalkTestMode2;
        private ToolStripMenuItem mnuWalkTestMode3;
        private ToolStripMenuItem toolStripMenuCommandWalkMode;
        private ToolStripMenuItem mnuAnnunciatorTimeout;
        private ToolStripMenuItem mnuAnnunciatorStop;
        private ToolStripMenuItem connectMenu;
        private ToolStripMenuItem mnuSelectValue;
        private ToolStripMenuItem setupCodeToolMenu;
        private ToolStripMenuItem mnuSetupCodeChange;
        private ToolStripMenuItem mnuSetupCodeEnter;
        private ToolStripMenuItem mnuSwitch;
        private ToolStripMenuItem mnuSwitchOn;
        private ToolStripMenuItem mnuSwitchOff;
        private ToolStripMenuItem mnuAnnunciatorReset;
        private ToolStripMenuItem userDefinedTypesToolMenu;
        private ToolStripMenuItem mnuCopyLocalDB;
        private ToolStripTextBox tsTextBoxUserName;
        private ToolStripTextBox tsTextBoxPassword2;

        #endregion Designer Fields

        #region Public Fields

        /// <summary>
        /// Public delegate fields rather than events. Every raise in this class first checks for
        /// null, so an unassigned handler just skips that action.
        /// </summary>
        public EventHandler<EventUdDeviceLog> DeviceLogHandler;
        public EventHandler<EventUdDeviceReportParameters> DevicesReportHandler;
        public EventHandler<EventUdDeviceEngineerResetParameters> GetEngineerResetCodeHandler;
        public Action<string> LogUserName;
        public EventHandler<EventUdDevicePerformOperationParameters> PerformOperationHandler;
        public EventHandler<EventUdReconnectCommandParameters> ReconnectCommandAndControlHandler;
        /// <summary>
        /// Asked for a reset code for the device id when the reset-code menu opens. A returned 0 is
        /// treated as "no code" and disables the submenu items.
        /// </summary>
        public RequestDeviceResetCodeDelegate RequestResetCodeAction;
        public EventHandler<EventUdDeviceFlagsChangedParameters> UpdateSelectedFlagsHandler;

        #endregion Public Fields

        /// <summary>
        /// Win32 SendMessage with a Unicode string parameter. The HandleCreated handlers use it to
        /// send message 5377 with each login box's tooltip text.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, [MarshalAs(UnmanagedType.LPWStr)] string lParam);

        #region Public Constructors

        /// <summary>
        /// The order matters. InitializeComponent must run before any designer field is touched,
        /// InitTimePicker inserts into mnuSetTime, and the live log grid is added to
        /// splitContainer2.Panel2 (the status grid goes into Panel1 later). The HandleCreated
        /// subscriptions are there because SendMessage needs a window handle, which exists only
        /// once the text box has been created.
        /// </summary>
        public CommandControlView(IUdFailureLog failureLog, TypeMaker fullTypeMaker, IUdDbConnectionFactory dbConnectionFactory, int deviceIdentifier, Predicate<UdPermissionType> isAuthorized, IUdContext optionalContext)
        {
            // Save the log and the type maker
            this.failureLog = failureLog;
            this.fullTypeMaker = fullTypeMaker;
            this.viewRouter = new ControlViewRouter(failureLog, fullTypeMaker);

            // Save the database connection
            this.dbConnectionFactory = dbConnectionFactory;

            // Save the device identifier
            this.deviceIdentifier = deviceIdentifier;
            this.isAuthorized = isAuthorized;
            this.optionalContext = optionalContext;

            // Initialize all the components
            this.InitializeComponent();

            // Use system password char for the password field
            this.tsTextBoxPassword.TextBox.UseSystemPasswordChar = true;
            this.tsTextBoxPassword2.TextBox.UseSystemPasswordChar = true;

            // Create a DateTimePicker Control
            this.InitTimePicker();

            // Adds the 2..254 slider under the walk-mode submenu. The same instance's value is
            // read for annunciator timeouts and for Display ModeVerbose arguments.
            this.toolStripMenuCommandWalkMode.DropDownItems.Add((ToolStripItem)this.numericTextBoxMsTimeout.CreateMenuItem());

            // Create the column orders
            this.columnOrders = new Dictionary<string, List<ColumnOrder>>();

            // Create the live event log
            this.liveEventLogData = new BindingList<LiveEventLogItem>();
            // The live log grid is read-only with full-row selection and is bound to
            // liveEventLogData, so adding or removing items in that list updates the table.
            this.liveEventLogTable = CreateLiveLogGrid(this.liveEventLogContextMenuStrip, this.liveEventLogData);
            this.splitContainer2.Panel2.Controls.Add(this.liveEventLogTable);

            // Each login box gets its tooltip text sent once its native handle exists.
            this.tsTextBoxPassword.TextBox.HandleCreated += TsTextBoxPassword_TextBox_HandleCreated;
            this.tsTextBoxUserName.TextBox.HandleCreated += TsTextBoxUserName_HandleCreated;
            this.tsTextBoxPassword2.TextBox.HandleCreated += TsTextBoxPassword2_HandleCreated;
        }

        #endregion Public Constructors

        #region Public Events

        /// <summary>
        /// Raised by OnCommandControlViewActivated with this as the sender and null event args.
        /// </summary>
        public event EventHandler CDCCommandControlViewActivated;

        #endregion Public Events

        #region Public Methods

        /// <summary>
        /// Prepares the whole view for one panel and returns false after logging and a message box
        /// if any step throws. In that case hasBeenInitialized keeps its earlier value. Menu
        /// visibility comes from permissions and from diagnosticsItems, which is the list of
        /// features the control definition enables. Then the grid, toolbar, device combo, flag
        /// panels and context menus are rebuilt, saved column orders are loaded from a file, the
        /// timer starts, and the view router is initialized last.
        /// </summary>
        public bool InitControl(List<StatusDeviceData> statusDeviceDataList, Types types, ICollection<string> diagnosticsItems)
        {
            try
            {
                this.mnuPanel.Visible = this.isAuthorized.Invoke((UdPermissionType)1001);
                this.mnuOperations.Visible = this.isAuthorized.Invoke((UdPermissionType)1007);
                this.mnuFilter.Visible = this.isAuthorized.Invoke((UdPermissionType)1010);
                this.resetToolmenu.Visible = diagnosticsItems.Contains(ResourceStrings.aze(366778707));
                this.connectMenu.Visible = diagnosticsItems.Contains(ResourceStrings.aze(366778690));
                this.connectMenu.Enabled = this.isAuthorized.Invoke((UdPermissionType)2015);
                this.mnuCopyLocalDB.Visible = diagnosticsItems.Contains(ResourceStrings.aze(366778660));
                this.useCommonPoolPanel.Visible = diagnosticsItems.Contains(ResourceStrings.aze(366777300));
                this.mnuWalkTest.Visible = diagnosticsItems.Contains(ResourceStrings.aze(366778643));
                this.reconnectToolMenu.Visible = diagnosticsItems.Contains(ResourceStrings.aze(366779135));
                // Only one login style is kept enabled: either the user name and second password
                // pair, or the single password box. ReadCredentials checks the Enabled flags to
                // decide which one to read.
                if (diagnosticsItems.Contains(ResourceStrings.aze(366779101)))
                {
                    this.tsTextBoxPassword.Visible = false;
                    this.tsTextBoxPassword.Enabled = false;
                }
                else
                {
                    this.tsTextBoxUserName.Visible = false;
                    this.tsTextBoxUserName.Enabled = false;
                    this.tsTextBoxPassword2.Visible = false;
                    this.tsTextBoxPassword2.Enabled = false;
                }
                this.setupCodeToolMenu.Visible = diagnosticsItems.Contains(ResourceStrings.aze(366779080)) && this.isAuthorized.Invoke((UdPermissionType)1008);
                // A specific diagnostics item switches the annunciator reset operation code from 2
                // to 5.
                this.resetStatus = (ControlStatus)(diagnosticsItems.Contains(ResourceStrings.aze(366779067)) ? 5 : 2);
                this.userDefinedTypesToolMenu.Visible = diagnosticsItems.Contains(ResourceStrings.aze(366779038));
                // The final visibility of the copy-local-database item comes from
                // LocalDBAvailable, which replaces the value set from diagnosticsItems a few lines
                // earlier.
                this.mnuCopyLocalDB.Visible = this.LocalDBAvailable(this.deviceIdentifier);

                this.columnFilter = ColumnFilterFactory.Create(diagnosticsItems);

                this.types = types;
                // Cleared here and possibly replaced below by the orders saved on disk.
                this.columnOrders.Clear();

                this.statusDeviceDataList = statusDeviceDataList;

                this.ClearLiveEventLog();

                // The grid is created only on the first call, and later calls reuse it with a
                // fresh set of columns from ShowDevice.
                if (this.grid == null)
                {
                    this.CreateGrid(null);
                }

                // Get the three images to show history/trouble/live event log
                var repairImage = ImageLoader.LoadImage(GetType(), ResourceStrings.aze(366775299));
                var troubleImage = ImageLoader.LoadImage(GetType(), ResourceStrings.aze(366775783));
                var insertImage = ImageLoader.LoadImage(GetType(), ResourceStrings.aze(366775749));

                // Three images loaded from embedded resources are handed to the grid in a fixed
                // order.
                this.grid.SetStatusImages(repairImage, troubleImage, insertImage);

                // Create the toolstrip control
                if (this.commandToolbar == null)
                {
                    this.commandToolbar = new CommandToolbar(this.toolStripSearch);
                }

                // Device types Annunciator, TwoTextAnnunciator and Controller become flag panels
                // with a label and indicators. Every other device gets a combo entry and a context
                // menu. For example, [Controller, Door, Display] gives one flag panel, a combo
                // with Door and Display, and firstDeviceIndex set to Door's Id.
                var deviceList = new List<DeviceChoice>();
                this.firstDeviceIndex = -1;
                DeviceFilterDialog.ShowAllRecords(statusDeviceDataList);

                // Starts as the user's Personal folder path and is later formatted into the full
                // path of the column order file.
                var programData = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                this.panelMenus.Controls.Clear();
                this.contextMenus.Clear();
                for (var i = 0; i < statusDeviceDataList.Count; ++i)
                {
                    if (statusDeviceDataList[i].Id == (int)ATSDevices.Annunciator)
                    {
                        this.AddLabelAndCheckboxes(statusDeviceDataList[i], CultureResources.GetString(ResourceStrings.aze(366775727)));
                        continue;
                    }

                    if (statusDeviceDataList[i].Id == (int)ATSDevices.TwoTextAnnunciator)
                    {
                        this.AddLabelAndCheckboxes(statusDeviceDataList[i], CultureResources.GetString(ResourceStrings.aze(366775705)));
                        continue;
                    }

                    if (statusDeviceDataList[i].Id == (int)ATSDevices.Controller)
                    {
                        this.AddLabelAndCheckboxes(statusDeviceDataList[i], CultureResources.GetString(ResourceStrings.aze(366775690)));
                        continue;
                    }

                    // Add a device to the device list
                    deviceList.Add(new DeviceChoice(statusDeviceDataList[i].Id, statusDeviceDataList[i].Name));

                    // Create a context menu
                    var menu = this.CreateContextMenu((ATSDevices)statusDeviceDataList[i].Id, statusDeviceDataList[i].CommandList);
                    // Dictionary.Add throws on a duplicate device Id, and the outer catch then
                    // makes InitControl return false.
                    this.contextMenus.Add((ATSDevices)statusDeviceDataList[i].Id, menu);
                    if (this.firstDeviceIndex == -1)
                    {
                        this.firstDeviceIndex = statusDeviceDataList[i].Id;
                    }
                }
                // Selecting index 0 raises the device combo's SelectedIndexChanged. This sets
                // currentDeviceType, but UpdateView returns early on the first call because
                // hasBeenInitialized is still false. An empty device list makes SelectedIndex = 0
                // throw, which the outer catch handles.
                this.commandToolbar.SetDevices(deviceList);

                this.rangeList[2] = new ModeOption(RangeType.All, CultureResources.GetString(ResourceStrings.aze(366775647)));
                this.rangeList[1] = new ModeOption(RangeType.Range, CultureResources.GetString(ResourceStrings.aze(366775626)));
                this.rangeList[0] = new ModeOption(RangeType.UnitCode, CultureResources.GetString(ResourceStrings.aze(366775606)));

                this.commandToolbar.SetModes(this.rangeList);

                // The stored mode is All, so the first ShowDevice lists every record whatever the
                // mode combo shows.
                this.currentRangeType = RangeType.All;

                this.commandToolbar.SetStartValue(null);
                this.commandToolbar.SetEndValue(null);
                // Uses the first entry of the full list, which may be a flag device. An empty list
                // throws here.
                this.UpdateLocationList(statusDeviceDataList[0]);
                this.commandToolbar.SetRangeEnabled(false);

                // Shows the first combo device with no filter. When firstDeviceIndex is -1,
                // ShowDevice finds no data and leaves the grid without rows.
                this.ShowDevice((ATSDevices)this.firstDeviceIndex, this.currentRangeType, null);

                // Get the column orders stored for the views
                programData = string.Format(ResourceStrings.aze(366775580), programData, ResourceStrings.aze(366775570));
                // A missing file or an object of another type gives null, which leaves the empty
                // dictionary cleared above.
                var historyObject = Serializer.DeserializeData(programData) as Dictionary<string, List<ColumnOrder>>;
                if (historyObject != null)
                {
                    this.columnOrders = historyObject;
                }

                // Restores column order only when a non-empty list is stored under the device
                // type's enum name.
                if (this.columnOrders.ContainsKey(this.currentDeviceType.ToString()) && this.columnOrders[this.currentDeviceType.ToString()].Count > 0)
                {
                    this.grid.SetColumnsOrderList(this.columnOrders[this.currentDeviceType.ToString()]);
                }

                this.grid.SetContextMenu(this.contextMenus[this.currentDeviceType]);
                // Ticks start only here, after types is assigned, so UpdateControllerTime always
                // sees a non-null types.
                this.liveEventLogTimer.Enabled = true;
                // A static field, so every LiveEventLogItem in the process uses the Types from the
                // most recent InitControl.
                LiveEventLogItem.Types = types;

                // Needs a device with Id 14 that has both a record list and a location list.
                // Without one, GetRecordDescriptions throws and InitControl returns false.
                this.recordDescriptions = GetRecordDescriptions(statusDeviceDataList);
                // The delegate values held at this moment are passed on. Handlers assigned to the
                // public fields later do not reach the router unless InitControl runs again.
                this.viewRouter.Initialize(this.DeviceLogHandler, this.PerformOperationHandler, this.recordDescriptions);

                this.hasBeenInitialized = true;
            }
            catch (Exception ex)
            {
                // Log the failure
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(ResourceStrings.aze(366776059), statusDeviceDataList, types, diagnosticsItems, ex));
                }
                MessageBox.Show(ex.Message);
                return false;
            }
            // All done
            return true;
        }

        /// <summary>
        /// Loads the status device list for a panel without showing it. It builds a temporary view
        /// with StaticCache permissions and no context, loads the control definition for the
        /// panel's model and firmware, and fills each device's records and locations through that
        /// view's instance methods. It throws NotSupportedException when the firmware has no
        /// control definition. The view is disposed on return.
        /// </summary>
        internal static List<StatusDeviceData> LoadDeviceStatusList(IUdFailureLog failureLog, TypeMaker fullTypeMaker, int deviceId, IUdDbConnectionFactory dbConnectionFactory)
        {
            using (var view = new CommandControlView(failureLog, fullTypeMaker, dbConnectionFactory, deviceId, new Predicate<UdPermissionType>(StaticCache.Instance.AllowPermission), null))
            {
                DeviceItemData deviceItemData;
                using (var conn = dbConnectionFactory.CreateConnection())
                {
                    using (var ec = conn.CreateCommand())
                    {
                        deviceItemData = PanelModelData.GetPanelData(ec, deviceId);
                    }
                }

                var localDBCommandsString = PanelModelData.ValueOf((PanelModel)deviceItemData.Model).GetControlDefinition(deviceItemData.FwVersion);
                if (localDBCommandsString == null)
                {
                    throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, ResourceStrings.aze(366773146), deviceItemData.FwVersion));
                }

                var panelModelData = PanelModelData.ValueOf((PanelModel)deviceItemData.Model);
                var localContext = panelModelData.GetLoaderContext(deviceItemData.FwVersion, null);

                // Setting private fields of the temporary view is allowed because this is a static
                // member of the same class. It lets LoadTypeNames run with the right location
                // parser and controller-class flag.
                view.controlDefinition = new ControlDefinition(localContext, localDBCommandsString);
                var connector = new DeviceConfigLoader(panelModelData.GetEntitiesDefinition(deviceItemData.FwVersion), localContext, ResourceStrings.aze(366773066));
                view.hasControllerClass = localContext.IsClassDefined(ResourceStrings.aze(366773032));
                view.locationParser = panelModelData.GetLocationDevice(deviceItemData.FwVersion);
                view.LoadTypeNames(view.controlDefinition.GetStatusDevices(), connector);

                return view.controlDefinition.GetStatusDevices();
            }
        }

        internal IUdContext GetContext()
        {
            return this.optionalContext;
        }

        /// <summary>
        /// Builds the live log grid: read-only, full-row selection, columns can be reordered by the
        /// user but rows cannot be added, deleted or resized. It is bound directly to the given
        /// BindingList and uses the given context menu.
        /// </summary>
        internal static DataGridView CreateLiveLogGrid(ContextMenuStrip contextMenu, BindingList<LiveEventLogItem> liveEventLogData)
        {
            return new DataGridView
            {
                AllowUserToAddRows = false,
                ReadOnly = true,
                AllowUserToDeleteRows = false,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing,
                ColumnHeadersHeight = 50,
                ContextMenuStrip = contextMenu,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                Dock = DockStyle.Fill,
                AllowUserToResizeRows = false,
                AllowUserToOrderColumns = true,
                DataSource = liveEventLogData
            };
        }

        /// <summary>
        /// Interface member with no action here.
        /// </summary>
        public void Cancelled(Exception reason)
        {
        }

        /// <summary>
        /// Formats message with args using string.Format and raises DeviceLogHandler with severity
        /// 0 and this device's identifier. Nothing happens when no handler is set.
        /// </summary>
        public void Log(string message, params object[] args)
        {
            if (this.DeviceLogHandler != null)
            {
                this.DeviceLogHandler.Invoke(this, new EventUdDeviceLog(this.deviceIdentifier, (UdLogSeverity)0, 12649216, string.Format(message, args)));
            }
        }

        /// <summary>
        /// May be called from any thread. The event fields are packed into a LiveLogRequest whose
        /// AddToLog runs on the UI thread. Control.Invoke blocks the caller until it finishes.
        /// Exceptions are logged and shown, and the method returns true in every case.
        /// </summary>
        public bool LogEvent(DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details)
        {
            var request = new LiveLogRequest();
            request.owner = this;
            request.timeStamp = timeStamp;
            request.uniqueId = uniqueId;
            request.category = category;
            request.eventId = eventId;
            request.eventSource = eventSource;
            request.sourceId = sourceId;
            request.eventText = eventText;
            request.area = area;
            request.details = details;
            try
            {
                var invoker = new MethodInvoker(request.AddToLog);
                if (this.InvokeRequired)
                {
                    this.Invoke(invoker);
                }
                else
                {
                    invoker.Invoke();
                }
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(ResourceStrings.aze(366779275), request.timeStamp, request.uniqueId, request.category, request.eventId, request.eventSource, request.sourceId, request.eventText, request.area, request.details, ex));
                }
                MessageBox.Show(ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Interface member with no action here.
        /// </summary>
        public void UpdateAlarms(PanelStatusEvent[] pendingAlarms)
        {
        }

        public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters args)
        {
            this.UpdateDeviceFlags(args.DeviceType, args.DeviceIndex, args.DeviceFlags);
        }

        /// <summary>
        /// Same UI-thread marshalling as LogEvent: a FlagsRequest captures the device type, index
        /// and flag dictionary, and its Apply runs synchronously on the UI thread through Invoke
        /// when called from another thread.
        /// </summary>
        public void UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags)
        {
            var request = new FlagsRequest();
            request.deviceType = deviceType;
            request.owner = this;
            request.deviceFlags = deviceFlags;
            request.deviceIndex = deviceIndex;
            try
            {
                var invoker = new MethodInvoker(request.Apply);
                if (this.InvokeRequired)
                {
                    this.Invoke(invoker);
                }
                else
                {
                    invoker.Invoke();
                }
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(ResourceStrings.aze(366775401), request.deviceType, request.deviceIndex, request.deviceFlags, ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        public void UpdateLiveLog(object sender, EventUdDeviceLiveLogChangedParameters args)
        {
            this.LogEvent(args.TimeStamp, args.UniqueId, args.Category, args.EventId, args.EventSource, args.SourceId, args.EventSrcName, args.Area, args.Details);
        }

        /// <summary>
        /// Any exception from the overload below is ignored, including the one thrown when types is
        /// still null because InitControl has not run.
        /// </summary>
        public void UpdateTime(object sender, EventUdDeviceTimeChangedParameters args)
        {
            try
            {
                this.UpdateTime(args.TimeSpan, args.StartMonth, args.StartWeek, args.EndMonth, args.EndWeek, args.Utc);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces the time zone from the daylight-saving rule fields, makes it the Types time
        /// zone used by the live log and the controller clock, stores the clock offset, and gives
        /// the router a converter bound to the new zone. It needs types to be non-null.
        /// </summary>
        public void UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc)
        {
            this.timeZoneInfo = new AtsTimeZoneInfo(utc, startMonth, startWeek, endMonth, endWeek);
            this.types.AtsTimeZone = this.timeZoneInfo;
            this.timeControllerDifference = timeSpan;
            this.viewRouter.SetTimeConverter(new Func<DateTime, DateTime>(this.timeZoneInfo.ConvertToLocal));
        }

        /// <summary>
        /// Same as Log but with severity 2 and the exception message as text.
        /// </summary>
        public void Warn(Exception ex)
        {
            this.DeviceLogHandler?.Invoke(this, new EventUdDeviceLog(this.deviceIdentifier, (UdLogSeverity)2, 12649216, ex.Message));
        }

        public void Restarted()
        {
        }

        /// <summary>
        /// Empties the live log and asks for the current device's flags again on a thread-pool
        /// thread.
        /// </summary>
        public void Start()
        {
            this.ClearLiveEventLog();
            this.RequestDeviceFlags(this.currentDeviceType);
        }

        public void UpdateDeviceControlView(object sender, EventUdDeviceControlViewChangedParameters args)
        {
            this.viewRouter.HandleViewChanged(this, args);
        }

        /// <summary>
        /// Plugin entry point. It fills this control, reads the panel's model and firmware, builds
        /// the control definition, loader and location parser, and loads each device's records. It
        /// then builds Types from the firmware's type maker with fixed initial time-zone arguments,
        /// which UpdateTime later replaces, and calls InitControl. The bool result of InitControl
        /// is not checked, and this control is returned either way.
        /// </summary>
        Control IPluginControl.Show(int deviceId, string deviceName)
        {
            this.Dock = DockStyle.Fill;
            DeviceItemData deviceItemData;
            using (var conn = this.dbConnectionFactory.CreateConnection())
            {
                using (var ec = conn.CreateCommand())
                {
                    deviceItemData = PanelModelData.GetPanelData(ec, deviceId);
                }
            }

            var controlDefinitionText = PanelModelData.ValueOf((PanelModel)deviceItemData.Model).GetControlDefinition(deviceItemData.FwVersion);
            if (controlDefinitionText == null)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, ResourceStrings.aze(366773146), deviceItemData.FwVersion));
            }

            var panelModelData = PanelModelData.ValueOf((PanelModel)deviceItemData.Model);
            var loaderContext = panelModelData.GetLoaderContext(deviceItemData.FwVersion, null);
            this.controlDefinition = new ControlDefinition(loaderContext, controlDefinitionText);

            var loader = new DeviceConfigLoader(panelModelData.GetEntitiesDefinition(deviceItemData.FwVersion), loaderContext, ResourceStrings.aze(366773066));
            this.hasControllerClass = loaderContext.IsClassDefined(ResourceStrings.aze(366773032));
            this.locationParser = panelModelData.GetLocationDevice(deviceItemData.FwVersion);
            this.LoadTypeNames(this.controlDefinition.GetStatusDevices(), loader);

            var typeMaker = panelModelData.GetTypeMaker(this.GetFailureLog(), deviceItemData.FwVersion, null);
            var panelTypes = new Types();
            panelTypes.AtsTimeZone = new AtsTimeZoneInfo(1, 3, 4, 9, 4);
            panelTypes.EventTypeEnum = typeMaker.GetDefType(ResourceStrings.aze(366773027));
            panelTypes.EventSourceEnum = typeMaker.GetDefType(ResourceStrings.aze(366773011));
            panelTypes.EventCategoryEnum = typeMaker.GetDefType(ResourceStrings.aze(366775548));
            panelTypes.EventDetailEnum = typeMaker.GetDefType(ResourceStrings.aze(366775527));
            panelTypes.EventDetailTypes = new EventDetailsEnumTypes(typeMaker);
            this.InitControl(this.controlDefinition.GetStatusDevices(), panelTypes, this.controlDefinition.GetDiagnosticsItems());
            return this;
        }

        /// <summary>
        /// Passes null data when no status device matches the requested type.
        /// </summary>
        DeviceModel IDeviceViewHost.GetDeviceModel(ATSDevices device)
        {
            return new DeviceStatusModel(device, this.FindStatusDevice(device));
        }

        ColumnFilter IDeviceViewHost.GetColumnFilter()
        {
            return this.columnFilter;
        }

        #endregion Public Methods

        #region Private Methods

        private IUdFailureLog GetFailureLog()
        {
            return this.failureLog;
        }

        private TypeMaker GetTypeMaker()
        {
            return this.fullTypeMaker;
        }

        /// <summary>
        /// Only Display and Door commands get extra arguments, and every other device gets an empty
        /// array. For example, Door with TimeOpen and the hours slider at 8 gives [(byte)8];
        /// Display with any action other than ModeVerbose gives [].
        /// </summary>
        private object[] GetOperationArguments(ATSDevices device, int operationArgument)
        {
            var arguments = new List<object>();
            switch (device)
            {
                case ATSDevices.Display:
                    this.BuildDisplayOperationArgumentsTo(arguments, (DeviceControlAction)operationArgument);
                    break;
                case ATSDevices.Door:
                    this.BuildDoorOperationArgumentsTo(arguments, (DoorCommand)operationArgument);
                    break;
            }
            return arguments.ToArray();
        }

        private void BuildDisplayOperationArgumentsTo(IList<object> result, DeviceControlAction operationArgument)
        {
            if (operationArgument == DeviceControlAction.ModeVerbose)
            {
                result.Add((short)this.numericTextBoxMsTimeout.GetValue());
            }
        }

        private void BuildDoorOperationArgumentsTo(IList<object> result, DoorCommand operationArgument)
        {
            if (operationArgument == DoorCommand.TimeOpen)
            {
                result.Add((byte)this.numericTextBoxHoursToLeaveDoorsOpen.GetValue());
            }
        }

        /// <summary>
        /// True when the generated SELECT for this device id returns at least one row. The query is
        /// opened and disposed on a fresh connection each call.
        /// </summary>
        private bool LocalDBAvailable(int deviceId)
        {
            string sql = SqlCommandBuilder.BuildSelectSQLCommand(ResourceStrings.aze(366775200), ResourceStrings.aze(366775189), string.Format(ResourceStrings.aze(366775159), deviceId), ResourceStrings.aze(366775102));
            List<object[]> rows = null;
            using (var conn = this.dbConnectionFactory.CreateConnection())
            {
                using (var ec = conn.CreateCommand())
                {
                    rows = DBMgr.GetArray(ec, sql);
                }
            }
            return rows.Count > 0;
        }

        /// <summary>
        /// Adds a caption followed by one FlagMenuItem per status of the device. The Tag holds the
        /// status Id, and UpdateFlags later matches it against flag dictionary keys by its string
        /// form.
        /// </summary>
        private void AddLabelAndCheckboxes(StatusDeviceData device, string text)
        {
            var label = new Label();
            label.Text = text;
            label.AutoSize = true;
            this.panelMenus.Controls.Add(label);
            foreach (StatusData status in device.DeviceStatusList)
            {
                var item = new FlagMenuItem();
                item.Text = status.Name;
                item.Tag = status.Id;
                this.panelMenus.Controls.Add(item);
            }
        }

        /// <summary>
        /// Only a null result counts as no selection, so an empty array from the grid is treated as
        /// a selection.
        /// </summary>
        private bool HasSelectedRows()
        {
            return this.grid.GetSelectedRows() != null;
        }

        /// <summary>
        /// Returns null when the user can neither run commands (a permission plus a non-empty
        /// command list) nor filter. Otherwise the order is: commands, separator, the hours slider
        /// for Door, then the filter item. For example, a Door with commands and both rights gives
        /// [cmd..., separator, slider, filter]. Each command item's Tag is its IdName, and the
        /// strip's Tag is the device, which DeviceCommand_Click reads back through item.Owner.
        /// </summary>
        private ContextMenuStrip CreateContextMenu(ATSDevices device, IList<IdName> commands)
        {
            bool hasCommands = this.isAuthorized.Invoke((UdPermissionType)1001) && commands != null && commands.Count > 0;
            bool canFilter = this.isAuthorized.Invoke((UdPermissionType)1010);
            if (!hasCommands && !canFilter)
            {
                return null;
            }

            var menu = new ContextMenuStrip();
            menu.Tag = device;
            menu.Opening += this.ContextMenu_Opening;
            if (hasCommands)
            {
                foreach (IdName command in commands)
                {
                    ToolStripItem item = menu.Items.Add(command.Name, null, this.DeviceCommand_Click);
                    item.Owner.Tag = device;
                    item.Tag = command;
                }
            }
            if (hasCommands)
            {
                if (canFilter || device == ATSDevices.Door)
                {
                    menu.Items.Add(new ToolStripSeparator());
                }
            }
            if (hasCommands && device == ATSDevices.Door)
            {
                menu.Items.Add((ToolStripItem)this.numericTextBoxHoursToLeaveDoorsOpen.CreateMenuItem());
            }
            if (canFilter)
            {
                menu.Items.Add(CultureResources.GetString(ResourceStrings.aze(366775959)), null, this.FilterMenuItem_Click);
            }
            return menu;
        }

        /// <summary>
        /// Picks the location parser section for device types 0, 14, 25 and 26, and returns null
        /// for other types and, when a controller class exists, for 0 and 26. Kinds 0 and 1 become
        /// one entry each with device number 0. Kinds 2 and 3 expand into one entry per numbered
        /// unit through a database query. Two entries with the same display name make
        /// Dictionary.Add throw.
        /// </summary>
        private IDictionary<string, DeviceLocation> GetDeviceLocations(ATSDevices device, int deviceId, bool includeAll)
        {
            DeviceLocation[] locations = null;
            switch (device)
            {
                case (ATSDevices)0:
                    if (this.hasControllerClass)
                    {
                        return null;
                    }
                    locations = this.locationParser.Get(ResourceStrings.aze(366773417));
                    break;
                case (ATSDevices)14:
                    locations = this.locationParser.Get(ResourceStrings.aze(366778213));
                    break;
                case (ATSDevices)25:
                    locations = this.locationParser.Get(ResourceStrings.aze(366778200));
                    break;
                case (ATSDevices)26:
                    if (this.hasControllerClass)
                    {
                        return null;
                    }
                    locations = this.locationParser.Get(ResourceStrings.aze(366778194));
                    break;
                default:
                    return null;
            }

            var result = new Dictionary<string, DeviceLocation>();
            // The device id is formatted into the WHERE clause shared by both per-unit queries.
            string filter = string.Format(ResourceStrings.aze(366778177), deviceId.ToString());
            foreach (DeviceLocation location in locations)
            {
                switch (location.Location)
                {
                    case (ELocation)0:
                        result.Add(CultureResources.GetString(ResourceStrings.aze(366772780)), new DeviceLocation((ELocation)0, 0, location.ItemsCount, location.StartGlobalNo, 0));
                        break;
                    case (ELocation)1:
                        result.Add(CultureResources.GetString(ResourceStrings.aze(366778156)), new DeviceLocation((ELocation)1, 0, location.ItemsCount, location.StartGlobalNo, 0));
                        break;
                    case (ELocation)2:
                        this.AddLocations(result, location, SqlCommandBuilder.BuildSelectSQLCommand(ResourceStrings.aze(366775200), ResourceStrings.aze(366778143), filter, ResourceStrings.aze(366775102)), CultureResources.GetString(ResourceStrings.aze(366778113)), includeAll);
                        break;
                    case (ELocation)3:
                        this.AddLocations(result, location, SqlCommandBuilder.BuildSelectSQLCommand(ResourceStrings.aze(366776565), ResourceStrings.aze(366776553), filter, ResourceStrings.aze(366775102)), CultureResources.GetString(ResourceStrings.aze(366776531)), includeAll);
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs sql once, then for each unit number from 1 to location.DeviceNo looks for a row
        /// whose first column equals that number and takes the second column as its name. Units
        /// without a row are added only when includeAll is true, with an empty name. Global numbers
        /// are offset per unit. For example, ItemsCount 8 and StartGlobalNo 101 give unit 3 a start
        /// of 2*8+101 = 117. A SecondGlobalNo of 201 gives 217, and a second number that is not
        /// above the start gives 0.
        /// </summary>
        private void AddLocations(IDictionary<string, DeviceLocation> locations, DeviceLocation location, string sql, string nameFormat, bool includeAll)
        {
            List<object[]> rows = null;
            using (var conn = this.dbConnectionFactory.CreateConnection())
            {
                using (var ec = conn.CreateCommand())
                {
                    rows = DBMgr.GetArray(ec, sql);
                }
            }

            for (int deviceNo = 1; deviceNo <= location.DeviceNo; deviceNo++)
            {
                string name = string.Empty;
                bool found = false;
                foreach (object[] row in rows)
                {
                    int number = Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
                    if (deviceNo == number)
                    {
                        found = true;
                        name = row[1].ToString();
                        break;
                    }
                }
                if (found || includeAll)
                {
                    int startGlobalNo = (deviceNo - 1) * location.ItemsCount + location.StartGlobalNo;
                    int secondGlobalNo = location.SecondGlobalNo > location.StartGlobalNo ? (deviceNo - 1) * location.ItemsCount + location.SecondGlobalNo : 0;
                    var deviceLocation = new DeviceLocation(location.Location, deviceNo, location.ItemsCount, startGlobalNo, secondGlobalNo);
                    string key = string.Format(nameFormat, deviceNo, name);
                    locations.Add(key, deviceLocation);
                }
            }
        }

        /// <summary>
        /// A null selection means the check list is hidden, so only min and max filter rows. An
        /// empty selection forces min and max to 0, so ShowDevice shows no row because record
        /// indexes start at 1. Otherwise the current device's LocationData objects whose Id matches
        /// a selected item are copied into the filter.
        /// </summary>
        private StatusDeviceData CreateRangeFilter(int min, int max, LocationItemData[] selectedLocations)
        {
            var filter = new StatusDeviceData();
            filter.Min = min;
            filter.Max = max;
            if (selectedLocations == null)
            {
                return filter;
            }
            if (selectedLocations.Length == 0)
            {
                filter.Min = 0;
                filter.Max = 0;
                return filter;
            }

            filter.LocationList = new List<LocationData>();
            StatusDeviceData currentDevice = this.FindStatusDevice(this.currentDeviceType);
            foreach (LocationItemData item in selectedLocations)
            {
                foreach (LocationData location in currentDevice.LocationList)
                {
                    if (item.Id == location.Id)
                    {
                        filter.LocationList.Add(location);
                    }
                }
            }
            return filter;
        }

        /// <summary>
        /// Puts every flag indicator in the panel into its unknown state. Other controls, such as
        /// the caption labels, are skipped.
        /// </summary>
        private void ResetFlags(Control.ControlCollection controls)
        {
            foreach (object control in controls)
            {
                var item = control as FlagMenuItem;
                if (item != null)
                {
                    item.ShowUnknown();
                }
            }
        }

        private void CommandControlView_Load(object sender, EventArgs e)
        {
            this.helpProvider.HelpNamespace = BraleNix.Utilities.Extensions.HelpFilePath;
        }

        private void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            this.UpdateContextMenuItems(sender);
        }

        /// <summary>
        /// With no selection, every item that carries a Tag (the commands) is disabled, and
        /// untagged items keep their state. With a selection, untagged items (separator, slider,
        /// filter) are enabled. Device 10 commands work only on one row. Device 16 allows a command
        /// on one row with permission 2004, or any command other than Ids 6 and 8. For example, two
        /// rows with command 6 gives disabled, and two rows with command 3 gives enabled.
        /// </summary>
        private void UpdateContextMenuItems(object sender)
        {
            var menu = sender as ContextMenuStrip;
            if (!this.HasSelectedRows())
            {
                foreach (ToolStripItem item in menu.Items)
                {
                    if (item.Tag != null)
                    {
                        item.Enabled = false;
                    }
                }
            }
            else
            {
                bool multipleRows = this.grid.GetSelectedRows().Length > 1;
                var device = (ATSDevices)menu.Tag;
                foreach (ToolStripItem item in menu.Items)
                {
                    var command = (IdName)item.Tag;
                    if (command == null)
                    {
                        item.Enabled = true;
                        continue;
                    }
                    switch (device)
                    {
                        case (ATSDevices)10:
                            item.Enabled = !multipleRows;
                            break;
                        case (ATSDevices)16:
                            item.Enabled = (!multipleRows && this.isAuthorized.Invoke((UdPermissionType)2004)) || (command.Id != 6 && command.Id != 8);
                            break;
                        default:
                            item.Enabled = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Puts a checkbox, a date picker and a time picker at positions 0 to 2 of the set-time
        /// submenu, above the existing apply item. The checkbox starts checked, so
        /// UpdateTimePickers disables both pickers and sets them to the current local time.
        /// </summary>
        private void InitTimePicker()
        {
            this.useUTC = new CheckBox();
            this.useUTC.Text = ConfigValues.ajd();
            this.useUTC.Checked = true;
            this.useUTC.CheckedChanged += this.useUTC_CheckedChanged;
            this.useUTC.BackColor = Color.Transparent;
            this.datePicker = new DateTimePicker();
            this.datePicker.Format = DateTimePickerFormat.Short;
            this.datePicker.ShowUpDown = true;
            this.timePicker = new DateTimePicker();
            this.timePicker.Format = DateTimePickerFormat.Time;
            this.timePicker.ShowUpDown = true;
            this.mnuSetTime.DropDownItems.Insert(0, new ToolStripControlHost(this.useUTC));
            this.mnuSetTime.DropDownItems.Insert(1, new ToolStripControlHost(this.datePicker));
            this.mnuSetTime.DropDownItems.Insert(2, new ToolStripControlHost(this.timePicker));
            this.UpdateTimePickers();
        }

        private void CreateGrid(ContextMenuStrip contextMenu)
        {
            this.grid = GridFactory.Create(this.GetFailureLog(), contextMenu);
            this.splitContainer2.Panel1.Controls.Add(this.grid as Control);
        }

        /// <summary>
        /// Fallback for device type 19 when its table has no rows: 255 enabled, shown records,
        /// indexes 1 to 255, all with the same resource name, with Min 1 and Max 255.
        /// </summary>
        private void FillDefaultDeviceList(StatusDeviceData device)
        {
            device.DeviceList = new List<RecordData>();
            device.Min = 1;
            device.Max = 255;
            for (int index = device.Min; index <= device.Max; index++)
            {
                var record = new RecordData();
                record.Index = index;
                record.Name = CultureResources.GetString(ResourceStrings.aze(366776519));
                record.Enable = true;
                record.Show = true;
                device.DeviceList.Add(record);
            }
        }

        /// <summary>
        /// Stores the chosen device before UpdateView, which then redraws using it.
        /// </summary>
        private void toolStripComboDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            var choice = (sender as ToolStripComboBox).SelectedItem as DeviceChoice;
            this.currentDeviceType = (ATSDevices)choice.GetId();
            this.UpdateView();
        }

        /// <summary>
        /// Raises PerformOperationHandler with a null sender. The device comes from the owning
        /// strip's Tag, the operation from the item's IdName, the arguments from
        /// GetOperationArguments, and the target rows from the grid selection. Any exception is
        /// logged and shown.
        /// </summary>
        private void DeviceCommand_Click(object sender, EventArgs e)
        {
            var item = sender as ToolStripItem;
            try
            {
                var handler = this.PerformOperationHandler;
                if (handler != null)
                {
                    int device = (int)item.Owner.Tag;
                    int operation = (item.Tag as IdName).Id;
                    object[] arguments = this.GetOperationArguments((ATSDevices)device, operation);
                    var parameters = new EventUdDevicePerformOperationParameters(this.deviceIdentifier, device, operation, this.grid.GetSelectedRows(), 0, arguments);
                    handler.Invoke(null, parameters);
                }
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(ResourceStrings.aze(366775887), item, ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sends operation 5 with the code as the only argument and the current grid selection.
        /// </summary>
        private void SendResetCode(int code)
        {
            this.PerformOperation(NoneDevice, 5, new object[] { code });
        }

        /// <summary>
        /// Runs each time the reset-code submenu opens. It asks for a fresh code, enables the items
        /// only when a provider exists and returned a non-zero code, clears the entry box and shows
        /// the code in the read-only box. If anything throws, every item is disabled and the text
        /// boxes are cleared.
        /// </summary>
        private void mnuResetCode_DropDownOpening(object sender, EventArgs e)
        {
            try
            {
                int code = 0;
                if (this.RequestResetCodeAction != null)
                {
                    code = this.RequestResetCodeAction.Invoke(this.deviceIdentifier);
                }
                foreach (ToolStripItem item in this.mnuResetCode.DropDownItems)
                {
                    item.Enabled = this.RequestResetCodeAction != null && code != 0;
                }
                this.mnuResetCode.DropDownItems[ResourceStrings.aze(366779014)].Text = string.Empty;
                this.mnuResetCode.DropDownItems[ResourceStrings.aze(366778988)].Text = code == 0 ? string.Empty : code.ToString();
            }
            catch (Exception)
            {
                foreach (ToolStripItem item in this.mnuResetCode.DropDownItems)
                {
                    if (item is ToolStripTextBox)
                    {
                        item.Text = string.Empty;
                    }
                    item.Enabled = false;
                }
            }
        }

        private void mnuSendResetCode_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty or non-numeric entry makes Convert.ToInt32 throw, which clears and
                // disables the whole submenu until it is opened again.
                this.SendResetCode(Convert.ToInt32(this.mnuResetCode.DropDownItems[ResourceStrings.aze(366779014)].Text));
            }
            catch (Exception)
            {
                foreach (ToolStripItem item in this.mnuResetCode.DropDownItems)
                {
                    if (item is ToolStripTextBox)
                    {
                        item.Text = string.Empty;
                    }
                    item.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Blocks every key except digits, backspace, Enter and control character 22. Enter closes
        /// the panel menu and sends the typed code the same way as the send item, including the
        /// same clearing on bad input.
        /// </summary>
        private void tsTextBoxEngineerResetCode_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsNumber(e.KeyChar) && e.KeyChar != '\b' && e.KeyChar != '\r' && e.KeyChar != (char)22)
            {
                e.Handled = true;
            }
            if (e.KeyChar == '\r')
            {
                this.mnuPanel.HideDropDown();
                try
                {
                    this.SendResetCode(Convert.ToInt32(this.mnuResetCode.DropDownItems[ResourceStrings.aze(366779014)].Text));
                }
                catch (Exception)
                {
                    foreach (ToolStripItem item in this.mnuResetCode.DropDownItems)
                    {
                        if (item is ToolStripTextBox)
                        {
                            item.Text = string.Empty;
                        }
                        item.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the location check list from the device's locations and shows it only when the
        /// device has a location list. A device without one gets an empty, hidden list.
        /// </summary>
        private void UpdateLocationList(StatusDeviceData device)
        {
            var items = new List<LocationItemData>();
            if (device.LocationList != null)
            {
                foreach (LocationData location in device.LocationList)
                {
                    items.Add(new LocationItemData(location.Id, 0, location.Name));
                }
                this.commandToolbar.SetCheckListVisible(true);
            }
            else
            {
                this.commandToolbar.SetCheckListVisible(false);
            }
            this.commandToolbar.GetCheckList().UpdateList(items);
        }

        private void toolStripComboPanel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.hasBeenInitialized)
            {
                return;
            }
            var option = (sender as ToolStripComboBox).SelectedItem as ModeOption;
            this.SetRangeType(option.GetMode());
        }

        /// <summary>
        /// Enables the mode and range controls to match the mode. None disables both. All and
        /// UnitCode disable the range boxes, which also clears them. Range enables them, checks
        /// every location, pre-fills start and end with the device's Min and Max, and builds a
        /// filter from them. For example, a device with Min 1 and Max 64 gives boxes 1 and 64 and a
        /// filter for 1..64. The grid is then redrawn.
        /// </summary>
        private void SetRangeType(RangeType rangeType)
        {
            StatusDeviceData filter = null;
            this.currentRangeType = rangeType;
            // SetModeEnabled(true) also enables the range controls, and the All and UnitCode
            // branches then disable them again.
            this.commandToolbar.SetModeEnabled(true);
            if (this.currentRangeType == RangeType.None)
            {
                this.commandToolbar.SetModeEnabled(false);
            }
            else if (this.currentRangeType == RangeType.All || this.currentRangeType == RangeType.UnitCode)
            {
                this.commandToolbar.SetRangeEnabled(false);
            }
            else if (this.currentRangeType == RangeType.Range)
            {
                this.commandToolbar.SetRangeEnabled(true);
                this.commandToolbar.GetCheckList().ChangeSelectedList(CheckState.Checked);
                for (int i = 0; i < this.statusDeviceDataList.Count; i++)
                {
                    if (this.statusDeviceDataList[i].Id == (int)this.currentDeviceType)
                    {
                        this.commandToolbar.SetStartValue(this.statusDeviceDataList[i].Min);
                        this.commandToolbar.SetEndValue(this.statusDeviceDataList[i].Max);
                        break;
                    }
                }
                filter = this.CreateRangeFilter(this.commandToolbar.GetStartValue().Value, this.commandToolbar.GetEndValue().Value, this.commandToolbar.GetSelectedItems());
            }
            this.ShowDevice(this.currentDeviceType, this.currentRangeType, filter);
        }

        /// <summary>
        /// Lets only digits and backspace be typed into the start and end boxes, so GetStartValue
        /// and GetEndValue can convert what was typed.
        /// </summary>
        private void NumericTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != '\b')
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Fills one device's location list and record list. Locations are numbered from 1 in
        /// dictionary order, each covering StartGlobalNo to StartGlobalNo + ItemsCount - 1 (for
        /// example 117..124 for 117 and 8), with a second range when SecondGlobalNo is set. Min is
        /// 1 and Max is the table count. Records come from a query on the device's index and name
        /// fields, with a different query for Door.
        /// </summary>
        private void LoadDeviceRecords(StatusDeviceData device, DeviceConfigLoader loader)
        {
            device.DeviceList = new List<RecordData>();
            var deviceType = (ATSDevices)device.Id;
            IDictionary<string, DeviceLocation> locations = this.GetDeviceLocations(deviceType, this.deviceIdentifier, true);
            if (locations != null)
            {
                device.LocationList = new List<LocationData>();
                int id = 1;
                foreach (KeyValuePair<string, DeviceLocation> pair in locations)
                {
                    var location = new LocationData();
                    location.Id = id;
                    location.Min = pair.Value.StartGlobalNo;
                    location.Max = pair.Value.StartGlobalNo + pair.Value.ItemsCount - 1;
                    if (pair.Value.SecondGlobalNo > 0)
                    {
                        location.Min2 = pair.Value.SecondGlobalNo;
                        location.Max2 = pair.Value.SecondGlobalNo + pair.Value.ItemsCount - 1;
                    }
                    location.Name = pair.Key;
                    device.LocationList.Add(location);
                    id++;
                }
            }

            int count = 0;
            string tableName;
            loader.FindTable(deviceType, out tableName, out count);
            device.Min = 1;
            device.Max = count;
            string sql = string.Format(ResourceStrings.aze(366776501), device.IndexField, device.NameField, device.TableName, this.deviceIdentifier);
            if (deviceType == ATSDevices.Door)
            {
                sql = string.Format(ResourceStrings.aze(366778964), device.IndexField, device.NameField, device.TableName, this.deviceIdentifier);
            }

            List<object[]> rows = null;
            using (var conn = this.dbConnectionFactory.CreateConnection())
            {
                using (var ec = conn.CreateCommand())
                {
                    rows = DBMgr.GetArray(ec, sql);
                }
            }

            // A device 19 table with no rows gets the default list of 255 records instead of count
            // empty records.
            if (deviceType == (ATSDevices)19 && rows.Count == 0)
            {
                this.FillDefaultDeviceList(device);
                return;
            }

            // Device 14 records are split into two blocks: 1 to a first-block size picked from the
            // total count, then 1001 to count. For example, count 1128 gives 1..496 and
            // 1001..1128, which is 624 records. An unlisted count makes the first block empty, so
            // only 1001..count is added.
            if (deviceType == (ATSDevices)14)
            {
                int firstBlockCount;
                switch (count)
                {
                    case 1256:
                        firstBlockCount = 976;
                        break;
                    case 1128:
                        firstBlockCount = 496;
                        break;
                    case 1064:
                        firstBlockCount = 240;
                        break;
                    default:
                        firstBlockCount = 0;
                        break;
                }
                AddRecords(device, 1, firstBlockCount, rows);
                AddRecords(device, 1001, count, rows);
                return;
            }

            AddRecords(device, 1, count, rows);
        }

        /// <summary>
        /// Adds one shown record per index from first to last. It gets the name and is enabled when
        /// some row's first column equals the index; otherwise the name is empty and it is
        /// disabled. (int)row[0] is an unboxing cast, so that column must come back as a 32-bit
        /// integer. An empty range (last &lt; first) adds nothing.
        /// </summary>
        private static void AddRecords(StatusDeviceData device, int first, int last, IList<object[]> rows)
        {
            for (int index = first; index <= last; index++)
            {
                var record = new RecordData();
                record.Index = index;
                record.Name = string.Empty;
                record.Enable = false;
                record.Show = true;
                foreach (object[] row in rows)
                {
                    if (index == (int)row[0])
                    {
                        record.Name = row[1].ToString();
                        record.Enable = true;
                        break;
                    }
                }
                device.DeviceList.Add(record);
            }
        }

        /// <summary>
        /// Collects the names of every location whose main or second range contains the record
        /// index, and formats index, joined names and record name. A second range left at 0..0
        /// never matches an index of 1 or more. With no match, the record's own ToString is used.
        /// </summary>
        private string GetRecordText(RecordData record, List<LocationData> locations)
        {
            var names = new List<string>();
            if (locations != null)
            {
                foreach (LocationData location in locations)
                {
                    if ((record.Index >= location.Min && record.Index <= location.Max) || (record.Index >= location.Min2 && record.Index <= location.Max2))
                    {
                        names.Add(location.Name);
                    }
                }
            }
            if (names.Count <= 0)
            {
                return record.ToString();
            }
            return string.Format(ResourceStrings.aze(366774503), record.Index, string.Join(ResourceStrings.aze(366774482), names.ToArray()), record.Name);
        }

        /// <summary>
        /// Returns the first device whose Id equals the type, or null when the list is unset or no
        /// device matches.
        /// </summary>
        private StatusDeviceData FindStatusDevice(ATSDevices device)
        {
            if (this.statusDeviceDataList == null)
            {
                return null;
            }
            foreach (StatusDeviceData data in this.statusDeviceDataList)
            {
                if (data.Id == (int)device)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Loads records only for devices that name a table, so other devices keep whatever record
        /// list the definition gave them.
        /// </summary>
        private void LoadTypeNames(List<StatusDeviceData> devices, DeviceConfigLoader loader)
        {
            foreach (StatusDeviceData device in devices)
            {
                if (device.TableName != null)
                {
                    this.LoadDeviceRecords(device, loader);
                }
            }
        }

        /// <summary>
        /// Runs every second: refreshes the controller clock and, while the checkbox is checked,
        /// keeps both pickers on the current local time.
        /// </summary>
        private void liveEventLogTimer_Tick(object sender, EventArgs e)
        {
            this.UpdateControllerTime();
            if (this.useUTC.Checked)
            {
                this.SetPickersToNow();
            }
        }

        /// <summary>
        /// Clears the grid state and reconnects with the stored credentials. The order matters: the
        /// current device is set to NoneDevice, the mode to All, the toolbar combos back to their
        /// first entries (which may raise their change events), and the log is emptied. Only then
        /// is the reconnect raised with the credentials as JSON, and device 1 shown. If any step
        /// throws, the log, the logged user name, the flags and the controller time are cleared and
        /// the view is redrawn.
        /// </summary>
        private void Reconnect()
        {
            try
            {
                this.ShowDevice(NoneDevice, this.currentRangeType, null);
                this.currentRangeType = RangeType.All;
                this.commandToolbar.ResetControls();
                this.ClearLiveEventLog();
                if (this.ReconnectCommandAndControlHandler != null)
                {
                    // JsonConvert writes the KeyValuePair as an object with Key and Value
                    // properties.
                    this.ReconnectCommandAndControlHandler.Invoke(null, new EventUdReconnectCommandParameters(this.deviceIdentifier, JsonConvert.SerializeObject(this.credentials)));
                }
                this.ShowDevice((ATSDevices)1, this.currentRangeType, null);
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(ResourceStrings.aze(366774707), ex));
                }
                MessageBox.Show(ex.Message);
                this.ClearLiveEventLog();
                if (this.LogUserName != null)
                {
                    this.LogUserName.Invoke(string.Empty);
                }
                this.UpdateView();
                this.ResetFlags(this.panelMenus.Controls);
                this.textBoxControllerTime.Text = string.Empty;
                this.textBoxControllerTime.Tag = null;
            }
        }

        private void SetPickersToNow()
        {
            DateTime now = DateTime.Now;
            this.datePicker.Value = now;
            this.timePicker.Value = now;
        }

        /// <summary>
        /// Controller clock = current UTC + timeControllerDifference, converted to local time by
        /// the panel's time zone. For example, 10:00:00 UTC with an offset of 30 seconds gives
        /// 10:00:30 UTC before conversion. The DateTime is also put in the Tag so the set-time menu
        /// can reuse it without parsing the text.
        /// </summary>
        private void UpdateControllerTime()
        {
            if (this.types.AtsTimeZone == null)
            {
                return;
            }
            DateTime controllerUtc = DateTime.SpecifyKind(DateTime.Now.ToUniversalTime() + this.timeControllerDifference, DateTimeKind.Utc);
            DateTime controllerTime = this.types.AtsTimeZone.ConvertToLocal(controllerUtc);
            this.textBoxControllerTime.Text = controllerTime.ToString();
            this.textBoxControllerTime.Tag = controllerTime;
        }

        private void ClearLiveEventLog()
        {
            // Locks on the list itself, so any other code that locks the same list waits while it
            // is cleared.
            lock (this.liveEventLogData)
            {
                this.liveEventLogData.Clear();
            }
        }

        private void mnuClearLiveEventLog_Click(object sender, EventArgs e)
        {
            // The log is cleared only when the user confirms with OK.
            if (MessageBox.Show(this, CultureResources.GetString(ResourceStrings.aze(366779144)), CultureResources.GetString(ResourceStrings.aze(366781680)), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0) == DialogResult.OK)
            {
                this.ClearLiveEventLog();
            }
        }

        /// <summary>
        /// Snapshots the flags handler into a request and runs its Send on a thread-pool thread, so
        /// the UI does not wait for the flags. Nothing is queued when no handler is set.
        /// </summary>
        private void RequestDeviceFlags(ATSDevices device)
        {
            var request = new FlagsUpdateRequest();
            request.owner = this;
            request.deviceType = device;
            request.flagsHandler = this.UpdateSelectedFlagsHandler;
            if (request.flagsHandler != null)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(request.Send));
            }
        }

        /// <summary>
        /// Redraws after a device or mode change. It first saves the grid's current column order
        /// under currentDeviceType, refreshes the location list, then applies the mode: device 18
        /// always uses None, and others use the combo's mode. Then it sets the context menu,
        /// restores the stored column order and requests flags. Errors are logged and shown rather
        /// than thrown.
        /// </summary>
        private void UpdateView()
        {
            try
            {
                if (!this.hasBeenInitialized)
                {
                    return;
                }
                this.SaveColumnOrder();
                foreach (StatusDeviceData device in this.statusDeviceDataList)
                {
                    if (device.Id == (int)this.currentDeviceType)
                    {
                        this.UpdateLocationList(device);
                        break;
                    }
                }
                if (this.currentDeviceType == (ATSDevices)18)
                {
                    this.SetRangeType(RangeType.None);
                }
                else
                {
                    this.SetRangeType(this.commandToolbar.GetSelectedMode());
                }
                this.grid.SetContextMenu(this.contextMenus[this.currentDeviceType]);
                if (this.grid == null)
                {
                    this.CreateGrid(null);
                }
                if (this.columnOrders.ContainsKey(this.currentDeviceType.ToString()) && this.columnOrders[this.currentDeviceType.ToString()].Count > 0)
                {
                    this.grid.SetColumnsOrderList(this.columnOrders[this.currentDeviceType.ToString()]);
                }
                this.RequestDeviceFlags(this.currentDeviceType);
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(ResourceStrings.aze(366775500), ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sends operation 4 with DateTime.Now while the checkbox is checked. Otherwise it combines
        /// the date picker's date with the time picker's time to the second, dropping milliseconds.
        /// </summary>
        private void mnuSetTimeApply_Click(object sender, EventArgs e)
        {
            DateTime date = this.datePicker.Value;
            DateTime time = this.timePicker.Value;
            DateTime newTime = !this.useUTC.Checked ? new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second) : DateTime.Now;
            this.PerformOperation(NoneDevice, 4, new object[] { newTime });
        }

        /// <summary>
        /// Pre-fills the pickers from the local time when the checkbox is checked, otherwise from
        /// the controller clock stored in the Tag, then by parsing the text box. It falls back to
        /// local time if parsing fails.
        /// </summary>
        private void mnuSetTime_DropDownOpening(object sender, EventArgs e)
        {
            DateTime time;
            try
            {
                time = this.useUTC.Checked ? DateTime.Now : (this.textBoxControllerTime.Tag is DateTime ? (DateTime)this.textBoxControllerTime.Tag : Convert.ToDateTime(this.textBoxControllerTime.Text));
            }
            catch (Exception)
            {
                time = DateTime.Now;
            }
            this.datePicker.Value = time;
            this.timePicker.Value = time;
        }

        /// <summary>
        /// Rebuilds the grid for one device. It always stores the device as current, even when no
        /// data is found and it returns early. It adds a name column and one column per shown
        /// status, then rows by mode: Range shows indexes inside the filter bounds and, when the
        /// filter lists locations, inside one of them; UnitCode shows enabled records; All shows
        /// every record. Show is stored on the shared RecordData, so it persists across calls. For
        /// example, a 10..20 filter with one location covering 1..16 shows rows 10 to 16.
        /// </summary>
        private void ShowDevice(ATSDevices device, RangeType rangeType, StatusDeviceData filter)
        {
            this.currentDeviceType = device;
            StatusDeviceData deviceData = this.FindStatusDevice(device);
            if (deviceData == null)
            {
                return;
            }

            this.grid.InitControl(true);
            this.grid.AddTextColumn(CultureResources.GetString(ResourceStrings.aze(366776066)), ResourceStrings.aze(366774513));
            foreach (StatusData status in deviceData.DeviceStatusList)
            {
                if (status.Show)
                {
                    this.grid.AddStatusColumn(status.Name, status.Id);
                }
            }

            var disabledRows = new List<int>();
            // A device without a record list keeps its columns but gets no rows, no visible-record
            // notice and no flag request.
            if (deviceData.DeviceList == null)
            {
                return;
            }

            var visibleRows = new List<int>();
            foreach (RecordData record in deviceData.DeviceList)
            {
                // A null filter in Range mode hides every record.
                if (rangeType == RangeType.Range)
                {
                    record.Show = false;
                    if (filter != null && record.Index >= filter.Min && record.Index <= filter.Max)
                    {
                        if (filter.LocationList == null)
                        {
                            record.Show = true;
                        }
                        else
                        {
                            for (int i = 0; i < filter.LocationList.Count; i++)
                            {
                                LocationData location = filter.LocationList[i];
                                if ((record.Index >= location.Min && record.Index <= location.Max) || (record.Index >= location.Min2 && record.Index <= location.Max2))
                                {
                                    record.Show = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (record.Show)
                    {
                        this.grid.AddImageRow(this.GetRecordText(record, deviceData.LocationList), record.Index);
                    }
                }
                else if (rangeType == RangeType.UnitCode)
                {
                    if (record.Enable)
                    {
                        record.Show = true;
                        this.grid.AddImageRow(this.GetRecordText(record, deviceData.LocationList), record.Index);
                    }
                    else
                    {
                        record.Show = false;
                    }
                }
                else if (rangeType == RangeType.All)
                {
                    record.Show = true;
                    this.grid.AddImageRow(this.GetRecordText(record, deviceData.LocationList), record.Index);
                }
                // In None mode no row is added, but records keep their previous Show value and are
                // still reported as visible.
                if (record.Show)
                {
                    visibleRows.Add(record.Index);
                }
            }
            // The disabled list is always empty here, so no grid row is disabled.
            this.grid.SetRowsToDisable(disabledRows.ToArray());
            this.SendVisibleRecords(device, visibleRows);
            this.RequestDeviceFlags(device);
        }

        /// <summary>
        /// Reports the shown indexes as operation 7 on NoneDevice, with the device type and a
        /// semicolon-terminated list as arguments. For example, indexes 3, 4 and 5 give "3;4;5;",
        /// and no rows gives "". Unlike the other operation raises, the sender is this control.
        /// </summary>
        private void SendVisibleRecords(ATSDevices device, IEnumerable<int> indexes)
        {
            var handler = this.PerformOperationHandler;
            if (handler != null)
            {
                var builder = new StringBuilder();
                foreach (int index in indexes)
                {
                    builder.Append(index).Append(';');
                }
                var parameters = new EventUdDevicePerformOperationParameters(this.deviceIdentifier, (int)NoneDevice, 7, new int[0], 0, new object[] { (int)device, builder.ToString() });
                handler.Invoke(this, parameters);
            }
        }

        private void mnuFilter_Click(object sender, EventArgs e)
        {
            this.ShowFilterDialog((ATSDevices)1);
        }

        private void FilterMenuItem_Click(object sender, EventArgs e)
        {
            this.ShowFilterDialog(this.currentDeviceType);
        }

        /// <summary>
        /// Returns true and stores credentials only when the enabled login boxes hold valid input.
        /// The user-name path needs a non-blank name and a password of at least 8 characters, and
        /// stores both. The password-only path needs at least 4 characters and stores a null name.
        /// The boxes that were read are cleared. On false, the stored credentials stay unchanged.
        /// </summary>
        private bool ReadCredentials()
        {
            if (this.tsTextBoxUserName.Enabled)
            {
                if (string.IsNullOrWhiteSpace(this.tsTextBoxUserName.TextBox.Text) || string.IsNullOrEmpty(this.tsTextBoxPassword2.TextBox.Text))
                {
                    return false;
                }
                if (this.tsTextBoxPassword2.TextBox.Text.Length < 8)
                {
                    return false;
                }
                this.credentials = new KeyValuePair<string, string>(this.tsTextBoxUserName.TextBox.Text, this.tsTextBoxPassword2.TextBox.Text);
                this.tsTextBoxUserName.TextBox.Text = string.Empty;
                this.tsTextBoxPassword2.TextBox.Text = string.Empty;
                return true;
            }
            if (this.tsTextBoxPassword.Enabled)
            {
                if (this.tsTextBoxPassword.TextBox.Text.Length < 4)
                {
                    return false;
                }
                this.credentials = new KeyValuePair<string, string>(null, this.tsTextBoxPassword.TextBox.Text);
                this.tsTextBoxPassword.TextBox.Text = string.Empty;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises a report request with content type 1 and no arguments. Failures are logged and
        /// shown rather than thrown.
        /// </summary>
        private void RequestReport(DocumentType documentType)
        {
            try
            {
                if (this.DevicesReportHandler != null)
                {
                    this.DevicesReportHandler.Invoke(this, new EventUdDeviceReportParameters(this.deviceIdentifier, documentType, (ContentType)1, Array.Empty<object>()));
                }
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(ResourceStrings.aze(366781661), documentType, ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        private void resetToolmenu_Click(object sender, EventArgs e)
        {
            this.RequestReport((DocumentType)2);
        }

        /// <summary>
        /// The device list is replaced by the dialog's result whether the user confirms or cancels.
        /// Only on OK is the grid redrawn with the current mode and range filter.
        /// </summary>
        private void ShowFilterDialog(ATSDevices device)
        {
            if (this.statusDeviceDataList == null)
            {
                return;
            }
            var dialog = new DeviceFilterDialog(this.statusDeviceDataList, device);
            dialog.StartPosition = FormStartPosition.CenterParent;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.statusDeviceDataList = dialog.GetFilteredDevices();
                StatusDeviceData filter = this.GetRangeFilter();
                this.ShowDevice(this.currentDeviceType, this.currentRangeType, filter);
                return;
            }
            this.statusDeviceDataList = dialog.GetFilteredDevices();
        }

        /// <summary>
        /// Builds a filter only in Range mode and fills missing bounds first: an empty start
        /// becomes 1 and an empty end copies the start. For example, start 5 and an empty end give
        /// the filter 5..5.
        /// </summary>
        private StatusDeviceData GetRangeFilter()
        {
            if (this.currentRangeType == RangeType.Range)
            {
                LocationItemData[] selectedLocations = this.commandToolbar.GetSelectedItems();
                if (!this.commandToolbar.GetStartValue().HasValue)
                {
                    this.commandToolbar.SetStartValue(1);
                }
                if (!this.commandToolbar.GetEndValue().HasValue)
                {
                    this.commandToolbar.SetEndValue(this.commandToolbar.GetStartValue());
                }
                return this.CreateRangeFilter(this.commandToolbar.GetStartValue().Value, this.commandToolbar.GetEndValue().Value, selectedLocations);
            }
            return null;
        }

        private void toolStripButtonApply_Click(object sender, EventArgs e)
        {
            StatusDeviceData filter = this.GetRangeFilter();
            this.ShowDevice(this.currentDeviceType, this.currentRangeType, filter);
        }

        /// <summary>
        /// Changing the setup code needs the code dialog and then a Yes in a warning whose default
        /// button is No. It sends operation 8 with sub-command 0 and the code. The enter path below
        /// sends sub-command 1 without the warning.
        /// </summary>
        private void mnuSetupCodeChange_Click(object sender, EventArgs e)
        {
            using (var dialog = new PasswordEntryDialog(this.GetTypeMaker(), 0))
            {
                if (dialog.ShowDialog() == DialogResult.OK && MessageBox.Show(ConfigValues.ajp(), ConfigValues.ajs(), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    this.PerformOperation(NoneDevice, 8, new object[] { 0, dialog.GetCode() });
                }
            }
        }

        private void mnuSetupCodeEnter_Click(object sender, EventArgs e)
        {
            using (var dialog = new PasswordEntryDialog(this.GetTypeMaker(), 1))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    this.PerformOperation(NoneDevice, 8, new object[] { 1, dialog.GetCode() });
                }
            }
        }

        private void mnuRecordCommand_Click(object sender, EventArgs e)
        {
            this.PerformOperation((ATSDevices)14, 1, Array.Empty<object>());
        }

        /// <summary>
        /// After valid credentials, the stored column orders are dropped and the grid is cleaned up
        /// before reconnecting, so nothing from the previous session is reapplied.
        /// </summary>
        private void mnuLoginOk_Click(object sender, EventArgs e)
        {
            if (this.ReadCredentials())
            {
                this.columnOrders.Clear();
                this.grid.CleanUp();
                this.Reconnect();
            }
        }

        /// <summary>
        /// The single password box accepts only digits, backspace and Enter. Enter closes the panel
        /// menu and logs in the same way as the OK item.
        /// </summary>
        private void tsTextBoxPassword_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsNumber(e.KeyChar) && e.KeyChar != '\b' && e.KeyChar != '\r')
            {
                e.Handled = true;
            }
            if (e.KeyChar == '\r')
            {
                this.mnuPanel.HideDropDown();
                if (this.ReadCredentials())
                {
                    this.columnOrders.Clear();
                    this.grid.CleanUp();
                    this.Reconnect();
                }
            }
        }

        /// <summary>
        /// The second password box filters no keys. Enter alone closes the panel menu and logs in.
        /// </summary>
        private void tsTextBoxPassword2_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                this.mnuPanel.HideDropDown();
                if (this.ReadCredentials())
                {
                    this.columnOrders.Clear();
                    this.grid.CleanUp();
                    this.Reconnect();
                }
            }
        }

        /// <summary>
        /// Stores the grid's column order under the current device type's name, adding or replacing
        /// the entry. An empty order never overwrites a stored one.
        /// </summary>
        private void SaveColumnOrder()
        {
            if (this.grid == null)
            {
                return;
            }
            if (!this.columnOrders.ContainsKey(this.currentDeviceType.ToString()))
            {
                if (this.grid.GetColumnsOrder().Count > 0)
                {
                    this.columnOrders.Add(this.currentDeviceType.ToString(), this.grid.GetColumnsOrder());
                }
            }
            else if (this.grid.GetColumnsOrder().Count > 0)
            {
                this.columnOrders[this.currentDeviceType.ToString()] = this.grid.GetColumnsOrder();
            }
        }

        /// <summary>
        /// The pickers can be edited only while the checkbox is unchecked, and when it is checked
        /// they are reset to now.
        /// </summary>
        private void UpdateTimePickers()
        {
            bool useCurrentTime = this.useUTC.Checked;
            this.timePicker.Enabled = !useCurrentTime;
            this.datePicker.Enabled = !useCurrentTime;
            if (useCurrentTime)
            {
                this.SetPickersToNow();
            }
        }

        /// <summary>
        /// For each flag indicator, the first flag whose key equals the indicator's Tag text
        /// (ignoring case) decides between ShowSet and ShowClear. Indicators with no matching key
        /// keep their state. For example, {"3": true} marks the indicator tagged 3 as set.
        /// </summary>
        private void UpdateFlags(Control.ControlCollection controls, IDictionary<string, bool> flags)
        {
            foreach (object control in controls)
            {
                var item = control as FlagMenuItem;
                if (item != null)
                {
                    foreach (KeyValuePair<string, bool> flag in flags)
                    {
                        if (flag.Key.Equals(item.Tag.ToString(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (flag.Value)
                            {
                                item.ShowSet();
                                break;
                            }
                            item.ShowClear();
                            break;
                        }
                    }
                }
            }
        }

        private void mnuDeviceCommand_Click(object sender, EventArgs e)
        {
            this.PerformOperation((ATSDevices)5, 1, Array.Empty<object>());
        }

        private void mnuReport_Click(object sender, EventArgs e)
        {
            this.RequestReport((DocumentType)5);
        }

        private void reconnectToolMenu_Click(object sender, EventArgs e)
        {
            this.RequestReport((DocumentType)6);
        }

        private void mnuPoolCommand1_Click(object sender, EventArgs e)
        {
            this.PerformOperation(NoneDevice, 1, Array.Empty<object>());
        }

        /// <summary>
        /// Common path for the menu commands. It raises PerformOperationHandler with a null sender,
        /// this device's identifier and the current grid selection, so panel-wide operations also
        /// carry any selected rows. Exceptions are logged and shown, and nothing is thrown back to
        /// the menu.
        /// </summary>
        private void PerformOperation(ATSDevices device, int operation, object[] arguments)
        {
            try
            {
                if (this.PerformOperationHandler != null)
                {
                    this.PerformOperationHandler.Invoke(null, new EventUdDevicePerformOperationParameters(this.deviceIdentifier, (int)device, operation, this.grid.GetSelectedRows(), 0, arguments));
                }
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(ResourceStrings.aze(366781567), device, operation, arguments, ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        private void mnuPoolCommand2_Click(object sender, EventArgs e)
        {
            this.PerformOperation(NoneDevice, 2, Array.Empty<object>());
        }

        private void mnuWalkTestMode1_Click(object sender, EventArgs e)
        {
            this.SetWalkTestMode((WalkTestMode)0);
        }

        private void mnuWalkTestMode2_Click(object sender, EventArgs e)
        {
            this.SetWalkTestMode((WalkTestMode)1);
        }

        private void mnuWalkTestMode3_Click(object sender, EventArgs e)
        {
            this.SetWalkTestMode((WalkTestMode)2);
        }

        private void SetWalkTestMode(WalkTestMode mode)
        {
            this.PerformOperation(NoneDevice, 3, new object[] { (int)mode });
        }

        private void mnuAnnunciatorTimeout_Click(object sender, EventArgs e)
        {
            this.PerformOperation(ATSDevices.TwoTextAnnunciator, 3, new object[] { (short)this.numericTextBoxMsTimeout.GetValue() });
        }

        private void mnuAnnunciatorStop_Click(object sender, EventArgs e)
        {
            this.PerformOperation(ATSDevices.TwoTextAnnunciator, 4, Array.Empty<object>());
        }

        private void mnuCopyLocalDB_Click(object sender, EventArgs e)
        {
            this.PerformOperation((ATSDevices)44, 1, Array.Empty<object>());
        }

        private void OnCommandControlViewActivated()
        {
            if (this.CDCCommandControlViewActivated != null)
            {
                this.CDCCommandControlViewActivated.Invoke(this, null);
            }
        }

        private void connectMenu_Click(object sender, EventArgs e)
        {
            try
            {
                this.PerformOperation((ATSDevices)26, 1, Array.Empty<object>());
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(ResourceStrings.aze(366781462), ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Shows the reset-code dialog and returns its chosen command, or 0 when the user cancels.
        /// ValueSelectDialog calls it through a delegate.
        /// </summary>
        private int RequestResetCode()
        {
            using (var dialog = new ResetCodeDialog(this.GetFailureLog(), this.dbConnectionFactory, this.deviceIdentifier))
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.GetSelectedCommand() : 0;
            }
        }

        /// <summary>
        /// Looks up a name for an index with a parameterized query on device id and index. A null,
        /// DBNull or empty result falls back to a formatted default name for that index.
        /// </summary>
        private string GetItemName(int index)
        {
            using (var conn = this.dbConnectionFactory.CreateConnection())
            {
                using (var ec = conn.CreateCommand())
                {
                    ec.CommandText = ResourceStrings.aze(366781854);
                    ec.AddParameter(ResourceStrings.aze(366773168), DbType.Int32).Value = this.deviceIdentifier;
                    ec.AddParameter(ResourceStrings.aze(366781774), DbType.Int32).Value = index;
                    object value = ec.ExecuteScalar();
                    string name = value != DBNull.Value && value != null ? value.ToString() : null;
                    return !string.IsNullOrEmpty(name) ? name : CultureResources.Format(ResourceStrings.aze(366781762), index);
                }
            }
        }

        /// <summary>
        /// Offers the commands of the one value device, filtered by permission 2004 and a
        /// selectable-index predicate. Single throws when zero or several devices match. The dialog
        /// limits values to 1000..65532. On OK, a non-zero item index and a positive value are sent
        /// as that operation on device 16, with the value as the only target row.
        /// </summary>
        private void mnuSelectValue_Click(object sender, EventArgs e)
        {
            var permissionFilter = new PermissionFilter();
            permissionFilter.allowed = this.isAuthorized.Invoke((UdPermissionType)2004);
            permissionFilter.filter = new Predicate<ItemIndex>(StaticCache.Instance.IsSelectableIndex);
            IEnumerable<IdName> commands = this.statusDeviceDataList.Single(new Func<StatusDeviceData, bool>(StaticCache.Instance.IsValueDevice)).CommandList.Where(new Func<IdName, bool>(permissionFilter.Includes));
            using (var dialog = new ValueSelectDialog(this.GetFailureLog(), commands, 1000, 65532, new Func<int>(this.RequestResetCode), new Func<int, string>(this.GetItemName)))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    var handler = this.PerformOperationHandler;
                    if (handler != null && (int)dialog.GetSelectedItemIndex() != 0 && dialog.GetSelectedValue() > 0)
                    {
                        object[] arguments = this.GetOperationArguments((ATSDevices)16, (int)dialog.GetSelectedItemIndex());
                        var parameters = new EventUdDevicePerformOperationParameters(this.deviceIdentifier, 16, (int)dialog.GetSelectedItemIndex(), new int[] { dialog.GetSelectedValue() }, 0, arguments);
                        handler.Invoke(null, parameters);
                    }
                }
            }
        }

        private void mnuSwitchOn_Click(object sender, EventArgs e)
        {
            this.PerformOperation(NoneDevice, 10, new object[] { true });
        }

        private void mnuSwitchOff_Click(object sender, EventArgs e)
        {
            this.PerformOperation(NoneDevice, 10, new object[] { false });
        }

        /// <summary>
        /// The operation code is 2 or 5, as chosen in InitControl.
        /// </summary>
        private void mnuAnnunciatorReset_Click(object sender, EventArgs e)
        {
            this.PerformOperation(ATSDevices.TwoTextAnnunciator, (int)this.resetStatus, Array.Empty<object>());
        }

        private void userDefinedTypesToolMenu_Click(object sender, EventArgs e)
        {
            this.PerformOperation(ATSDevices.TwoTextAnnunciator, 1, Array.Empty<object>());
        }

        /// <summary>
        /// Returns the first device with Id 14, or null.
        /// </summary>
        private static StatusDeviceData FindRecordDevice(IList<StatusDeviceData> devices)
        {
            foreach (StatusDeviceData device in devices)
            {
                if (device.Id == 14)
                {
                    return device;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one description per device-14 index from Min to Max. Indexes with no record are
        /// skipped, and empty names use a default format. The location name drops three characters
        /// when it ends with a set suffix. Position counts from 1 inside the location: index 1003
        /// in a location starting at 1001 gives 3. Each record index must fall inside some
        /// location. The key is cast to short, so indexes above 32767 would wrap to negative
        /// values.
        /// </summary>
        private static ICollection<KeyValuePair<short, string>> GetRecordDescriptions(IList<StatusDeviceData> devices)
        {
            var cursor = new RecordCursor();
            StatusDeviceData device = FindRecordDevice(devices);
            RecordData[] records = device.DeviceList.ToArray();
            LocationData[] locations = device.LocationList.ToArray();
            cursor.currentIndex = device.Min;
            // Both predicates read the cursor's currentIndex, so advancing the cursor changes what
            // Array.Find matches without building new delegates.
            var recordMatch = new Predicate<RecordData>(cursor.IsCurrent);
            var locationMatch = new Predicate<LocationData>(cursor.IsCurrent);
            var result = new List<KeyValuePair<short, string>>();
            string defaultNameFormat = ConfigValues.aho();
            string descriptionFormat = ConfigValues.ahp();
            while (cursor.currentIndex <= device.Max)
            {
                RecordData record = Array.Find(records, recordMatch);
                if (record == null)
                {
                    cursor.currentIndex++;
                    continue;
                }

                LocationData location = Array.Find(locations, locationMatch);
                string name = record.Name;
                if (name == null || name.Length == 0)
                {
                    name = string.Format(defaultNameFormat, cursor.currentIndex);
                }
                string locationName = location.Name;
                if (locationName.EndsWith(ResourceStrings.aze(366783992)))
                {
                    locationName = locationName.Substring(0, locationName.Length - 3);
                }
                int position = cursor.currentIndex - location.Min + 1;
                string description = string.Format(descriptionFormat, cursor.currentIndex, name, locationName, position);
                result.Add(new KeyValuePair<short, string>((short)cursor.currentIndex, description));
                cursor.currentIndex++;
            }
            return result.AsReadOnly();
        }

        /// <summary>
        /// The handle exists only from this event on, so this is the earliest point the message can
        /// be sent to the native text box.
        /// </summary>
        private void TsTextBoxPassword_TextBox_HandleCreated(object sender, EventArgs e)
        {
            SendMessage(this.tsTextBoxPassword.TextBox.Handle, 5377, 0, this.tsTextBoxPassword.ToolTipText);
        }

        private void TsTextBoxUserName_HandleCreated(object sender, EventArgs e)
        {
            SendMessage(this.tsTextBoxUserName.TextBox.Handle, 5377, 0, this.tsTextBoxUserName.ToolTipText);
        }

        private void TsTextBoxPassword2_HandleCreated(object sender, EventArgs e)
        {
            SendMessage(this.tsTextBoxPassword2.TextBox.Handle, 5377, 0, this.tsTextBoxPassword2.ToolTipText);
        }

        private void useUTC_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateTimePickers();
        }

        #endregion Private Methods

        #region Designer

        /// <summary>
        /// Disposes the designer container, which owns the context menus and the timer, before the
        /// base control's own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: creates every control, nests the split containers and panels, builds
        /// the menu tree, applies localized resources by name and wires the click, key and opening
        /// handlers. Layout is suspended for the whole setup and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(CommandControlView));
            this.splitContainer1 = new SplitContainer();
            this.panelFlags = new Panel();
            this.panelMenus = new FlowLayoutPanel();
            this.panelControllerTime = new Panel();
            this.labelControllerTime = new Label();
            this.textBoxControllerTime = new TextBox();
            this.menuStrip = new MenuStrip();
            this.mnuPanel = new ToolStripMenuItem();
            this.mnuLogin = new ToolStripMenuItem();
            this.tsTextBoxUserName = new ToolStripTextBox();
            this.tsTextBoxPassword2 = new ToolStripTextBox();
            this.tsTextBoxPassword = new ToolStripTextBox();
            this.mnuLoginOk = new ToolStripMenuItem();
            this.mnuResetCode = new ToolStripMenuItem();
            this.tsTextBoxResetCode = new ToolStripTextBox();
            this.tsTextBoxEngineerResetCode = new ToolStripTextBox();
            this.mnuSendResetCode = new ToolStripMenuItem();
            this.mnuSetTime = new ToolStripMenuItem();
            this.mnuSetTimeApply = new ToolStripMenuItem();
            this.mnuWalkTest = new ToolStripMenuItem();
            this.mnuWalkTestMode1 = new ToolStripMenuItem();
            this.mnuWalkTestMode2 = new ToolStripMenuItem();
            this.mnuWalkTestMode3 = new ToolStripMenuItem();
            this.setupCodeToolMenu = new ToolStripMenuItem();
            this.mnuSetupCodeChange = new ToolStripMenuItem();
            this.mnuSetupCodeEnter = new ToolStripMenuItem();
            this.mnuSwitch = new ToolStripMenuItem();
            this.mnuSwitchOn = new ToolStripMenuItem();
            this.mnuSwitchOff = new ToolStripMenuItem();
            this.mnuAnnunciatorReset = new ToolStripMenuItem();
            this.mnuSelectValue = new ToolStripMenuItem();
            this.userDefinedTypesToolMenu = new ToolStripMenuItem();
            this.mnuOperations = new ToolStripMenuItem();
            this.mnuRecordCommand = new ToolStripMenuItem();
            this.mnuDeviceCommand = new ToolStripMenuItem();
            this.resetToolmenu = new ToolStripMenuItem();
            this.connectMenu = new ToolStripMenuItem();
            this.mnuReport = new ToolStripMenuItem();
            this.mnuCopyLocalDB = new ToolStripMenuItem();
            this.useCommonPoolPanel = new ToolStripMenuItem();
            this.mnuPoolCommand1 = new ToolStripMenuItem();
            this.mnuPoolCommand2 = new ToolStripMenuItem();
            this.reconnectToolMenu = new ToolStripMenuItem();
            this.toolStripMenuCommandWalkMode = new ToolStripMenuItem();
            this.mnuAnnunciatorTimeout = new ToolStripMenuItem();
            this.mnuAnnunciatorStop = new ToolStripMenuItem();
            this.mnuFilter = new ToolStripMenuItem();
            this.panelGrid = new Panel();
            this.splitContainer2 = new SplitContainer();
            this.panelSearch = new Panel();
            this.toolStripSearch = new ToolStrip();
            this.toolStripLabelDevice = new ToolStripLabel();
            this.toolStripComboDevice = new ToolStripComboBox();
            this.toolStripComboPanel = new ToolStripComboBox();
            this.toolStripLabelStart = new ToolStripLabel();
            this.toolStripTextBoxStart = new ToolStripTextBox();
            this.toolStripLabelEnd = new ToolStripLabel();
            this.toolStripTextBoxEnd = new ToolStripTextBox();
            this.toolStripButtonApply = new ToolStripButton();
            this.splitContainerMain = new SplitContainer();
            this.contextMenuStripGrid = new ContextMenuStrip(this.components);
            this.toolStripMenuItemGrid = new ToolStripMenuItem();
            this.liveEventLogContextMenuStrip = new ContextMenuStrip(this.components);
            this.mnuClearLiveEventLog = new ToolStripMenuItem();
            this.liveEventLogTimer = new System.Windows.Forms.Timer(this.components);
            this.toolStripStatus = new StatusStrip();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.helpProvider = new HelpProvider();
            ((ISupportInitialize)this.splitContainer1).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panelFlags.SuspendLayout();
            this.panelControllerTime.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.panelGrid.SuspendLayout();
            ((ISupportInitialize)this.splitContainer2).BeginInit();
            this.splitContainer2.SuspendLayout();
            this.panelSearch.SuspendLayout();
            this.toolStripSearch.SuspendLayout();
            ((ISupportInitialize)this.splitContainerMain).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.contextMenuStripGrid.SuspendLayout();
            this.liveEventLogContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, ResourceStrings.aze(366781734));
            this.splitContainer1.Name = ResourceStrings.aze(366781734);
            resources.ApplyResources(this.splitContainer1.Panel1, ResourceStrings.aze(366781708));
            this.splitContainer1.Panel1.BackColor = SystemColors.ButtonFace;
            this.splitContainer1.Panel1.Controls.Add(this.panelFlags);
            this.splitContainer1.Panel1.Controls.Add(this.panelControllerTime);
            this.splitContainer1.Panel1.Controls.Add(this.menuStrip);
            this.splitContainer1.Panel2.Controls.Add(this.panelGrid);
            this.splitContainer1.Panel2.Controls.Add(this.panelSearch);
            // 
            // panelFlags
            // 
            resources.ApplyResources(this.panelFlags, ResourceStrings.aze(366774549));
            this.panelFlags.Controls.Add(this.panelMenus);
            this.panelFlags.Name = ResourceStrings.aze(366774549);
            // 
            // panelMenus
            // 
            resources.ApplyResources(this.panelMenus, ResourceStrings.aze(366774532));
            this.panelMenus.BackColor = SystemColors.Window;
            this.panelMenus.BorderStyle = BorderStyle.Fixed3D;
            this.panelMenus.Name = ResourceStrings.aze(366774532);
            // 
            // panelControllerTime
            // 
            this.panelControllerTime.BorderStyle = BorderStyle.Fixed3D;
            this.panelControllerTime.Controls.Add(this.labelControllerTime);
            this.panelControllerTime.Controls.Add(this.textBoxControllerTime);
            resources.ApplyResources(this.panelControllerTime, ResourceStrings.aze(366782195));
            this.panelControllerTime.Name = ResourceStrings.aze(366782195);
            // 
            // labelControllerTime
            // 
            resources.ApplyResources(this.labelControllerTime, ResourceStrings.aze(366782179));
            this.labelControllerTime.Name = ResourceStrings.aze(366782179);
            // 
            // textBoxControllerTime
            // 
            this.textBoxControllerTime.BackColor = SystemColors.Window;
            resources.ApplyResources(this.textBoxControllerTime, ResourceStrings.aze(366782160));
            this.textBoxControllerTime.Name = ResourceStrings.aze(366782160);
            this.textBoxControllerTime.ReadOnly = true;
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new ToolStripItem[] { this.mnuPanel, this.mnuOperations, this.mnuFilter });
            this.menuStrip.LayoutStyle = ToolStripLayoutStyle.Flow;
            resources.ApplyResources(this.menuStrip, ResourceStrings.aze(366782142));
            this.menuStrip.Name = ResourceStrings.aze(366782142);
            // 
            // mnuPanel
            // 
            this.mnuPanel.DropDownItems.AddRange(new ToolStripItem[] { this.mnuLogin, this.mnuResetCode, this.mnuSetTime, this.mnuWalkTest, this.setupCodeToolMenu, this.mnuSelectValue, this.userDefinedTypesToolMenu });
            this.mnuPanel.Name = ResourceStrings.aze(366782121);
            resources.ApplyResources(this.mnuPanel, ResourceStrings.aze(366782121));
            // 
            // mnuLogin
            // 
            this.mnuLogin.DropDownItems.AddRange(new ToolStripItem[] { this.tsTextBoxUserName, this.tsTextBoxPassword2, this.tsTextBoxPassword, this.mnuLoginOk });
            this.mnuLogin.Name = ResourceStrings.aze(366782089);
            resources.ApplyResources(this.mnuLogin, ResourceStrings.aze(366782089));
            // 
            // tsTextBoxUserName
            // 
            this.tsTextBoxUserName.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.tsTextBoxUserName, ResourceStrings.aze(366782060));
            this.tsTextBoxUserName.Name = ResourceStrings.aze(366782060);
            // 
            // tsTextBoxPassword2
            // 
            this.tsTextBoxPassword2.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.tsTextBoxPassword2, ResourceStrings.aze(366782032));
            this.tsTextBoxPassword2.Name = ResourceStrings.aze(366782032);
            this.tsTextBoxPassword2.KeyPress += new KeyPressEventHandler(this.tsTextBoxPassword2_KeyPress);
            // 
            // tsTextBoxPassword
            // 
            this.tsTextBoxPassword.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.tsTextBoxPassword, ResourceStrings.aze(366782007));
            this.tsTextBoxPassword.Name = ResourceStrings.aze(366782007);
            this.tsTextBoxPassword.KeyPress += new KeyPressEventHandler(this.tsTextBoxPassword_KeyPress);
            // 
            // mnuLoginOk
            // 
            this.mnuLoginOk.Name = ResourceStrings.aze(366781977);
            resources.ApplyResources(this.mnuLoginOk, ResourceStrings.aze(366781977));
            this.mnuLoginOk.Click += new EventHandler(this.mnuLoginOk_Click);
            // 
            // mnuResetCode
            // 
            this.mnuResetCode.BackColor = SystemColors.Control;
            this.mnuResetCode.DropDownItems.AddRange(new ToolStripItem[] { this.tsTextBoxResetCode, this.tsTextBoxEngineerResetCode, this.mnuSendResetCode });
            this.mnuResetCode.Name = ResourceStrings.aze(366782462);
            resources.ApplyResources(this.mnuResetCode, ResourceStrings.aze(366782462));
            this.mnuResetCode.DropDownOpening += new EventHandler(this.mnuResetCode_DropDownOpening);
            // 
            // tsTextBoxResetCode
            // 
            this.tsTextBoxResetCode.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.tsTextBoxResetCode, ResourceStrings.aze(366778988));
            this.tsTextBoxResetCode.Name = ResourceStrings.aze(366778988);
            this.tsTextBoxResetCode.ReadOnly = true;
            // 
            // tsTextBoxEngineerResetCode
            // 
            this.tsTextBoxEngineerResetCode.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.tsTextBoxEngineerResetCode, ResourceStrings.aze(366779014));
            this.tsTextBoxEngineerResetCode.Name = ResourceStrings.aze(366779014);
            this.tsTextBoxEngineerResetCode.KeyPress += new KeyPressEventHandler(this.tsTextBoxEngineerResetCode_KeyPress);
            // 
            // mnuSendResetCode
            // 
            this.mnuSendResetCode.Name = ResourceStrings.aze(366782420);
            resources.ApplyResources(this.mnuSendResetCode, ResourceStrings.aze(366782420));
            this.mnuSendResetCode.Click += new EventHandler(this.mnuSendResetCode_Click);
            // 
            // mnuSetTime
            // 
            this.mnuSetTime.DropDownItems.AddRange(new ToolStripItem[] { this.mnuSetTimeApply });
            this.mnuSetTime.Name = ResourceStrings.aze(366782397);
            resources.ApplyResources(this.mnuSetTime, ResourceStrings.aze(366782397));
            this.mnuSetTime.DropDownOpening += new EventHandler(this.mnuSetTime_DropDownOpening);
            // 
            // mnuSetTimeApply
            // 
            this.mnuSetTimeApply.Name = ResourceStrings.aze(366782370);
            resources.ApplyResources(this.mnuSetTimeApply, ResourceStrings.aze(366782370));
            this.mnuSetTimeApply.Click += new EventHandler(this.mnuSetTimeApply_Click);
            // 
            // mnuWalkTest
            // 
            this.mnuWalkTest.DropDownItems.AddRange(new ToolStripItem[] { this.mnuWalkTestMode1, this.mnuWalkTestMode2, this.mnuWalkTestMode3 });
            this.mnuWalkTest.Name = ResourceStrings.aze(366782340);
            resources.ApplyResources(this.mnuWalkTest, ResourceStrings.aze(366782340));
            // 
            // mnuWalkTestMode1
            // 
            this.mnuWalkTestMode1.Name = ResourceStrings.aze(366782302);
            resources.ApplyResources(this.mnuWalkTestMode1, ResourceStrings.aze(366782302));
            this.mnuWalkTestMode1.Click += new EventHandler(this.mnuWalkTestMode1_Click);
            // 
            // mnuWalkTestMode2
            // 
            this.mnuWalkTestMode2.Name = ResourceStrings.aze(366782257);
            resources.ApplyResources(this.mnuWalkTestMode2, ResourceStrings.aze(366782257));
            this.mnuWalkTestMode2.Click += new EventHandler(this.mnuWalkTestMode2_Click);
            // 
            // mnuWalkTestMode3
            // 
            this.mnuWalkTestMode3.Name = ResourceStrings.aze(366782222);
            resources.ApplyResources(this.mnuWalkTestMode3, ResourceStrings.aze(366782222));
            this.mnuWalkTestMode3.Click += new EventHandler(this.mnuWalkTestMode3_Click);
            // 
            // setupCodeToolMenu
            // 
            this.setupCodeToolMenu.DropDownItems.AddRange(new ToolStripItem[] { this.mnuSetupCodeChange, this.mnuSetupCodeEnter, this.mnuSwitch, this.mnuAnnunciatorReset });
            this.setupCodeToolMenu.Name = ResourceStrings.aze(366780640);
            resources.ApplyResources(this.setupCodeToolMenu, ResourceStrings.aze(366780640));
            // 
            // mnuSetupCodeChange
            // 
            this.mnuSetupCodeChange.Name = ResourceStrings.aze(366780604);
            resources.ApplyResources(this.mnuSetupCodeChange, ResourceStrings.aze(366780604));
            this.mnuSetupCodeChange.Click += new EventHandler(this.mnuSetupCodeChange_Click);
            // 
            // mnuSetupCodeEnter
            // 
            this.mnuSetupCodeEnter.Name = ResourceStrings.aze(366780560);
            resources.ApplyResources(this.mnuSetupCodeEnter, ResourceStrings.aze(366780560));
            this.mnuSetupCodeEnter.Click += new EventHandler(this.mnuSetupCodeEnter_Click);
            // 
            // mnuSwitch
            // 
            this.mnuSwitch.DropDownItems.AddRange(new ToolStripItem[] { this.mnuSwitchOn, this.mnuSwitchOff });
            this.mnuSwitch.Name = ResourceStrings.aze(366780518);
            resources.ApplyResources(this.mnuSwitch, ResourceStrings.aze(366780518));
            // 
            // mnuSwitchOn
            // 
            this.mnuSwitchOn.Name = ResourceStrings.aze(366780469);
            resources.ApplyResources(this.mnuSwitchOn, ResourceStrings.aze(366780469));
            this.mnuSwitchOn.Click += new EventHandler(this.mnuSwitchOn_Click);
            // 
            // mnuSwitchOff
            // 
            this.mnuSwitchOff.Name = ResourceStrings.aze(366780422);
            resources.ApplyResources(this.mnuSwitchOff, ResourceStrings.aze(366780422));
            this.mnuSwitchOff.Click += new EventHandler(this.mnuSwitchOff_Click);
            // 
            // mnuAnnunciatorReset
            // 
            this.mnuAnnunciatorReset.Name = ResourceStrings.aze(366780882);
            resources.ApplyResources(this.mnuAnnunciatorReset, ResourceStrings.aze(366780882));
            this.mnuAnnunciatorReset.Click += new EventHandler(this.mnuAnnunciatorReset_Click);
            // 
            // mnuSelectValue
            // 
            this.mnuSelectValue.Name = ResourceStrings.aze(366780832);
            resources.ApplyResources(this.mnuSelectValue, ResourceStrings.aze(366780832));
            this.mnuSelectValue.Click += new EventHandler(this.mnuSelectValue_Click);
            // 
            // userDefinedTypesToolMenu
            // 
            this.userDefinedTypesToolMenu.Name = ResourceStrings.aze(366780797);
            resources.ApplyResources(this.userDefinedTypesToolMenu, ResourceStrings.aze(366780797));
            this.userDefinedTypesToolMenu.Click += new EventHandler(this.userDefinedTypesToolMenu_Click);
            // 
            // mnuOperations
            // 
            this.mnuOperations.DropDownItems.AddRange(new ToolStripItem[] { this.mnuRecordCommand, this.mnuDeviceCommand, this.resetToolmenu, this.connectMenu, this.mnuReport, this.mnuCopyLocalDB, this.useCommonPoolPanel, this.reconnectToolMenu, this.toolStripMenuCommandWalkMode });
            this.mnuOperations.Name = ResourceStrings.aze(366780750);
            resources.ApplyResources(this.mnuOperations, ResourceStrings.aze(366780750));
            // 
            // mnuRecordCommand
            // 
            this.mnuRecordCommand.Name = ResourceStrings.aze(366780721);
            resources.ApplyResources(this.mnuRecordCommand, ResourceStrings.aze(366780721));
            this.mnuRecordCommand.Click += new EventHandler(this.mnuRecordCommand_Click);
            // 
            // mnuDeviceCommand
            // 
            this.mnuDeviceCommand.Name = ResourceStrings.aze(366780690);
            resources.ApplyResources(this.mnuDeviceCommand, ResourceStrings.aze(366780690));
            this.mnuDeviceCommand.Click += new EventHandler(this.mnuDeviceCommand_Click);
            // 
            // resetToolmenu
            // 
            this.resetToolmenu.Name = ResourceStrings.aze(366781160);
            resources.ApplyResources(this.resetToolmenu, ResourceStrings.aze(366781160));
            this.resetToolmenu.Click += new EventHandler(this.resetToolmenu_Click);
            // 
            // connectMenu
            // 
            this.connectMenu.Name = ResourceStrings.aze(366781125);
            resources.ApplyResources(this.connectMenu, ResourceStrings.aze(366781125));
            this.connectMenu.Click += new EventHandler(this.connectMenu_Click);
            // 
            // mnuReport
            // 
            this.mnuReport.Name = ResourceStrings.aze(366781104);
            resources.ApplyResources(this.mnuReport, ResourceStrings.aze(366781104));
            this.mnuReport.Click += new EventHandler(this.mnuReport_Click);
            // 
            // mnuCopyLocalDB
            // 
            this.mnuCopyLocalDB.Name = ResourceStrings.aze(366781061);
            resources.ApplyResources(this.mnuCopyLocalDB, ResourceStrings.aze(366781061));
            this.mnuCopyLocalDB.Click += new EventHandler(this.mnuCopyLocalDB_Click);
            // 
            // useCommonPoolPanel
            // 
            this.useCommonPoolPanel.DropDownItems.AddRange(new ToolStripItem[] { this.mnuPoolCommand1, this.mnuPoolCommand2 });
            this.useCommonPoolPanel.Name = ResourceStrings.aze(366781027);
            resources.ApplyResources(this.useCommonPoolPanel, ResourceStrings.aze(366781027));
            // 
            // mnuPoolCommand1
            // 
            this.mnuPoolCommand1.Name = ResourceStrings.aze(366780987);
            resources.ApplyResources(this.mnuPoolCommand1, ResourceStrings.aze(366780987));
            this.mnuPoolCommand1.Click += new EventHandler(this.mnuPoolCommand1_Click);
            // 
            // mnuPoolCommand2
            // 
            this.mnuPoolCommand2.Name = ResourceStrings.aze(366780933);
            resources.ApplyResources(this.mnuPoolCommand2, ResourceStrings.aze(366780933));
            this.mnuPoolCommand2.Click += new EventHandler(this.mnuPoolCommand2_Click);
            // 
            // reconnectToolMenu
            // 
            this.reconnectToolMenu.Name = ResourceStrings.aze(366781400);
            resources.ApplyResources(this.reconnectToolMenu, ResourceStrings.aze(366781400));
            this.reconnectToolMenu.Click += new EventHandler(this.reconnectToolMenu_Click);
            // 
            // toolStripMenuCommandWalkMode
            // 
            this.toolStripMenuCommandWalkMode.DropDownItems.AddRange(new ToolStripItem[] { this.mnuAnnunciatorTimeout, this.mnuAnnunciatorStop });
            this.toolStripMenuCommandWalkMode.Name = ResourceStrings.aze(366781359);
            resources.ApplyResources(this.toolStripMenuCommandWalkMode, ResourceStrings.aze(366781359));
            // 
            // mnuAnnunciatorTimeout
            // 
            this.mnuAnnunciatorTimeout.Name = ResourceStrings.aze(366781319);
            resources.ApplyResources(this.mnuAnnunciatorTimeout, ResourceStrings.aze(366781319));
            this.mnuAnnunciatorTimeout.Click += new EventHandler(this.mnuAnnunciatorTimeout_Click);
            // 
            // mnuAnnunciatorStop
            // 
            this.mnuAnnunciatorStop.Name = ResourceStrings.aze(366781290);
            resources.ApplyResources(this.mnuAnnunciatorStop, ResourceStrings.aze(366781290));
            this.mnuAnnunciatorStop.Click += new EventHandler(this.mnuAnnunciatorStop_Click);
            // 
            // mnuFilter
            // 
            this.mnuFilter.Name = ResourceStrings.aze(366781256);
            resources.ApplyResources(this.mnuFilter, ResourceStrings.aze(366781256));
            this.mnuFilter.Click += new EventHandler(this.mnuFilter_Click);
            // 
            // panelGrid
            // 
            this.panelGrid.Controls.Add(this.splitContainer2);
            resources.ApplyResources(this.panelGrid, ResourceStrings.aze(366781236));
            this.panelGrid.Name = ResourceStrings.aze(366781236);
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, ResourceStrings.aze(366781227));
            this.splitContainer2.Name = ResourceStrings.aze(366781227);
            // 
            // panelSearch
            // 
            this.panelSearch.Controls.Add(this.toolStripSearch);
            resources.ApplyResources(this.panelSearch, ResourceStrings.aze(366774974));
            this.panelSearch.Name = ResourceStrings.aze(366774974);
            // 
            // toolStripSearch
            // 
            resources.ApplyResources(this.toolStripSearch, ResourceStrings.aze(366774957));
            this.toolStripSearch.Items.AddRange(new ToolStripItem[] { this.toolStripLabelDevice, this.toolStripComboDevice, this.toolStripComboPanel, this.toolStripLabelStart, this.toolStripTextBoxStart, this.toolStripLabelEnd, this.toolStripTextBoxEnd, this.toolStripButtonApply });
            this.toolStripSearch.Name = ResourceStrings.aze(366774957);
            // 
            // toolStripLabelDevice
            // 
            this.toolStripLabelDevice.Name = ResourceStrings.aze(366774940);
            resources.ApplyResources(this.toolStripLabelDevice, ResourceStrings.aze(366774940));
            // 
            // toolStripComboDevice
            // 
            this.toolStripComboDevice.DropDownStyle = ComboBoxStyle.DropDownList;
            this.toolStripComboDevice.Name = ResourceStrings.aze(366774922);
            resources.ApplyResources(this.toolStripComboDevice, ResourceStrings.aze(366774922));
            this.toolStripComboDevice.SelectedIndexChanged += new EventHandler(this.toolStripComboDevice_SelectedIndexChanged);
            // 
            // toolStripComboPanel
            // 
            this.toolStripComboPanel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.toolStripComboPanel.Name = ResourceStrings.aze(366774897);
            resources.ApplyResources(this.toolStripComboPanel, ResourceStrings.aze(366774897));
            this.toolStripComboPanel.SelectedIndexChanged += new EventHandler(this.toolStripComboPanel_SelectedIndexChanged);
            // 
            // toolStripLabelStart
            // 
            this.toolStripLabelStart.Name = ResourceStrings.aze(366774882);
            resources.ApplyResources(this.toolStripLabelStart, ResourceStrings.aze(366774882));
            // 
            // toolStripTextBoxStart
            // 
            resources.ApplyResources(this.toolStripTextBoxStart, ResourceStrings.aze(366774856));
            this.toolStripTextBoxStart.Name = ResourceStrings.aze(366774856);
            this.toolStripTextBoxStart.KeyPress += new KeyPressEventHandler(this.NumericTextBox_KeyPress);
            // 
            // toolStripLabelEnd
            // 
            this.toolStripLabelEnd.Name = ResourceStrings.aze(366774842);
            resources.ApplyResources(this.toolStripLabelEnd, ResourceStrings.aze(366774842));
            // 
            // toolStripTextBoxEnd
            // 
            resources.ApplyResources(this.toolStripTextBoxEnd, ResourceStrings.aze(366774816));
            this.toolStripTextBoxEnd.Name = ResourceStrings.aze(366774816);
            this.toolStripTextBoxEnd.KeyPress += new KeyPressEventHandler(this.NumericTextBox_KeyPress);
            // 
            // toolStripButtonApply
            // 
            this.toolStripButtonApply.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonApply, ResourceStrings.aze(366774800));
            this.toolStripButtonApply.Name = ResourceStrings.aze(366774800);
            this.toolStripButtonApply.Click += new EventHandler(this.toolStripButtonApply_Click);
            // 
            // splitContainerMain
            // 
            resources.ApplyResources(this.splitContainerMain, ResourceStrings.aze(366781201));
            this.splitContainerMain.Name = ResourceStrings.aze(366781201);
            this.splitContainerMain.Panel1.Controls.Add(this.splitContainer1);
            this.splitContainerMain.Panel2.BackColor = SystemColors.ButtonFace;
            this.splitContainerMain.Panel2Collapsed = true;
            // 
            // contextMenuStripGrid
            // 
            this.contextMenuStripGrid.Items.AddRange(new ToolStripItem[] { this.toolStripMenuItemGrid });
            this.contextMenuStripGrid.Name = ResourceStrings.aze(366783743);
            resources.ApplyResources(this.contextMenuStripGrid, ResourceStrings.aze(366783719));
            // 
            // toolStripMenuItemGrid
            // 
            this.toolStripMenuItemGrid.Name = ResourceStrings.aze(366783694);
            resources.ApplyResources(this.toolStripMenuItemGrid, ResourceStrings.aze(366783694));
            // 
            // liveEventLogContextMenuStrip
            // 
            this.liveEventLogContextMenuStrip.Items.AddRange(new ToolStripItem[] { this.mnuClearLiveEventLog });
            this.liveEventLogContextMenuStrip.Name = ResourceStrings.aze(366783670);
            resources.ApplyResources(this.liveEventLogContextMenuStrip, ResourceStrings.aze(366783670));
            // 
            // mnuClearLiveEventLog
            // 
            this.mnuClearLiveEventLog.Name = ResourceStrings.aze(366783651);
            resources.ApplyResources(this.mnuClearLiveEventLog, ResourceStrings.aze(366783651));
            this.mnuClearLiveEventLog.Click += new EventHandler(this.mnuClearLiveEventLog_Click);
            // 
            // liveEventLogTimer
            // 
            this.liveEventLogTimer.Interval = 1000;
            this.liveEventLogTimer.Tick += new EventHandler(this.liveEventLogTimer_Tick);
            // 
            // toolStripStatus
            // 
            resources.ApplyResources(this.toolStripStatus, ResourceStrings.aze(366783618));
            this.toolStripStatus.Name = ResourceStrings.aze(366783618);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = ResourceStrings.aze(366783599);
            resources.ApplyResources(this.contextMenuStrip1, ResourceStrings.aze(366783599));
            // 
            // CommandControlView
            // 
            resources.ApplyResources(this, ResourceStrings.aze(366775240));
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerMain);
            this.Controls.Add(this.toolStripStatus);
            this.helpProvider.SetHelpKeyword(this, resources.GetString(ResourceStrings.aze(366783576)));
            this.helpProvider.SetHelpNavigator(this, (HelpNavigator)resources.GetObject(ResourceStrings.aze(366783552)));
            this.Name = ResourceStrings.aze(366783530);
            this.helpProvider.SetShowHelp(this, (bool)resources.GetObject(ResourceStrings.aze(366783501)));
            this.Load += new EventHandler(this.CommandControlView_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panelFlags.ResumeLayout(false);
            this.panelControllerTime.ResumeLayout(false);
            this.panelControllerTime.PerformLayout();
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.panelGrid.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainer2).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.panelSearch.ResumeLayout(false);
            this.panelSearch.PerformLayout();
            this.toolStripSearch.ResumeLayout(false);
            this.toolStripSearch.PerformLayout();
            this.splitContainerMain.Panel1.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainerMain).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.contextMenuStripGrid.ResumeLayout(false);
            this.liveEventLogContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Designer

        #region Nested Types

        [Serializable]
        private sealed partial class StaticCache
        {
            /// <summary>
            /// One shared instance whose methods are passed as delegates for permission checks and
            /// for picking value devices and selectable indexes.
            /// </summary>
            public static readonly StaticCache Instance = new StaticCache();
        }

        private sealed partial class FlagsUpdateRequest
        {
            /// <summary>
            /// Captured by RequestDeviceFlags so the thread-pool callback has the handler, the
            /// owner and the device without reading the view's fields later.
            /// </summary>
            public EventHandler<EventUdDeviceFlagsChangedParameters> flagsHandler;
            public CommandControlView owner;
            public ATSDevices deviceType;
        }

        /// <summary>
        /// Wraps the search tool strip and looks up its items by name each call. Its constructor
        /// adds the location check list as a split button before the strip's last item, the apply
        /// button.
        /// </summary>
        private sealed class CommandToolbar
        {
            private readonly ToolStrip toolStrip;
            private readonly ToolStripCheckList checkList = new ToolStripCheckList();

            public CommandToolbar(ToolStrip toolStrip)
            {
                this.toolStrip = toolStrip;
                this.AddCheckList(this.checkList);
            }

            public bool IsCheckListVisible()
            {
                return this.toolStrip.Items[ResourceStrings.aze(366778741)].Visible;
            }

            public void SetCheckListVisible(bool visible)
            {
                this.toolStrip.Items[ResourceStrings.aze(366778741)].Visible = visible;
            }

            public ToolStripCheckList GetCheckList()
            {
                return this.checkList;
            }

            public LocationItemData[] GetSelectedItems()
            {
                // Returns null while the check list button is hidden, which CreateRangeFilter
                // treats as "no location filter".
                var button = this.toolStrip.Items[ResourceStrings.aze(366778741)] as ToolStripSplitButton;
                if (!button.Visible)
                {
                    return null;
                }
                return ((button.DropDownItems[0] as ToolStripControlHost).Control as ToolStripCheckList).GetSelectedItems;
            }

            public RangeType GetSelectedMode()
            {
                return ((this.toolStrip.Items[ResourceStrings.aze(366774897)] as ToolStripComboBox).SelectedItem as ModeOption).GetMode();
            }

            /// <summary>
            /// An empty box gives null. Other text goes through Convert.ToInt32, which throws on a
            /// non-numeric value or one out of int range.
            /// </summary>
            public int? GetEndValue()
            {
                var textBox = this.toolStrip.Items[ResourceStrings.aze(366774816)] as ToolStripTextBox;
                if (textBox.Text.Equals(string.Empty))
                {
                    return null;
                }
                return Convert.ToInt32(textBox.Text);
            }

            public void SetEndValue(int? value)
            {
                (this.toolStrip.Items[ResourceStrings.aze(366774816)] as ToolStripTextBox).Text = value.HasValue ? value.ToString() : string.Empty;
            }

            public int? GetStartValue()
            {
                var textBox = this.toolStrip.Items[ResourceStrings.aze(366774856)] as ToolStripTextBox;
                if (textBox.Text.Equals(string.Empty))
                {
                    return null;
                }
                return Convert.ToInt32(textBox.Text);
            }

            public void SetStartValue(int? value)
            {
                (this.toolStrip.Items[ResourceStrings.aze(366774856)] as ToolStripTextBox).Text = value.HasValue ? value.ToString() : string.Empty;
            }

            /// <summary>
            /// Setting SelectedIndex to 0 raises the combo's change event, which does nothing until
            /// the view is initialized. An empty array makes it throw.
            /// </summary>
            public void SetModes(object[] modes)
            {
                var comboBox = this.toolStrip.Items[ResourceStrings.aze(366774897)] as ToolStripComboBox;
                comboBox.Items.Clear();
                comboBox.Items.AddRange(modes);
                comboBox.SelectedIndex = 0;
            }

            public void SetDevices(List<DeviceChoice> devices)
            {
                var comboBox = this.toolStrip.Items[ResourceStrings.aze(366774922)] as ToolStripComboBox;
                comboBox.Items.Clear();
                comboBox.Items.AddRange(devices.ToArray());
                comboBox.SelectedIndex = 0;
            }

            /// <summary>
            /// Enables or disables the mode combo together with all range controls.
            /// </summary>
            public void SetModeEnabled(bool enabled)
            {
                (this.toolStrip.Items[ResourceStrings.aze(366774897)] as ToolStripComboBox).Enabled = enabled;
                this.SetRangeEnabled(enabled);
            }

            /// <summary>
            /// Disabling also clears the start and end text. The check list and apply items are
            /// skipped when not found by name.
            /// </summary>
            public void SetRangeEnabled(bool enabled)
            {
                ToolStripItem item = this.toolStrip.Items[ResourceStrings.aze(366774856)];
                item.Enabled = enabled;
                if (!enabled)
                {
                    item.Text = string.Empty;
                }
                item = this.toolStrip.Items[ResourceStrings.aze(366774816)];
                item.Enabled = enabled;
                if (!enabled)
                {
                    item.Text = string.Empty;
                }
                item = this.toolStrip.Items[ResourceStrings.aze(366778741)];
                if (item != null)
                {
                    item.Enabled = enabled;
                }
                item = this.toolStrip.Items[ResourceStrings.aze(366774800)];
                if (item != null)
                {
                    item.Enabled = enabled;
                }
            }

            /// <summary>
            /// Selects the first device and first mode, each only if the combo has items, then
            /// disables and clears the range controls.
            /// </summary>
            public void ResetControls()
            {
                this.SelectDevice(0);
                this.SelectMode(0);
                this.SetRangeEnabled(false);
            }

            private void SelectDevice(int index)
            {
                var comboBox = this.toolStrip.Items[ResourceStrings.aze(366774922)] as ToolStripComboBox;
                if (index >= comboBox.Items.Count)
                {
                    return;
                }
                comboBox.SelectedIndex = index;
            }

            private void SelectMode(int index)
            {
                var comboBox = this.toolStrip.Items[ResourceStrings.aze(366774897)] as ToolStripComboBox;
                if (index >= comboBox.Items.Count)
                {
                    return;
                }
                comboBox.SelectedIndex = index;
            }

            /// <summary>
            /// Idempotent: a button with the check list's name is reused. Otherwise a new split
            /// button hosting the control is inserted at Count - 1. For example, with 8 items it
            /// goes to position 7, just before the apply button.
            /// </summary>
            private ToolStripItem AddCheckList(UserControl control)
            {
                ToolStripItem existing = this.FindItem(ResourceStrings.aze(366778741));
                if (existing != null)
                {
                    return existing;
                }
                var host = new ToolStripControlHost(control);
                var button = new ToolStripSplitButton();
                button.Name = ResourceStrings.aze(366778741);
                button.DisplayStyle = ToolStripItemDisplayStyle.Text;
                button.Text = CultureResources.GetString(ResourceStrings.aze(366778722));
                button.DropDownItems.Add(host);
                this.toolStrip.Items.Insert(this.toolStrip.Items.Count - 1, button);
                return button;
            }

            private ToolStripItem FindItem(string name)
            {
                foreach (ToolStripItem item in this.toolStrip.Items)
                {
                    // Item names are compared ignoring case with the invariant culture.
                    if (item.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        private sealed partial class PermissionFilter
        {
            /// <summary>
            /// Carries the permission result and index predicate used by its Includes method when
            /// filtering value commands.
            /// </summary>
            public Predicate<ItemIndex> filter;
            public bool allowed;
        }

        /// <summary>
        /// Pairs a RangeType with its localized label. ToString returns the label so the mode combo
        /// displays it.
        /// </summary>
        private sealed class ModeOption
        {
            private RangeType mode;
            private string label;

            internal ModeOption(RangeType mode, string label)
            {
                this.SetMode(mode);
                this.SetLabel(label);
            }

            internal RangeType GetMode()
            {
                return this.mode;
            }

            private void SetMode(RangeType value)
            {
                this.mode = value;
            }

            internal string GetLabel()
            {
                return this.label;
            }

            private void SetLabel(string value)
            {
                this.label = value;
            }

            public override string ToString()
            {
                return this.GetLabel();
            }
        }

        private sealed partial class LiveLogRequest
        {
            /// <summary>
            /// Snapshot of one live log event, passed to the UI thread through AddToLog.
            /// </summary>
            public CommandControlView owner;
            public DateTime timeStamp;
            public int uniqueId;
            public int category;
            public int eventId;
            public int eventSource;
            public int sourceId;
            public string eventText;
            public int? area;
            public long? details;
        }

        private sealed partial class RecordCursor
        {
            /// <summary>
            /// Shared mutable index read by the predicates built in GetRecordDescriptions.
            /// </summary>
            public int currentIndex;
        }

        private sealed partial class FlagsRequest
        {
            /// <summary>
            /// Snapshot of one flag update, applied on the UI thread by Apply.
            /// </summary>
            public int deviceType;
            public CommandControlView owner;
            public IDictionary<string, bool> deviceFlags;
            public int deviceIndex;
        }

        private sealed partial class DeviceChoice
        {
            /// <summary>
            /// Device combo entry; ToString returns the name so the combo shows it.
            /// </summary>
            private int id;
            private string name;

            public DeviceChoice(int id, string name)
            {
                this.id = id;
                this.name = name;
            }

            public override string ToString()
            {
                return this.name;
            }
        }

        #endregion Nested Types
    }
}
