/*
 * Hosts a Windows Forms control that shows the status of one panel's devices in a grid. It also
 * carries a filter toolbar, mask indicator groups, a live event log grid, a panel clock and menus
 * that pass operations to the host through public delegate fields. IPluginControl.Show reads the
 * panel model from the database, builds each device's records and location ranges, assembles the
 * event Types and then calls InitControl. InitControl fills the filter bar, context menus and
 * masks, selects the first device, restores saved column orders and sets modelCreated. After that,
 * combo, menu and reload actions run through OnSelectEntity, ChangeEntityFilter and ChangeEntity,
 * which rebuild the grid rows from the shared deviceDataList and report the shown indexes through
 * PerformOperationHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using EvteTix.Config;
using EvteTix.Utilities;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace EvteTix.CommandControl
{
    #region -- public partial class CommandControlView --
    public partial class CommandControlView : UserControl, IPanelStatusObserver,
                                            ICommandControl,
                                            IPluginControl,
                                            IDeviceProvider
    {
        #region     [public static ATSDevices NoneDevice = -1]
        /// <summary>
        /// Device value -1, used where an operation or view belongs to no device. ResetControl
        /// passes it to ChangeEntity, which then finds no matching StatusDeviceData in the device
        /// list, records it as currentEntity and returns before touching the grid. SendResetCode
        /// and SendValidDevices send it as the device type.
        /// </summary>
        public static ATSDevices NoneDevice = (ATSDevices)(-1);
        #endregion  [public static ATSDevices NoneDevice = -1]

        #region     [private const int LogCategoryId]
        /// <summary>
        /// Category number attached to every EventUdDeviceLog raised by Log and Warn, so all log
        /// entries from this control share one category.
        /// </summary>
        private const int LogCategoryId = 12649216;
        #endregion  [private const int LogCategoryId]

        #region     [private readonly CodeSource primaryCodeSource, secondaryCodeSource]
        /// <summary>
        /// The same SliderMenuItem instance supplies menu items both to the commands menu (added in
        /// the constructor) and to each ReaderConfig context menu. Both command paths read its
        /// GetValue and send it as a short: the WithCode command arguments and the
        /// command-with-code menu item.
        /// </summary>
        private readonly SliderMenuItem primaryCodeSource = new SliderMenuItem(LocalizedResources.GetText007(), 2, 254);
        private readonly SliderMenuItem secondaryCodeSource = new SliderMenuItem(LocalizedResources.GetText053(), 1, 255);
        #endregion  [private readonly CodeSource primaryCodeSource, secondaryCodeSource]

        #region     [private readonly Predicate<UdPermissionType> isAuthorized]
        /// <summary>
        /// Host permission check. InitControl asks it about ExportSuppression once, and only that
        /// answer enables or disables the suppressions report item.
        /// </summary>
        private readonly Predicate<UdPermissionType> isAuthorized;
        #endregion  [private readonly Predicate<UdPermissionType> isAuthorized]

        #region     [public EventHandler<EventUdDeviceLog> DeviceLogHandler]
        /// <summary>
        /// Raised by Log (Info) and Warn (Warning) with this control as sender. InitControl also
        /// passes its current value to eventRouter.Initialize, so a handler should be assigned
        /// before Show runs.
        /// </summary>
        public EventHandler<EventUdDeviceLog> DeviceLogHandler;
        #endregion  [public EventHandler<EventUdDeviceLog> DeviceLogHandler]

        #region     [public EventHandler<EventUdDeviceReportParameters> DevicesReportHandler]
        /// <summary>
        /// Raised by MakeReport for the global, configuration and diagnostics report menu items.
        /// When it is null, clicking those items does nothing.
        /// </summary>
        public EventHandler<EventUdDeviceReportParameters> DevicesReportHandler;
        #endregion  [public EventHandler<EventUdDeviceReportParameters> DevicesReportHandler]

        #region     [public EventHandler<EventUdDeviceEngineerResetParameters> GetEngineerResetCodeHandler]
        public EventHandler<EventUdDeviceEngineerResetParameters> GetEngineerResetCodeHandler;
        #endregion  [public EventHandler<EventUdDeviceEngineerResetParameters> GetEngineerResetCodeHandler]

        #region     [public Action<string> LogUserName]
        /// <summary>
        /// Called with an empty string only in the failure path of ResetControl, after a reconnect
        /// attempt has thrown.
        /// </summary>
        public Action<string> LogUserName;
        #endregion  [public Action<string> LogUserName]

        #region	    [public EventHandler<EventUdDevicePerformOperationParameters> PerformOperationHandler]
        /// <summary>
        /// Main outbound channel to the host. Context menu commands, the top menu commands, the
        /// reset code and the list of shown device indexes are all sent through it. When it is
        /// null, every one of these requests is dropped without a message. InitControl also hands
        /// its value to the event router.
        /// </summary>
        public EventHandler<EventUdDevicePerformOperationParameters> PerformOperationHandler;
        #endregion  [public EventHandler<EventUdDevicePerformOperationParameters> PerformOperationHandler]

        #region	    [public EventHandler<EventUdReconnectCommandParameters> ReconnectCommandAndControlHandler]
        /// <summary>
        /// Raised by ResetControl after a new engineer code is accepted, carrying the device
        /// identifier and that code.
        /// </summary>
        public EventHandler<EventUdReconnectCommandParameters> ReconnectCommandAndControlHandler;
        #endregion	[public EventHandler<EventUdReconnectCommandParameters> ReconnectCommandAndControlHandler]

        #region     [public RequestDeviceResetCodeDelegate RequestResetCodeAction]
        /// <summary>
        /// Asked for a request code when the reset code submenu opens. A missing delegate or a
        /// returned 0 both leave the submenu items disabled.
        /// </summary>
        public RequestDeviceResetCodeDelegate RequestResetCodeAction;
        #endregion  [public RequestDeviceResetCodeDelegate RequestResetCodeAction]

        #region     [public EventHandler<EventUdDeviceFlagsChangedParameters> UpdateSelectedFlagsHandler]
        public EventHandler<EventUdDeviceFlagsChangedParameters> UpdateSelectedFlagsHandler;
        #endregion  [public EventHandler<EventUdDeviceFlagsChangedParameters> UpdateSelectedFlagsHandler]

        #region     [private Dictionary<string, List<ColumnOrder>> columnsOrderDic]
        /// <summary>
        /// Column orders per device, keyed by the device enum's ToString. InitControl replaces it
        /// with the deserialized file content when that file holds the same dictionary type.
        /// SaveColumnsOrder updates it before each device switch, and a newly accepted engineer
        /// code clears it.
        /// </summary>
        private Dictionary<string, List<ColumnOrder>> columnsOrderDic;
        #endregion  [private Dictionary<string, List<ColumnOrder>> columnsOrderDic]

        #region	    [private string engineerCode]
        /// <summary>
        /// Last engineer code accepted by SetEngineerCode, which requires at least four characters.
        /// ResetControl sends it with the reconnect request.
        /// </summary>
        private string engineerCode;
        #endregion	[private string engineerCode]

        #region     [private TimeSpan panelRemainingTime]
        /// <summary>
        /// Offset that DisplayTime adds to the machine's current UTC time to get panel time. Only
        /// UpdateTime sets it.
        /// </summary>
        private TimeSpan panelRemainingTime;
        #endregion  [private TimeSpan panelRemainingTime]

        #region     [private readonly IUdDbConnectionFactory dbConnectionFactory]
        private readonly IUdDbConnectionFactory dbConnectionFactory;
        #endregion  [private readonly IUdDbConnectionFactory dbConnectionFactory]

        #region     [private readonly int deviceIdentifier]
        /// <summary>
        /// Identifier of the panel this control shows. It goes into every event argument raised
        /// here, is formatted into the record query in InitDeviceDataList and is passed as the bank
        /// number to GetDeviceLocations.
        /// </summary>
        private readonly int deviceIdentifier;
        #endregion  [private readonly int deviceIdentifier]

        #region     [private XmlLocationParser locationDevice]
        /// <summary>
        /// Location templates for the panel model and firmware. Show assigns it before
        /// InitDeviceDataLists, because GetDeviceLocations reads from it.
        /// </summary>
        private XmlLocationParser locationDevice;
        #endregion  [private XmlLocationParser locationDevice]

        #region     [private readonly BindingList<LiveEventLogItem> liveLogItems]
        /// <summary>
        /// Data source of panelLogDgv, so adding or clearing items updates the log grid. ClearList
        /// takes a lock on this list before clearing it.
        /// </summary>
        private readonly BindingList<LiveEventLogItem> liveLogItems;
        #endregion  [private readonly BindingList<LiveEventLogItem> liveLogItems]

        #region     [private ModeOption[] modeOptions]
        /// <summary>
        /// Three mode entries filled by InitControl in the order ByList, ByEntity, ByListAndEntity.
        /// SetModes then selects index 0 in the mode combo.
        /// </summary>
        private ModeOption[] modeOptions = new ModeOption[3];
        #endregion  [private ModeOption[] modeOptions]

        #region     [private ToolStripWrapper filterBar]
        /// <summary>
        /// Created once, on the first InitControl, around controlToolStrip. Most filter and
        /// selection methods dereference it, so they need InitControl to have run first.
        /// </summary>
        private ToolStripWrapper filterBar;
        #endregion  [private ToolStripWrapper filterBar]

        #region     [private int firstDeviceId]
        /// <summary>
        /// Id of the first device in the InitControl list that is not one of the mask groups (Ids
        /// 8, 17, 20). It stays -1 when there is no such device, and InitControl then calls
        /// ChangeEntity with (ATSDevices)(-1).
        /// </summary>
        private int firstDeviceId = -1;
        #endregion  [private int firstDeviceId]

        #region     [private bool modelCreated]
        /// <summary>
        /// Stays false until InitControl completes. The mode combo handler and OnSelectEntity
        /// return at once while it is false, so combo events fired during setup do not rebuild the
        /// grid.
        /// </summary>
        private bool modelCreated;
        #endregion  [private bool modelCreated]

        #region	    [private readonly DataGridView panelLogDgv]
        private readonly DataGridView panelLogDgv;
        #endregion  [private readonly DataGridView panelLogDgv]

        #region     [private Dictionary<ATSDevices, ContextMenuStrip> contextMenus]
        /// <summary>
        /// One context menu per selectable device, rebuilt by each InitControl. A duplicate device
        /// Id in the input makes Add throw, which InitControl's catch turns into a false result.
        /// </summary>
        private Dictionary<ATSDevices, ContextMenuStrip> contextMenus = new Dictionary<ATSDevices, ContextMenuStrip>();
        #endregion  [private Dictionary<ATSDevices, ContextMenuStrip> contextMenus]

        #region	    [private StatusDeviceLoader commStruc]
        /// <summary>
        /// Loader built in Show from the panel's control definition. It supplies the status device
        /// list and the diagnostics item names.
        /// </summary>
        private StatusDeviceLoader commStruc;
        #endregion	[private StatusDeviceLoader commStruc]

        #region     [private ATSDevices currentEntity]
        /// <summary>
        /// Device whose records the grid shows. ChangeEntityList and ChangeEntity set it, and
        /// GetStatusDeviceDataFromList and SaveColumnsOrder read it.
        /// </summary>
        private ATSDevices currentEntity;
        #endregion  [private ATSDevices currentEntity]

        #region	    [private ViewMode currentFilterType]
        /// <summary>
        /// Mode last applied by ChangeEntityFilter or reset to ByListAndEntity. GetFilterData
        /// builds filter data only when it is ByEntity.
        /// </summary>
        private ViewMode currentFilterType;
        #endregion	[private ViewMode currentFilterType]

        #region	    [private IStatusControl currentDataGrid]
        /// <summary>
        /// Status grid created on the first InitControl with no context menu and hosted in
        /// splitContainerTop.Panel1. It is kept and reinitialized for every later device switch.
        /// </summary>
        private IStatusControl currentDataGrid;
        #endregion	[private IStatusControl currentDataGrid]

        #region     [private List<StatusDeviceData> deviceDataList]
        /// <summary>
        /// Device definitions with their records. InitControl stores the list it receives, and
        /// ShowDeviceEditor replaces it with the dialog's list whether or not the dialog returns
        /// OK.
        /// </summary>
        private List<StatusDeviceData> deviceDataList;
        #endregion  [private List<StatusDeviceData> deviceDataList]

        #region	    [private AtsTimeZoneInfo panelTimeZone]
        /// <summary>
        /// Time zone built from the latest UpdateTime arguments. Its ConvertToLocal becomes the
        /// event router's time converter.
        /// </summary>
        private AtsTimeZoneInfo panelTimeZone;
        #endregion	[private AtsTimeZoneInfo panelTimeZone]

        #region	    [private Types panelTypes]
        /// <summary>
        /// The Types object passed to InitControl. LiveEventLogItem.Types refers to the same
        /// object, so UpdateTime's change of AtsTimeZone is seen by both.
        /// </summary>
        private Types panelTypes;
        #endregion	[private Types panelTypes]

        #region     [private bool palletTray]
        /// <summary>
        /// Set in Show from the loader context. When true, GetDeviceLocations returns null for
        /// Unknown and CardReader, so those devices get no location list or location filter.
        /// </summary>
        private bool palletTray;
        #endregion  [private bool palletTray]

        #region     [readonly IUdContext optionalContext]
        private readonly IUdContext optionalContext;
        #endregion  [readonly IUdContext optionalContext]

        #region	    [readonly IUdFailureLog failureLog]
        /// <summary>
        /// Every catch block in this control checks LogOn before calling Write, so nothing is
        /// written while logging is off.
        /// </summary>
        private readonly IUdFailureLog failureLog;
        #endregion  [readonly IUdFailureLog failureLog]

        #region     [DeviceSession deviceSession]
        /// <summary>
        /// Created in InitControl from the diagnostics items and handed out by
        /// IDeviceProvider.Attach(). It is null until InitControl reaches that step.
        /// </summary>
        private DeviceSession deviceSession;
        #endregion  [DeviceSession deviceSession]

        #region     [private readonly DeviceControlRouter eventRouter]
        /// <summary>
        /// Constructed with the failure log in the constructor. InitControl later gives it the log
        /// and operation handlers and the masters pool, and UpdateTime gives it a time converter.
        /// </summary>
        private readonly DeviceControlRouter eventRouter;
        #endregion  [private readonly DeviceControlRouter eventRouter]

        #region     [private ICollection<KeyValuePair<short, string>> mastersPool]
        /// <summary>
        /// Built by BuildMastersPool from the InitControl device list and passed only to
        /// eventRouter.Initialize.
        /// </summary>
        private ICollection<KeyValuePair<short, string>> mastersPool;
        #endregion  [private ICollection<KeyValuePair<short, string>> mastersPool]

        #region     [Private declarations              ]
        /// <summary>
        /// Container for the timer and the context menus created with it. Dispose disposes it, and
        /// with it those components.
        /// </summary>
        private IContainer components;
        private SplitContainer splitContainerMain;
        private SplitContainer splitContainerPanels;
        private Panel panelRight;
        private Panel panelFilters;
        private ToolStrip controlToolStrip;
        private ToolStripLabel controlLabelStrip;
        private Label labelPanelTime;
        private TextBox tbPanelTime;
        private ToolStripComboBox panelTypeStrip;
        private MenuStrip topMenu;
        private ToolStripMenuItem generalToolStripMenuItem;
        private ToolStripMenuItem generalLoginStrip;
        private ToolStripMenuItem generalResetCodeStrip;
        private Panel panelTime;
        private Panel panelLeft;
        private ToolStripMenuItem generalExitStrip;
        private ToolStripComboBox filterTypeStrip;
        private ToolStripLabel panelNo;
        private ToolStripTextBox panelStart;
        private ToolStripLabel panelEnd;
        private ToolStripTextBox panelStop;
        private ToolStripButton reloadBtnMenu;
        private ToolStripMenuItem devicesStrip;
        private ContextMenuStrip logTableMenuStrip;
        private ToolStripMenuItem clearLogStrip;
        private System.Windows.Forms.Timer timerView;
        private ToolStripTextBox generalPasswordTextBoxStrip;
        private ToolStripMenuItem generalPasswordStrip;
        private ToolStripTextBox resetRequestCodeTextBoxStrip;
        private ToolStripTextBox resetCodeTextBoxStrip;
        private ToolStripMenuItem resetCodeSendStrip;
        private FlowLayoutPanel layoutPanel;
        private SplitContainer splitContainerTop;
        private ToolStripMenuItem entryExitStrip;
        private StatusStrip statusStrip;
        private ContextMenuStrip statusContextMenu;
        private HelpProvider helpProviderCmdControl;
        private ToolStripMenuItem reportToolStripMenuItem;
        private ToolStripMenuItem eventLogStrip;
        private ToolStripMenuItem reportGlobalStrip;
        private ToolStripMenuItem reportConfigurationStrip;
        private ToolStripMenuItem upgradeStrip;
        private ToolStripMenuItem commandsStrip;
        private ToolStripMenuItem commandWithCodeStrip;
        private ToolStripMenuItem commandStrip;
        private ToolStripMenuItem reportSuppressionsStrip;
        #endregion  [Private declarations              ]

        #region     -- public CommandControlView(IUdFailureLog failureLog, IUdDbConnectionFactory dbConnectionFactory, int deviceIdentifier, Predicate<UdPermissionType> isAuthorized, IUdContext optionalContext) --
        /// <summary>
        /// Fields are assigned before InitializeComponent and before the router is built, because
        /// GetFailureLog reads failureLog. Menu and strip members are touched only after
        /// InitializeComponent creates them, since they are null before then. The log grid is
        /// created last, because it needs logTableMenuStrip as its context menu.
        /// </summary>
        public CommandControlView(IUdFailureLog failureLog, IUdDbConnectionFactory dbConnectionFactory, int deviceIdentifier, Predicate<UdPermissionType> isAuthorized, IUdContext optionalContext)
        {
            this.failureLog = failureLog;
            this.dbConnectionFactory = dbConnectionFactory;
            this.deviceIdentifier = deviceIdentifier;
            this.isAuthorized = isAuthorized;
            this.optionalContext = optionalContext;
            this.eventRouter = new DeviceControlRouter(this.GetFailureLog());
            this.InitializeComponent();
            // Masks the engineer code typed in the login menu text box.
            this.generalPasswordTextBoxStrip.TextBox.PasswordChar = '*';
            // Puts the shared slider item into the commands menu. CreateContextMenu adds another
            // item built from the same slider to each ReaderConfig context menu.
            this.commandsStrip.DropDownItems.Add(this.primaryCodeSource.BuildMenuItem());
            columnsOrderDic = new Dictionary<string, List<ColumnOrder>>();
            liveLogItems = new BindingList<LiveEventLogItem>();
            // The log grid is bound to liveLogItems and placed in the lower pane of
            // splitContainerTop, below the status grid that CreateStatusControl places in the
            // upper pane.
            panelLogDgv = CreateEventGrid(logTableMenuStrip, liveLogItems);
            this.splitContainerTop.Panel2.Controls.Add(this.panelLogDgv);
        }
        #endregion  -- public CommandControlView(IUdFailureLog failureLog, IUdDbConnectionFactory dbConnectionFactory, int deviceIdentifier, Predicate<UdPermissionType> isAuthorized, IUdContext optionalContext) --

        #region     -- private object[] CreateCommands(ATSDevices device, int commandType) --
        /// <summary>
        /// Builds the extra argument array sent with a context menu command. Only ReaderConfig
        /// commands can get arguments; every other device gets an empty array. For example, device
        /// ReaderConfig with a commandType that casts to OperationCode.WithCode yields a
        /// one-element array holding the slider value as a short.
        /// </summary>
        private object[] CreateCommands(ATSDevices device, int commandType)
        {
            var list = new List<object>();
            if (device == ATSDevices.ReaderConfig)
            {
                this.CreateCommands(list, (OperationCode)commandType);
            }

            return list.ToArray();
        }
        #endregion  -- private object[] CreateCommands(ATSDevices device, int commandType) --

        #region	    -- private void CreateCommands(IList<object> commands, OperationCode code) --
        private void CreateCommands(IList<object> commands, OperationCode code)
        {
            // Other operation codes add nothing, so the resulting array stays empty.
            if (code == OperationCode.WithCode)
            {
                commands.Add((short)this.primaryCodeSource.GetValue());
            }
        }
        #endregion	-- private void CreateCommands(IList<object> commands, OperationCode code) --

        #region     -- internal IUdContext GetContext() --
        /// <summary>
        /// Returns the context given to the constructor, which may be null.
        /// </summary>
        internal IUdContext GetContext()
        {
            return this.optionalContext;
        }
        #endregion  -- internal IUdContext GetContext() --

        #region     -- private IUdFailureLog GetFailureLog() --
        private IUdFailureLog GetFailureLog()
        {
            return this.failureLog;
        }
        #endregion  -- private IUdFailureLog GetFailureLog() --

        #region     -- internal static DataGridView CreateEventGrid(ContextMenuStrip logTableMenuStrip, BindingList<LiveEventLogItem> toLog) --

        /// <summary>
        /// Backend to the data input and output of the grid at the bottom.
        /// </summary>

        internal static DataGridView CreateEventGrid(ContextMenuStrip logTableMenuStrip, BindingList<LiveEventLogItem> toLog)
        {
            // The grid is read-only, with no row adding or deleting, and is bound directly to the
            // BindingList. Items added to or cleared from liveLogItems show up without extra code.
            // Full-row selection and the clear-log context menu apply to every row.
            return new DataGridView
                {
                    AllowUserToAddRows = false,
                    ReadOnly = true,
                    AllowUserToDeleteRows = false,
                    ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing,
                    ColumnHeadersHeight = 50,
                    ContextMenuStrip = logTableMenuStrip,
                    SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                    Dock = DockStyle.Fill,
                    AllowUserToResizeRows = false,
                    AllowUserToOrderColumns = true,
                    DataSource = toLog,
                };
        }
        #endregion  -- internal static DataGridView CreateEventGrid(ContextMenuStrip logTableMenuStrip, BindingList<LiveEventLogItem> toLog) --

        #region     -- public bool InitControl(List<StatusDeviceData> statusDeviceDataList, Types types, ICollection<string> diagnosticsItems) --
        /// <summary>
        /// Rebuilds the whole view from a device list. On any exception it logs (if logging is on),
        /// shows the message and returns false, leaving modelCreated as it was. The list must hold
        /// at least one entry, because element 0 is read for the location filter. It should also
        /// hold a device other than the mask groups; otherwise firstDeviceId stays -1 and the
        /// context menu lookup near the end throws.
        /// </summary>
        public bool InitControl(List<StatusDeviceData> statusDeviceDataList, Types types, ICollection<string> diagnosticsItems)
        {
            try
            {
                int i;
                string path;

                // Each report item is shown only when diagnosticsItems contains a specific
                // resolved name. The suppressions item is additionally enabled only when the host
                // grants ExportSuppression.
                reportGlobalStrip.Visible = diagnosticsItems.Contains(StringResolver.GetString(1527005966));
                reportSuppressionsStrip.Visible = diagnosticsItems.Contains(StringResolver.GetString(1527005985));
                reportSuppressionsStrip.Enabled = this.isAuthorized(UdPermissionType.ExportSuppression);
                upgradeStrip.Visible = diagnosticsItems.Contains(StringResolver.GetString(1527006011));
                this.deviceSession = ObserverFactory.CreateSession(diagnosticsItems);
                this.panelTypes = types;
                // The dictionary is emptied here and possibly replaced further down by the
                // deserialized file content. Orders held in memory from a previous load are not
                // carried over.
                columnsOrderDic.Clear();
                deviceDataList = statusDeviceDataList;
                // Clears the live log so entries from an earlier load do not mix with the new
                // device set.
                this.ClearList();

                // The status grid is created only on the first call. Later calls reuse it, and
                // ChangeEntity reinitializes it.
                if (currentDataGrid == null)
                {
                    this.CreateStatusControl(null);
                }

                Image normalImage = ImageLoader.GetEmbeddedImage(GetType(), StringResolver.GetString(1527005401));
                Image onImage = ImageLoader.GetEmbeddedImage(GetType(), StringResolver.GetString(1527005429));
                Image alarmImage = ImageLoader.GetEmbeddedImage(GetType(), StringResolver.GetString(1527005331));
                // Sets the three status images the grid uses, loaded from resources embedded with
                // this type.
                currentDataGrid.SetStatusImages(normalImage, onImage, alarmImage);

                // The wrapper is created once. A second call would reuse it, so the location
                // button is not inserted twice.
                if (filterBar == null)
                {
                    filterBar = new ToolStripWrapper(controlToolStrip);
                }

                var entities = new List<DeviceItem>();
                firstDeviceId = -1;
                // DeviceEditorDialog receives the device list through a static Initialize before
                // any editor dialog is opened.
                DeviceEditorDialog.Initialize(statusDeviceDataList);
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Mask groups and context menus are cleared here because the loop below rebuilds
                // both from the new list.
                layoutPanel.Controls.Clear();
                contextMenus.Clear();

                // Ids 8, 17 and 20 become mask groups in the left panel and are not selectable in
                // the device combo. Every other entry gets a combo item and its own context menu,
                // and the first such entry becomes firstDeviceId. Example: Ids [8, 3, 5] give
                // masks for 8, combo items 3 and 5, and firstDeviceId 3.
                for (i = 0; i < statusDeviceDataList.Count; i++)
                {
                    if (statusDeviceDataList[i].Id == 8)
                    {
                        this.CreateMasks(statusDeviceDataList[i], CultureResources.GetString(StringResolver.GetString(1527005357)));
                    }
                    else if (statusDeviceDataList[i].Id == 17)
                    {
                        this.CreateMasks(statusDeviceDataList[i], CultureResources.GetString(StringResolver.GetString(1527005375)));
                    }
                    else if (statusDeviceDataList[i].Id == 20)
                    {
                        this.CreateMasks(statusDeviceDataList[i], CultureResources.GetString(StringResolver.GetString(1527005264)));
                    }
                    else
                    {
                        var item = new DeviceItem(statusDeviceDataList[i].Id, statusDeviceDataList[i].Name);
                        entities.Add(item);
                        var tempMenuStrip = this.CreateContextMenu((ATSDevices)statusDeviceDataList[i].Id, statusDeviceDataList[i].CommandList);
                        contextMenus.Add((ATSDevices)statusDeviceDataList[i].Id, tempMenuStrip);

                        if (firstDeviceId == -1)
                        {
                            firstDeviceId = statusDeviceDataList[i].Id;
                        }
                    }
                }

                // SetDevices selects index 0, which fires ChangeEntityList and sets currentEntity.
                // On the first load OnSelectEntity then returns at once because modelCreated is
                // still false.
                filterBar.SetDevices(entities);

                // The mode combo lists ByList, ByEntity and ByListAndEntity in that order, and
                // SetModes selects the first one. currentFilterType is then set to
                // ByListAndEntity, and that value is passed to ChangeEntity below.
                modeOptions[2] = new ModeOption(ViewMode.ByListAndEntity, CultureResources.GetString(StringResolver.GetString(1527005284)));
                modeOptions[1] = new ModeOption(ViewMode.ByEntity, CultureResources.GetString(StringResolver.GetString(1527005307)));
                modeOptions[0] = new ModeOption(ViewMode.ByList, CultureResources.GetString(StringResolver.GetString(1527005199)));
                filterBar.SetModes(modeOptions);
                currentFilterType = ViewMode.ByListAndEntity;
                // The range boxes and the range and location controls start empty and disabled, as
                // the list modes expect.
                filterBar.SetMinimum(null);
                filterBar.SetMaximum(null);
                // Uses element 0 of the list for the location check list, whichever device that
                // is; an empty list throws here.
                this.UpdateLocationFilter(statusDeviceDataList[0]);
                filterBar.SetRangeEnabled(false);

                // Fills the grid with every record of firstDeviceId, since the mode is
                // ByListAndEntity and no filter data is passed.
                this.ChangeEntity((ATSDevices)firstDeviceId, currentFilterType, null);
                // The file path joins the user's Personal folder with a file name, through a
                // format string from the string table.
                path = string.Format(StringResolver.GetString(1527005221), path, StringResolver.GetString(1527005235));

                // The as cast yields null for any other type, and the empty dictionary from above
                // is then kept.
                var deserializedList = Serializer.DeserializeData(path) as Dictionary<string, List<ColumnOrder>>;
                if (deserializedList != null)
                {
                    columnsOrderDic = deserializedList;
                }

                // Applies the saved column order only when a non-empty order is stored under the
                // current device's key.
                if (columnsOrderDic.ContainsKey(currentEntity.ToString()) && columnsOrderDic[currentEntity.ToString()].Count > 0)
                {
                    currentDataGrid.SetColumnsOrderList(columnsOrderDic[currentEntity.ToString()]);
                }

                currentDataGrid.SetContextMenu(contextMenus[currentEntity]);
                // Starts the 1000 ms timer that refreshes the panel clock through DisplayTime.
                timerView.Enabled = true;
                // Sets a static member, so every LiveEventLogItem uses the Types from the most
                // recent InitControl.
                LiveEventLogItem.Types = types;

                mastersPool = BuildMastersPool(statusDeviceDataList);
                // The router receives the handler values held at this moment. Assigning the
                // delegate fields later does not change what the router was given.
                eventRouter.Initialize(DeviceLogHandler, PerformOperationHandler, mastersPool);
                // Set only after every step above succeeded, which enables the combo-driven
                // handlers that modelCreated gates.
                modelCreated = true;
                return true;
            }
            catch (Exception e)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(StringResolver.GetString(1527005640), new object[] { statusDeviceDataList, types, diagnosticsItems, e }));
                }

                MessageBox.Show(e.Message);
                return false;
            }
        }
        #endregion  -- public bool InitControl(List<StatusDeviceData> statusDeviceDataList, Types types, ICollection<string> diagnosticsItems) --

        #region     -- private void CreateMasks(StatusDeviceData statusDeviceData, string title) --
        /// <summary>
        /// Adds a title label and then one StatusIndicator per status, each tagged with the status
        /// Id. UpdateDeviceFlagsList later matches flag keys against that tag's string form, and
        /// ResetMasks sets every indicator to idle. Labels are skipped by both, because they are
        /// not StatusIndicator.
        /// </summary>
        private void CreateMasks(StatusDeviceData statusDeviceData, string title)
        {
            var maskTitle = new Label();
            maskTitle.Text = title;
            maskTitle.AutoSize = true;
            layoutPanel.Controls.Add(maskTitle);

            foreach (StatusData statusData in statusDeviceData.DeviceStatusList)
            {
                var cb = new StatusIndicator();
                cb.Text = statusData.Name;
                cb.Tag = statusData.Id;
                layoutPanel.Controls.Add(cb);
            }
        }
        #endregion  -- private void CreateMasks(StatusDeviceData statusDeviceData, string title) --

        #region     -- private bool HasSelectedRows() --
        /// <summary>
        /// Counts as having a selection whenever the grid returns any non-null array. The check
        /// relies on the grid returning null when nothing is selected.
        /// </summary>
        private bool HasSelectedRows()
        {
            return (currentDataGrid.GetSelectedRows() != null);
        }
        #endregion  -- private bool HasSelectedRows() --

        #region     -- private ContextMenuStrip CreateContextMenu(ATSDevices dev, IList<IdName> commandList) --
        /// <summary>
        /// Command items carry their IdName in Tag and the device in the owner menu's Tag, and
        /// OnCommandItemClick reads both. Items without an IdName tag (the slider item and the
        /// edit-devices item) are not disabled when there is no selection. The separator is added
        /// only when a command list exists, and the edit-devices item always comes last.
        /// </summary>
        private ContextMenuStrip CreateContextMenu(ATSDevices dev, IList<IdName> commandList)
        {
            ContextMenuStrip menuStrip = new ContextMenuStrip();

            menuStrip.Tag = dev;
            menuStrip.Opening += this.ContextMenu_Opening;

            if (commandList != null)
            {
                foreach (IdName item in commandList)
                {
                    ToolStripItem ti = menuStrip.Items.Add(item.Name, null, OnCommandItemClick);
                    // Owner is the menu strip itself, so this sets the same Tag as above.
                    // OnCommandItemClick reads the device through Owner.Tag.
                    ti.Owner.Tag = dev;
                    ti.Tag = item;
                }

                menuStrip.Items.Add(new ToolStripSeparator());
            }

            if (dev == ATSDevices.ReaderConfig)
            {
                menuStrip.Items.Add(primaryCodeSource.BuildMenuItem());
            }

            menuStrip.Items.Add(CultureResources.GetString(StringResolver.GetString(1527005617)), null, new EventHandler(this.EditDevices_MenuClick));
            return menuStrip;
        }
        #endregion  -- private ContextMenuStrip CreateContextMenu(ATSDevices dev, IList<IdName> commandList) --

        #region     -- private IDictionary<string, DeviceLocation> GetDeviceLocations(ATSDevices dev, int bank, bool fillMissingLocs) --
        /// <summary>
        /// Chooses the location template for the device and turns each template entry into named
        /// DeviceLocation entries. Devices other than the four listed, and Unknown or CardReader
        /// when palletTray is set, return null, which leaves the device without a location list.
        /// Keys must be unique; a repeated key makes Add throw.
        /// </summary>
        private IDictionary<string, DeviceLocation> GetDeviceLocations(ATSDevices dev, int bank, bool fillMissingLocs)
        {
            DeviceLocation[] getTemplateLocs = null;
            switch (dev)
            {
                case ATSDevices.Unknown:
                    if (palletTray)
                    {
                        return null;
                    }

                    getTemplateLocs = this.locationDevice.Get(StringResolver.GetString(1527010021));
                    break;
                case ATSDevices.EntryExit:
                    getTemplateLocs = this.locationDevice.Get(StringResolver.GetString(1527012044));
                    break;
                case ATSDevices.DualInterlock:
                    getTemplateLocs = this.locationDevice.Get(StringResolver.GetString(1527012059));
                    break;
                case ATSDevices.CardReader:
                    if (palletTray)
                    {
                        return null;
                    }

                    getTemplateLocs = this.locationDevice.Get(StringResolver.GetString(1527012069));
                    break;
                default:
                    return null;
            }

            var locationsDic = new Dictionary<string, DeviceLocation>();
            // Identifier formatted with the bank number and passed into both select statements, so
            // the lookups cover only this panel's records.
            string listDevIdent = string.Format(StringResolver.GetString(1527012080), bank.ToString());
            foreach (DeviceLocation loc in getTemplateLocs)
            {
                // Unknown and Door entries become a single location with number 0 and no database
                // lookup. Cardreader entries use one select statement and key format. Cardreader2
                // leaves the switch through break and reaches the second AddDeviceLocations call
                // below. Every other location kind is skipped by continue.
                switch (loc.Location)
                {
                    case ELocation.Unknown:
                        locationsDic.Add(CultureResources.GetString(StringResolver.GetString(1527011975)), new DeviceLocation(ELocation.Unknown, 0, loc.ItemsCount, loc.StartGlobalNo, 0));
                        continue;
                    case ELocation.Door:
                        locationsDic.Add(CultureResources.GetString(StringResolver.GetString(1527011990)), new DeviceLocation(ELocation.Door, 0, loc.ItemsCount, loc.StartGlobalNo, 0));
                        continue;
                    case ELocation.Cardreader:
                        this.AddDeviceLocations(locationsDic, loc, SqlCommandBuilder.BuildSelectSQLCommand(StringResolver.GetString(1527012009), StringResolver.GetString(1527012018), listDevIdent, StringResolver.GetString(1527011916)), CultureResources.GetString(StringResolver.GetString(1527011933)), fillMissingLocs);
                        continue;
                    case ELocation.Cardreader2:
                        break;
                    default:
                        continue;
                }

                this.AddDeviceLocations(locationsDic, loc, SqlCommandBuilder.BuildSelectSQLCommand(StringResolver.GetString(1527011945), StringResolver.GetString(1527011957), listDevIdent, StringResolver.GetString(1527011916)), CultureResources.GetString(StringResolver.GetString(1527011855)), fillMissingLocs);
            }

            return locationsDic;
        }
        #endregion  -- private IDictionary<string, DeviceLocation> GetDeviceLocations(ATSDevices dev, int bank, bool fillMissingLocs) --

        #region     -- private void AddDeviceLocations(IDictionary<string, DeviceLocation> locationsDic, DeviceLocation templateLoc, string cmdTxt, string type, bool fillMissingLocs) --
        /// <summary>
        /// Runs one query and then walks location numbers 1 to templateLoc.DeviceNo. A number is
        /// added when the query returned a row whose first column equals it, or when
        /// fillMissingLocs is set; missing numbers get an empty alias. The connection and command
        /// are disposed before the loop, so the loop works only on the fetched rows.
        /// </summary>
        private void AddDeviceLocations(IDictionary<string, DeviceLocation> locationsDic, DeviceLocation templateLoc, string cmdTxt, string type, bool fillMissingLocs)
        {
            List<object[]> DList = null;
            using (IDbConnection conn = this.dbConnectionFactory.CreateConnection())
            {
                using (var cmd = conn.CreateCommand())
                {
                    DList = DBMgr.GetArray(cmd, cmdTxt);
                }
            }

            for (int i = 1; i <= templateLoc.DeviceNo; i++)
            {
                string D_ALIAS = string.Empty;
                bool exists = false;
                foreach (var item in DList)
                {
                    // Convert.ToInt32 accepts any numeric column type, so the index column need
                    // not be stored as int.
                    int panelIndex = Convert.ToInt32(item[0], CultureInfo.InvariantCulture);
                    if (i == panelIndex)
                    {
                        exists = true;
                        D_ALIAS = item[1].ToString();
                        break;
                    }
                }

                if (exists || fillMissingLocs)
                {
                    // Each location number owns a block of ItemsCount global numbers. Example:
                    // ItemsCount 8, StartGlobalNo 100, i = 3 gives startN = 2*8 + 100 = 116. With
                    // SecondGlobalNo 500 the second block starts at 2*8 + 500 = 516. A
                    // SecondGlobalNo not above StartGlobalNo gives 0, meaning no second block.
                    int startN = (((i - 1) * templateLoc.ItemsCount) + templateLoc.StartGlobalNo);
                    int startN2 = templateLoc.SecondGlobalNo > templateLoc.StartGlobalNo
                                                                    ? ((i - 1) * templateLoc.ItemsCount) + templateLoc.SecondGlobalNo
                                                                    : 0;
                    var location = new DeviceLocation(templateLoc.Location, i, templateLoc.ItemsCount, startN, startN2);

                    // The type string is a format with the location number as argument 0 and the
                    // alias as argument 1. Example: number 3 with alias "East" fills both slots of
                    // that format.
                    string key = string.Format(type, i, D_ALIAS);
                    locationsDic.Add(key, location);
                }
            }
        }
        #endregion  -- private void AddDeviceLocations(IDictionary<string, DeviceLocation> locationsDic, DeviceLocation templateLoc, string cmdTxt, string type, bool fillMissingLocs) --

        #region     -- private StatusDeviceData GetStatusDeviceDataFromList(int sValue1, int sValue2, LocationItemData[] locs) --
        /// <summary>
        /// Builds filter data for ByEntity mode. A null locs, which the filter bar returns when its
        /// location button is hidden, keeps the range and leaves LocationList null, so ChangeEntity
        /// filters by range only. An empty array sets Min and Max to 0, and records numbered from 1
        /// then never match, so nothing is shown. Otherwise only the current device's locations
        /// whose Id was selected are copied.
        /// </summary>
        private StatusDeviceData GetStatusDeviceDataFromList(int sValue1, int sValue2, LocationItemData[] locs)
        {
            var sDData = new StatusDeviceData();
            sDData.Min = sValue1;
            sDData.Max = sValue2;

            if (locs == null)
            {
                return sDData;
            }

            if (locs.Length == 0)
            {
                sDData.Min = 0;
                sDData.Max = 0;
                return sDData;
            }

            sDData.LocationList = new List<LocationData>();
            StatusDeviceData entityData = GetStatusDeviceDataByDevice(currentEntity);
            foreach (LocationItemData locItem in locs)
            {
                foreach (var location in entityData.LocationList)
                {
                    if (locItem.Id == location.Id)
                    {
                        sDData.LocationList.Add(location);
                    }
                }
            }

            return sDData;
        }
        #endregion  -- private StatusDeviceData GetStatusDeviceDataFromList(int sValue1, int sValue2, LocationItemData[] locs) --

        #region     -- private void ResetMasks(ControlCollection controls) --
        /// <summary>
        /// Puts every StatusIndicator in the collection back to idle and skips labels and other
        /// controls.
        /// </summary>
        private void ResetMasks(ControlCollection controls)
        {
            foreach (object obj in controls)
            {
                var cb = obj as StatusIndicator;
                if (cb != null)
                {
                    cb.SetIdle();
                }
            }
        }
        #endregion  -- private void ResetMasks(ControlCollection controls) --

        #region     -- private void CommandControlView_Load(object sender, EventArgs e) --
        /// <summary>
        /// Points the help provider at the shared help file when the control loads.
        /// </summary>
        private void CommandControlView_Load(object sender, EventArgs e)
        {
            helpProviderCmdControl.HelpNamespace = EvteTix.Utilities.Extensions.HelpFilePath;
        }
        #endregion  -- private void CommandControlView_Load(object sender, EventArgs e) --

        #region     -- private void ContextMenu_Opening(object sender, CancelEventArgs e) --
        private void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            this.UpdateContextMenuItems(sender);
        }
        #endregion  -- private void ContextMenu_Opening(object sender, CancelEventArgs e) --

        #region     -- private void UpdateContextMenuItems(object sender) --
        /// <summary>
        /// With no selection, every item carrying a Tag (the device commands) is disabled, and
        /// untagged items keep their state. With a selection, PalletTrays commands are enabled only
        /// for a single selected row, and every other item is enabled.
        /// </summary>
        private void UpdateContextMenuItems(object sender)
        {
            ContextMenuStrip cm = sender as ContextMenuStrip;
            if (HasSelectedRows() == false)
            {
                foreach (ToolStripItem item in cm.Items)
                {
                    if (item.Tag != null)
                    {
                        item.Enabled = false;
                    }
                }
            }
            else
            {
                bool isMultiple = currentDataGrid.GetSelectedRows().Length > 1;
                ATSDevices dev = (ATSDevices)cm.Tag;

                foreach (ToolStripItem item in cm.Items)
                {
                    if ((IdName)item.Tag == null)
                    {
                        item.Enabled = true;
                    }
                    else if (dev == ATSDevices.PalletTrays)
                    {
                        item.Enabled = !isMultiple;
                    }
                    else
                    {
                        item.Enabled = true;
                    }
                }
            }
        }
        #endregion  -- private void UpdateContextMenuItems(object sender) --

        #region	    -- private void CreateStatusControl(ContextMenuStrip contextMenu) --
        /// <summary>
        /// Creates the grid through StatusGrid.Create and adds it to the upper pane of
        /// splitContainerTop.
        /// </summary>
        private void CreateStatusControl(ContextMenuStrip contextMenu)
        {
            currentDataGrid = StatusGrid.Create(this.GetFailureLog(), contextMenu);
            splitContainerTop.Panel1.Controls.Add(currentDataGrid as Control);
        }
        #endregion	-- private void CreateStatusControl(ContextMenuStrip contextMenu) --

        #region     -- private void FillDefaultRecords(StatusDeviceData statusDeviceData) --
        /// <summary>
        /// Used when the Lists device has no rows in the database. It creates 255 records, numbered
        /// 1 to 255, all enabled and shown and all with the same localized name.
        /// </summary>
        private void FillDefaultRecords(StatusDeviceData statusDeviceData)
        {
            statusDeviceData.DeviceList = new List<RecordData>();
            statusDeviceData.Min = 1;
            statusDeviceData.Max = 255;

            for (int i = statusDeviceData.Min; i <= statusDeviceData.Max; i++)
            {
                var recordData = new RecordData();
                recordData.Index = i;
                recordData.Name = CultureResources.GetString(StringResolver.GetString(1527011867));
                recordData.Enable = true;
                recordData.Show = true;
                statusDeviceData.DeviceList.Add(recordData);
            }
        }
        #endregion  -- private void FillDefaultRecords(StatusDeviceData statusDeviceData) --

        #region     -- private void ChangeEntityList(object sender, EventArgs e) --
        /// <summary>
        /// Runs when the device combo selection changes, including the selection made by SetDevices
        /// and filterBar.Reset. It stores the new device first, so OnSelectEntity works on the
        /// newly chosen device.
        /// </summary>
        private void ChangeEntityList(object sender, EventArgs e)
        {
            var item = (sender as ToolStripComboBox).SelectedItem as DeviceItem;
            currentEntity = (ATSDevices)item.GetId();
            this.OnSelectEntity();
        }
        #endregion  -- private void ChangeEntityList(object sender, EventArgs e) --

        #region     -- private void OnCommandItemClick(object sender, EventArgs e) --
        /// <summary>
        /// Sends the clicked context menu command. The device comes from the owner menu's Tag and
        /// the command Id from the item's IdName. Extra arguments come from CreateCommands, and the
        /// currently selected grid rows are attached. Exceptions are logged and shown rather than
        /// passed to the menu.
        /// </summary>
        private void OnCommandItemClick(object sender, EventArgs e)
        {
            var item = sender as ToolStripItem;

            try
            {
                var handler = PerformOperationHandler;
                if (handler != null)
                {
                    int deviceType = (int)item.Owner.Tag;
                    int commandType = (item.Tag as IdName).Id;
                    object[] commands = this.CreateCommands((ATSDevices)deviceType, commandType);

                    var eventArgs = new EventUdDevicePerformOperationParameters(this.deviceIdentifier, deviceType, commandType, currentDataGrid.GetSelectedRows(), 0, commands);
                    handler(null, eventArgs);
                }
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(StringResolver.GetString(1527005504), item, ex));
                }

                MessageBox.Show(ex.Message);
            }
        }
        #endregion  -- private void OnCommandItemClick(object sender, EventArgs e) --

        #region     -- private void SendResetCode(int resetCode) --
        /// <summary>
        /// Sent as command type 5 for no particular device, with the code as the only argument.
        /// PerformOperation also attaches the currently selected grid rows.
        /// </summary>
        private void SendResetCode(int resetCode)
        {
            this.PerformOperation(NoneDevice, 5, new object[] { resetCode });
        }
        #endregion  -- private void SendResetCode(int resetCode) --

        #region     -- private void ResetEngineerCode_GetCode(object sender, EventArgs e) --
        /// <summary>
        /// Runs as the reset code submenu opens. It asks the host for a request code, enables the
        /// submenu items only when that code is non-zero, clears the input box and shows the code
        /// in the read-only box. The two items are found by the same resolved names that
        /// InitializeComponent gives resetCodeTextBoxStrip and resetRequestCodeTextBoxStrip.
        /// </summary>
        private void ResetEngineerCode_GetCode(object sender, EventArgs e)
        {
            try
            {
                int Value1_TickCount = 0;
                if (RequestResetCodeAction != null)
                {
                    Value1_TickCount = RequestResetCodeAction(this.deviceIdentifier);
                }

                foreach (ToolStripItem item in generalResetCodeStrip.DropDownItems)
                {
                    item.Enabled = RequestResetCodeAction != null && Value1_TickCount != 0;
                }

                generalResetCodeStrip.DropDownItems[StringResolver.GetString(1527005493)].Text = string.Empty;
                generalResetCodeStrip.DropDownItems[StringResolver.GetString(1527006923)].Text = Value1_TickCount == 0 ? string.Empty : Value1_TickCount.ToString();
            }
            catch (Exception)
            {
                // On failure, all text boxes are emptied and every item, the send item included,
                // is disabled until the submenu is opened again.
                foreach (ToolStripItem item in generalResetCodeStrip.DropDownItems)
                {
                    if (item is ToolStripTextBox)
                    {
                        item.Text = string.Empty;
                    }
                    item.Enabled = false;
                }
            }
        }
        #endregion  -- private void ResetEngineerCode_GetCode(object sender, EventArgs e) --

        #region     -- private void ResetEngineerCode_Send_Click(object sender, EventArgs e) --
        /// <summary>
        /// Text that Convert.ToInt32 cannot parse, such as an empty box or a value above
        /// int.MaxValue, throws. The catch then clears and disables the submenu items, which stay
        /// disabled until it reopens.
        /// </summary>
        private void ResetEngineerCode_Send_Click(object sender, EventArgs e)
        {
            try
            {
                SendResetCode(Convert.ToInt32(generalResetCodeStrip.DropDownItems[StringResolver.GetString(1527005493)].Text));
            }
            catch (Exception)
            {
                foreach (ToolStripItem item in generalResetCodeStrip.DropDownItems)
                {
                    if (item is ToolStripTextBox)
                    {
                        item.Text = string.Empty;
                    }
                    item.Enabled = false;
                }
            }
        }
        #endregion  -- private void ResetEngineerCode_Send_Click(object sender, EventArgs e) --

        #region     -- private void ResetEngineerCode_TextBox_Input_KeyPress(object sender, KeyPressEventArgs e) --
        /// <summary>
        /// Lets through digits, backspace (8), Enter (13) and the Ctrl+V control character, and
        /// suppresses every other key. char.IsNumber also accepts non-ASCII numeric characters,
        /// which Convert.ToInt32 may reject, leading to the catch path below.
        /// </summary>
        private void ResetEngineerCode_TextBox_Input_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsNumber(e.KeyChar) && e.KeyChar != 8 && e.KeyChar != (char)13 && e.KeyChar != ('\u0016'))
            {
                e.Handled = true;
            }

            if (e.KeyChar == (char)13)
            {
                // Enter closes the top menu drop-down before sending, so the menu does not stay
                // open over any message box.
                generalToolStripMenuItem.HideDropDown();

                try
                {
                    SendResetCode(Convert.ToInt32(generalResetCodeStrip.DropDownItems[StringResolver.GetString(1527005493)].Text));
                }
                catch (Exception)
                {
                    foreach (ToolStripItem item in generalResetCodeStrip.DropDownItems)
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
        #endregion  -- private void ResetEngineerCode_TextBox_Input_KeyPress(object sender, KeyPressEventArgs e) --

        #region     -- private void UpdateLocationFilter(StatusDeviceData statusDeviceData) --
        /// <summary>
        /// Turns the device's locations into check list entries with their Ids and names, and shows
        /// the location button only when the device has a location list. The check list is updated
        /// even when there is none, so it is emptied instead of keeping a previous device's
        /// locations.
        /// </summary>
        private void UpdateLocationFilter(StatusDeviceData statusDeviceData)
        {
            var locs = new List<LocationItemData>();
            if (statusDeviceData.LocationList != null)
            {
                foreach (var loc in statusDeviceData.LocationList)
                {
                    locs.Add(new LocationItemData(loc.Id, 0, loc.Name));
                }

                filterBar.SetLocationVisible(true);
            }
            else
            {
                filterBar.SetLocationVisible(false);
            }

            filterBar.GetCheckList().UpdateList(locs);
        }
        #endregion  -- private void UpdateLocationFilter(StatusDeviceData statusDeviceData) --

        #region     -- private void ChangeEntityFilter_SelectedIndexChanged(object sender, EventArgs e) --
        /// <summary>
        /// Ignored until InitControl finishes, so the SelectedIndex set by SetModes during setup
        /// does not rebuild the grid early.
        /// </summary>
        private void ChangeEntityFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!modelCreated)
            {
                return;
            }

            var option = (sender as ToolStripComboBox).SelectedItem as ModeOption;
            this.ChangeEntityFilter(option.GetMode());
        }
        #endregion  -- private void ChangeEntityFilter_SelectedIndexChanged(object sender, EventArgs e) --

        #region     -- private void ChangeEntityFilter(ViewMode resetEntity) --
        /// <summary>
        /// Mode and range controls are enabled first and then narrowed per mode. Terminals disables
        /// both the mode combo and the range, and the list modes disable only the range; disabling
        /// also clears the range text. ByEntity checks every location, fills the boxes with the
        /// device's Min and Max and builds filter data from them. Example: a device with Min 1 and
        /// Max 500 shows "1" and "500" and passes a filter for 1 to 500.
        /// </summary>
        private void ChangeEntityFilter(ViewMode resetEntity)
        {
            StatusDeviceData sDData = null;
            currentFilterType = resetEntity;
            filterBar.SetModeEnabled(true);

            if (currentFilterType == ViewMode.Terminals)
            {
                filterBar.SetModeEnabled(false);
            }
            else if (currentFilterType == ViewMode.ByListAndEntity || currentFilterType == ViewMode.ByList)
            {
                filterBar.SetRangeEnabled(false);
            }
            else if (currentFilterType == ViewMode.ByEntity)
            {
                filterBar.SetRangeEnabled(true);
                filterBar.GetCheckList().ChangeSelectedList(CheckState.Checked);
                for (int i = 0; i < deviceDataList.Count; i++)
                {
                    if (deviceDataList[i].Id == (int)currentEntity)
                    {
                        filterBar.SetMinimum(deviceDataList[i].Min);
                        filterBar.SetMaximum(deviceDataList[i].Max);
                        break;
                    }
                }

                sDData = this.GetStatusDeviceDataFromList(filterBar.GetMinimum().Value, filterBar.GetMaximum().Value, filterBar.GetSelectedLocations());
            }

            // Only ByEntity passes filter data. Every other mode passes null, and ChangeEntity
            // then decides row visibility from the mode alone.
            this.ChangeEntity(currentEntity, currentFilterType, sDData);
        }
        #endregion  -- private void ChangeEntityFilter(ViewMode resetEntity) --

        #region     -- private void InitControl_DeviceTag_KeyPress(object sender, KeyPressEventArgs e) --
        /// <summary>
        /// The range boxes accept only digits and backspace, which keeps GetMinimum and GetMaximum
        /// parseable for typed input.
        /// </summary>
        private void InitControl_DeviceTag_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != 8)
            {
                e.Handled = true;
            }
        }
        #endregion  -- private void InitControl_DeviceTag_KeyPress(object sender, KeyPressEventArgs e) --

        #region     -- private void InitDeviceDataList(StatusDeviceData statusDeviceData, EntitiesDefinition entities) --
        /// <summary>
        /// Fills one device's records and, when GetDeviceLocations returns locations, its location
        /// list with bounds. Location Ids are numbered from 1 in dictionary enumeration order, and
        /// GetStatusDeviceDataFromList matches selected check list entries against these Ids. The
        /// record range is 1 to the device count from the entities definition.
        /// </summary>
        private void InitDeviceDataList(StatusDeviceData statusDeviceData, EntitiesDefinition entities)
        {
            statusDeviceData.DeviceList = new List<RecordData>();
            ATSDevices dev = (ATSDevices)statusDeviceData.Id;

            var locs = this.GetDeviceLocations(dev, deviceIdentifier, true);
            if (locs != null)
            {
                statusDeviceData.LocationList = new List<LocationData>();
                int dDev = 1;
                foreach (var item in locs)
                {
                    var locWithBounds = new LocationData();
                    locWithBounds.Id = dDev;
                    locWithBounds.Min = item.Value.StartGlobalNo;
                    // Bounds cover ItemsCount global numbers starting at StartGlobalNo. Example:
                    // start 116 and 8 items give Min 116 and Max 123; a second start of 516 gives
                    // Min2 516 and Max2 523.
                    locWithBounds.Max = item.Value.StartGlobalNo + item.Value.ItemsCount - 1;
                    if (item.Value.SecondGlobalNo > 0)
                    {
                        locWithBounds.Min2 = item.Value.SecondGlobalNo;
                        locWithBounds.Max2 = item.Value.SecondGlobalNo + item.Value.ItemsCount - 1;
                    }

                    locWithBounds.Name = item.Key.ToString();
                    statusDeviceData.LocationList.Add(locWithBounds);
                    dDev++;
                }
            }

            int devices = 0;
            string deviceName;
            entities.GetDeviceInfo(dev, out deviceName, out devices);
            statusDeviceData.Min = 1;
            statusDeviceData.Max = devices;

            // The query text is a format filled with the device's index field, name field, table
            // name and the panel identifier.
            string command = string.Format(StringResolver.GetString(1527011881), new object[] { statusDeviceData.IndexField, statusDeviceData.NameField, statusDeviceData.TableName, this.deviceIdentifier });
            List<object[]> DBParams = null;
            using (var conn = dbConnectionFactory.CreateConnection())
            using (var cmd = conn.CreateCommand())
            {
                DBParams = DBMgr.GetArray(cmd, command);
            }

            // A Lists device with no stored rows gets the 255 default records instead of an empty
            // range.
            if (dev == ATSDevices.Lists && DBParams.Count == 0)
            {
                this.FillDefaultRecords(statusDeviceData);
                return;
            }

            // Entry/exit records are built as two ranges: 1..lowerEnd, then 1001..devices. The numbers
            // between those two ranges get no record at all.
            if (dev == ATSDevices.EntryExit)
            {
                int lowerEnd;
                switch (devices)
                {
                    // Only these three device counts produce a non-empty lower range. For any
                    // other count, lowerEnd is 0 and the first AddRecords call adds nothing.
                    case 0x4E8:
                        lowerEnd = 0x3d0;
                        break;
                    case 0x468:
                        lowerEnd = 0x1f0;
                        break;
                    case 0x428:
                        lowerEnd = 0xf0;
                        break;
                    default:
                        lowerEnd = 0;
                        break;
                }

                // Example: a device count of 0x4E8 (1256) gives lowerEnd 0x3D0 (976). Records are
                // then 1 to 976 and 1001 (0x3E9) to 1256, which is 976 + 256 records.
                AddRecords(statusDeviceData, 1, lowerEnd, DBParams);
                AddRecords(statusDeviceData, 0x3E9, devices, DBParams);
                return;
            }

            // Every other device gets one continuous range, 1 to the device count. A count of 0
            // adds no records.
            AddRecords(statusDeviceData, 1, devices, DBParams);
        }
        #endregion  -- private void InitDeviceDataList(StatusDeviceData statusDeviceData, EntitiesDefinition entities) --

        #region     -- private static void AddRecords(StatusDeviceData statusDeviceData, int nStart, int nEnd, IList<object[]> valuesList) --
        /// <summary>
        /// Adds one record per index from nStart to nEnd; nothing is added when nStart is greater
        /// than nEnd. A record is enabled and named when a database row's first column equals its
        /// index, and otherwise stays disabled with an empty name. The unboxing cast needs that
        /// column to hold an int. Each index scans all rows, so the cost grows with range size
        /// times row count.
        /// </summary>
        private static void AddRecords(StatusDeviceData statusDeviceData, int nStart, int nEnd, IList<object[]> valuesList)
        {
            for (int i = nStart; i <= nEnd; i++)
            {
                var recordData = new RecordData();
                recordData.Index = i;
                recordData.Name = string.Empty;
                recordData.Enable = false;
                recordData.Show = true;
                foreach (object[] oValues in valuesList)
                {
                    if (i == (int)oValues[0])
                    {
                        recordData.Name = oValues[1].ToString();
                        recordData.Enable = true;
                        break;
                    }
                }

                statusDeviceData.DeviceList.Add(recordData);
            }
        }
        #endregion  -- private static void AddRecords(StatusDeviceData statusDeviceData, int nStart, int nEnd, IList<object[]> valuesList) --

        #region     -- private string FormatRecord(RecordData deviceData, List<LocationData> locationsList) --
        /// <summary>
        /// Builds the grid label of a record. Every location whose first or second range contains
        /// the index contributes its name. With no match the record's own ToString is used;
        /// otherwise the string-table format receives the index, the joined location names and the
        /// record name. Example: index 118 inside a location spanning 116 to 123 gets that
        /// location's name.
        /// </summary>
        private string FormatRecord(RecordData deviceData, List<LocationData> locationsList)
        {
            var foundLocationsName = new List<string>();
            if (locationsList != null)
            {
                foreach (var location in locationsList)
                {
                    if ((deviceData.Index >= location.Min) && (deviceData.Index <= location.Max) ||
                        (deviceData.Index >= location.Min2) && (deviceData.Index <= location.Max2))
                    {
                        foundLocationsName.Add(location.Name);
                    }
                }
            }

            if (foundLocationsName.Count <= 0)
            {
                return deviceData.ToString();
            }

            return string.Format(StringResolver.GetString(1527006947),
                deviceData.Index, string.Join(StringResolver.GetString(1527006966), foundLocationsName.ToArray()), deviceData.Name);
        }
        #endregion  -- private string FormatRecord(RecordData deviceData, List<LocationData> locationsList) --

        #region     -- private StatusDeviceData GetStatusDeviceDataByDevice(ATSDevices dev) --
        /// <summary>
        /// Returns the first entry whose Id equals the device value. It returns null before
        /// InitControl has stored a list, or when nothing matches, as for NoneDevice.
        /// </summary>
        private StatusDeviceData GetStatusDeviceDataByDevice(ATSDevices dev)
        {
            if (deviceDataList == null)
            {
                return null;
            }

            foreach (StatusDeviceData sDData in deviceDataList)
            {
                if (sDData.Id == (int)dev)
                {
                    return sDData;
                }
            }

            return null;
        }
        #endregion  -- private StatusDeviceData GetStatusDeviceDataByDevice(ATSDevices dev) --

        #region     -- private void InitDeviceDataLists(List<StatusDeviceData> sData, EntitiesDefinition entities) --
        /// <summary>
        /// Only entries with a table name get records and locations. Others, such as the mask
        /// groups, keep whatever DeviceList they already had, and ChangeEntity stops after building
        /// columns for those without one.
        /// </summary>
        private void InitDeviceDataLists(List<StatusDeviceData> sData, EntitiesDefinition entities)
        {
            foreach (StatusDeviceData sDData in sData)
            {
                if (sDData.TableName != null)
                {
                    this.InitDeviceDataList(sDData, entities);
                }
            }
        }
        #endregion  -- private void InitDeviceDataLists(List<StatusDeviceData> sData, EntitiesDefinition entities) --

        #region     -- public void Cancelled(Exception reason) --
        public void Cancelled(Exception reason)
        {
        }
        #endregion  -- public void Cancelled(Exception reason) --

        #region		-- public void Log(string message, params object[] args) --
        /// <summary>
        /// Formats the message with args through string.Format, so braces in message must match
        /// args. The result is raised as an Info entry only when a handler is assigned.
        /// </summary>
        public void Log(string message, params object[] args)
        {
            if (DeviceLogHandler != null)
            {
                DeviceLogHandler(this, new EventUdDeviceLog(this.deviceIdentifier, UdLogSeverity.Info, LogCategoryId, string.Format(message, args)));
            }
        }
        #endregion	-- public void Log(string message, params object[] args) --

        #region     -- public void UpdateAlarms(PanelStatusEvent[] pendingAlarms) --
        public void UpdateAlarms(PanelStatusEvent[] pendingAlarms)
        {
        }
        #endregion  -- public void UpdateAlarms(PanelStatusEvent[] pendingAlarms) --

        #region     -- public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters args) --
        public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters args)
        {
            // Unpacks the event arguments into the overload that takes device type, index and
            // flags.
            UpdateDeviceFlags(args.DeviceType, args.DeviceIndex, args.DeviceFlags);
        }
        #endregion  -- public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters args) --

        #region     -- public void UpdateLiveLog(object sender, EventUdDeviceLiveLogChangedParameters args) --
        public void UpdateLiveLog(object sender, EventUdDeviceLiveLogChangedParameters args)
        {
            // Passes every field of the live log event unchanged to LogEvent.
            this.LogEvent(args.TimeStamp, args.UniqueId, args.Category, args.EventId, args.EventSource, args.SourceId, args.EventSrcName, args.Area, args.Details);
        }
        #endregion  -- public void UpdateLiveLog(object sender, EventUdDeviceLiveLogChangedParameters args) --

        #region     -- public void UpdateTime(object sender, EventUdDeviceTimeChangedParameters args) --
        public void UpdateTime(object sender, EventUdDeviceTimeChangedParameters args)
        {
            // All exceptions are swallowed. For example, a time event arriving before InitControl
            // has set panelTypes fails without effect.
            try { this.UpdateTime(args.TimeSpan, args.StartMonth, args.StartWeek, args.EndMonth, args.EndWeek, args.Utc); }
            catch { }
        }
        #endregion  -- public void UpdateTime(object sender, EventUdDeviceTimeChangedParameters args) --

        #region     -- public void UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc) --
        public void UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc)
        {
            // The new zone replaces the one on the shared Types object, which LiveEventLogItem
            // also uses, and the router's converter is switched to it. Until the first call,
            // DisplayTime uses the default zone that Show placed on the Types object.
            this.panelTimeZone = new AtsTimeZoneInfo(utc, startMonth, startWeek, endMonth, endWeek);
            this.panelTypes.AtsTimeZone = this.panelTimeZone;
            this.panelRemainingTime = timeSpan;
            eventRouter.SetTimeConverter(new Func<DateTime, DateTime>(panelTimeZone.ConvertToLocal));
        }
        #endregion  -- public void UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc) --

        #region     -- public void Warn(Exception ex) --
        /// <summary>
        /// Sends only the exception message as a Warning entry; the stack trace is not included.
        /// </summary>
        public void Warn(Exception ex)
        {
            DeviceLogHandler?.Invoke(this, new EventUdDeviceLog(this.deviceIdentifier, UdLogSeverity.Warning, LogCategoryId, ex.Message));
        }
        #endregion  -- public void Warn(Exception ex) --

        #region     -- public void Restarted() --
        public void Restarted()
        {
        }
        #endregion  -- public void Restarted() --

        #region     -- private void systemTime_Timer_Tick(object sender, EventArgs e) --
        private void systemTime_Timer_Tick(object sender, EventArgs e)
        {
            // Runs once per timer interval (1000 ms) after InitControl enables the timer.
            this.DisplayTime();
        }
        #endregion  -- private void systemTime_Timer_Tick(object sender, EventArgs e) --

        #region     -- private void ResetControl() --
        /// <summary>
        /// Runs after a new engineer code. It first clears the current device and filters, then
        /// empties the log and asks the host to reconnect with the code, and then shows
        /// ATSDevices.WIN in ByListAndEntity mode. filterBar.Reset fires the combo events, which go
        /// through OnSelectEntity because modelCreated is already true.
        /// </summary>
        private void ResetControl()
        {
            try
            {
                this.ChangeEntity(NoneDevice, currentFilterType, null);
                currentFilterType = ViewMode.ByListAndEntity;

                filterBar.Reset();
                this.ClearList();

                if (ReconnectCommandAndControlHandler != null)
                {
                    ReconnectCommandAndControlHandler(null, new EventUdReconnectCommandParameters(deviceIdentifier, this.engineerCode));
                }

                this.ChangeEntity(ATSDevices.WIN, currentFilterType, null);
            }
            catch (Exception e)
            {
                // If any step throws, the view is left without a user name, idle masks and a blank
                // panel clock, and the combo's device is selected again.
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(StringResolver.GetString(1527007218), e));
                }

                MessageBox.Show(e.Message);
                this.ClearList();
                if (LogUserName != null)
                {
                    LogUserName(string.Empty);
                }

                this.OnSelectEntity();
                this.ResetMasks(layoutPanel.Controls);
                this.tbPanelTime.Text = string.Empty;
                this.tbPanelTime.Tag = null;
            }
        }
        #endregion  -- private void ResetControl() --

        #region     -- private void DisplayTime() --
        /// <summary>
        /// Does nothing until the Types carry a time zone. Example: a current time of 10:00:00 UTC
        /// with a stored offset of 00:05:30 gives 10:05:30 UTC, which ConvertToLocal then shifts.
        /// The DateTime is kept in Tag alongside its display text.
        /// </summary>
        private void DisplayTime()
        {
            if (this.panelTypes.AtsTimeZone == null)
            {
                return;
            }

            DateTime dtime = DateTime.SpecifyKind(DateTime.Now.ToUniversalTime() + this.panelRemainingTime, DateTimeKind.Utc);
            DateTime localTime = this.panelTypes.AtsTimeZone.ConvertToLocal(dtime);
            tbPanelTime.Text = localTime.ToString();
            tbPanelTime.Tag = localTime;
        }
        #endregion  -- private void DisplayTime() --

        #region     -- private void ClearList() --
        /// <summary>
        /// Takes a lock on the bound list before clearing it.
        /// </summary>
        private void ClearList()
        {
            lock (liveLogItems)
            {
                liveLogItems.Clear();
            }
        }
        #endregion  -- private void ClearList() --

        #region     -- private void ClearLog_MenuStripOnClick(object sender, EventArgs e) --
        private void ClearLog_MenuStripOnClick(object sender, EventArgs e)
        {
            // Clears the log only when the user confirms with OK; Cancel leaves every item.
            if (System.Windows.Forms.MessageBox.Show(this, CultureResources.GetString(StringResolver.GetString(1527007062)), CultureResources.GetString(StringResolver.GetString(1527007086)),
                System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation,
                System.Windows.Forms.MessageBoxDefaultButton.Button1, 0) == DialogResult.OK)
            {
                this.ClearList();
            }
        }
        #endregion  -- private void ClearLog_MenuStripOnClick(object sender, EventArgs e) --

        #region     -- private void OnSelectEntity() --
        /// <summary>
        /// Handles a device change after setup. It saves the grid's column order, loads the
        /// device's locations into the filter, applies the mode (Terminals devices always use
        /// Terminals mode) and attaches the device's context menu. It then restores the saved
        /// column order for the device key and requests the device's flags. Exceptions are logged
        /// and shown instead of reaching the combo.
        /// </summary>
        private void OnSelectEntity()
        {
            try
            {
                if (!modelCreated)
                {
                    return;
                }

                this.SaveColumnsOrder();
                foreach (StatusDeviceData sDData in deviceDataList)
                {
                    if (sDData.Id == (int)currentEntity)
                    {
                        this.UpdateLocationFilter(sDData);
                        break;
                    }
                }

                if (currentEntity == ATSDevices.Terminals)
                {
                    // ChangeEntityFilter ends in ChangeEntity, so this call rebuilds the grid rows
                    // as well as the filter controls.
                    this.ChangeEntityFilter(ViewMode.Terminals);
                }
                else
                {
                    this.ChangeEntityFilter(filterBar.GetSelectedMode());
                }

                currentDataGrid.SetContextMenu(contextMenus[currentEntity]);
                if (currentDataGrid == null)
                {
                    this.CreateStatusControl(null);
                }

                if (columnsOrderDic.ContainsKey(currentEntity.ToString()) && columnsOrderDic[currentEntity.ToString()].Count > 0)
                {
                    currentDataGrid.SetColumnsOrderList(columnsOrderDic[currentEntity.ToString()]);
                }

                this.RequestSelectedFlags(currentEntity);
            }
            catch (Exception e)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(StringResolver.GetString(1527006994), e));
                }

                MessageBox.Show(e.Message);
            }
        }
        #endregion  -- private void OnSelectEntity() --

        #region     -- private void ChangeEntity(ATSDevices dev, ViewMode resetEntity, StatusDeviceData sDData) --
        /// <summary>
        /// Sets currentEntity even when no data exists for it, then rebuilds the grid: a text
        /// column, one status column per shown status and one row per visible record. The Show flag
        /// is written on the shared RecordData objects, so later passes see it. The shown indexes
        /// are then sent to the host and the device's flags are requested.
        /// </summary>
        private void ChangeEntity(ATSDevices dev, ViewMode resetEntity, StatusDeviceData sDData)
        {
            currentEntity = dev;

            var entityData = this.GetStatusDeviceDataByDevice(dev);

            if (entityData == null)
            {
                return;
            }

            currentDataGrid.InitControl(true);
            currentDataGrid.AddTextColumn(CultureResources.GetString(StringResolver.GetString(1527006456)), StringResolver.GetString(1527006343));
            foreach (StatusData statusData in entityData.DeviceStatusList)
            {
                if (statusData.Show)
                {
                    currentDataGrid.AddStatusColumn(statusData.Name, statusData.Id);
                }
            }

            var statusS = new List<int>();
            if (entityData.DeviceList == null)
            {
                return;
            }

            var values = new List<int>();
            foreach (var deviceData in entityData.DeviceList)
            {
                // ByEntity shows a record only when filter data exists and the index is within its
                // Min and Max. When a location list is present, the index must also fall inside
                // one of its ranges. Example: filter 100 to 130 with one location spanning 116 to
                // 123 shows indexes 116 to 123.
                if (resetEntity == ViewMode.ByEntity)
                {
                    deviceData.Show = false;
                    if ((sDData != null) && (deviceData.Index >= sDData.Min && deviceData.Index <= sDData.Max))
                    {
                        if (sDData.LocationList == null)
                        {
                            deviceData.Show = true;
                        }
                        else
                        {
                            for (int l = 0; l < sDData.LocationList.Count; l++)
                            {
                                var locationData = sDData.LocationList[l];
                                if ((deviceData.Index >= locationData.Min && deviceData.Index <= locationData.Max) ||
                                    (deviceData.Index >= locationData.Min2 && deviceData.Index <= locationData.Max2))
                                {
                                    deviceData.Show = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (deviceData.Show)
                    {
                        currentDataGrid.AddImageRow(this.FormatRecord(deviceData, entityData.LocationList), deviceData.Index);
                    }
                }
                else if (resetEntity == ViewMode.ByList)
                {
                    if (deviceData.Enable)
                    {
                        deviceData.Show = true;
                        currentDataGrid.AddImageRow(this.FormatRecord(deviceData, entityData.LocationList), deviceData.Index);
                    }
                    else
                    {
                        deviceData.Show = false;
                    }
                }
                else if (resetEntity == ViewMode.ByListAndEntity)
                {
                    deviceData.Show = true;
                    currentDataGrid.AddImageRow(this.FormatRecord(deviceData, entityData.LocationList), deviceData.Index);
                }

                if (deviceData.Show)
                {
                    values.Add(deviceData.Index);
                }
            }

            currentDataGrid.SetRowsToDisable(statusS.ToArray());
            // The host receives the shown index list before the flag request is made for the same
            // device.
            this.SendValidDevices(dev, values);
            this.RequestSelectedFlags(dev);
        }
        #endregion  -- private void ChangeEntity(ATSDevices dev, ViewMode resetEntity, StatusDeviceData sDData) --

        #region     -- private void SendValidDevices(ATSDevices dev, IEnumerable<int> validDevices) --
        /// <summary>
        /// Sends command type 7 for no particular device, with no selected rows and two arguments:
        /// the device value and the indexes joined with semicolons. Example: indexes 1, 2 and 5
        /// give "1;2;5;" with a trailing semicolon, and no indexes give an empty string. Unlike the
        /// other commands, this passes the control itself as sender.
        /// </summary>
        private void SendValidDevices(ATSDevices dev, IEnumerable<int> validDevices)
        {
            var handler = PerformOperationHandler;
            if (handler != null)
            {
                var sb = new StringBuilder();
                foreach (int i in validDevices)
                {
                    sb.Append(i).Append(';');
                }

                var eventArgs = new EventUdDevicePerformOperationParameters(deviceIdentifier, (int)NoneDevice, 7, new int[0], 0, new object[] { (int)dev, sb.ToString() });
                handler.Invoke(this, eventArgs);
            }
        }
        #endregion  -- private void SendValidDevices(ATSDevices dev, IEnumerable<int> validDevices) --

        #region     -- private void Devices_Click(object sender, EventArgs e) --
        private void Devices_Click(object sender, EventArgs e)
        {
            // The devices menu always opens the editor on ATSDevices.WIN, whichever device is
            // currently shown.
            this.ShowDeviceEditor(ATSDevices.WIN);
        }
        #endregion  -- private void Devices_Click(object sender, EventArgs e) --

        #region     -- private void EditDevices_MenuClick(object sender, EventArgs e) --
        private void EditDevices_MenuClick(object sender, EventArgs e)
        {
            // The context menu's edit item opens the editor on the device currently shown.
            this.ShowDeviceEditor(currentEntity);
        }
        #endregion  -- private void EditDevices_MenuClick(object sender, EventArgs e) --

        #region     -- private bool SetEngineerCode() --
        /// <summary>
        /// Accepts the typed code only when it has at least four characters; shorter input is left
        /// in the box and false is returned. An accepted code is stored and the box is emptied, so
        /// the code is not left on screen.
        /// </summary>
        private bool SetEngineerCode()
        {
            if (generalPasswordTextBoxStrip.TextBox.Text.Length < 4)
            {
                return false;
            }

            this.engineerCode = generalPasswordTextBoxStrip.TextBox.Text;
            generalPasswordTextBoxStrip.TextBox.Text = string.Empty;
            return true;
        }
        #endregion  -- private bool SetEngineerCode() --

        #region     -- private void MakeReport(DocumentType docMode) --
        /// <summary>
        /// Sends the report type with ContentType.Parent and an empty payload. Handler exceptions
        /// are logged and shown.
        /// </summary>
        private void MakeReport(DocumentType docMode)
        {
            try
            {
                if (DevicesReportHandler != null)
                {
                    DevicesReportHandler(this, new EventUdDeviceReportParameters(this.deviceIdentifier, docMode, ContentType.Parent, Array.Empty<object>()));
                }
            }
            catch (Exception e)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(StringResolver.GetString(1527006357), docMode, e));
                }
                MessageBox.Show(e.Message);
            }
        }
        #endregion  -- private void MakeReport(DocumentType docMode) --

        #region     -- private void MakeReportOnClick(object sender, EventArgs e) --
        private void MakeReportOnClick(object sender, EventArgs e)
        {
            MakeReport(DocumentType.Global);
        }
        #endregion  -- private void MakeReportOnClick(object sender, EventArgs e) --

        #region     -- private void ShowDeviceEditor(ATSDevices dev) --
        /// <summary>
        /// Does nothing before InitControl has stored a device list. The dialog's list replaces
        /// deviceDataList whatever the result, but only OK rebuilds the grid with the current
        /// device and filter.
        /// </summary>
        private void ShowDeviceEditor(ATSDevices dev)
        {
            if (this.deviceDataList == null) { return; }

            var form = new DeviceEditorDialog(this.deviceDataList, dev);
            form.StartPosition = FormStartPosition.CenterParent;
            if (form.ShowDialog() == DialogResult.OK)
            {
                this.deviceDataList = form.GetStatusDeviceDataList();
                StatusDeviceData sDData = this.GetFilterData();
                this.ChangeEntity(currentEntity, currentFilterType, sDData);
                return;
            }

            this.deviceDataList = form.GetStatusDeviceDataList();
        }
        #endregion  -- private void ShowDeviceEditor(ATSDevices dev) --

        #region     -- private StatusDeviceData GetFilterData() --
        /// <summary>
        /// Only ByEntity produces filter data; other modes return null. An empty minimum becomes 1
        /// and an empty maximum becomes the minimum. Example: both boxes blank gives a range of 1
        /// to 1; minimum 20 with a blank maximum gives 20 to 20.
        /// </summary>
        private StatusDeviceData GetFilterData()
        {
            if (currentFilterType == ViewMode.ByEntity)
            {
                var locs = filterBar.GetSelectedLocations();

                if (filterBar.GetMinimum().HasValue == false)
                {
                    filterBar.SetMinimum(1);
                }

                if (filterBar.GetMaximum().HasValue == false)
                {
                    filterBar.SetMaximum(filterBar.GetMinimum());
                }

                return this.GetStatusDeviceDataFromList(filterBar.GetMinimum().Value, filterBar.GetMaximum().Value, locs);
            }

            return null;
        }
        #endregion  -- private StatusDeviceData GetFilterData() --

        #region     -- private void PanelEndlist_Click(object sender, EventArgs e) --
        private void PanelEndlist_Click(object sender, EventArgs e)
        {
            // The reload button reapplies the current filter to the current device without
            // re-reading the database.
            StatusDeviceData sDData = GetFilterData();
            ChangeEntity(currentEntity, currentFilterType, sDData);
        }
        #endregion  -- private void PanelEndlist_Click(object sender, EventArgs e) --

        #region     -- private void EntryExit_Click(object sender, EventArgs e) --
        private void EntryExit_Click(object sender, EventArgs e)
        {
            // Sends command type 1 for EntryExit with no extra arguments.
            this.PerformOperation(ATSDevices.EntryExit, 1, Array.Empty<object>());
        }
        #endregion  -- private void EntryExit_Click(object sender, EventArgs e) --

        #region     -- private void SaveEngineerCode_Click(object sender, EventArgs e) --
        /// <summary>
        /// On an accepted code, the stored column orders and the grid are cleared before
        /// ResetControl reconnects and rebuilds the view.
        /// </summary>
        private void SaveEngineerCode_Click(object sender, EventArgs e)
        {
            if (SetEngineerCode())
            {
                columnsOrderDic.Clear();
                currentDataGrid.CleanUp();
                this.ResetControl();
            }
        }
        #endregion  -- private void SaveEngineerCode_Click(object sender, EventArgs e) --

        #region     -- private void SaveEngineerCode_KeyPress(object sender, KeyPressEventArgs e) --
        /// <summary>
        /// The login box accepts digits, backspace and Enter. Enter closes the menu and applies the
        /// code the same way as the menu item does.
        /// </summary>
        private void SaveEngineerCode_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsNumber(e.KeyChar) && e.KeyChar != 8 && e.KeyChar != (char)13)
            {
                e.Handled = true;
            }

            if (e.KeyChar == (char)13)
            {
                generalToolStripMenuItem.HideDropDown();
                if (this.SetEngineerCode())
                {
                    columnsOrderDic.Clear();
                    currentDataGrid.CleanUp();
                    this.ResetControl();
                }
            }
        }
        #endregion  -- private void SaveEngineerCode_KeyPress(object sender, KeyPressEventArgs e) --

        #region     -- private void SaveColumnsOrder() --
        /// <summary>
        /// Stores the grid's column order under the current device key, but only when the order is
        /// non-empty. An empty order therefore never overwrites one already stored. The grid is
        /// asked for its order twice: once for the check and once for the stored value.
        /// </summary>
        private void SaveColumnsOrder()
        {
            if (currentDataGrid == null)
            {
                return;
            }

            if (!columnsOrderDic.ContainsKey(currentEntity.ToString()))
            {
                if (currentDataGrid.GetColumnsOrder().Count > 0)
                {
                    columnsOrderDic.Add(currentEntity.ToString(), currentDataGrid.GetColumnsOrder());
                }
            }
            else
            {
                if (currentDataGrid.GetColumnsOrder().Count > 0)
                {
                    columnsOrderDic[currentEntity.ToString()] = currentDataGrid.GetColumnsOrder();
                }
            }
        }
        #endregion  -- private void SaveColumnsOrder() --

        #region	    -- private void UpdateDeviceFlagsList(ControlCollection controlCollection, IDictionary<string, bool> itemList) --
        /// <summary>
        /// For each StatusIndicator, finds the first flag whose key equals the indicator's tag
        /// text, ignoring case, and sets it on for true or off for false. Indicators with no
        /// matching key keep their state, and other controls are skipped.
        /// </summary>
        private void UpdateDeviceFlagsList(ControlCollection controlCollection, IDictionary<string, bool> itemList)
        {
            foreach (object obj in controlCollection)
            {
                var cb = obj as StatusIndicator;
                if (cb != null)
                {
                    foreach (KeyValuePair<string, bool> item in itemList)
                    {
                        if (item.Key.Equals(cb.Tag.ToString(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (item.Value) { cb.SetOn(); } else { cb.SetOff(); }
                            break;
                        }
                    }
                }
            }
        }
        #endregion	-- private void UpdateDeviceFlagsList(ControlCollection controlCollection, IDictionary<string, bool> itemList) --

        #region     -- private void EventLog_Click(object sender, EventArgs e) --
        private void EventLog_Click(object sender, EventArgs e)
        {
            // Sends command type 1 for EventLog with no extra arguments.
            this.PerformOperation(ATSDevices.EventLog, 1, Array.Empty<object>());
        }
        #endregion  -- private void EventLog_Click(object sender, EventArgs e) --

        #region     -- Control IPluginControl.Show(int panelIndex, string panelName) --
        /// <summary>
        /// Entry point from the host. It reads the panel's model and firmware, loads the matching
        /// control definition, entities definition and location templates, builds device records
        /// and event types, and then runs InitControl. The control is returned even if InitControl
        /// reported failure. A model and firmware pair without a control definition throws
        /// NotSupportedException before any view state changes.
        /// </summary>
        Control IPluginControl.Show(int panelIndex, string panelName)
        {
            this.Dock = DockStyle.Fill;
            DeviceItemData panelData;
            using (IDbConnection conn = this.dbConnectionFactory.CreateConnection())
            {
                using (var cmd = conn.CreateCommand())
                {
                    panelData = PanelModelData.GetPanelData(cmd, panelIndex);
                }
            }

            // The control definition is looked up per model and firmware, and the message on
            // failure names the firmware version.
            string xmlResourceOfDevice = PanelModelData.ValueOf((PanelModel)panelData.Model).GetControlDefinition(panelData.FwVersion);
            if (xmlResourceOfDevice == null)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, StringResolver.GetString(1527011194), panelData.FwVersion));
            }

            var pd = PanelModelData.ValueOf((PanelModel)panelData.Model);
            var ctx = pd.GetLoaderContext(panelData.FwVersion);
            this.commStruc = new StatusDeviceLoader(ctx, xmlResourceOfDevice);

            var entities = new EntitiesDefinition(pd.GetEntitiesDefinition(panelData.FwVersion), ctx, StringResolver.GetString(1527010506));
            // Must be set before InitDeviceDataLists, because GetDeviceLocations checks it for
            // Unknown and CardReader.
            palletTray = ctx.IsClassDefined(StringResolver.GetString(1527005959));

            // Also required before InitDeviceDataLists, which reaches locationDevice through
            // GetDeviceLocations.
            locationDevice = pd.GetLocationDevice(panelData.FwVersion);
            this.InitDeviceDataLists(commStruc.GetStatusDevices(), entities);
            var makers = pd.GetTypeMaker(this.GetFailureLog(), panelData.FwVersion);
            var types = new Types();
            // Default time zone used by DisplayTime and the log until the panel sends UpdateTime.
            types.AtsTimeZone = new AtsTimeZoneInfo(1, 3, 4, 9, 4);
            types.EventTypeEnum = makers.GetDefType(StringResolver.GetString(1527010536));
            types.EventSourceEnum = makers.GetDefType(StringResolver.GetString(1527010552));
            types.EventCategoryEnum = makers.GetDefType(StringResolver.GetString(1527010445));
            types.EventDetailEnum = makers.GetDefType(StringResolver.GetString(1527010468));
            types.EventDetailTypes = new EventDetailsEnumTypes(makers);

            // The device list from the loader, the built Types and the loader's diagnostics names
            // become InitControl's inputs.
            this.InitControl(commStruc.GetStatusDevices(), types, commStruc.GetDiagnosticsItems());
            return this;
        }
        #endregion  -- Control IPluginControl.Show(int panelIndex, string panelName) --

        #region     -- private void ConfigurationReport_Click(object sender, EventArgs e) --
        private void ConfigurationReport_Click(object sender, EventArgs e)
        {
            // The configuration report item requests DocumentType.Configuration.
            MakeReport(DocumentType.Configuration);
        }
        #endregion  -- private void ConfigurationReport_Click(object sender, EventArgs e) --

        #region     -- private void UpgradeReport_Click(object sender, EventArgs e) --
        private void UpgradeReport_Click(object sender, EventArgs e)
        {
            // The upgrade item requests DocumentType.Diagnostics.
            MakeReport(DocumentType.Diagnostics);
        }
        #endregion  -- private void UpgradeReport_Click(object sender, EventArgs e) --

        #region     -- public void Start() --
        /// <summary>
        /// Empties the live log and asks for the flags of the device currently shown.
        /// </summary>
        public void Start()
        {
            ClearList();
            this.RequestSelectedFlags(currentEntity);
        }
        #endregion  -- public void Start() --

        #region     -- ISensorLookup IDeviceProvider.Attach(ATSDevices dev) --
        ISensorLookup IDeviceProvider.Attach(ATSDevices dev)
        {
            // Wraps the device's data in a view model. The data is null when the device is not in
            // the list or no list is loaded.
            return new DeviceViewModel(dev, this.GetStatusDeviceDataByDevice(dev));
        }
        #endregion  -- ISensorLookup IDeviceProvider.Attach(ATSDevices dev) --

        #region     -- DeviceSession IDeviceProvider.Attach() --
        DeviceSession IDeviceProvider.Attach()
        {
            // Returns the session created by InitControl, which is null before the first
            // InitControl.
            return this.deviceSession;
        }
        #endregion  -- DeviceSession IDeviceProvider.Attach() --

        #region     -- private void PerformOperation(ATSDevices dev, int commandType, object[] args) --
        /// <summary>
        /// Common path for the menu commands. It attaches the currently selected grid rows, raises
        /// the handler with a null sender, and logs and shows any exception instead of passing it
        /// to the menu.
        /// </summary>
        private void PerformOperation(ATSDevices dev, int commandType, object[] args)
        {
            try
            {
                if (this.PerformOperationHandler != null)
                {
                    var eventArgs = new EventUdDevicePerformOperationParameters(this.deviceIdentifier, (int)dev, commandType, currentDataGrid.GetSelectedRows(), 0, args);
                    this.PerformOperationHandler.Invoke(null, eventArgs);
                }
            }
            catch (Exception e)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(StringResolver.GetString(1527006328), new object[] { dev, commandType, args, e }));
                }
                MessageBox.Show(e.Message);
            }
        }
        #endregion  -- private void PerformOperation(ATSDevices dev, int commandType, object[] args) --

        #region     -- private void PowerDownAndWait_MenuStripItemClick(object sender, EventArgs e) --
        private void PowerDownAndWait_MenuStripItemClick(object sender, EventArgs e)
        {
            // Sends command type 3 for General with the shared slider's value as its only
            // argument.
            this.PerformOperation(ATSDevices.General, 3, new object[] { (short)this.primaryCodeSource.GetValue() });
        }
        #endregion  -- private void PowerDownAndWait_MenuStripItemClick(object sender, EventArgs e) --

        #region     -- private void PowerDownNoWait_MenuStripItemClick(object sender, EventArgs e) --
        private void PowerDownNoWait_MenuStripItemClick(object sender, EventArgs e)
        {
            // Sends command type 4 for General with no arguments.
            this.PerformOperation(ATSDevices.General, 4, Array.Empty<object>());
        }
        #endregion  -- private void PowerDownNoWait_MenuStripItemClick(object sender, EventArgs e) --

        #region     -- private void Suppressions_Click(object sender, EventArgs e) --
        private void Suppressions_Click(object sender, EventArgs e)
        {
            try
            {
                // Sends command type 1 for CardReader with no extra arguments.
                this.PerformOperation(ATSDevices.CardReader, 1, Array.Empty<object>());
            }
            catch (Exception ex)
            {
                if (this.GetFailureLog().LogOn)
                {
                    this.GetFailureLog().Write(string.Format(StringResolver.GetString(1527006692), ex));
                }

                MessageBox.Show(ex.Message);
            }
        }
        #endregion  -- private void Suppressions_Click(object sender, EventArgs e) --

        #region     -- protected override void Dispose(bool disposing) --
        /// <summary>
        /// Disposes the designer container, which holds the timer and the context menus created
        /// with it, before the base control disposes itself and its children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion  -- protected override void Dispose(bool disposing) --

        #region     -- private void InitializeComponent() --
        /// <summary>
        /// Builds the layout, names the toolbar items and wires the event handlers.
        /// ToolStripWrapper finds the device combo, mode combo, range boxes and reload button
        /// through the same resolved string ids used for their Name here, so a name changed in one
        /// place must change in the other. The reload button is the last toolbar item, which
        /// AddLocationButton relies on to insert the location button before it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandControlView));
            this.splitContainerPanels = new SplitContainer();
            this.panelLeft = new Panel();
            this.layoutPanel = new FlowLayoutPanel();
            this.panelTime = new Panel();
            this.labelPanelTime = new Label();
            this.tbPanelTime = new TextBox();
            this.topMenu = new MenuStrip();
            this.generalToolStripMenuItem = new ToolStripMenuItem();
            this.generalLoginStrip = new ToolStripMenuItem();
            this.generalPasswordTextBoxStrip = new ToolStripTextBox();
            this.generalPasswordStrip = new ToolStripMenuItem();
            this.generalResetCodeStrip = new ToolStripMenuItem();
            this.resetRequestCodeTextBoxStrip = new ToolStripTextBox();
            this.resetCodeTextBoxStrip = new ToolStripTextBox();
            this.resetCodeSendStrip = new ToolStripMenuItem();
            this.reportToolStripMenuItem = new ToolStripMenuItem();
            this.entryExitStrip = new ToolStripMenuItem();
            this.eventLogStrip = new ToolStripMenuItem();
            this.reportGlobalStrip = new ToolStripMenuItem();
            this.reportSuppressionsStrip = new ToolStripMenuItem();
            this.reportConfigurationStrip = new ToolStripMenuItem();
            this.upgradeStrip = new ToolStripMenuItem();
            this.commandsStrip = new ToolStripMenuItem();
            this.commandWithCodeStrip = new ToolStripMenuItem();
            this.commandStrip = new ToolStripMenuItem();
            this.devicesStrip = new ToolStripMenuItem();
            this.panelRight = new Panel();
            this.splitContainerTop = new SplitContainer();
            this.panelFilters = new Panel();
            this.controlToolStrip = new ToolStrip();
            this.controlLabelStrip = new ToolStripLabel();
            this.panelTypeStrip = new ToolStripComboBox();
            this.filterTypeStrip = new ToolStripComboBox();
            this.panelNo = new ToolStripLabel();
            this.panelStart = new ToolStripTextBox();
            this.panelEnd = new ToolStripLabel();
            this.panelStop = new ToolStripTextBox();
            this.reloadBtnMenu = new ToolStripButton();
            this.splitContainerMain = new SplitContainer();
            this.generalExitStrip = new ToolStripMenuItem();
            this.logTableMenuStrip = new ContextMenuStrip(this.components);
            this.clearLogStrip = new ToolStripMenuItem();
            this.timerView = new System.Windows.Forms.Timer(this.components);
            this.statusStrip = new StatusStrip();
            this.statusContextMenu = new ContextMenuStrip(this.components);
            this.helpProviderCmdControl = new HelpProvider();
            ((ISupportInitialize)this.splitContainerPanels).BeginInit();
            this.splitContainerPanels.Panel1.SuspendLayout();
            this.splitContainerPanels.Panel2.SuspendLayout();
            this.splitContainerPanels.SuspendLayout();
            this.panelLeft.SuspendLayout();
            this.panelTime.SuspendLayout();
            this.topMenu.SuspendLayout();
            this.panelRight.SuspendLayout();
            ((ISupportInitialize)this.splitContainerTop).BeginInit();
            this.splitContainerTop.SuspendLayout();
            this.panelFilters.SuspendLayout();
            this.controlToolStrip.SuspendLayout();
            ((ISupportInitialize)this.splitContainerMain).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.logTableMenuStrip.SuspendLayout();
            this.SuspendLayout();
            //
            // splitContainerPanels
            //
            resources.ApplyResources(this.splitContainerPanels, StringResolver.GetString(1527006561));
            this.splitContainerPanels.Name = StringResolver.GetString(1527006561);
            resources.ApplyResources(this.splitContainerPanels.Panel1, StringResolver.GetString(1527006583));
            this.splitContainerPanels.Panel1.BackColor = SystemColors.ButtonFace;
            this.splitContainerPanels.Panel1.Controls.Add(this.panelLeft);
            this.splitContainerPanels.Panel1.Controls.Add(this.panelTime);
            this.splitContainerPanels.Panel1.Controls.Add(this.topMenu);
            this.splitContainerPanels.Panel2.Controls.Add(this.panelRight);
            this.splitContainerPanels.Panel2.Controls.Add(this.panelFilters);
            //
            // panelLeft
            //
            resources.ApplyResources(this.panelLeft, StringResolver.GetString(1527006482));
            this.panelLeft.Controls.Add(this.layoutPanel);
            this.panelLeft.Name = StringResolver.GetString(1527006482);
            //
            // layoutPanel
            //
            resources.ApplyResources(this.layoutPanel, StringResolver.GetString(1527006501));
            this.layoutPanel.BackColor = SystemColors.Window;
            this.layoutPanel.BorderStyle = BorderStyle.Fixed3D;
            this.layoutPanel.Name = StringResolver.GetString(1527006501);
            //
            // panelTime
            //
            this.panelTime.BorderStyle = BorderStyle.Fixed3D;
            this.panelTime.Controls.Add(this.labelPanelTime);
            this.panelTime.Controls.Add(this.tbPanelTime);
            resources.ApplyResources(this.panelTime, StringResolver.GetString(1527006522));
            this.panelTime.Name = StringResolver.GetString(1527006522);
            //
            // labelPanelTime
            //
            resources.ApplyResources(this.labelPanelTime, StringResolver.GetString(1527007946));
            this.labelPanelTime.Name = StringResolver.GetString(1527007946);
            //
            // tbPanelTime
            //
            this.tbPanelTime.BackColor = SystemColors.Window;
            resources.ApplyResources(this.tbPanelTime, StringResolver.GetString(1527007963));
            this.tbPanelTime.Name = StringResolver.GetString(1527007963);
            this.tbPanelTime.ReadOnly = true;
            //
            // topMenu
            //
            this.topMenu.Items.AddRange(new ToolStripItem[] { this.generalToolStripMenuItem, this.reportToolStripMenuItem, this.devicesStrip });
            this.topMenu.LayoutStyle = ToolStripLayoutStyle.Flow;
            resources.ApplyResources(this.topMenu, StringResolver.GetString(1527007985));
            this.topMenu.Name = StringResolver.GetString(1527007985);
            //
            // generalToolStripMenuItem
            //
            this.generalToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.generalLoginStrip, this.generalResetCodeStrip });
            this.generalToolStripMenuItem.Name = StringResolver.GetString(1527007872);
            resources.ApplyResources(this.generalToolStripMenuItem, StringResolver.GetString(1527007872));
            //
            // generalLoginStrip
            //
            this.generalLoginStrip.DropDownItems.AddRange(new ToolStripItem[] { this.generalPasswordTextBoxStrip, this.generalPasswordStrip });
            this.generalLoginStrip.Name = StringResolver.GetString(1527007904);
            resources.ApplyResources(this.generalLoginStrip, StringResolver.GetString(1527007904));
            //
            // generalPasswordTextBoxStrip
            //
            this.generalPasswordTextBoxStrip.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.generalPasswordTextBoxStrip, StringResolver.GetString(1527007935));
            this.generalPasswordTextBoxStrip.Name = StringResolver.GetString(1527007935);
            this.generalPasswordTextBoxStrip.KeyPress += new KeyPressEventHandler(this.SaveEngineerCode_KeyPress);
            //
            // generalPasswordStrip
            //
            this.generalPasswordStrip.Name = StringResolver.GetString(1527007831);
            resources.ApplyResources(this.generalPasswordStrip, StringResolver.GetString(1527007831));
            this.generalPasswordStrip.Click += new EventHandler(this.SaveEngineerCode_Click);
            //
            // generalResetCodeStrip
            //
            this.generalResetCodeStrip.BackColor = SystemColors.Control;
            this.generalResetCodeStrip.DropDownItems.AddRange(new ToolStripItem[] { this.resetRequestCodeTextBoxStrip, this.resetCodeTextBoxStrip, this.resetCodeSendStrip });
            this.generalResetCodeStrip.Name = StringResolver.GetString(1527007860);
            resources.ApplyResources(this.generalResetCodeStrip, StringResolver.GetString(1527007860));
            this.generalResetCodeStrip.DropDownOpening += new EventHandler(this.ResetEngineerCode_GetCode);
            //
            // resetRequestCodeTextBoxStrip
            //
            this.resetRequestCodeTextBoxStrip.BorderStyle = BorderStyle.FixedSingle;
            this.resetRequestCodeTextBoxStrip.Name = StringResolver.GetString(1527006923);
            this.resetRequestCodeTextBoxStrip.ReadOnly = true;
            resources.ApplyResources(this.resetRequestCodeTextBoxStrip, StringResolver.GetString(1527006923));
            //
            // resetCodeTextBoxStrip
            //
            this.resetCodeTextBoxStrip.BorderStyle = BorderStyle.FixedSingle;
            this.resetCodeTextBoxStrip.Name = StringResolver.GetString(1527005493);
            resources.ApplyResources(this.resetCodeTextBoxStrip, StringResolver.GetString(1527005493));
            this.resetCodeTextBoxStrip.KeyPress += new KeyPressEventHandler(this.ResetEngineerCode_TextBox_Input_KeyPress);
            //
            // resetCodeSendStrip
            //
            this.resetCodeSendStrip.Name = StringResolver.GetString(1527007770);
            resources.ApplyResources(this.resetCodeSendStrip, StringResolver.GetString(1527007770));
            this.resetCodeSendStrip.Click += new EventHandler(this.ResetEngineerCode_Send_Click);
            //
            // reportToolStripMenuItem
            //
            this.reportToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.entryExitStrip, this.eventLogStrip, this.reportGlobalStrip, this.reportSuppressionsStrip, this.reportConfigurationStrip, this.upgradeStrip, this.commandsStrip });
            this.reportToolStripMenuItem.Name = StringResolver.GetString(1527007795);
            resources.ApplyResources(this.reportToolStripMenuItem, StringResolver.GetString(1527007795));
            //
            // entryExitStrip
            //
            this.entryExitStrip.Name = StringResolver.GetString(1527008202);
            resources.ApplyResources(this.entryExitStrip, StringResolver.GetString(1527008202));
            this.entryExitStrip.Click += new EventHandler(this.EntryExit_Click);
            //
            // eventLogStrip
            //
            this.eventLogStrip.Name = StringResolver.GetString(1527008239);
            resources.ApplyResources(this.eventLogStrip, StringResolver.GetString(1527008239));
            this.eventLogStrip.Click += new EventHandler(this.EventLog_Click);
            //
            // reportGlobalStrip
            //
            this.reportGlobalStrip.Name = StringResolver.GetString(1527008149);
            resources.ApplyResources(this.reportGlobalStrip, StringResolver.GetString(1527008149));
            this.reportGlobalStrip.Click += new EventHandler(this.MakeReportOnClick);
            //
            // reportSuppressionsStrip
            //
            this.reportSuppressionsStrip.Name = StringResolver.GetString(1527008182);
            resources.ApplyResources(this.reportSuppressionsStrip, StringResolver.GetString(1527008182));
            this.reportSuppressionsStrip.Click += new EventHandler(this.Suppressions_Click);
            //
            // reportConfigurationStrip
            //
            this.reportConfigurationStrip.Name = StringResolver.GetString(1527008077);
            resources.ApplyResources(this.reportConfigurationStrip, StringResolver.GetString(1527008077));
            this.reportConfigurationStrip.Click += new EventHandler(this.ConfigurationReport_Click);
            //
            // upgradeStrip
            //
            this.upgradeStrip.Name = StringResolver.GetString(1527008118);
            resources.ApplyResources(this.upgradeStrip, StringResolver.GetString(1527008118));
            this.upgradeStrip.Click += new EventHandler(this.UpgradeReport_Click);
            //
            // commandsStrip
            //
            this.commandsStrip.DropDownItems.AddRange(new ToolStripItem[] { this.commandWithCodeStrip, this.commandStrip });
            this.commandsStrip.Name = StringResolver.GetString(1527008037);
            resources.ApplyResources(this.commandsStrip, StringResolver.GetString(1527008037));
            //
            // commandWithCodeStrip
            //
            this.commandWithCodeStrip.Name = StringResolver.GetString(1527007437);
            resources.ApplyResources(this.commandWithCodeStrip, StringResolver.GetString(1527007437));
            this.commandWithCodeStrip.Click += new EventHandler(this.PowerDownAndWait_MenuStripItemClick);
            //
            // commandStrip
            //
            this.commandStrip.Name = StringResolver.GetString(1527007464);
            resources.ApplyResources(this.commandStrip, StringResolver.GetString(1527007464));
            this.commandStrip.Click += new EventHandler(this.PowerDownNoWait_MenuStripItemClick);
            //
            // devicesStrip
            //
            this.devicesStrip.Name = StringResolver.GetString(1527007366);
            resources.ApplyResources(this.devicesStrip, StringResolver.GetString(1527007366));
            this.devicesStrip.Click += new EventHandler(this.Devices_Click);
            //
            // panelRight
            //
            this.panelRight.Controls.Add(this.splitContainerTop);
            resources.ApplyResources(this.panelRight, StringResolver.GetString(1527007386));
            this.panelRight.Name = StringResolver.GetString(1527007386);
            //
            // splitContainerTop
            //
            resources.ApplyResources(this.splitContainerTop, StringResolver.GetString(1527007401));
            this.splitContainerTop.Name = StringResolver.GetString(1527007401);
            //
            // panelFilters
            //
            this.panelFilters.Controls.Add(this.controlToolStrip);
            resources.ApplyResources(this.panelFilters, StringResolver.GetString(1527007423));
            this.panelFilters.Name = StringResolver.GetString(1527007423);
            //
            // controlToolStrip
            //
            resources.ApplyResources(this.controlToolStrip, StringResolver.GetString(1527007306));
            this.controlToolStrip.Items.AddRange(new ToolStripItem[] { this.controlLabelStrip, this.panelTypeStrip, this.filterTypeStrip, this.panelNo, this.panelStart, this.panelEnd, this.panelStop, this.reloadBtnMenu });
            this.controlToolStrip.Name = StringResolver.GetString(1527007306);
            //
            // controlLabelStrip
            //
            this.controlLabelStrip.Name = StringResolver.GetString(1527007325);
            resources.ApplyResources(this.controlLabelStrip, StringResolver.GetString(1527007325));
            //
            // panelTypeStrip
            //
            this.panelTypeStrip.DropDownStyle = ComboBoxStyle.DropDownList;
            this.panelTypeStrip.Name = StringResolver.GetString(1527006027);
            resources.ApplyResources(this.panelTypeStrip, StringResolver.GetString(1527006027));
            this.panelTypeStrip.SelectedIndexChanged += new EventHandler(this.ChangeEntityList);
            //
            // filterTypeStrip
            //
            this.filterTypeStrip.DropDownStyle = ComboBoxStyle.DropDownList;
            this.filterTypeStrip.Name = StringResolver.GetString(1527006100);
            resources.ApplyResources(this.filterTypeStrip, StringResolver.GetString(1527006100));
            this.filterTypeStrip.SelectedIndexChanged += new EventHandler(this.ChangeEntityFilter_SelectedIndexChanged);
            //
            // panelNo
            //
            this.panelNo.Name = StringResolver.GetString(1527007347);
            resources.ApplyResources(this.panelNo, StringResolver.GetString(1527007347));
            //
            // panelStart
            //
            resources.ApplyResources(this.panelStart, StringResolver.GetString(1527006137));
            this.panelStart.Name = StringResolver.GetString(1527006137);
            this.panelStart.KeyPress += new KeyPressEventHandler(this.InitControl_DeviceTag_KeyPress);
            //
            // panelEnd
            //
            this.panelEnd.Name = StringResolver.GetString(1527007241);
            resources.ApplyResources(this.panelEnd, StringResolver.GetString(1527007241));
            //
            // panelStop
            //
            resources.ApplyResources(this.panelStop, StringResolver.GetString(1527006121));
            this.panelStop.Name = StringResolver.GetString(1527006121);
            this.panelStop.KeyPress += new KeyPressEventHandler(this.InitControl_DeviceTag_KeyPress);
            //
            // reloadBtnMenu
            //
            this.reloadBtnMenu.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.reloadBtnMenu, StringResolver.GetString(1527006046));
            this.reloadBtnMenu.Name = StringResolver.GetString(1527006046);
            this.reloadBtnMenu.Click += new EventHandler(this.PanelEndlist_Click);
            //
            // splitContainerMain
            //
            resources.ApplyResources(this.splitContainerMain, StringResolver.GetString(1527007263));
            this.splitContainerMain.Name = StringResolver.GetString(1527007263);
            this.splitContainerMain.Panel1.Controls.Add(this.splitContainerPanels);
            this.splitContainerMain.Panel2.BackColor = SystemColors.ButtonFace;
            this.splitContainerMain.Panel2Collapsed = true;
            //
            // generalExitStrip
            //
            this.generalExitStrip.Name = StringResolver.GetString(1527007285);
            resources.ApplyResources(this.generalExitStrip, StringResolver.GetString(1527007285));
            //
            // logTableMenuStrip
            //
            this.logTableMenuStrip.Items.AddRange(new ToolStripItem[] { this.clearLogStrip });
            this.logTableMenuStrip.Name = StringResolver.GetString(1527007693);
            resources.ApplyResources(this.logTableMenuStrip, StringResolver.GetString(1527007693));
            //
            // clearLogStrip
            //
            this.clearLogStrip.Name = StringResolver.GetString(1527007710);
            resources.ApplyResources(this.clearLogStrip, StringResolver.GetString(1527007710));
            this.clearLogStrip.Click += new EventHandler(this.ClearLog_MenuStripOnClick);
            //
            // timerView
            //
            this.timerView.Interval = 1000;
            this.timerView.Tick += new EventHandler(this.systemTime_Timer_Tick);
            //
            // statusStrip
            //
            resources.ApplyResources(this.statusStrip, StringResolver.GetString(1527007617));
            this.statusStrip.Name = StringResolver.GetString(1527007617);
            //
            // statusContextMenu
            //
            this.statusContextMenu.Name = StringResolver.GetString(1527007634);
            resources.ApplyResources(this.statusContextMenu, StringResolver.GetString(1527007634));
            //
            // CommandControlView
            //
            resources.ApplyResources(this, StringResolver.GetString(1527011157));
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerMain);
            this.Controls.Add(this.statusStrip);
            this.helpProviderCmdControl.SetHelpKeyword(this, resources.GetString(StringResolver.GetString(1527007655)));
            this.helpProviderCmdControl.SetHelpNavigator(this, (HelpNavigator)resources.GetObject(StringResolver.GetString(1527007679)));
            this.Name = StringResolver.GetString(1527007577);
            this.helpProviderCmdControl.SetShowHelp(this, (bool)resources.GetObject(StringResolver.GetString(1527007600)));
            this.Load += new EventHandler(this.CommandControlView_Load);
            this.splitContainerPanels.Panel1.ResumeLayout(false);
            this.splitContainerPanels.Panel1.PerformLayout();
            this.splitContainerPanels.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainerPanels).EndInit();
            this.splitContainerPanels.ResumeLayout(false);
            this.panelLeft.ResumeLayout(false);
            this.panelTime.ResumeLayout(false);
            this.panelTime.PerformLayout();
            this.topMenu.ResumeLayout(false);
            this.topMenu.PerformLayout();
            this.panelRight.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainerTop).EndInit();
            this.splitContainerTop.ResumeLayout(false);
            this.panelFilters.ResumeLayout(false);
            this.panelFilters.PerformLayout();
            this.controlToolStrip.ResumeLayout(false);
            this.controlToolStrip.PerformLayout();
            this.splitContainerMain.Panel1.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainerMain).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.logTableMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion  -- private void InitializeComponent() --

        #region     -- public void UpdateDeviceControlView(object sender, EventUdDeviceControlViewChangedParameters args) --
        public void UpdateDeviceControlView(object sender, EventUdDeviceControlViewChangedParameters args)
        {
            // View change events are handed directly to the event router.
            eventRouter.HandleViewChanged(this, args);
        }
        #endregion  -- public void UpdateDeviceControlView(object sender, EventUdDeviceControlViewChangedParameters args) --

        #region     -- private static StatusDeviceData FindEntryExitData(IList<StatusDeviceData> sDDataList) --
        /// <summary>
        /// Returns the first entry with Id 14, or null when none has that Id.
        /// </summary>
        private static StatusDeviceData FindEntryExitData(IList<StatusDeviceData> sDDataList)
        {
            foreach (StatusDeviceData sDData in sDDataList)
            {
                if (sDData.Id == 14)
                {
                    return sDData;
                }
            }

            return null;
        }
        #endregion  -- private static StatusDeviceData FindEntryExitData(IList<StatusDeviceData> sDDataList) --

        #region     -- private sealed class ToolStripWrapper --
        /// <summary>
        /// Reads and writes the filter toolbar items by name. The constructor adds a location split
        /// button hosting the check list. Setting SelectedIndex on the combos through this wrapper
        /// fires their SelectedIndexChanged handlers.
        /// </summary>
        private sealed class ToolStripWrapper
        {
            private readonly ToolStrip toolStrip;
            /// <summary>
            /// The check list is created with the wrapper and hosted in the location button's
            /// drop-down, so GetCheckList and GetSelectedLocations refer to the same instance.
            /// </summary>
            private readonly ToolStripCheckList checkList = new ToolStripCheckList();

            public ToolStripWrapper(ToolStrip toolStrip)
            {
                this.toolStrip = toolStrip;
                this.AddLocationButton(this.checkList);
            }

            public bool IsLocationVisible()
            {
                // Reports the location button's Visible flag.
                return toolStrip.Items[StringResolver.GetString(1527006207)].Visible;
            }

            public void SetLocationVisible(bool visible)
            {
                toolStrip.Items[StringResolver.GetString(1527006207)].Visible = visible;
            }

            public ToolStripCheckList GetCheckList()
            {
                return checkList;
            }

            /// <summary>
            /// Returns null while the location button is hidden, which GetStatusDeviceDataFromList
            /// treats as no location restriction. When the button is visible it returns the check
            /// list's selection, and an empty selection there hides every record.
            /// </summary>
            public LocationItemData[] GetSelectedLocations()
            {
                var button = toolStrip.Items[StringResolver.GetString(1527006207)] as ToolStripSplitButton;
                if (!button.Visible)
                {
                    return null;
                }

                return ((button.DropDownItems[0] as ToolStripControlHost).Control as ToolStripCheckList).GetSelectedItems;
            }

            /// <summary>
            /// Returns the mode of the item selected in the mode combo.
            /// </summary>
            public ViewMode GetSelectedMode()
            {
                return ((toolStrip.Items[StringResolver.GetString(1527006100)] as ToolStripComboBox).SelectedItem as ModeOption).GetMode();
            }

            /// <summary>
            /// An empty box gives null. Other text goes through Convert.ToInt32, which throws on
            /// text such as "99999999999".
            /// </summary>
            public int? GetMaximum()
            {
                var textBox = toolStrip.Items[StringResolver.GetString(1527006121)] as ToolStripTextBox;
                if (textBox.Text.Equals(string.Empty))
                {
                    return null;
                }

                return Convert.ToInt32(textBox.Text);
            }

            /// <summary>
            /// Null clears the box, and any value is written as its decimal text.
            /// </summary>
            public void SetMaximum(int? value)
            {
                (toolStrip.Items[StringResolver.GetString(1527006121)] as ToolStripTextBox).Text = value.HasValue ? value.ToString() : string.Empty;
            }

            public int? GetMinimum()
            {
                var textBox = toolStrip.Items[StringResolver.GetString(1527006137)] as ToolStripTextBox;
                if (textBox.Text.Equals(string.Empty))
                {
                    return null;
                }

                return Convert.ToInt32(textBox.Text);
            }

            public void SetMinimum(int? value)
            {
                (toolStrip.Items[StringResolver.GetString(1527006137)] as ToolStripTextBox).Text = value.HasValue ? value.ToString() : string.Empty;
            }

            /// <summary>
            /// Replaces the combo items and selects the first one, which fires the mode handler.
            /// </summary>
            public void SetModes(object[] modes)
            {
                var combo = toolStrip.Items[StringResolver.GetString(1527006100)] as ToolStripComboBox;
                combo.Items.Clear();
                combo.Items.AddRange(modes);
                combo.SelectedIndex = 0;
            }

            /// <summary>
            /// Replaces the device items and selects the first one, which fires ChangeEntityList.
            /// An empty device list makes setting SelectedIndex to 0 throw an
            /// ArgumentOutOfRangeException, which InitControl catches.
            /// </summary>
            public void SetDevices(List<DeviceItem> devices)
            {
                var combo = toolStrip.Items[StringResolver.GetString(1527006027)] as ToolStripComboBox;
                combo.Items.Clear();
                combo.Items.AddRange(devices.ToArray());
                combo.SelectedIndex = 0;
            }

            /// <summary>
            /// The range controls follow the mode combo, so disabling the mode also disables and
            /// clears the range.
            /// </summary>
            public void SetModeEnabled(bool enabled)
            {
                (toolStrip.Items[StringResolver.GetString(1527006100)] as ToolStripComboBox).Enabled = enabled;
                SetRangeEnabled(enabled);
            }

            /// <summary>
            /// Disabling clears the minimum and maximum text as well as disabling them. The
            /// location button and reload button follow the same flag when they are present; a
            /// missing name yields null from the indexer and is skipped.
            /// </summary>
            public void SetRangeEnabled(bool enabled)
            {
                ToolStripItem item = toolStrip.Items[StringResolver.GetString(1527006137)];
                item.Enabled = enabled;
                if (!enabled)
                {
                    item.Text = string.Empty;
                }

                item = toolStrip.Items[StringResolver.GetString(1527006121)];
                item.Enabled = enabled;
                if (!enabled)
                {
                    item.Text = string.Empty;
                }

                item = toolStrip.Items[StringResolver.GetString(1527006207)];
                if (item != null)
                {
                    item.Enabled = enabled;
                }

                item = toolStrip.Items[StringResolver.GetString(1527006046)];
                if (item != null)
                {
                    item.Enabled = enabled;
                }
            }

            /// <summary>
            /// Selects the first device and first mode, firing both combo handlers, and then
            /// disables and clears the range.
            /// </summary>
            public void Reset()
            {
                SelectDevice(0);
                SelectMode(0);
                SetRangeEnabled(false);
            }

            /// <summary>
            /// An index outside the current items is ignored, so an empty combo is left unchanged.
            /// </summary>
            private void SelectDevice(int index)
            {
                var combo = toolStrip.Items[StringResolver.GetString(1527006027)] as ToolStripComboBox;
                if (index >= combo.Items.Count)
                {
                    return;
                }

                combo.SelectedIndex = index;
            }

            /// <summary>
            /// An index outside the current items is ignored, as in SelectDevice.
            /// </summary>
            private void SelectMode(int index)
            {
                var combo = toolStrip.Items[StringResolver.GetString(1527006100)] as ToolStripComboBox;
                if (index >= combo.Items.Count)
                {
                    return;
                }

                combo.SelectedIndex = index;
            }

            /// <summary>
            /// Adds the location button only once per tool strip and returns any existing item with
            /// that name. The new button is inserted before the last item. Example: with 8 items it
            /// goes to index 7, between panelStop and the reload button.
            /// </summary>
            private ToolStripItem AddLocationButton(UserControl control)
            {
                ToolStripItem existing = FindItem(StringResolver.GetString(1527006207));
                if (existing != null)
                {
                    return existing;
                }

                var host = new ToolStripControlHost(control);
                var button = new ToolStripSplitButton();
                button.Name = StringResolver.GetString(1527006207);
                button.DisplayStyle = ToolStripItemDisplayStyle.Text;
                button.Text = CultureResources.GetString(StringResolver.GetString(1527006070));
                button.DropDownItems.Add(host);
                toolStrip.Items.Insert(toolStrip.Items.Count - 1, button);
                return button;
            }

            /// <summary>
            /// Compares item names ignoring case with invariant culture and returns the first
            /// match, or null.
            /// </summary>
            private ToolStripItem FindItem(string name)
            {
                foreach (ToolStripItem item in toolStrip.Items)
                {
                    if (item.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return item;
                    }
                }

                return null;
            }
        }
        #endregion  -- private sealed class ToolStripWrapper --

        #region     -- private sealed class ModeOption --
        /// <summary>
        /// Combo entry that pairs a view mode with its display text. ToString returns the text, so
        /// the combo shows the text while callers read the mode through GetMode.
        /// </summary>
        private sealed class ModeOption
        {
            private ViewMode mode;
            private string text;

            internal ModeOption(ViewMode mode, string text)
            {
                this.SetMode(mode);
                this.SetText(text);
            }

            internal ViewMode GetMode()
            {
                return this.mode;
            }

            private void SetMode(ViewMode value)
            {
                this.mode = value;
            }

            internal string GetText()
            {
                return this.text;
            }

            private void SetText(string value)
            {
                this.text = value;
            }

            public override string ToString()
            {
                return this.GetText();
            }
        }
        #endregion  -- private sealed class ModeOption --

        #region     -- private sealed partial class DeviceItem --
        private sealed partial class DeviceItem
        {
            private int id;
            private string name;

            public DeviceItem(int id, string name)
            {
                this.id = id;
                this.name = name;
            }

            /// <summary>
            /// The device combo shows this name for the entry.
            /// </summary>
            public override string ToString()
            {
                return this.name;
            }
        }
        #endregion  -- private sealed partial class DeviceItem --
    }
    #endregion  -- public partial class CommandControlView --
}
