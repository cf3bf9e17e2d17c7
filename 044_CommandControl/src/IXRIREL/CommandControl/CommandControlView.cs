using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using IXRIREL.Config;
using IXRIREL.Utilities;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace IXRIREL.CommandControl
{
    /// <summary>
    /// The control that is integrated into the Universal Dispatcher main interface.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Dispose defined but not used; Control is always disposed")]
    public partial class CommandControlView : UserControl, IPanelStatusObserver, ICommandControl, IPluginControl, IDeviceOperationSource
    {
        /// <summary>
        /// Passed as the format argument of every EventUdDeviceLog that Log and Warn build.
        /// </summary>
        const int ConsoleLogFormat = 12649216;

        /// <summary>
        /// These three are set once by the constructor. _dbConnectionFactory is called once per
        /// query, and each connection and command is disposed by a using block right after the
        /// read.
        /// </summary>
        private readonly IUdFailureLog _failureLog;
        private readonly IUdEnvironmentInfo _environmentInfo;
        private readonly Func<IDbConnection> _dbConnectionFactory;
        /// <summary>
        /// The public delegate fields below are assigned by the host. Every raise site in this
        /// class checks its field for null, so an unassigned field turns that action into a no-op
        /// rather than an error.
        /// </summary>
        public EventHandler<EventUdDeviceLog> DeviceLogHandler;
        public EventHandler<EventUdDeviceReportParameters> DevicesReportHandler;
        public EventHandler<EventUdDeviceEngineerResetParameters> GetEngineerResetCodeHandler;
        public Action<string> LogUserName;
        /// <summary>
        /// Outlet for device commands: PerformOperation, deviceOperation_CommandClick and
        /// SendVisibleDevices raise it with _deviceId first, and InitControl also hands it to
        /// _consoleLog.
        /// </summary>
        public EventHandler<EventUdDevicePerformOperationParameters> PerformOperationHandler;
        public EventHandler<EventUdReconnectCommandParameters> ReconnectCommandAndControlHandler;
        /// <summary>
        /// Called each time the reset submenu opens. A missing delegate or a returned code of 0
        /// leaves every item in that submenu disabled.
        /// </summary>
        public RequestDeviceResetCodeDelegate RequestResetCodeAction;
        public EventHandler<EventUdDeviceFlagsChangedParameters> UpdateSelectedFlagsHandler;
        /// <summary>
        /// Queried by InitControl for menu visibility, by CreateContextMenu for which sections to
        /// build, and by CheckDeviceMenuItens for the alias-editing permission.
        /// </summary>
        private readonly Predicate<UdPermissionType> _isAuthorized;
        /// <summary>
        /// Column order of the status grid, keyed by the ToString of an ATSDevices value.
        /// InitControl loads it from a file, SaveColumnsOrder updates it, and a login clears it in
        /// memory.
        /// </summary>
        private Dictionary<string, List<ColumnOrder>> _orderColumnsPerDevice;
        private string _userLogin;
        /// <summary>
        /// Offset added to the current UTC time by UpdatePanelTime. It is only set by UpdateTime,
        /// so it stays TimeSpan.Zero until the first time event arrives.
        /// </summary>
        private TimeSpan _timeSpan;
        private DateTimePicker _datePicker;
        /// <summary>
        /// The panel id given to Show. It is the Area filter of the database queries and the first
        /// argument of every outgoing event.
        /// </summary>
        private int _deviceId;
        /// <summary>
        /// Location layout for the panel's firmware. It must be assigned before
        /// SetListTextTableName runs, because GetLocationCombo and the zone branch read it.
        /// </summary>
        private XmlLocationParser _locationsDevice;
        /// <summary>
        /// DataSource of _liveEventLogGrid, so adding or clearing items redraws the log. ClearLog
        /// locks on this list while clearing it.
        /// </summary>
        private readonly BindingList<LiveEventLogItem> _deviceLogList;
        private ToolbarHelper _deviceSelectBar;
        /// <summary>
        /// Set only at the end of a successful InitControl. Until then,
        /// locationTypeCombo_SelectedIndexChanged and DeviceTypeChanged return at once, so the
        /// combo events raised while the toolbar is being filled do not rebuild the grid early.
        /// </summary>
        private bool _controlStartedUp;
        private readonly DataGridView _liveEventLogGrid;
        private ControlDefinition _statusControlTemplateProvider;
        /// <summary>
        /// Device type shown in the grid. ChangedDevices and the device combo handler assign it,
        /// and the column-order and context-menu lookups use it as their key.
        /// </summary>
        private ATSDevices _currentDevice;
        private ControlMode _controlMode;
        /// <summary>
        /// Created once by CreateCommandControl and kept for the life of the view. A second
        /// InitControl reuses it instead of creating another one.
        /// </summary>
        private IStatusControl _statusControl;
        /// <summary>
        /// Status data for every device type of the panel, including its records and location
        /// blocks. ShowDeviceStatusDialog replaces it with the dialog's list whether or not the
        /// dialog is confirmed.
        /// </summary>
        private List<StatusDeviceData> _devicesList;
        private DateTimePicker _timePicker;
        private AtsTimeZoneInfo _atsTimeZoneInfo;
        private Types _types;
        private CheckBox _currentTimeCheckBox;
        /// <summary>
        /// Built by InitControl from the diagnostics items and returned as is by
        /// IDeviceOperationSource.GetOperationState.
        /// </summary>
        private IDeviceStatusSource _statusSource;
        private IContainer components;
        private SplitContainer _outerSplitContainer;
        private SplitContainer _mainSplitContainer;
        private Panel _gridPanel;
        private Panel _toolStripPanel;
        private ToolStrip _toolStrip;
        private ToolStripLabel _deviceTypeLabel;
        private Label _panelTimeLabel;
        private TextBox _errorMessageTextBox;
        private ToolStripComboBox _deviceTypeCombo;
        private MenuStrip _menuStrip;
        private ToolStripMenuItem _globalMenuItem;
        private ToolStripMenuItem _loginMenuItem;
        private ToolStripMenuItem resetParamsMenuItem;
        private Panel _timePanel;
        private Panel _statusPanel;
        private ContextMenuStrip _statusContextMenuStrip;
        private ToolStripMenuItem _statusContextMenuItem;
        private ToolStripMenuItem _dateTimeMenuItem;
        private ToolStripComboBox _locationTypeCombo;
        private ToolStripLabel _minLabel;
        private ToolStripTextBox _minTextBox;
        private ToolStripLabel _maxLabel;
        private ToolStripTextBox _maxTextBox;
        private ToolStripButton _refreshButton;
        private ToolStripMenuItem _commandsMenuItem;
        private ContextMenuStrip _logListContextMenuStrip;
        private ToolStripMenuItem _clearLogMenuItem;
        private System.Windows.Forms.Timer _statusListUpdateTimer;
        private ToolStripTextBox _passwordControl;
        private ToolStripMenuItem _loginConfirmMenuItem;
        private ToolStripTextBox _resetCodeTextBox;
        private ToolStripTextBox _mainboardTextBox;
        private ToolStripMenuItem _resetProfileMenuItem;
        private FlowLayoutPanel deviceStatus_FlowLayoutPanel;
        private SplitContainer _liveLogTab;
        private ToolStripMenuItem _controlCommandMenuItem;
        private StatusStrip _statusStrip;
        private ContextMenuStrip _emptyContextMenuStrip;
        private HelpProvider _helpProvider;
        private ToolStripMenuItem _controlMenuItem;
        private ToolStripMenuItem _panelCommandMenuItem;
        private ToolStripMenuItem _digitalSignageMessageListMenuItem;
        private ToolStripMenuItem _setDateTimeMenuItem;
        private ToolStripMenuItem _reportMenuItem;
        private ToolStripMenuItem _displayPtpPortMenuItem;
        private ToolStripMenuItem _voiceAnnunciatorMessageMenuItem;
        private ToolStripMenuItem _voiceAnnunciatorStartMenuItem;
        private ToolStripMenuItem _voiceAnnunciatorStopMenuItem;
        private ToolStripMenuItem _walkTestModulesMenuItem;
        private ToolStripMenuItem _walkTestNormalMenuItem;
        private ToolStripMenuItem _walkTestPretestMenuItem;
        private ToolStripMenuItem _walkTestResetMenuItem;
        private ToolStripMenuItem _digitalSignageMessageMenuItem;
        /// <summary>
        /// Built by GetLocationFormat during InitControl and passed to _consoleLog.Initialize. Each
        /// key is a device number and each value its formatted label.
        /// </summary>
        private ICollection<KeyValuePair<short, string>> _digitalSignageMessageKeys;
        /// <summary>
        /// Slots are filled in InitControl so index 0 is All, 1 is Range and 2 is Configured.
        /// SetModeItems selects index 0 by default.
        /// </summary>
        private ModeOption[] _locationMenuInfo = new ModeOption[3];
        /// <summary>
        /// Starts at -1, meaning no device has been chosen yet. InitControl sets it to the first
        /// device type that goes into the combo, and ChangedDevices then opens with that type.
        /// </summary>
        private int _initialDeviceTypeID = -1;
        /// <summary>
        /// Per-device context menu for the grid. A value is null when the user has neither command
        /// permission, because CreateContextMenu returns null in that case.
        /// </summary>
        private Dictionary<ATSDevices, ContextMenuStrip> _toolZoneDeviceCommandContextMenu = new Dictionary<ATSDevices, ContextMenuStrip>();
        /// <summary>
        /// Receives the log delegates and the signage keys in InitControl, the time converter in
        /// UpdateTime, and every control-view change event.
        /// </summary>
        private CommandRouter _consoleLog = new CommandRouter();

        /// <summary>
        /// InitializeComponent must run first, because the password mask and
        /// InitCheckAndDatePickers both touch controls that the designer code creates. The log grid
        /// is built in code and goes into Panel2 of _liveLogTab. The status control is added to
        /// Panel1 later by CreateCommandControl.
        /// </summary>
        public CommandControlView(IUdFailureLog failureLog, IUdEnvironmentInfo environmentInfo, Func<IDbConnection> dbConnectionFactory, Predicate<UdPermissionType> isAuthorized)
        {
            _failureLog = failureLog;
            _environmentInfo = environmentInfo;
            _dbConnectionFactory = dbConnectionFactory;
            _isAuthorized = isAuthorized;

            InitializeComponent();
            _passwordControl.TextBox.PasswordChar = '*';
            InitCheckAndDatePickers();

            _orderColumnsPerDevice = new Dictionary<string, List<ColumnOrder>>();

            _deviceLogList = new BindingList<LiveEventLogItem>();
            // The grid's context menu is _logListContextMenuStrip, whose only item asks for
            // confirmation before clearing the log.
            _liveEventLogGrid = CreateDataGrid(_logListContextMenuStrip, _deviceLogList);
            _liveLogTab.Panel2.Controls.Add(_liveEventLogGrid);
        }

        /// <summary>
        /// Device value used for panel-wide commands. Reconnect passes it to ChangedDevices to
        /// clear the view: GetDeviceStatusData finds no entry for it unless some entry has Id -1,
        /// so only _currentDevice changes.
        /// </summary>
        public static ATSDevices NoneDevice = (ATSDevices)(-1);

        /// <summary>
        /// Read-only, full-row grid over the given list. Rows appear and disappear as
        /// LiveEventLogItem objects are added to or removed from the BindingList.
        /// </summary>
        static DataGridView CreateDataGrid(ContextMenuStrip contextMenu, BindingList<LiveEventLogItem> collection)
        {
            return new DataGridView {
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
                DataSource = collection
            };
        }

        /// <summary>
        /// Runs the same loading steps as Show on a temporary view that is never displayed, with a
        /// permission check that allows everything, and returns the device status data. The view
        /// and the database connection are both disposed on the way out. A firmware without a
        /// control definition throws NotSupportedException to the caller.
        /// </summary>
        internal static List<StatusDeviceData> LoadStatusDevices(
            IUdFailureLog failureLog,
            IUdEnvironmentInfo environmentInfo,
            int deviceId, Func<IDbConnection> dbConnectionFactory)
        {
            using (var commandControlView = new CommandControlView(failureLog, environmentInfo, dbConnectionFactory, _ => true))
            {
                // _deviceId must be set before SetListTextTableName runs, because every location
                // and record query filters on it.
                commandControlView._deviceId = deviceId;
                DeviceItemData panelModelData;
                using (var dbConnection = dbConnectionFactory())
                using (var dbCommand = dbConnection.CreateCommand())
                    panelModelData = PanelModelData.GetPanelData(dbCommand, deviceId);

                var controlDefinition = PanelModelData.ValueOf((PanelModel)panelModelData.Model).GetControlDefinition(panelModelData.FwVersion);
                if (controlDefinition == null) {
                    throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "Panel needs a newer firmware: {0}", panelModelData.FwVersion));
                }
                commandControlView._statusControlTemplateProvider = new ControlDefinition(controlDefinition);
                PanelModelData panelModel = PanelModelData.ValueOf((PanelModel)panelModelData.Model);
                string entitiesDefinition = panelModel.GetEntitiesDefinition(panelModelData.FwVersion);
                ILoaderContext loaderContext = panelModel.GetLoaderContext(panelModelData.FwVersion);
                var xmlBasicPropertyParser = new XmlBasicPropertyParser(entitiesDefinition, loaderContext, ManifestStringTable.ResolveString(-1378800412));
                // _locationsDevice must be set before SetListTextTableName, because
                // GetLocationCombo reads it for the zone and input device types.
                commandControlView._locationsDevice = panelModel.GetLocationDevice(panelModelData.FwVersion);
                commandControlView.SetListTextTableName(commandControlView._statusControlTemplateProvider.GetDevicesStatusData(), xmlBasicPropertyParser);
                TypeMaker typeMaker = panelModel.GetTypeMaker(failureLog, panelModelData.FwVersion);
                var panelTypes = new Types {
                    AtsTimeZone = new AtsTimeZoneInfo(1, 3, 4, 9, 4),
                    EventTypeEnum = typeMaker.GetDefType("EventTypes"),
                    EventSourceEnum = typeMaker.GetDefType("EventSource"),
                    EventCategoryEnum = typeMaker.GetDefType("EventCategory"),
                    EventDetailEnum = typeMaker.GetDefType("EventDetails"),
                    EventDetailTypes = new EventDetailsEnumTypes(typeMaker)
                };
                return commandControlView._statusControlTemplateProvider.GetDevicesStatusData();
            }
        }

        public string UserLogin {
            get { return _userLogin; }
        }

        /// <summary>
        /// Sets the view up for one panel and returns false, after logging the arguments and
        /// showing the message, if any step throws. The order of steps matters. The status control
        /// must exist before its images are set. The toolbar helper must exist before it is filled.
        /// The mode items must be in place before ChangedDevices runs, and ChangedDevices sets the
        /// _currentDevice key that the column-order and context-menu lookups use afterwards.
        /// </summary>
        public bool InitControl(List<StatusDeviceData> statusDeviceDataList, Types types, ICollection<string> diagnosticsItems) {
            try {
                _globalMenuItem.Visible = _isAuthorized(UdPermissionType.CCUserCommandControl);
                _controlMenuItem.Visible = _isAuthorized(UdPermissionType.CCUserMenuControl);
                _commandsMenuItem.Visible = _isAuthorized(UdPermissionType.CCUserPcuiCommands);
                // Each of these items is shown only when the panel's diagnostics items contain the
                // matching name.
                _digitalSignageMessageListMenuItem.Visible = diagnosticsItems.Contains("DigitalSignageList");
                _digitalSignageMessageMenuItem.Visible = diagnosticsItems.Contains("DigitalSignageMsg");
                // The message item's visibility comes from diagnostics, but whether it is enabled
                // comes from a separate permission.
                _digitalSignageMessageMenuItem.Enabled = _isAuthorized(UdPermissionType.CCCreateDigitalSignMsg);
                _voiceAnnunciatorMessageMenuItem.Visible = diagnosticsItems.Contains("VoiceAnnunciatorMsg");
                _walkTestModulesMenuItem.Visible = diagnosticsItems.Contains("WalkTestModules");
                _displayPtpPortMenuItem.Visible = diagnosticsItems.Contains("DisplayPTPPortMenu");
                _statusSource = DiagnosticsFilter.Create(diagnosticsItems);

                _types = types;
                // The saved column orders are reloaded from the history file further down, so
                // clearing them here drops the previous panel's entries.
                _orderColumnsPerDevice.Clear();
                _devicesList = statusDeviceDataList;
                ClearLog();

                // The status control is only created on the first call. Later calls reuse it and
                // only replace its images, columns and rows.
                if (_statusControl == null)
                {
                    CreateCommandControl(null);
                }

                var statusOff = ResourceLoader.LoadBitmap(GetType(), "IXRIREL.CommandControl.Resources.STATUS_OFF.ico");
                var statusOn = ResourceLoader.LoadBitmap(GetType(), "IXRIREL.CommandControl.Resources.STATUS_ON.ico");
                var statusNoSupported = ResourceLoader.LoadBitmap(GetType(), "IXRIREL.CommandControl.Resources.STATUS_NO_SUPPORTED.ico");
                _statusControl.SetStatusImages(statusOff, statusOn, statusNoSupported);

                if (_deviceSelectBar == null) {
                    _deviceSelectBar = new ToolbarHelper(_toolStrip);
                }

                var comboContent = new List<DeviceEntry>();
                _initialDeviceTypeID = -1;
                DeviceStatusDialog.Initialize(statusDeviceDataList);
                // Holds the user's Personal folder for now. It is combined with a file name
                // further down to build the history file path.
                var historyFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Clearing the status-light panel and the context menus first keeps a repeated
                // InitControl from duplicating labels or hitting duplicate dictionary keys.
                deviceStatus_FlowLayoutPanel.Controls.Clear();
                _toolZoneDeviceCommandContextMenu.Clear();
                DeviceEntry item;
                ContextMenuStrip commandContextMenu;
                // Zone, CoreInput and RemoteInput do not go into the device combo. Each becomes a
                // labelled group of status lights in the flow panel instead. Every other type gets
                // a combo entry and a context menu. For example, the list [Zone, AreasDev,
                // OutputDev] gives a Zone light group, the combo entries AreasDev and OutputDev,
                // and _initialDeviceTypeID set to the AreasDev id.
                foreach (var deviceData in statusDeviceDataList) {
                    switch (deviceData.Id)
                    {
                        case (int)ATSDevices.Zone:
                            InitControl(deviceData, CultureResources.GetString("CCAU7"));
                            continue;
                        case (int)ATSDevices.CoreInput:
                            InitControl(deviceData, CultureResources.GetString("CCAU9"));
                            continue;
                        case (int)ATSDevices.RemoteInput:
                            InitControl(deviceData, CultureResources.GetString("CCAU15"));
                            continue;
                    }

                    item = new DeviceEntry(deviceData.Id, deviceData.Name);
                    comboContent.Add(item);

                    commandContextMenu = CreateContextMenu((ATSDevices)deviceData.Id, deviceData.CommandList);
                    // A repeated device id makes Add throw, and the catch below then turns that
                    // into a false result.
                    _toolZoneDeviceCommandContextMenu.Add((ATSDevices)deviceData.Id, commandContextMenu);
                    if (_initialDeviceTypeID == -1) _initialDeviceTypeID = deviceData.Id;
                }
                // Filling the combo selects index 0, which can raise
                // deviceTypeCombo_SelectedIndexChanged. On the first call DeviceTypeChanged
                // returns at once because _controlStartedUp is still false, and ChangedDevices
                // below sets the device in any case.
                _deviceSelectBar.SetDeviceChoices(comboContent);

                // Index 0 is All, matching the starting mode; see _locationMenuInfo.
                _locationMenuInfo[0] = new ModeOption(ControlMode.All, CultureResources.GetString("CCAU16"));
                _locationMenuInfo[1] = new ModeOption(ControlMode.Range, CultureResources.GetString("CCAU17"));
                _locationMenuInfo[2] = new ModeOption(ControlMode.Configured, CultureResources.GetString("CCAU18"));

                // SetModeItems also selects index 0. locationTypeCombo_SelectedIndexChanged
                // ignores that selection until _controlStartedUp is true.
                _deviceSelectBar.SetModeItems(_locationMenuInfo);
                _controlMode = ControlMode.All;

                // Empty min/max boxes and disabled inputs match the All mode that is set just
                // above.
                _deviceSelectBar.SetStartValue(null);
                _deviceSelectBar.SetEndValue(null);
                // Fills the location check list from the first entry of the list. An empty list
                // throws here and ends in the catch below.
                UpdateDeviceLocation(statusDeviceDataList[0]);
                _deviceSelectBar.SetInputsEnabled(false);
                ChangedDevices((ATSDevices)_initialDeviceTypeID, _controlMode, null);

                // The resolved format combines the Personal folder with the name
                // "CommandControl_Columns". If the file does not deserialize to the expected
                // dictionary type, the empty dictionary cleared above is kept.
                historyFile = string.Format(ManifestStringTable.ResolveString(-1378796444), historyFile, "CommandControl_Columns");
                var historyData = Serializer.DeserializeData(historyFile) as Dictionary<string, List<ColumnOrder>>;
                if (historyData != null) _orderColumnsPerDevice = historyData;
                // A saved order is applied only when it has at least one column. An empty list
                // would leave the grid without a usable order.
                if (_orderColumnsPerDevice.ContainsKey(_currentDevice.ToString()) && _orderColumnsPerDevice[_currentDevice.ToString()].Count > 0) _statusControl.SetColumnsOrderList(_orderColumnsPerDevice[_currentDevice.ToString()]);

                _statusControl.SetContextMenu(_toolZoneDeviceCommandContextMenu[_currentDevice]);

                // From now on, each tick refreshes the panel clock and, while "current time" is
                // checked, the date and time pickers.
                _statusListUpdateTimer.Enabled = true;

                // A static member, so it sets the event types for every LiveEventLogItem.
                LiveEventLogItem.Types = types;
                // GetLocationFormat needs an entry with Id 14 that has a record list and a
                // location list. Without one it throws, and InitControl returns false.
                _digitalSignageMessageKeys = GetLocationFormat(statusDeviceDataList);
                _consoleLog.Initialize(_failureLog, _environmentInfo, DeviceLogHandler, PerformOperationHandler, _digitalSignageMessageKeys);
                _controlStartedUp = true;
                return true;
            }
            catch (Exception exception)
            {
                if (_failureLog.LogOn)
                    _failureLog.Write(String.Format("DeviceList: {0}, typesData: {1}, diagnosticsItems: {2}, exception: {3}",
                        statusDeviceDataList,
                        types,
                        diagnosticsItems,
                        exception
                        ));
                MessageBox.Show(exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds a caption and then one StatusItemControl for each status of the device, with the
        /// status Id in Tag. CheckAndAddStatusInControl later matches flag names against
        /// Tag.ToString(), and ClearStatusItems resets these controls.
        /// </summary>
        void InitControl(StatusDeviceData deviceData, string label)
        {
            var labelField = new Label {
                Text = label,
                AutoSize = true
            };
            deviceStatus_FlowLayoutPanel.Controls.Add(labelField);
            foreach (var status in deviceData.DeviceStatusList)
            {
                var dssi = new StatusItemControl();
                dssi.Text = status.Name;
                dssi.Tag = status.Id;
                deviceStatus_FlowLayoutPanel.Controls.Add(dssi);
            }
        }

        /// <summary>
        /// The status control reports "nothing selected" as null rather than as an empty array.
        /// </summary>
        bool DeviceToHaveSelectedItemInMenu() {
            return _statusControl.GetSelectedRows() != null;
        }

        /// <summary>
        /// Builds the device's commands first, each tagged with its IdName, then a separator, then
        /// the global reset item, which has no Tag. CheckDeviceMenuItens depends on that split:
        /// tagged items are device commands and untagged items are always enabled. Returns null
        /// when neither the device commands nor the panel commands are allowed.
        /// </summary>
        ContextMenuStrip CreateContextMenu(ATSDevices device, List<IdName> commandList) {
            var isCommandListAvalilable = _isAuthorized(UdPermissionType.CCUserCommandControl) && commandList != null && commandList.Count > 0;
            var isPanelCommandsAvailable = _isAuthorized(UdPermissionType.CCUserPcuiCommands);

            if (!isCommandListAvalilable && !isPanelCommandsAvailable) return null;

            var contextMenu = new ContextMenuStrip() { Tag = device };
            // Enabled states are worked out again each time the menu opens, because they depend on
            // the grid selection at that moment.
            contextMenu.Opening += contextMenuStrip_Opening;

            if (isCommandListAvalilable) {
                foreach (var id in commandList)
                {
                    var menuItem = contextMenu.Items.Add(id.Name, null, deviceOperation_CommandClick);
                    // deviceOperation_CommandClick reads the device id from Owner.Tag, so the
                    // owning strip must carry the device.
                    menuItem.Owner.Tag = device;
                    menuItem.Tag = id;
                }
            }
            if (isCommandListAvalilable & isPanelCommandsAvailable) {
                contextMenu.Items.Add(new ToolStripSeparator());
            }
            if (isPanelCommandsAvailable) {
                contextMenu.Items.Add(CultureResources.GetString("COMMAND_MENU_GLOBALRESET"), null, globalReset_CommandClick);
            }
            return contextMenu;
        }

        /// <summary>
        /// Maps the four zone and input device names to their location table entries. Any other
        /// name returns null, and SetListTextTableName then builds no LocationList. System and card
        /// locations each add one entry with node 0. Node and panel locations read their names from
        /// the database for the given area and add one entry per number. Keys are display texts, so
        /// a repeated text makes Add throw.
        /// </summary>
        Dictionary<string, DeviceLocation> GetLocationCombo(string deviceName, int areaId, bool optionAll) {
            var dictionary = new Dictionary<string, DeviceLocation>();
            DeviceLocation[] deviceLocations = null;
            if (deviceName.Equals(ATSDevices.Zone.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                deviceLocations = _locationsDevice.Get("SN700Zone");
            }
            else if (deviceName.Equals(ATSDevices.CoreInput.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                deviceLocations = _locationsDevice.Get("SN700CoreInput");
            }
            else if (deviceName.Equals(ATSDevices.RemoteInput.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                deviceLocations = _locationsDevice.Get("SN700RemoteInput");
            }
            else if (deviceName.Equals(ATSDevices.RemoteZone.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                deviceLocations = _locationsDevice.Get("SN700RemoteZone");
            }
            else
            {
                return null;
            }
            // areaId is the panel id, so both queries below only return rows for this panel's
            // area.
            var whereClause = string.Format("AreaNo={0}", areaId.ToString());
            foreach (var location in deviceLocations)
            {
                switch (location.Location)
                {
                    case ELocation.None:
                        dictionary.Add(CultureResources.GetString("LOCATION_SYSTEM"),
                                new DeviceLocation(ELocation.None, 0, location.ItemsCount, location.StartGlobalNo, 0));
                        break;
                    case ELocation.Card:
                        dictionary.Add(CultureResources.GetString("LOCATION_CARD"),
                                new DeviceLocation(ELocation.Card, 0, location.ItemsCount, location.StartGlobalNo, 0));
                        break;
                    case ELocation.Node:
                        LocationDictionaryFromData(dictionary, location, SqlCommandBuilder.BuildSelectSQLCommand("NODENo", "NODEName", whereClause, "NODENo ASC"), CultureResources.GetString("LOCATION_NODE_FORMAT"), optionAll);
                        break;
                    case ELocation.Painel:
                        LocationDictionaryFromData(dictionary, location, SqlCommandBuilder.BuildSelectSQLCommand("PainelNo", "Name", whereClause, "NODENo ASC"), CultureResources.GetString("LOCATION_PANEL_FORMAT"), optionAll);
                        break;
                }
            }
            return dictionary;
        }

        /// <summary>
        /// For each number i from 1 to location.DeviceNo, this looks up the row whose first column
        /// equals i and takes its name from the second column. Numbers with no row are skipped
        /// unless haveToAdd is true, in which case they are added with an empty name. The entry's
        /// first global number is (i-1)*ItemsCount+StartGlobalNo. For example, ItemsCount 8,
        /// StartGlobalNo 1 and i 3 give 17.
        /// </summary>
        void LocationDictionaryFromData(IDictionary<string, DeviceLocation> locationList, DeviceLocation location, string select, string format, bool haveToAdd)
        {
            var dataList = new List<object[]>();
            using (var dbConnection = _dbConnectionFactory())
            using (var dbCommand = dbConnection.CreateCommand())
                dataList = DBMgr.GetArray(dbCommand, select);

            for (var i = 1; i <= location.DeviceNo; ++i)
            {
                var name = string.Empty;
                var hasElements = false;
                foreach (var element in dataList)
                {
                    var id = Convert.ToInt32(element[0], CultureInfo.InvariantCulture);
                    if (i == id)
                    {
                        hasElements = true;
                        name = element[1].ToString();
                        break;
                    }
                }
                if (!hasElements && !haveToAdd) continue;
                var deviceNumber = ((i - 1) * location.ItemsCount) + location.StartGlobalNo;
                // A second block exists only when SecondGlobalNo is greater than StartGlobalNo.
                // For example, with SecondGlobalNo 129, i 3 and ItemsCount 8, the value is
                // 16+129=145. Without a second block it is 0.
                var deviceNumber2 = location.SecondGlobalNo > location.StartGlobalNo ? ((i - 1) * location.ItemsCount) + location.SecondGlobalNo : 0;
                var deviceLocation = new DeviceLocation(location.Location, i, location.ItemsCount,
                                           deviceNumber, deviceNumber2);
                var optionName = string.Format(format, i, name);
                locationList.Add(optionName, deviceLocation);
            }
        }

        /// <summary>
        /// Builds the range filter that ChangedDevices uses. A null location array means the check
        /// list is hidden, so only min and max apply. An empty array means no location is ticked,
        /// and Min=Max=0 then lets no record through, because record indexes start at 1. Otherwise
        /// the result keeps the current device's LocationData whose Id matches a ticked item.
        /// </summary>
        StatusDeviceData GetDeviceData(int min, int max, LocationItemData[] locationItemList) {
            var sdd = new StatusDeviceData() { Min = min, Max = max };
            if( locationItemList == null ) return sdd;
            if( locationItemList.Length == 0 ) {
                sdd.Min = 0;
                sdd.Max = 0;
                return sdd;
            }
            sdd.LocationList = new List<LocationData>();
            var statusDevData = GetDeviceStatusData(_currentDevice);
            foreach (var locationItem in locationItemList)
            {
                foreach (var locationData in statusDevData.LocationList) {
                    if (locationItem.Id != locationData.Id) continue;
                    sdd.LocationList.Add(locationData);
                }
            }
            return sdd;
        }

        /// <summary>
        /// Turns off every status light in the panel and skips captions and other controls.
        /// </summary>
        void ClearStatusItems(Control.ControlCollection statusList) {
            foreach (var control in statusList)
            {
                var statusControl = control as StatusItemControl;
                if (statusControl != null) statusControl.ResetStatus();
            }
        }

        void CommandControlView_Load(object sender, EventArgs e) {
            _helpProvider.HelpNamespace = IXRIREL.Utilities.Extensions.HelpFilePath;
        }

        void contextMenuStrip_Opening(object sender, CancelEventArgs e) {
            CheckDeviceMenuItens(sender);
        }

        /// <summary>
        /// With nothing selected, every tagged item (a device command) is disabled, and the
        /// untagged global reset stays as it was. With a selection, a Printer command needs exactly
        /// one selected row. A Weps command with id 6 or 8 needs one selected row plus the
        /// alias-editing permission, and other Weps ids are always enabled. For example, two
        /// selected Weps rows disable id 6 but leave id 3 enabled.
        /// </summary>
        void CheckDeviceMenuItens(object sender)
        {
            var menuToolStrip = sender as ContextMenuStrip;
            if (!DeviceToHaveSelectedItemInMenu()) {
                foreach (ToolStripItem menuItem in menuToolStrip.Items)
                {
                    if (menuItem.Tag != null) menuItem.Enabled = false;
                }
            }
            else {
                var cond = _statusControl.GetSelectedRows().Length > 1;
                var id = (ATSDevices)menuToolStrip.Tag;
                foreach (ToolStripItem ddi in menuToolStrip.Items) {
                    // The separator and the global reset item have no Tag and are simply enabled.
                    var idName = (IdName)ddi.Tag;
                    if (idName == null) {
                        ddi.Enabled = true;
                        continue;
                    }
                    switch (id) {
                        case ATSDevices.Printer:
                            ddi.Enabled = !cond;
                            break;
                        case ATSDevices.Weps:
                            ddi.Enabled = (!cond && _isAuthorized(UdPermissionType.CCEditAliases)) || (idName.Id != 6 && idName.Id != 8);
                            break;
                        default:
                            ddi.Enabled = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The checkbox starts checked, so UpdateDateTimePickersState disables both pickers and
        /// sets them to now. The three hosts are inserted at indexes 0 to 2, above the designer's
        /// Set item.
        /// </summary>
        void InitCheckAndDatePickers() {
            _currentTimeCheckBox = new CheckBox();
            _currentTimeCheckBox.Text = UiResources.ResourceText82();
            _currentTimeCheckBox.Checked = true;
            _currentTimeCheckBox.CheckedChanged += currentTimeCheckBox_CheckedChanged;
            _currentTimeCheckBox.BackColor = Color.Transparent;
            _datePicker = new DateTimePicker();
            _datePicker.Format = DateTimePickerFormat.Short;
            _datePicker.ShowUpDown = true;
            _timePicker = new DateTimePicker();
            _timePicker.Format = DateTimePickerFormat.Time;
            _timePicker.ShowUpDown = true;
            _dateTimeMenuItem.DropDownItems.Insert(0, new ToolStripControlHost(_currentTimeCheckBox));
            _dateTimeMenuItem.DropDownItems.Insert(1, new ToolStripControlHost(_datePicker));
            _dateTimeMenuItem.DropDownItems.Insert(2, new ToolStripControlHost(_timePicker));
            UpdateDateTimePickersState();
        }

        /// <summary>
        /// The factory's result is added to Panel1 as a Control, so the factory has to return
        /// something that derives from Control.
        /// </summary>
        void CreateCommandControl(ContextMenuStrip contextMenu)
        {
            _statusControl = StatusControlFactory.Create(_failureLog, contextMenu);
            _liveLogTab.Panel1.Controls.Add(_statusControl as Control);
        }

        /// <summary>
        /// Fallback list of 255 records, numbered 1 to 255, all enabled and shown, all with the
        /// same resolved name. It is used when device type 19 has no database rows.
        /// </summary>
        void SetListTextTableName(StatusDeviceData data) {
            data.DeviceList = new List<RecordData>();
            data.Min = 1;
            data.Max = 255;
            for (var i = data.Min; i <= data.Max; ++i)
            {
                var record = new RecordData();
                record.Index = i;
                record.Name = CultureResources.GetString(ManifestStringTable.ResolveString(-1378799743));
                record.Enable = true;
                record.Show = true;
                data.DeviceList.Add(record);
            }
        }

        /// <summary>
        /// Stores the chosen type before DeviceTypeChanged runs, so everything that method does
        /// works on the new type.
        /// </summary>
        void deviceTypeCombo_SelectedIndexChanged(object sender, EventArgs e) {
            var entry = (sender as ToolStripComboBox).SelectedItem as DeviceEntry;
            _currentDevice = (ATSDevices)entry.GetId();
            DeviceTypeChanged();
        }

        /// <summary>
        /// Sends the clicked command for the device taken from the owning strip's Tag, with the
        /// command id from the item's IdName and the rows currently selected. Errors are logged
        /// when logging is on and are always shown.
        /// </summary>
        void deviceOperation_CommandClick(object sender, EventArgs e) {
            var menu = sender as ToolStripItem;

            try {
                if ( PerformOperationHandler != null ) {
                    PerformOperationHandler( null, new EventUdDevicePerformOperationParameters( _deviceId, (int)menu.Owner.Tag, (menu.Tag as IdName).Id, _statusControl.GetSelectedRows(), 0, new object[0] ) );
                }
            }
            catch ( Exception exception ) {
                if ( _failureLog.LogOn ) {
                    _failureLog.Write( string.Format( "ToolStripMenuItem sender:{0} exception:{1}", sender, exception ) );
                }
                MessageBox.Show( exception.Message );
            }
        }

        /// <summary>
        /// Panel-wide command 5 with the reset code as its only parameter, sent with the current
        /// grid selection.
        /// </summary>
        void PerformResetProfile(int resetCode) {
            PerformOperation(NoneDevice, 5, resetCode);
        }

        /// <summary>
        /// Asks the host for the panel's reset code every time the submenu opens. The items are
        /// enabled only when the delegate exists and the code is not 0. The mainboard box is
        /// cleared, and the code is shown in the read-only box named "inputGroupComboBox". Any
        /// exception clears the text boxes and disables every item.
        /// </summary>
        void resetParamsMenuItem_DropDownOpening(object sender, EventArgs e) {
            try
            {
                var resetCode = 0;
                if (RequestResetCodeAction != null)
                {
                    resetCode = RequestResetCodeAction(_deviceId);
                }
                foreach (ToolStripItem item in resetParamsMenuItem.DropDownItems)
                {
                    item.Enabled = RequestResetCodeAction != null && resetCode != 0;
                }
                resetParamsMenuItem.DropDownItems["mainboardTextBox"].Text = string.Empty;
                resetParamsMenuItem.DropDownItems["inputGroupComboBox"].Text = resetCode == 0 ? string.Empty : resetCode.ToString();
            }
            catch (Exception)
            {
                foreach (ToolStripItem item in resetParamsMenuItem.DropDownItems)
                {
                    if (item is ToolStripTextBox) item.Text = string.Empty;
                    item.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The text in the mainboard box is converted to an int. Text that is empty or not numeric
        /// throws, which clears and disables the submenu until its next opening enables it again.
        /// </summary>
        void resetProfileMenuItem_Click(object sender, EventArgs e) {
            try
            {
                PerformResetProfile(Convert.ToInt32(resetParamsMenuItem.DropDownItems["mainboardTextBox"].Text));
            }
            catch (Exception)
            {
                foreach (ToolStripItem item in resetParamsMenuItem.DropDownItems)
                {
                    if (item is ToolStripTextBox) item.Text = string.Empty;
                    item.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Besides digits, only character codes 8 and 22 and Enter get through. Enter closes the
        /// global menu and runs the same reset as the menu item, with the same fallback on a bad
        /// value.
        /// </summary>
        void resetProfileMenu_inputKeyPess(object sender, KeyPressEventArgs e) {
            if( !char.IsNumber( e.KeyChar ) && e.KeyChar != 8 && e.KeyChar != (char)Keys.Return && e.KeyChar != 22 ) {
                e.Handled = true;
            }
            if (e.KeyChar == (char)Keys.Return)
            {// enter key
                _globalMenuItem.HideDropDown();
                try
                {
                    PerformResetProfile(Convert.ToInt32(resetParamsMenuItem.DropDownItems["mainboardTextBox"].Text));
                }
                catch (Exception)
                {
                    foreach (ToolStripItem item in resetParamsMenuItem.DropDownItems)
                    {
                        if (item is ToolStripTextBox) item.Text = string.Empty;
                        item.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Check list items take the location Id and name, with 0 as the middle argument. The split
        /// button is shown only when the device has locations, and the list is replaced in both
        /// cases, with an empty list when there are none.
        /// </summary>
        void UpdateDeviceLocation(StatusDeviceData data) {
            var list = new List<LocationItemData>();
            if (data.LocationList != null)
            {
                foreach (var location in data.LocationList)
                {
                    list.Add(new LocationItemData(location.Id, 0, location.Name));
                }
                _deviceSelectBar.SetCheckListVisible(true);
            }
            else
            {
                _deviceSelectBar.SetCheckListVisible(false);
            }
            _deviceSelectBar.GetCheckList().UpdateList(list);
        }

        void locationTypeCombo_SelectedIndexChanged(object sender, EventArgs e) {
            if (!_controlStartedUp) return;
            var option = (sender as ToolStripComboBox).SelectedItem as ModeOption;
            ChangeControlMode(option.GetMode());
        }

        /// <summary>
        /// Enables the mode combo and the inputs first, then adjusts them for the mode. Locked
        /// disables both. All and Configured disable only the inputs, which also clears the min/max
        /// text. Range ticks every location, copies the device's Min and Max into the boxes and
        /// builds the filter. For a device with Min 1 and Max 128, the boxes read 1 and 128 and
        /// every location passes. The grid is rebuilt afterwards in every case.
        /// </summary>
        void ChangeControlMode(ControlMode mode) {
            StatusDeviceData rangeData = null;
            _controlMode = mode;
            _deviceSelectBar.SetModeEnabled(true);
            if (_controlMode == ControlMode.Locked) {
                _deviceSelectBar.SetModeEnabled(false);
            }
            else if (_controlMode == ControlMode.All || _controlMode == ControlMode.Configured) {
                _deviceSelectBar.SetInputsEnabled(false);
            }
            else if (_controlMode == ControlMode.Range) {
                _deviceSelectBar.SetInputsEnabled(true);
                _deviceSelectBar.GetCheckList().ChangeSelectedList(CheckState.Checked);
                for (var i = 0; i < _devicesList.Count; i++) {
                    if (_devicesList[i].Id == (int)_currentDevice) {
                        _deviceSelectBar.SetStartValue(_devicesList[i].Min);
                        _deviceSelectBar.SetEndValue(_devicesList[i].Max);
                        break;
                    }
                }
                rangeData = GetDeviceData(_deviceSelectBar.GetStartValue().Value, _deviceSelectBar.GetEndValue().Value, _deviceSelectBar.GetSelectedLocations());
            }
            ChangedDevices(_currentDevice, _controlMode, rangeData);
        }

        /// <summary>
        /// Accepts digits and character code 8 only. Pasted text is not filtered here.
        /// </summary>
        void toolStripTextBoxKeyPress(object sender, KeyPressEventArgs e) {
            if( !Char.IsDigit( e.KeyChar ) && e.KeyChar != 8 ) {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Fills one device's records and location blocks. Location Ids count up from 1 in the
        /// order the dictionary yields them. Each first block spans ItemsCount numbers from
        /// StartGlobalNo, so start 17 with 8 items gives 17 to 24. Max is 128 for ZonesDev and
        /// CameraDev, 200 for OutputDev, and otherwise the parser's count. Records 1 to Max take
        /// their name and enabled state from matching database rows. For zone types, records for
        /// the second numbering blocks are added after them.
        /// </summary>
        void SetListTextTableName(StatusDeviceData data, XmlBasicPropertyParser parser) {
            data.DeviceList = new List<RecordData>();
            LocationData location;
            RecordData record, new_record;
            DeviceLocation[] locations;
            var pentry = Enum.GetName(typeof(ATSDevices), data.Id);
            var number = GetLocationCombo(pentry, _deviceId, true);
            if (number != null)
            {
                data.LocationList = new List<LocationData>();
                var count = 1;
                foreach (var area in number)
                {
                    location = new LocationData
                                   {
                                       Id = count,
                                       Min = area.Value.StartGlobalNo,
                                       Max = area.Value.StartGlobalNo + area.Value.ItemsCount - 1
                                   };
                    if (area.Value.SecondGlobalNo > 0)
                    {
                        location.Min2 = area.Value.SecondGlobalNo;
                        location.Max2 = area.Value.SecondGlobalNo + area.Value.ItemsCount - 1;
                    }
                    location.Name = area.Key;
                    data.LocationList.Add(location);
                    ++count;
                }
            }

            var deviceMax = 0;
            string tableName;
            // Only the device maximum returned by the parser is used below. Max is then overridden
            // for the zone, camera and output types.
            parser.GetDeviceData(pentry, out tableName, out deviceMax);
            data.Min = 1;
            locations = null;

            if (pentry.Equals(ATSDevices.ZonesDev.ToString(), StringComparison.InvariantCultureIgnoreCase) || pentry.Equals(ATSDevices.CameraDev.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                data.Max = 128;
                locations = _locationsDevice.Get("SN700Zone");
            }
            else
            {
                if (pentry.Equals(ATSDevices.OutputDev.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    data.Max = 200;
                }
                else
                {
                    data.Max = deviceMax;
                }
            }

            // Index and name fields and the table name all come from the status data. The
            // comparison below casts row[0] to int, so the index column has to come back as a
            // boxed int.
            var queryString = String.Format("SELECT {0}, {1} FROM {2} WHERE Area = {3}", data.IndexField, data.NameField, data.TableName, _deviceId);
            var recordList = new List<object[]>();
            using (var dbConnection = _dbConnectionFactory())
            using (var dbCommand = dbConnection.CreateCommand())
                recordList = DBMgr.GetArray(dbCommand, queryString);

            // For device type 19 with no rows, the 255-record fallback replaces the whole list,
            // and no second blocks are added.
            if (data.Id == 19 && recordList.Count == 0)
            {
                SetListTextTableName(data);
                return;
            }

            // always show the default inputs
            for (var i = 1; i <= data.Max; ++i)
            {
                new_record = new RecordData();
                new_record.Index = i;
                new_record.Name = String.Empty;
                new_record.Enable = false;
                new_record.Show = true;
                foreach (object[] row in recordList)
                {
                    if (i == (int)row[0])
                    {
                        new_record.Name = row[1].ToString();
                        new_record.Enable = true;
                        break;
                    }
                }
                data.DeviceList.Add(new_record);
            }
            // Only ZonesDev and CameraDev set locations, so other types stop here with records 1
            // to Max.
            if (locations == null) return;
            foreach (var location2 in locations)
            {
                if (location2.SecondGlobalNo <= 0) continue;
                // The second block has ItemsCount*DeviceNo numbers starting at SecondGlobalNo. For
                // example, 8 items, 4 devices and start 129 give records 129 to 160, which are
                // added after the 1 to 128 block.
                var max2 = (location2.ItemsCount * location2.DeviceNo) + location2.SecondGlobalNo -1;
                for (int i = location2.SecondGlobalNo; i <= max2; ++i)
                {
                    record = new RecordData();
                    record.Index = i;
                    record.Name = String.Empty;
                    record.Enable = false;
                    record.Show = true;
                    foreach (object[] row in recordList)
                    {
                        if (i == (int)row[0])
                        {
                            record.Name = row[1].ToString();
                            record.Enable = true;
                            break;
                        }
                    }
                    data.DeviceList.Add(record);
                }
            }
        }

        private string GetEntitiesDefinitionFileName(DeviceItemData panelData)
        {
            return panelData == null ? null : PanelModelData.ValueOf((PanelModel)panelData.Model)
                                                    .GetEntitiesDefinition(panelData.FwVersion);
        }

        /// <summary>
        /// Builds the row label. The first location whose first or second block holds the index
        /// gives a label like "20 (Node 3-Lobby)", from index 20, location "Node 3" and record name
        /// "Lobby". When no location matches, or the device has no locations, record.ToString() is
        /// used.
        /// </summary>
        private string GetLocationString(RecordData record, List<LocationData> locationList)
        {
            if (locationList == null) return record.ToString();
            foreach (var location in locationList)
            {
                if ((record.Index >= location.Min && record.Index <= location.Max) || (record.Index >= location.Min2 && record.Index <= location.Max2))
                {
                    return string.Format("{0} ({1}-{2})", record.Index, location.Name, record.Name);
                }
            }
            return record.ToString();
        }

        /// <summary>
        /// Linear search that returns the first entry whose Id equals the device value. It returns
        /// null when the list is not loaded or nothing matches.
        /// </summary>
        private StatusDeviceData GetDeviceStatusData(ATSDevices device)
        {
            if (_devicesList == null) return null;
            foreach (var devices in _devicesList)
            {
                if (devices.Id == (int) device)
                {
                    return devices;
                }
            }
            return null;
        }

        /// <summary>
        /// Only entries with a TableName get records filled in. The others keep whatever lists they
        /// already had.
        /// </summary>
        private void SetListTextTableName(List<StatusDeviceData> statusDeviceList, XmlBasicPropertyParser parser)
        {
            foreach (var data in statusDeviceList)
            {
                if (data.TableName != null) SetListTextTableName(data, parser);
            }
        }

        public void Cancelled(Exception reason) { }

        /// <summary>
        /// Formats the message with args and sends it as an Info entry for this panel. An
        /// unformattable message throws from string.Format before anything is sent.
        /// </summary>
        public void Log(string message, params object[] args) {
            if (DeviceLogHandler != null) {
                DeviceLogHandler(this, new EventUdDeviceLog(_deviceId, UdLogSeverity.Info, ConsoleLogFormat, string.Format(message, args)));
            }
        }

        /// <summary>
        /// Copies the arguments into a LogEventState so that AddLogItem can run as a parameterless
        /// MethodInvoker. Invoke runs it synchronously on the UI thread when the call comes from
        /// another thread. Failures are logged and shown, and the method returns true in every
        /// case.
        /// </summary>
        public bool LogEvent(DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details) {
            var state = new LogEventState {
                view = this,
                timeStamp = timeStamp,
                uniqueId = uniqueId,
                category = category,
                eventId = eventId,
                eventSource = eventSource,
                sourceId = sourceId,
                eventText = eventText,
                area = area,
                details = details
            };
            try
            {
                MethodInvoker ui = state.AddLogItem;
                if (InvokeRequired) Invoke(ui);
                else ui();
            }
            catch (Exception exception)
            {
                if (_failureLog.LogOn)
                    _failureLog.Write(string.Format(ManifestStringTable.ResolveString(-1378796226), timeStamp, uniqueId, category, eventId, eventSource, sourceId, eventText, area, details, exception));
                MessageBox.Show(exception.Message);
            }
            return true;
        }

        public void UpdateAlarms(PanelStatusEvent[] pendingAlarms) {
        }

        /// <summary>
        /// Unpacks the event arguments and passes them to the overload below.
        /// </summary>
        public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters args) {
            UpdateDeviceFlags(args.DeviceType, args.DeviceIndex, args.DeviceFlags);
        }

        /// <summary>
        /// Same UI-thread marshalling as LogEvent, with ApplyFlags doing the work and errors logged
        /// and shown.
        /// </summary>
        public void UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags) {
            var state = new DeviceFlagsUpdateState {
                deviceType = deviceType,
                view = this,
                deviceFlags = deviceFlags,
                deviceIndex = deviceIndex
            };
            try
            {
                MethodInvoker update = state.ApplyFlags;
                if (InvokeRequired) Invoke(update);
                else update();
            }
            catch (Exception exception)
            {
                if (_failureLog.LogOn)
                    _failureLog.Write(string.Format(ManifestStringTable.ResolveString(-1378796099), deviceType, deviceFlags, exception));
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// The event's source name is passed on as the log entry's text.
        /// </summary>
        public void UpdateLiveLog(object sender, EventUdDeviceLiveLogChangedParameters args) {
            LogEvent(args.TimeStamp, args.UniqueId, args.Category, args.EventId, args.EventSource, args.SourceId, args.EventSrcName, args.Area, args.Details);
        }

        /// <summary>
        /// Any exception is swallowed. For example, _types is still null before InitControl, so an
        /// early time event fails here without any message.
        /// </summary>
        public void UpdateTime(object sender, EventUdDeviceTimeChangedParameters args) {
            try
            {
                UpdateTime(args.TimeSpan, args.StartMonth, args.StartWeek, args.EndMonth, args.EndWeek, args.Utc);
            }
            catch { }
        }

        /// <summary>
        /// Builds the panel's time zone from its UTC value and daylight-saving start and end month
        /// and week. It replaces the zone that UpdatePanelTime reads, stores the clock offset and
        /// passes the converter to _consoleLog.
        /// </summary>
        public void UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc) {
            _atsTimeZoneInfo = new AtsTimeZoneInfo(utc, startMonth, startWeek, endMonth, endWeek);
            _types.AtsTimeZone = _atsTimeZoneInfo;
            _timeSpan = timeSpan;
            _consoleLog.SetTimeProvider(_atsTimeZoneInfo.ConvertToLocal);
        }

        /// <summary>
        /// Sends only the exception's message, as a Warn entry for this panel.
        /// </summary>
        public void Warn(Exception ex) {
            if (DeviceLogHandler != null) {
                DeviceLogHandler(this, new EventUdDeviceLog(_deviceId, UdLogSeverity.Warn, ConsoleLogFormat, ex.Message));
            }
        }

        /// <summary>
        /// The designer sets the interval to 1000 ms. While "current time" is checked, the pickers
        /// keep following the local clock.
        /// </summary>
        void statusListUpdateTimer_Tick(object sender, EventArgs e) {
            UpdatePanelTime();
            if (_currentTimeCheckBox.Checked)
            {
                SetDateTimePickersToNow();
            }
        }

        /// <summary>
        /// Clears the view by selecting NoneDevice, returns to All mode, resets both combos and the
        /// inputs, clears the log, asks the host to reconnect with the stored login and then shows
        /// AreasDev. Resetting the combos can raise their change handlers. On failure, the host is
        /// told that the user name is empty, the view is refreshed, the status lights are cleared
        /// and the panel clock is blanked.
        /// </summary>
        void Reconnect() {
            try {
                ChangedDevices(NoneDevice, _controlMode, null);
                _controlMode = ControlMode.All;
                _deviceSelectBar.Reset();
                ClearLog();
                if (ReconnectCommandAndControlHandler != null) {
                    ReconnectCommandAndControlHandler(null, new EventUdReconnectCommandParameters(_deviceId, _userLogin));
                }
                ChangedDevices(ATSDevices.AreasDev, _controlMode, null);
            }
            catch (Exception exception) {
                if (_failureLog.LogOn) _failureLog.Write(string.Format(ManifestStringTable.ResolveString(-1378795938), exception));
                MessageBox.Show(exception.Message);
                ClearLog();
                if (LogUserName != null) {
                    LogUserName(string.Empty);
                }
                DeviceTypeChanged();
                ClearStatusItems(deviceStatus_FlowLayoutPanel.Controls);
                _errorMessageTextBox.Text = string.Empty;
                _errorMessageTextBox.Tag = null;
            }
        }

        void SetDateTimePickersToNow() {
            var now = DateTime.Now;
            _datePicker.Value = now;
            _timePicker.Value = now;
        }

        /// <summary>
        /// Panel time is the zone conversion of the current UTC time plus _timeSpan. For example, a
        /// +30 s offset at 12:00:00 UTC converts 12:00:30 UTC. The timer is only enabled by
        /// InitControl after _types is set. Tag keeps the DateTime so that
        /// dateTimeMenuItem_DropDownOpening does not have to parse the text.
        /// </summary>
        void UpdatePanelTime() {
            if (_types.AtsTimeZone == null) return;
            var utcTime = DateTime.SpecifyKind(DateTime.Now.ToUniversalTime() + _timeSpan, DateTimeKind.Utc);
            var panelTime = _types.AtsTimeZone.ConvertToLocal(utcTime);
            _errorMessageTextBox.Text = panelTime.ToString();
            _errorMessageTextBox.Tag = panelTime;
        }

        /// <summary>
        /// Takes the list's lock while clearing, so other code that locks the same list never sees
        /// it half-cleared.
        /// </summary>
        void ClearLog() {
            lock (_deviceLogList) {
                _deviceLogList.Clear();
            }
        }

        void clearLogMenuItem_Click(object sender, EventArgs e) {
            if (MessageBox.Show(this, CultureResources.GetString(ManifestStringTable.ResolveString(-1378795777)), CultureResources.GetString(ManifestStringTable.ResolveString(-1378795801)), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.OK) {
                ClearLog();
            }
        }

        /// <summary>
        /// Captures the current handler in a state object. If the handler is set, it passes
        /// RaiseFlagsRequest to FireAndForget as a WaitCallback with null state, so the request is
        /// not made directly inside this call.
        /// </summary>
        void RequestDeviceFlags(ATSDevices device) {
            var state = new FireAndForgetState {
                view = this,
                device = device,
                handler = UpdateSelectedFlagsHandler
            };
            if (state.handler != null) {
                ZalvaRel.Utilities.FireAndForget(_failureLog, ManifestStringTable.ResolveString(-1378795824), new System.Threading.WaitCallback(state.RaiseFlagsRequest), null);
            }
        }

        /// <summary>
        /// Saves the grid's column order, shows the new type's locations and picks the mode: LogDev
        /// is Locked, other types keep the mode selected in the combo. It then attaches the type's
        /// context menu, applies a saved non-empty column order and requests flags. Before
        /// InitControl finishes it does nothing, and errors are logged and shown.
        /// </summary>
        void DeviceTypeChanged() {
            try {
                if (!_controlStartedUp) return;
                SaveColumnsOrder();
                foreach (var data in _devicesList) {
                    if (data.Id == (int)_currentDevice) {
                        UpdateDeviceLocation(data);
                        break;
                    }
                }
                if (_currentDevice == ATSDevices.LogDev) {
                    ChangeControlMode(ControlMode.Locked);
                }
                else {
                    ChangeControlMode(_deviceSelectBar.GetSelectedMode());
                }
                _statusControl.SetContextMenu(_toolZoneDeviceCommandContextMenu[_currentDevice]);
                if (_statusControl == null) {
                    CreateCommandControl(null);
                }
                if (_orderColumnsPerDevice.ContainsKey(_currentDevice.ToString()) && _orderColumnsPerDevice[_currentDevice.ToString()].Count > 0) _statusControl.SetColumnsOrderList(_orderColumnsPerDevice[_currentDevice.ToString()]);
                RequestDeviceFlags(_currentDevice);
            }
            catch (Exception exception) {
                if (_failureLog.LogOn) _failureLog.Write(string.Format(ManifestStringTable.ResolveString(-1378795837), exception));
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// With "current time" checked, the local clock at the moment of the click is sent.
        /// Otherwise the date comes from one picker and the time, down to whole seconds, from the
        /// other. Sent as panel-wide command 4.
        /// </summary>
        void setDateTimeMenuItem_Click(object sender, EventArgs e) {
            var date = _datePicker.Value;
            var time = _timePicker.Value;
            var dateTime = !_currentTimeCheckBox.Checked ? new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second) : DateTime.Now;
            PerformOperation(NoneDevice, 4, dateTime);
        }

        /// <summary>
        /// Seeds the pickers from, in order: the local clock when "current time" is checked, the
        /// DateTime kept in the clock box's Tag, and a parse of its text. If parsing fails, the
        /// local clock is used.
        /// </summary>
        void dateTimeMenuItem_DropDownOpening(object sender, EventArgs e) {
            DateTime dateTime;
            try {
                dateTime = _currentTimeCheckBox.Checked ? DateTime.Now : _errorMessageTextBox.Tag is DateTime ? (DateTime)_errorMessageTextBox.Tag : Convert.ToDateTime(_errorMessageTextBox.Text);
            }
            catch (Exception) {
                dateTime = DateTime.Now;
            }
            _datePicker.Value = dateTime;
            _timePicker.Value = dateTime;
        }

        /// <summary>
        /// Rebuilds the grid: a text column, one column per status marked Show, then the rows.
        /// Range shows records inside [Min, Max] and, when locations are given, inside a ticked
        /// location's first or second block. Configured shows enabled records. All shows every
        /// record. Locked adds no rows and leaves each Show flag as it was. For example, Range 10
        /// to 20 with only location 17 to 24 ticked gives rows 17 to 20. The Show flags are written
        /// into the shared records.
        /// </summary>
        void ChangedDevices(ATSDevices device, ControlMode mode, StatusDeviceData rangeData) {
            // _currentDevice changes even when the type has no data and the method returns at the
            // next check.
            _currentDevice = device;
            var deviceData = GetDeviceStatusData(device);
            if (deviceData == null) return;
            _statusControl.InitControl(true);
            _statusControl.AddTextColumn(CultureResources.GetString(ManifestStringTable.ResolveString(-1378795678)), ManifestStringTable.ResolveString(-1378795695));
            foreach (var status in deviceData.DeviceStatusList) {
                if (status.Show) _statusControl.AddStatusColumn(status.Name, status.Id);
            }
            var rowsToDisable = new List<int>();
            // Without records, the columns stay in place but no rows are added, no indexes are
            // reported and no flags are requested.
            if (deviceData.DeviceList == null) return;
            var shownIndexes = new List<int>();
            foreach (var record in deviceData.DeviceList) {
                if (mode == ControlMode.Range) {
                    record.Show = false;
                    if (rangeData != null && record.Index >= rangeData.Min && record.Index <= rangeData.Max) {
                        if (rangeData.LocationList == null) {
                            record.Show = true;
                        }
                        else {
                            for (var i = 0; i < rangeData.LocationList.Count; i++) {
                                var location = rangeData.LocationList[i];
                                if ((record.Index >= location.Min && record.Index <= location.Max) || (record.Index >= location.Min2 && record.Index <= location.Max2)) {
                                    record.Show = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (record.Show) _statusControl.AddImageRow(GetLocationString(record, deviceData.LocationList), record.Index);
                }
                else if (mode == ControlMode.Configured) {
                    if (record.Enable) {
                        record.Show = true;
                        _statusControl.AddImageRow(GetLocationString(record, deviceData.LocationList), record.Index);
                    }
                    else {
                        record.Show = false;
                    }
                }
                else if (mode == ControlMode.All) {
                    record.Show = true;
                    _statusControl.AddImageRow(GetLocationString(record, deviceData.LocationList), record.Index);
                }
                if (record.Show) shownIndexes.Add(record.Index);
            }
            _statusControl.SetRowsToDisable(rowsToDisable.ToArray());
            SendVisibleDevices(device, shownIndexes);
            RequestDeviceFlags(device);
        }

        /// <summary>
        /// Joins the indexes into one string with a ';' after each, so [17,18,19] becomes
        /// "17;18;19;". It is sent as panel-wide command 7 with an empty selection and the device
        /// id and that string as parameters.
        /// </summary>
        void SendVisibleDevices(ATSDevices device, IEnumerable<int> indexes) {
            var handler = PerformOperationHandler;
            if (handler != null) {
                var builder = new StringBuilder();
                foreach (var index in indexes) {
                    builder.Append(index).Append(';');
                }
                var parameters = new EventUdDevicePerformOperationParameters(_deviceId, (int)NoneDevice, 7, new int[0], 0, new object[] { (int)device, builder.ToString() });
                handler(this, parameters);
            }
        }

        void commandsMenuItem_Click(object sender, EventArgs e) {
            ShowDeviceStatusDialog(ATSDevices.AreasDev);
        }

        void globalReset_CommandClick(object sender, EventArgs e) {
            ShowDeviceStatusDialog(_currentDevice);
        }

        /// <summary>
        /// Input shorter than four characters is rejected and left in the box. A valid login is
        /// stored and the box is emptied.
        /// </summary>
        bool TryReadUserLogin() {
            if (_passwordControl.TextBox.Text.Length < 4) return false;
            _userLogin = _passwordControl.TextBox.Text;
            _passwordControl.TextBox.Text = string.Empty;
            return true;
        }

        /// <summary>
        /// Requests the given report as HTML for this panel. Errors are logged and shown.
        /// </summary>
        void RequestReport(DocumentType documentType) {
            try {
                if (DevicesReportHandler != null) {
                    DevicesReportHandler(this, new EventUdDeviceReportParameters(_deviceId, documentType, ContentType.HTML, new object[0]));
                }
            }
            catch (Exception exception) {
                if (_failureLog.LogOn) _failureLog.Write(string.Format(ManifestStringTable.ResolveString(-1378795705), documentType, _deviceId, exception));
                MessageBox.Show(exception.Message);
            }
        }

        void digitalSignageMessageListMenuItem_Click(object sender, EventArgs e) {
            RequestReport(DocumentType.DevicesReport);
        }

        /// <summary>
        /// Opens the dialog modally over the current list. The edited list is taken back whether or
        /// not the dialog is confirmed, but the grid is only rebuilt after OK.
        /// </summary>
        void ShowDeviceStatusDialog(ATSDevices device) {
            if (_devicesList == null) return;
            var dialog = new DeviceStatusDialog(_devicesList, device);
            dialog.StartPosition = FormStartPosition.CenterParent;
            if (dialog.ShowDialog() == DialogResult.OK) {
                _devicesList = dialog.GetDeviceList();
                var rangeData = GetRangeDeviceData();
                ChangedDevices(_currentDevice, _controlMode, rangeData);
                return;
            }
            _devicesList = dialog.GetDeviceList();
        }

        /// <summary>
        /// Builds a filter only in Range mode. An empty start becomes 1 and an empty end copies the
        /// start, so start 5 with an empty end gives 5 to 5. Non-numeric text in either box throws
        /// from Convert.ToInt32.
        /// </summary>
        StatusDeviceData GetRangeDeviceData() {
            if (_controlMode == ControlMode.Range) {
                var locations = _deviceSelectBar.GetSelectedLocations();
                if (!_deviceSelectBar.GetStartValue().HasValue) {
                    _deviceSelectBar.SetStartValue(1);
                }
                if (!_deviceSelectBar.GetEndValue().HasValue) {
                    _deviceSelectBar.SetEndValue(_deviceSelectBar.GetStartValue());
                }
                return GetDeviceData(_deviceSelectBar.GetStartValue().Value, _deviceSelectBar.GetEndValue().Value, locations);
            }
            return null;
        }

        void refreshButton_Click(object sender, EventArgs e) {
            var rangeData = GetRangeDeviceData();
            ChangedDevices(_currentDevice, _controlMode, rangeData);
        }

        void controlCommandMenuItem_Click(object sender, EventArgs e) {
            PerformOperation(ATSDevices.OutputDev, 1);
        }

        /// <summary>
        /// The saved column orders are cleared only in memory before reconnecting. The history file
        /// is not changed here.
        /// </summary>
        void loginMenuItem_Click(object sender, EventArgs e) {
            if (TryReadUserLogin()) {
                _orderColumnsPerDevice.Clear();
                _statusControl.CleanUp();
                Reconnect();
            }
        }

        /// <summary>
        /// Same filter as the reset box, except that character code 22 is not let through. Enter
        /// closes the global menu and logs in.
        /// </summary>
        void passwordTextBox_KeyPress(object sender, KeyPressEventArgs e) {
            if (!char.IsNumber(e.KeyChar) && e.KeyChar != 8 && e.KeyChar != (char)Keys.Return) {
                e.Handled = true;
            }
            if (e.KeyChar == (char)Keys.Return) {
                _globalMenuItem.HideDropDown();
                if (TryReadUserLogin()) {
                    _orderColumnsPerDevice.Clear();
                    _statusControl.CleanUp();
                    Reconnect();
                }
            }
        }

        /// <summary>
        /// Stores the grid's order under the current type only when it has at least one column, and
        /// overwrites any earlier entry for that type.
        /// </summary>
        void SaveColumnsOrder() {
            if (_statusControl == null) return;
            if (!_orderColumnsPerDevice.ContainsKey(_currentDevice.ToString())) {
                if (_statusControl.GetColumnsOrder().Count > 0) {
                    _orderColumnsPerDevice.Add(_currentDevice.ToString(), _statusControl.GetColumnsOrder());
                }
            }
            else if (_statusControl.GetColumnsOrder().Count > 0) {
                _orderColumnsPerDevice[_currentDevice.ToString()] = _statusControl.GetColumnsOrder();
            }
        }

        void UpdateDateTimePickersState() {
            var useCurrentTime = _currentTimeCheckBox.Checked;
            _timePicker.Enabled = !useCurrentTime;
            _datePicker.Enabled = !useCurrentTime;
            if (useCurrentTime) {
                SetDateTimePickersToNow();
            }
        }

        /// <summary>
        /// Matches each status light's Tag text against the flag names, ignoring case. The first
        /// match sets the light on or off, and lights without a matching name stay as they are.
        /// </summary>
        void CheckAndAddStatusInControl(Control.ControlCollection statusList, IDictionary<string, bool> statusDictionary) {
            foreach (var control in statusList)
            {
                var statusControl = control as StatusItemControl;
                if (statusControl == null) continue;
                foreach (var status in statusDictionary)
                {
                    if (!status.Key.Equals(statusControl.Tag.ToString(), StringComparison.CurrentCultureIgnoreCase)) continue;
                    if (status.Value) statusControl.StatusOn();
                    else statusControl.StatusOff();
                    break;
                }
            }
        }

        void panelCommandMenuItem_Click(object sender, EventArgs e) {
            PerformOperation(ATSDevices.DGPZoneSensor, 1);
        }

        #region IPluginControl Members

        /// <summary>
        /// Loads the panel's model, firmware, locations and records, then hands the data to
        /// InitControl. A firmware without a control definition throws NotSupportedException from
        /// here. A failure inside InitControl is already shown there, and the control is still
        /// returned.
        /// </summary>
        Control IPluginControl.Show(int deviceId, string context) {
            _deviceId = deviceId;

            Dock = DockStyle.Fill;
            DeviceItemData panelData;
            Types types;
            TypeMaker typeMaker;
            using (var dbConnection = _dbConnectionFactory())
            using (var dbCommand = dbConnection.CreateCommand())
                panelData = PanelModelData.GetPanelData(dbCommand, deviceId);
            var controlDefinition = PanelModelData.ValueOf((PanelModel)panelData.Model).GetControlDefinition(panelData.FwVersion);
            if (controlDefinition == null) {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "Panel needs a newer firmware: {0}", panelData.FwVersion));
            }
            _statusControlTemplateProvider = new ControlDefinition(controlDefinition);
            var productData = PanelModelData.ValueOf((PanelModel)panelData.Model);
            var entitiesDefinition = productData.GetEntitiesDefinition(panelData.FwVersion);
            var loaderContext = productData.GetLoaderContext(panelData.FwVersion);

            var xmlBasicPropertyParser = new XmlBasicPropertyParser(entitiesDefinition, loaderContext, ManifestStringTable.ResolveString(-1378800412));
            _locationsDevice = productData.GetLocationDevice(panelData.FwVersion);
            SetListTextTableName(_statusControlTemplateProvider.GetDevicesStatusData(), xmlBasicPropertyParser);
            typeMaker = productData.GetTypeMaker(_failureLog, panelData.FwVersion);
            // Starts with a fixed default time zone, which UpdateTime replaces when the panel
            // reports its own.
            types = new Types {
                AtsTimeZone = new AtsTimeZoneInfo(1, 3, 4, 9, 4),
                EventTypeEnum = typeMaker.GetDefType("EventTypes"),
                EventSourceEnum = typeMaker.GetDefType("EventSource"),
                EventCategoryEnum = typeMaker.GetDefType("EventCategory"),
                EventDetailEnum = typeMaker.GetDefType("EventDetails"),
                EventDetailTypes = new EventDetailsEnumTypes(typeMaker)
            };

            InitControl(_statusControlTemplateProvider.GetDevicesStatusData(), types, _statusControlTemplateProvider.GetDiagnosticsItems());
            return this;
        }
        #endregion

        void reportMenuItem_Click(object sender, EventArgs e) {
            RequestReport(DocumentType.IsolatedZonesReport);
        }

        void displayPtpPortMenuItem_Click(object sender, EventArgs e) {
            RequestReport(DocumentType.DiagnosticsDataReport);
        }

        /// <summary>
        /// Clears the log and asks the host again for the current type's flags.
        /// </summary>
        public void Start() {
            ClearLog();
            RequestDeviceFlags(_currentDevice);
        }

        /// <summary>
        /// Wraps the type's status data, which is null for a type that has no entry.
        /// </summary>
        IDeviceInfoLookup IDeviceOperationSource.GetDeviceInfoLookup(ATSDevices device) {
            return new DeviceStatusItem(device, GetDeviceStatusData(device));
        }

        IDeviceStatusSource IDeviceOperationSource.GetOperationState() {
            return _statusSource;
        }

        void voiceAnnunciatorStartMenuItem_Click(object sender, EventArgs e) {
            PerformOperation(NoneDevice, 1);
        }

        /// <summary>
        /// Common sender for menu commands. Each one goes out with the current grid selection and
        /// the given parameters, and failures are logged and shown.
        /// </summary>
        void PerformOperation(ATSDevices device, int idCommand, params object[] parameters) {
            try {
                if ( PerformOperationHandler != null ) {
                    PerformOperationHandler( null, new EventUdDevicePerformOperationParameters(
                                                _deviceId, (int)device, idCommand, _statusControl.GetSelectedRows(), 0, parameters ));
                }
            }
            catch (Exception exception) {
                if (_failureLog.LogOn) _failureLog.Write(string.Format("CommandControlView - Add(AtsDevices node, int idCommand, params object[] parameters) {0} {1} {2} Exception {3}.", device, idCommand, parameters, exception));
                MessageBox.Show(exception.Message);
            }
        }

        void voiceAnnunciatorStopMenuItem_Click(object sender, EventArgs e) {
            PerformOperation(NoneDevice, 2);
        }

        void walkTestNormalMenuItem_Click(object sender, EventArgs e) {
            PerformWalkTest(WalkTestMode.Normal);
        }

        void walkTestPretestMenuItem_Click(object sender, EventArgs e) {
            PerformWalkTest(WalkTestMode.Pretest);
        }

        void walkTestResetMenuItem_Click(object sender, EventArgs e) {
            PerformWalkTest(WalkTestMode.Reset);
        }

        /// <summary>
        /// Walk-test requests are panel-wide command 3 with the WalkTestMode value as an int.
        /// </summary>
        void PerformWalkTest(WalkTestMode mode) {
            PerformOperation(NoneDevice, 3, (int)mode);
        }

        void digitalSignageMessageMenuItem_Click(object sender, EventArgs e) {
            try {
                PerformOperation(ATSDevices.CameraDev, 1);
            }
            catch (Exception exception) {
                if (_failureLog.LogOn) _failureLog.Write(string.Format("Command Control - DigitalSignageMessage MenuItemClick Exception {0}.", exception));
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Disposing components also disposes the context menus and the timer that were created
        /// with that container.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout code. It builds the controls inside SuspendLayout/ResumeLayout pairs and
        /// connects every menu, toolbar and timer event to the handlers above. ToolbarHelper finds
        /// toolbar items by their Name, and the reset handlers look up "mainboardTextBox" and
        /// "inputGroupComboBox" by name, so those names must not change.
        /// </summary>
        void InitializeComponent() {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(CommandControlView));
            _mainSplitContainer = new SplitContainer();
            _statusPanel = new Panel();
            deviceStatus_FlowLayoutPanel = new FlowLayoutPanel();
            _timePanel = new Panel();
            _panelTimeLabel = new Label();
            _errorMessageTextBox = new TextBox();
            _menuStrip = new MenuStrip();
            _globalMenuItem = new ToolStripMenuItem();
            _loginMenuItem = new ToolStripMenuItem();
            _passwordControl = new ToolStripTextBox();
            _loginConfirmMenuItem = new ToolStripMenuItem();
            resetParamsMenuItem = new ToolStripMenuItem();
            _resetCodeTextBox = new ToolStripTextBox();
            _mainboardTextBox = new ToolStripTextBox();
            _resetProfileMenuItem = new ToolStripMenuItem();
            _dateTimeMenuItem = new ToolStripMenuItem();
            _setDateTimeMenuItem = new ToolStripMenuItem();
            _walkTestModulesMenuItem = new ToolStripMenuItem();
            _walkTestNormalMenuItem = new ToolStripMenuItem();
            _walkTestPretestMenuItem = new ToolStripMenuItem();
            _walkTestResetMenuItem = new ToolStripMenuItem();
            _controlMenuItem = new ToolStripMenuItem();
            _controlCommandMenuItem = new ToolStripMenuItem();
            _panelCommandMenuItem = new ToolStripMenuItem();
            _digitalSignageMessageListMenuItem = new ToolStripMenuItem();
            _digitalSignageMessageMenuItem = new ToolStripMenuItem();
            _reportMenuItem = new ToolStripMenuItem();
            _voiceAnnunciatorMessageMenuItem = new ToolStripMenuItem();
            _voiceAnnunciatorStartMenuItem = new ToolStripMenuItem();
            _voiceAnnunciatorStopMenuItem = new ToolStripMenuItem();
            _displayPtpPortMenuItem = new ToolStripMenuItem();
            _commandsMenuItem = new ToolStripMenuItem();
            _gridPanel = new Panel();
            _liveLogTab = new SplitContainer();
            _toolStripPanel = new Panel();
            _toolStrip = new ToolStrip();
            _deviceTypeLabel = new ToolStripLabel();
            _deviceTypeCombo = new ToolStripComboBox();
            _locationTypeCombo = new ToolStripComboBox();
            _minLabel = new ToolStripLabel();
            _minTextBox = new ToolStripTextBox();
            _maxLabel = new ToolStripLabel();
            _maxTextBox = new ToolStripTextBox();
            _refreshButton = new ToolStripButton();
            _outerSplitContainer = new SplitContainer();
            _statusContextMenuStrip = new ContextMenuStrip(components);
            _statusContextMenuItem = new ToolStripMenuItem();
            _logListContextMenuStrip = new ContextMenuStrip(components);
            _clearLogMenuItem = new ToolStripMenuItem();
            _statusListUpdateTimer = new System.Windows.Forms.Timer(components);
            _statusStrip = new StatusStrip();
            _emptyContextMenuStrip = new ContextMenuStrip(components);
            _helpProvider = new HelpProvider();
            _mainSplitContainer.Panel1.SuspendLayout();
            _mainSplitContainer.Panel2.SuspendLayout();
            _mainSplitContainer.SuspendLayout();
            _statusPanel.SuspendLayout();
            _timePanel.SuspendLayout();
            _menuStrip.SuspendLayout();
            _gridPanel.SuspendLayout();
            _liveLogTab.SuspendLayout();
            _toolStripPanel.SuspendLayout();
            _toolStrip.SuspendLayout();
            _outerSplitContainer.Panel1.SuspendLayout();
            _outerSplitContainer.SuspendLayout();
            _statusContextMenuStrip.SuspendLayout();
            _logListContextMenuStrip.SuspendLayout();
            SuspendLayout();
            //
            // _mainSplitContainer
            //
            resources.ApplyResources(_mainSplitContainer, ManifestStringTable.ResolveString(-1378797328));
            _mainSplitContainer.Name = ManifestStringTable.ResolveString(-1378797328);
            resources.ApplyResources(_mainSplitContainer.Panel1, ManifestStringTable.ResolveString(-1378797346));
            _mainSplitContainer.Panel1.BackColor = SystemColors.ButtonFace;
            _mainSplitContainer.Panel1.Controls.Add(_statusPanel);
            _mainSplitContainer.Panel1.Controls.Add(_timePanel);
            _mainSplitContainer.Panel1.Controls.Add(_menuStrip);
            _mainSplitContainer.Panel2.Controls.Add(_gridPanel);
            _mainSplitContainer.Panel2.Controls.Add(_toolStripPanel);
            //
            // _statusPanel
            //
            resources.ApplyResources(_statusPanel, ManifestStringTable.ResolveString(-1378797379));
            _statusPanel.Controls.Add(deviceStatus_FlowLayoutPanel);
            _statusPanel.Name = ManifestStringTable.ResolveString(-1378797379);
            //
            // deviceStatus_FlowLayoutPanel
            //
            resources.ApplyResources(deviceStatus_FlowLayoutPanel, ManifestStringTable.ResolveString(-1378797396));
            deviceStatus_FlowLayoutPanel.BackColor = SystemColors.Window;
            deviceStatus_FlowLayoutPanel.BorderStyle = BorderStyle.Fixed3D;
            deviceStatus_FlowLayoutPanel.Name = ManifestStringTable.ResolveString(-1378797396);
            //
            // _timePanel
            //
            _timePanel.BorderStyle = BorderStyle.Fixed3D;
            _timePanel.Controls.Add(_panelTimeLabel);
            _timePanel.Controls.Add(_errorMessageTextBox);
            resources.ApplyResources(_timePanel, ManifestStringTable.ResolveString(-1378797419));
            _timePanel.Name = ManifestStringTable.ResolveString(-1378797419);
            //
            // _panelTimeLabel
            //
            resources.ApplyResources(_panelTimeLabel, ManifestStringTable.ResolveString(-1378797435));
            _panelTimeLabel.Name = ManifestStringTable.ResolveString(-1378797435);
            //
            // _errorMessageTextBox
            //
            _errorMessageTextBox.BackColor = SystemColors.Window;
            resources.ApplyResources(_errorMessageTextBox, ManifestStringTable.ResolveString(-1378797190));
            _errorMessageTextBox.Name = ManifestStringTable.ResolveString(-1378797190);
            _errorMessageTextBox.ReadOnly = true;
            //
            // _menuStrip
            //
            _menuStrip.GripMargin = new Padding(2);
            _menuStrip.Items.AddRange(new ToolStripItem[] { _globalMenuItem, _controlMenuItem, _commandsMenuItem });
            _menuStrip.LayoutStyle = ToolStripLayoutStyle.Flow;
            resources.ApplyResources(_menuStrip, ManifestStringTable.ResolveString(-1378797216));
            _menuStrip.Name = ManifestStringTable.ResolveString(-1378797216);
            //
            // _globalMenuItem
            //
            _globalMenuItem.DropDownItems.AddRange(new ToolStripItem[] { _loginMenuItem, resetParamsMenuItem, _dateTimeMenuItem, _walkTestModulesMenuItem });
            _globalMenuItem.Name = ManifestStringTable.ResolveString(-1378797229);
            resources.ApplyResources(_globalMenuItem, ManifestStringTable.ResolveString(-1378797229));
            //
            // _loginMenuItem
            //
            _loginMenuItem.DropDownItems.AddRange(new ToolStripItem[] { _passwordControl, _loginConfirmMenuItem });
            _loginMenuItem.Name = ManifestStringTable.ResolveString(-1378797261);
            resources.ApplyResources(_loginMenuItem, ManifestStringTable.ResolveString(-1378797261));
            //
            // _passwordControl
            //
            _passwordControl.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(_passwordControl, ManifestStringTable.ResolveString(-1378797290));
            _passwordControl.Name = ManifestStringTable.ResolveString(-1378797290);
            _passwordControl.KeyPress += passwordTextBox_KeyPress;
            //
            // _loginConfirmMenuItem
            //
            _loginConfirmMenuItem.Name = ManifestStringTable.ResolveString(-1378797058);
            resources.ApplyResources(_loginConfirmMenuItem, ManifestStringTable.ResolveString(-1378797058));
            _loginConfirmMenuItem.Click += loginMenuItem_Click;
            //
            // resetParamsMenuItem
            //
            resetParamsMenuItem.BackColor = SystemColors.Control;
            resetParamsMenuItem.DropDownItems.AddRange(new ToolStripItem[] { _resetCodeTextBox, _mainboardTextBox, _resetProfileMenuItem });
            resetParamsMenuItem.Name = ManifestStringTable.ResolveString(-1378797089);
            resources.ApplyResources(resetParamsMenuItem, ManifestStringTable.ResolveString(-1378797089));
            resetParamsMenuItem.DropDownOpening += resetParamsMenuItem_DropDownOpening;
            //
            // _resetCodeTextBox
            //
            _resetCodeTextBox.BorderStyle = BorderStyle.FixedSingle;
            _resetCodeTextBox.Name = "inputGroupComboBox";
            _resetCodeTextBox.ReadOnly = true;
            resources.ApplyResources(_resetCodeTextBox, "inputGroupComboBox");
            //
            // _mainboardTextBox
            //
            _mainboardTextBox.BorderStyle = BorderStyle.FixedSingle;
            _mainboardTextBox.Name = "mainboardTextBox";
            resources.ApplyResources(_mainboardTextBox, "mainboardTextBox");
            _mainboardTextBox.KeyPress += resetProfileMenu_inputKeyPess;
            //
            // _resetProfileMenuItem
            //
            _resetProfileMenuItem.Name = ManifestStringTable.ResolveString(-1378797131);
            resources.ApplyResources(_resetProfileMenuItem, ManifestStringTable.ResolveString(-1378797131));
            _resetProfileMenuItem.Click += resetProfileMenuItem_Click;
            //
            // _dateTimeMenuItem
            //
            _dateTimeMenuItem.DropDownItems.AddRange(new ToolStripItem[] { _setDateTimeMenuItem });
            _dateTimeMenuItem.Name = ManifestStringTable.ResolveString(-1378797150);
            resources.ApplyResources(_dateTimeMenuItem, ManifestStringTable.ResolveString(-1378797150));
            _dateTimeMenuItem.DropDownOpening += dateTimeMenuItem_DropDownOpening;
            //
            // _setDateTimeMenuItem
            //
            _setDateTimeMenuItem.Name = ManifestStringTable.ResolveString(-1378797181);
            resources.ApplyResources(_setDateTimeMenuItem, ManifestStringTable.ResolveString(-1378797181));
            _setDateTimeMenuItem.Click += setDateTimeMenuItem_Click;
            //
            // _walkTestModulesMenuItem
            //
            _walkTestModulesMenuItem.DropDownItems.AddRange(new ToolStripItem[] { _walkTestNormalMenuItem, _walkTestPretestMenuItem, _walkTestResetMenuItem });
            _walkTestModulesMenuItem.Name = ManifestStringTable.ResolveString(-1378796955);
            resources.ApplyResources(_walkTestModulesMenuItem, ManifestStringTable.ResolveString(-1378796955));
            //
            // _walkTestNormalMenuItem
            //
            _walkTestNormalMenuItem.Name = ManifestStringTable.ResolveString(-1378796993);
            resources.ApplyResources(_walkTestNormalMenuItem, ManifestStringTable.ResolveString(-1378796993));
            _walkTestNormalMenuItem.Click += walkTestNormalMenuItem_Click;
            //
            // _walkTestPretestMenuItem
            //
            _walkTestPretestMenuItem.Name = ManifestStringTable.ResolveString(-1378797034);
            resources.ApplyResources(_walkTestPretestMenuItem, ManifestStringTable.ResolveString(-1378797034));
            _walkTestPretestMenuItem.Click += walkTestPretestMenuItem_Click;
            //
            // _walkTestResetMenuItem
            //
            _walkTestResetMenuItem.Name = ManifestStringTable.ResolveString(-1378796817);
            resources.ApplyResources(_walkTestResetMenuItem, ManifestStringTable.ResolveString(-1378796817));
            _walkTestResetMenuItem.Click += walkTestResetMenuItem_Click;
            //
            // _controlMenuItem
            //
            _controlMenuItem.DropDownItems.AddRange(new ToolStripItem[] { _controlCommandMenuItem, _panelCommandMenuItem, _digitalSignageMessageListMenuItem, _digitalSignageMessageMenuItem, _reportMenuItem, _voiceAnnunciatorMessageMenuItem, _displayPtpPortMenuItem });
            _controlMenuItem.Name = ManifestStringTable.ResolveString(-1378796863);
            resources.ApplyResources(_controlMenuItem, ManifestStringTable.ResolveString(-1378796863));
            //
            // _controlCommandMenuItem
            //
            _controlCommandMenuItem.Name = ManifestStringTable.ResolveString(-1378796888);
            resources.ApplyResources(_controlCommandMenuItem, ManifestStringTable.ResolveString(-1378796888));
            _controlCommandMenuItem.Click += controlCommandMenuItem_Click;
            //
            // _panelCommandMenuItem
            //
            _panelCommandMenuItem.Name = ManifestStringTable.ResolveString(-1378796923);
            resources.ApplyResources(_panelCommandMenuItem, ManifestStringTable.ResolveString(-1378796923));
            _panelCommandMenuItem.Click += panelCommandMenuItem_Click;
            //
            // _digitalSignageMessageListMenuItem
            //
            _digitalSignageMessageListMenuItem.Name = ManifestStringTable.ResolveString(-1378796701);
            resources.ApplyResources(_digitalSignageMessageListMenuItem, ManifestStringTable.ResolveString(-1378796701));
            _digitalSignageMessageListMenuItem.Click += digitalSignageMessageListMenuItem_Click;
            //
            // _digitalSignageMessageMenuItem
            //
            _digitalSignageMessageMenuItem.Name = ManifestStringTable.ResolveString(-1378796740);
            resources.ApplyResources(_digitalSignageMessageMenuItem, ManifestStringTable.ResolveString(-1378796740));
            _digitalSignageMessageMenuItem.Click += digitalSignageMessageMenuItem_Click;
            //
            // _reportMenuItem
            //
            _reportMenuItem.Name = ManifestStringTable.ResolveString(-1378796757);
            resources.ApplyResources(_reportMenuItem, ManifestStringTable.ResolveString(-1378796757));
            _reportMenuItem.Click += reportMenuItem_Click;
            //
            // _voiceAnnunciatorMessageMenuItem
            //
            _voiceAnnunciatorMessageMenuItem.DropDownItems.AddRange(new ToolStripItem[] { _voiceAnnunciatorStartMenuItem, _voiceAnnunciatorStopMenuItem });
            _voiceAnnunciatorMessageMenuItem.Name = ManifestStringTable.ResolveString(-1378796548);
            resources.ApplyResources(_voiceAnnunciatorMessageMenuItem, ManifestStringTable.ResolveString(-1378796548));
            //
            // _voiceAnnunciatorStartMenuItem
            //
            _voiceAnnunciatorStartMenuItem.Name = ManifestStringTable.ResolveString(-1378796588);
            resources.ApplyResources(_voiceAnnunciatorStartMenuItem, ManifestStringTable.ResolveString(-1378796588));
            _voiceAnnunciatorStartMenuItem.Click += voiceAnnunciatorStartMenuItem_Click;
            //
            // _voiceAnnunciatorStopMenuItem
            //
            _voiceAnnunciatorStopMenuItem.Name = ManifestStringTable.ResolveString(-1378796634);
            resources.ApplyResources(_voiceAnnunciatorStopMenuItem, ManifestStringTable.ResolveString(-1378796634));
            _voiceAnnunciatorStopMenuItem.Click += voiceAnnunciatorStopMenuItem_Click;
            //
            // _displayPtpPortMenuItem
            //
            _displayPtpPortMenuItem.Name = ManifestStringTable.ResolveString(-1378810763);
            resources.ApplyResources(_displayPtpPortMenuItem, ManifestStringTable.ResolveString(-1378810763));
            _displayPtpPortMenuItem.Click += displayPtpPortMenuItem_Click;
            //
            // _commandsMenuItem
            //
            _commandsMenuItem.Name = ManifestStringTable.ResolveString(-1378810808);
            resources.ApplyResources(_commandsMenuItem, ManifestStringTable.ResolveString(-1378810808));
            _commandsMenuItem.Click += commandsMenuItem_Click;
            //
            // _gridPanel
            //
            _gridPanel.Controls.Add(_liveLogTab);
            resources.ApplyResources(_gridPanel, ManifestStringTable.ResolveString(-1378810828));
            _gridPanel.Name = ManifestStringTable.ResolveString(-1378810828);
            //
            // _liveLogTab
            //
            resources.ApplyResources(_liveLogTab, ManifestStringTable.ResolveString(-1378810837));
            _liveLogTab.Name = ManifestStringTable.ResolveString(-1378810837);
            //
            // _toolStripPanel
            //
            _toolStripPanel.Controls.Add(_toolStrip);
            resources.ApplyResources(_toolStripPanel, ManifestStringTable.ResolveString(-1378810863));
            _toolStripPanel.Name = ManifestStringTable.ResolveString(-1378810863);
            //
            // _toolStrip
            //
            resources.ApplyResources(_toolStrip, ManifestStringTable.ResolveString(-1378810876));
            _toolStrip.Items.AddRange(new ToolStripItem[] { _deviceTypeLabel, _deviceTypeCombo, _locationTypeCombo, _minLabel, _minTextBox, _maxLabel, _maxTextBox, _refreshButton });
            _toolStrip.Name = ManifestStringTable.ResolveString(-1378810876);
            //
            // _deviceTypeLabel
            //
            _deviceTypeLabel.Name = ManifestStringTable.ResolveString(-1378810633);
            resources.ApplyResources(_deviceTypeLabel, ManifestStringTable.ResolveString(-1378810633));
            //
            // _deviceTypeCombo
            //
            _deviceTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            _deviceTypeCombo.Name = ManifestStringTable.ResolveString(-1378798903);
            resources.ApplyResources(_deviceTypeCombo, ManifestStringTable.ResolveString(-1378798903));
            _deviceTypeCombo.SelectedIndexChanged += deviceTypeCombo_SelectedIndexChanged;
            //
            // _locationTypeCombo
            //
            _locationTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            _locationTypeCombo.Name = ManifestStringTable.ResolveString(-1378799102);
            resources.ApplyResources(_locationTypeCombo, ManifestStringTable.ResolveString(-1378799102));
            _locationTypeCombo.SelectedIndexChanged += locationTypeCombo_SelectedIndexChanged;
            //
            // _minLabel
            //
            _minLabel.Name = ManifestStringTable.ResolveString(-1378810659);
            resources.ApplyResources(_minLabel, ManifestStringTable.ResolveString(-1378810659));
            //
            // _minTextBox
            //
            resources.ApplyResources(_minTextBox, ManifestStringTable.ResolveString(-1378798881));
            _minTextBox.Name = ManifestStringTable.ResolveString(-1378798881);
            _minTextBox.KeyPress += toolStripTextBoxKeyPress;
            //
            // _maxLabel
            //
            _maxLabel.Name = ManifestStringTable.ResolveString(-1378810677);
            resources.ApplyResources(_maxLabel, ManifestStringTable.ResolveString(-1378810677));
            //
            // _maxTextBox
            //
            resources.ApplyResources(_maxTextBox, ManifestStringTable.ResolveString(-1378798865));
            _maxTextBox.Name = ManifestStringTable.ResolveString(-1378798865);
            _maxTextBox.KeyPress += toolStripTextBoxKeyPress;
            //
            // _refreshButton
            //
            _refreshButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(_refreshButton, ManifestStringTable.ResolveString(-1378798924));
            _refreshButton.Name = ManifestStringTable.ResolveString(-1378798924);
            _refreshButton.Click += refreshButton_Click;
            //
            // _outerSplitContainer
            //
            resources.ApplyResources(_outerSplitContainer, ManifestStringTable.ResolveString(-1378810703));
            _outerSplitContainer.Name = ManifestStringTable.ResolveString(-1378810703);
            _outerSplitContainer.Panel1.Controls.Add(_mainSplitContainer);
            _outerSplitContainer.Panel2.BackColor = SystemColors.ButtonFace;
            _outerSplitContainer.Panel2Collapsed = true;
            //
            // _statusContextMenuStrip
            //
            _statusContextMenuStrip.Items.AddRange(new ToolStripItem[] { _statusContextMenuItem });
            _statusContextMenuStrip.Name = ManifestStringTable.ResolveString(-1378810721);
            resources.ApplyResources(_statusContextMenuStrip, ManifestStringTable.ResolveString(-1378810745));
            //
            // _statusContextMenuItem
            //
            _statusContextMenuItem.Name = ManifestStringTable.ResolveString(-1378810514);
            resources.ApplyResources(_statusContextMenuItem, ManifestStringTable.ResolveString(-1378810514));
            //
            // _logListContextMenuStrip
            //
            _logListContextMenuStrip.Items.AddRange(new ToolStripItem[] { _clearLogMenuItem });
            _logListContextMenuStrip.Name = ManifestStringTable.ResolveString(-1378810538);
            resources.ApplyResources(_logListContextMenuStrip, ManifestStringTable.ResolveString(-1378810538));
            //
            // _clearLogMenuItem
            //
            _clearLogMenuItem.Name = ManifestStringTable.ResolveString(-1378810557);
            resources.ApplyResources(_clearLogMenuItem, ManifestStringTable.ResolveString(-1378810557));
            _clearLogMenuItem.Click += clearLogMenuItem_Click;
            //
            // _statusListUpdateTimer
            //
            _statusListUpdateTimer.Interval = 1000;
            _statusListUpdateTimer.Tick += statusListUpdateTimer_Tick;
            //
            // _statusStrip
            //
            resources.ApplyResources(_statusStrip, ManifestStringTable.ResolveString(-1378810590));
            _statusStrip.Name = ManifestStringTable.ResolveString(-1378810590);
            //
            // _emptyContextMenuStrip
            //
            _emptyContextMenuStrip.Name = ManifestStringTable.ResolveString(-1378810609);
            resources.ApplyResources(_emptyContextMenuStrip, ManifestStringTable.ResolveString(-1378810609));
            //
            // CommandControlView
            //
            resources.ApplyResources(this, ManifestStringTable.ResolveString(-1378810376));
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_outerSplitContainer);
            Controls.Add(_statusStrip);
            _helpProvider.SetHelpKeyword(this, resources.GetString(ManifestStringTable.ResolveString(-1378810388)));
            _helpProvider.SetHelpNavigator(this, (HelpNavigator)resources.GetObject(ManifestStringTable.ResolveString(-1378810412)));
            Name = ManifestStringTable.ResolveString(-1378810434);
            _helpProvider.SetShowHelp(this, (bool)resources.GetObject(ManifestStringTable.ResolveString(-1378810463)));
            Load += CommandControlView_Load;
            _mainSplitContainer.Panel1.ResumeLayout(false);
            _mainSplitContainer.Panel1.PerformLayout();
            _mainSplitContainer.Panel2.ResumeLayout(false);
            _mainSplitContainer.ResumeLayout(false);
            _statusPanel.ResumeLayout(false);
            _timePanel.ResumeLayout(false);
            _timePanel.PerformLayout();
            _menuStrip.ResumeLayout(false);
            _menuStrip.PerformLayout();
            _gridPanel.ResumeLayout(false);
            _liveLogTab.ResumeLayout(false);
            _toolStripPanel.ResumeLayout(false);
            _toolStripPanel.PerformLayout();
            _toolStrip.ResumeLayout(false);
            _toolStrip.PerformLayout();
            _outerSplitContainer.Panel1.ResumeLayout(false);
            _outerSplitContainer.ResumeLayout(false);
            _statusContextMenuStrip.ResumeLayout(false);
            _logListContextMenuStrip.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Both control-view events are passed unchanged to _consoleLog, with the failure log and
        /// this view.
        /// </summary>
        public void UpdateDeviceControlView(object sender, EventUdDeviceControlViewChangedParameters args) {
            _consoleLog.DispatchControlViewChange(_failureLog, this, args);
        }

        public void UpdateDeviceControlViewExt(object sender, EventUdDeviceControlViewChangedParameters args) {
            _consoleLog.DispatchControlViewChange(_failureLog, this, args);
        }

        /// <summary>
        /// Returns the first entry with Id 14, or null when there is none.
        /// </summary>
        static StatusDeviceData FindLocationDevice(IList<StatusDeviceData> deviceList) {
            foreach (var deviceData in deviceList) {
                if (deviceData.Id == 14) {
                    return deviceData;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one label for each device number from Min to Max of the Id 14 entry. Array.Find
        /// runs with the cursor's two Matches predicates for each value of currentNo. A record with
        /// no name gets the numbered default text. The in-location position is currentNo minus the
        /// location's Min plus 1, so number 20 in a location starting at 17 gives 4. Any missing
        /// entry, list or match throws.
        /// </summary>
        static ICollection<KeyValuePair<short, string>> GetLocationFormat(IList<StatusDeviceData> deviceList)
        {
            var cursor = new LocationCursor();
            var deviceData = FindLocationDevice(deviceList);

            var recordDevice = deviceData.DeviceList.ToArray();
            var locations = deviceData.LocationList.ToArray();
            cursor.currentNo = deviceData.Min;

            Predicate<RecordData> findRecordData = cursor.Matches;
            Predicate<LocationData> findLocationData = cursor.Matches;

            var val = new List<KeyValuePair<short, string>>();
            var noDeviceFormat = UiResources.ResourceText51();
            var locationFormat = UiResources.ResourceText52();
            while (cursor.currentNo <= deviceData.Max) {
                var currentRecord = Array.Find(recordDevice, findRecordData);
                var location = Array.Find(locations, findLocationData);
                var msgDeviceName = currentRecord.Name;
                if (msgDeviceName == null || msgDeviceName.Length == 0)
                {
                    msgDeviceName = string.Format(noDeviceFormat, cursor.currentNo);
                }
                var alias = location.Name;
                // Drops a trailing " /1" from the location name, so "Hall /1" becomes "Hall".
                if (alias.EndsWith(" /1")) alias = alias.Substring(0, alias.Length - 3);
                var internalLocation = cursor.currentNo - location.Min + 1;
                var val2 = String.Format(locationFormat, cursor.currentNo, msgDeviceName, alias, internalLocation);
                // The cast to short wraps any number above 32767.
                val.Add(new KeyValuePair<short, string>((short)cursor.currentNo, val2));
                ++cursor.currentNo;
            }
            return val.AsReadOnly();
        }

        void currentTimeCheckBox_CheckedChanged(object sender, EventArgs e) {
            UpdateDateTimePickersState();
        }

        /// <summary>
        /// Wraps the toolbar and finds items by Name on every call, so the designer's names must
        /// match. The constructor adds one split button that hosts the location check list.
        /// </summary>
        private sealed class ToolbarHelper {
            private readonly ToolStrip _toolStrip;
            private readonly ToolStripCheckList _locationCheckList = new ToolStripCheckList();

            public ToolbarHelper(ToolStrip toolStrip) {
                _toolStrip = toolStrip;
                AddCheckList(_locationCheckList);
            }

            public bool IsCheckListVisible() {
                return _toolStrip.Items[ManifestStringTable.ResolveString(-1378799083)].Visible;
            }

            public void SetCheckListVisible(bool visible) {
                _toolStrip.Items[ManifestStringTable.ResolveString(-1378799083)].Visible = visible;
            }

            public ToolStripCheckList GetCheckList() {
                return _locationCheckList;
            }

            /// <summary>
            /// Returns null while the split button is hidden. GetDeviceData treats null as "no
            /// location filter".
            /// </summary>
            public LocationItemData[] GetSelectedLocations() {
                var button = _toolStrip.Items[ManifestStringTable.ResolveString(-1378799083)] as ToolStripSplitButton;
                if (!button.Visible) return null;
                return ((button.DropDownItems[0] as ToolStripControlHost).Control as ToolStripCheckList).GetSelectedItems;
            }

            public ControlMode GetSelectedMode() {
                return ((_toolStrip.Items[ManifestStringTable.ResolveString(-1378799102)] as ToolStripComboBox).SelectedItem as ModeOption).GetMode();
            }

            /// <summary>
            /// Empty text means no value. Non-numeric or too-large text makes Convert.ToInt32
            /// throw.
            /// </summary>
            public int? GetEndValue() {
                var textBox = _toolStrip.Items[ManifestStringTable.ResolveString(-1378798865)] as ToolStripTextBox;
                if (textBox.Text.Equals(string.Empty)) return null;
                return Convert.ToInt32(textBox.Text);
            }

            public void SetEndValue(int? value) {
                (_toolStrip.Items[ManifestStringTable.ResolveString(-1378798865)] as ToolStripTextBox).Text = value.HasValue ? value.ToString() : string.Empty;
            }

            public int? GetStartValue() {
                var textBox = _toolStrip.Items[ManifestStringTable.ResolveString(-1378798881)] as ToolStripTextBox;
                if (textBox.Text.Equals(string.Empty)) return null;
                return Convert.ToInt32(textBox.Text);
            }

            public void SetStartValue(int? value) {
                (_toolStrip.Items[ManifestStringTable.ResolveString(-1378798881)] as ToolStripTextBox).Text = value.HasValue ? value.ToString() : string.Empty;
            }

            /// <summary>
            /// Replaces the items and selects index 0, which can raise the combo's change handler.
            /// </summary>
            public void SetModeItems(object[] items) {
                var combo = _toolStrip.Items[ManifestStringTable.ResolveString(-1378799102)] as ToolStripComboBox;
                combo.Items.Clear();
                combo.Items.AddRange(items);
                combo.SelectedIndex = 0;
            }

            public void SetDeviceChoices(List<DeviceEntry> entries) {
                var combo = _toolStrip.Items[ManifestStringTable.ResolveString(-1378798903)] as ToolStripComboBox;
                combo.Items.Clear();
                combo.Items.AddRange(entries.ToArray());
                combo.SelectedIndex = 0;
            }

            /// <summary>
            /// Turning the mode combo off or on applies the same state to the min/max boxes, the
            /// check list button and the refresh button.
            /// </summary>
            public void SetModeEnabled(bool enabled) {
                (_toolStrip.Items[ManifestStringTable.ResolveString(-1378799102)] as ToolStripComboBox).Enabled = enabled;
                SetInputsEnabled(enabled);
            }

            /// <summary>
            /// Disabling also empties the min and max boxes. The split button and the refresh
            /// button are only changed when they are found by name.
            /// </summary>
            public void SetInputsEnabled(bool enabled) {
                ToolStripItem item = _toolStrip.Items[ManifestStringTable.ResolveString(-1378798881)];
                item.Enabled = enabled;
                if (!enabled) item.Text = string.Empty;
                item = _toolStrip.Items[ManifestStringTable.ResolveString(-1378798865)];
                item.Enabled = enabled;
                if (!enabled) item.Text = string.Empty;
                item = _toolStrip.Items[ManifestStringTable.ResolveString(-1378799083)];
                if (item != null) item.Enabled = enabled;
                item = _toolStrip.Items[ManifestStringTable.ResolveString(-1378798924)];
                if (item != null) item.Enabled = enabled;
            }

            /// <summary>
            /// Selects the first device and the first mode, then disables the inputs.
            /// </summary>
            public void Reset() {
                SelectDevice(0);
                SelectMode(0);
                SetInputsEnabled(false);
            }

            /// <summary>
            /// An index past the end is ignored, so Reset does nothing on an empty combo.
            /// </summary>
            private void SelectDevice(int index) {
                var combo = _toolStrip.Items[ManifestStringTable.ResolveString(-1378798903)] as ToolStripComboBox;
                if (index >= combo.Items.Count) return;
                combo.SelectedIndex = index;
            }

            private void SelectMode(int index) {
                var combo = _toolStrip.Items[ManifestStringTable.ResolveString(-1378799102)] as ToolStripComboBox;
                if (index >= combo.Items.Count) return;
                combo.SelectedIndex = index;
            }

            /// <summary>
            /// Adds the button only once, checked by name. It is inserted just before the toolbar's
            /// last item, which is the refresh button in the designer's order.
            /// </summary>
            private ToolStripItem AddCheckList(UserControl checkList) {
                var existing = FindItem(ManifestStringTable.ResolveString(-1378799083));
                if (existing != null) return existing;
                var host = new ToolStripControlHost(checkList);
                var button = new ToolStripSplitButton();
                button.Name = ManifestStringTable.ResolveString(-1378799083);
                button.DisplayStyle = ToolStripItemDisplayStyle.Text;
                button.Text = CultureResources.GetString(ManifestStringTable.ResolveString(-1378798948));
                button.DropDownItems.Add(host);
                _toolStrip.Items.Insert(_toolStrip.Items.Count - 1, button);
                return button;
            }

            /// <summary>
            /// Matches names without regard to case and returns null when no item matches.
            /// </summary>
            private ToolStripItem FindItem(string name) {
                foreach (ToolStripItem item in _toolStrip.Items) {
                    if (item.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase)) return item;
                }
                return null;
            }
        }

        private sealed partial class LocationCursor {
            /// <summary>
            /// The current device number, which GetLocationFormat advances from the device's Min to
            /// its Max.
            /// </summary>
            public int currentNo;
        }

        /// <summary>
        /// Item of the mode combo. ToString gives the text that the combo displays, and GetMode
        /// gives the ControlMode for that selection.
        /// </summary>
        private sealed class ModeOption {
            private ControlMode _mode;
            private string _text;

            internal ModeOption(ControlMode mode, string text) {
                SetMode(mode);
                SetText(text);
            }

            internal ControlMode GetMode() {
                return _mode;
            }

            private void SetMode(ControlMode mode) {
                _mode = mode;
            }

            internal string GetText() {
                return _text;
            }

            private void SetText(string text) {
                _text = text;
            }

            public override string ToString() {
                return GetText();
            }
        }

        private sealed partial class LogEventState {
            /// <summary>
            /// These fields carry LogEvent's arguments so that AddLogItem can run on the UI thread
            /// as a parameterless MethodInvoker.
            /// </summary>
            public CommandControlView view;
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

        private sealed partial class FireAndForgetState {
            /// <summary>
            /// The handler is captured at request time, so a later change to
            /// UpdateSelectedFlagsHandler does not affect a request already queued.
            /// </summary>
            public EventHandler<EventUdDeviceFlagsChangedParameters> handler;
            public CommandControlView view;
            public ATSDevices device;
        }

        private sealed partial class DeviceFlagsUpdateState {
            /// <summary>
            /// These fields carry the arguments of UpdateDeviceFlags so that ApplyFlags can run on
            /// the UI thread as a parameterless MethodInvoker.
            /// </summary>
            public int deviceType;
            public CommandControlView view;
            public IDictionary<string, bool> deviceFlags;
            public int deviceIndex;
        }

        private sealed partial class DeviceEntry {
            /// <summary>
            /// Device combo entry. ToString gives the shown name, and the change handler reads the
            /// device id back from the selected entry.
            /// </summary>
            private int _id;
            private string _name;

            public DeviceEntry(int id, string name) {
                _id = id;
                _name = name;
            }

            public override string ToString() {
                return _name;
            }
        }

        /// <summary>
        /// Only All, Range and Configured are offered in the mode combo, in that order. Locked is
        /// set only for LogDev by DeviceTypeChanged.
        /// </summary>
        private enum ControlMode {
            All,
            Range,
            Configured,
            Locked
        }
    }
}
