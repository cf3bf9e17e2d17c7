/*
 * Runs the device configuration screen for one panel. It loads the panel's model data, parsers and
 * device tree, fills a device list for the tree node the host selects, shows the chosen records in
 * a property grid, and writes grid edits, record adds and record deletes back to the database. The
 * host sets the callback properties and DeviceListControl, then calls Initialize, which loads
 * everything and binds the context menu actions. AfterEntitySelect loads the node placed in
 * GetSelectedEntityData, and list selection comes back through OnSelectedItemsChanged, which fills
 * selectedKeys; nearly every write targets selectedEntity's table for those keys through one
 * lazily created connection and shared command. Adds and deletes raise ConfigurationChanged with
 * item indexes, and a report designer, once opened from a menu, is refreshed after changes and
 * calls back here to add, delete and show devices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl;
using ZENBEZA.ConfigurationControl.Reports;
using ZENBEZA.Utilities;
using Newtonsoft.Json;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;
using ZalvaRel.CustomReports;
using ZalvaRel.IoC;
using ZalvaRel.Extensions;
using DBMgr = ZalvaRel.Configuration.DBMgr;
using SqlCommandBuilder = ZalvaRel.Configuration.SqlCommandBuilder;

internal sealed partial class DeviceConfigService : IConfigService, IDisposable
{
    #region Fields

    /// <summary>
    /// Change kind sent in EventUdConfigurationChanged after records are added. Every add path here
    /// sends it together with the new item indexes, not the database keys.
    /// </summary>
    private const int RecordAddedChange = 202;
    /// <summary>
    /// Change kind sent by DeleteSelectedRecords and DeleteDeviceRecord together with the indexes
    /// of the removed items.
    /// </summary>
    private const int RecordDeletedChange = 203;
    /// <summary>
    /// Inclusive bounds that SelectCDC4Device checks against its second argument. A kind from 13 to
    /// 15 searches the point device list and any other kind searches the loop device list; for
    /// example, kind 14 picks PointDevice, while kind 12 or 16 picks LoopDevice.
    /// </summary>
    private const int FirstPointItemKind = 13;
    private const int LastPointItemKind = 15;

    /// <summary>
    /// Primary keys of the records selected in the device list. OnSelectedItemsChanged replaces
    /// them on every selection change. Most field updates, index lookups and extra editors read
    /// them, and for an entity without an index field LoadSelectedEntity fills them with the panel
    /// id alone.
    /// </summary>
    private readonly List<long> selectedKeys = new List<long>();
    /// <summary>
    /// Item indexes last selected for each device type name, so that LoadSelectedEntity can
    /// reselect them when the user comes back to that type. The constructor replaces this initial
    /// dictionary with the caller's own, so the caller sees every update made here.
    /// </summary>
    private readonly Dictionary<string, List<int>> selectedIndexesByType = new Dictionary<string, List<int>>();

    /// <summary>
    /// Resolved from the context. Messages are written to it only when LogOn is set, and each catch
    /// block here checks that flag first.
    /// </summary>
    private readonly IUdFailureLog failureLog;

    /// <summary>
    /// Supplies the plugin and query identifiers passed to IUdQuery.Run when a SYTELOR editor is
    /// opened or serial numbers are looked up.
    /// </summary>
    private readonly IExternalGuids externalGuids;
    /// <summary>
    /// Key of the reserved SYTELOR item; read at load time and compared with the selected keys.
    /// </summary>
    private int reservedItemId;

    /// <summary>
    /// Created once in the constructor. It is passed to every DevicesList.Init call, and
    /// CreateCustomReportMenu asks it for a custom report program for each device type.
    /// </summary>
    private readonly UdCustomReportsManager customReportsManager;

    /// <summary>
    /// Maximum number of SYTELOR records that can be edited together; larger selections clear the
    /// property grid.
    /// </summary>
    private readonly int maxBulkEditCount = 300;
    /// <summary>
    /// Permission flags, read once in the constructor. IsNodeVisible, CanEditSelectedEntity,
    /// BindContextMenuActions and ShowExtraEditors combine them, so a change of rights takes effect
    /// only in a new instance.
    /// </summary>
    private readonly bool canViewReports;
    private readonly bool isConfigurator;
    private readonly bool isApplicationAdmin;
    private readonly bool isDataMiner;
    /// <summary>
    /// Tool strip items that CollectQueryItems gathers from the current entity's menus.
    /// UpdateQueryItemsState enables them only when exactly one selected index is in
    /// registeredItems.
    /// </summary>
    private readonly List<ToolStripItem> queryItems = new List<ToolStripItem>();
    /// <summary>
    /// Indexes of devices known to the SYTELOR plugin; query items are enabled only for these.
    /// </summary>
    private readonly HashSet<int> registeredItems = new HashSet<int>();
    /// <summary>
    /// Device identifier of the panel being edited. Almost every query binds it as a parameter or
    /// formats it into its text, and every configuration change event carries it.
    /// </summary>
    private readonly int panelId;

    /// <summary>
    /// Model-specific processor. Its many Process overloads approve, veto or post-process adds,
    /// deletes and property changes, so many early returns in this class depend on its answers.
    /// </summary>
    private readonly IConfigurationProcessor configurationProcessor;
    /// <summary>
    /// Service locator used for the connection factory, the cipher, the query runner, the common
    /// users settings and a TypeMaker.
    /// </summary>
    private readonly IUdContext context;
    /// <summary>
    /// Passed unchanged to DevicesList when LoadConfiguration creates it.
    /// </summary>
    private readonly bool synchronizationEnabled;
    /// <summary>
    /// These three are set by LoadConfiguration from the panel model and firmware version. They
    /// stay null before Initialize, and also when no panel data is found.
    /// </summary>
    private XmlLocationParser locationParser;
    private ATS1000DeviceTreeDef deviceTreeDef;
    private DeviceItemData panelData;

    /// <summary>
    /// Created in LoadConfiguration and shared by the device tree and the device list. The
    /// ImageList property returns null until then.
    /// </summary>
    private ImageList imageList;
    /// <summary>
    /// Set by the host through DeviceListControl. It must be set before Initialize because
    /// DevicesList wraps it, and many methods read its Items, SelectedIndices and SelectedItem
    /// directly.
    /// </summary>
    private ListBox deviceListBox;
    private TypeMaker typeMaker;
    private XmlPropertyParser propertyParser;
    /// <summary>
    /// The single connection used by GetConnection, GetCommand and some direct CreateCommand calls.
    /// Dispose closes and disposes it.
    /// </summary>
    private IDbConnection connection;
    /// <summary>
    /// The menu whose action toggles ordering by name. It is remembered during binding so
    /// ToggleOrderByName can flip its flag.
    /// </summary>
    private ContextMenuDescriptor orderByMenuDescriptor;
    /// <summary>
    /// Shared command returned by GetCommand. It is reused by DBMgr calls, builders and helper
    /// classes. Code that binds its own parameters creates short-lived commands instead.
    /// </summary>
    private IDbCommand command;
    /// <summary>
    /// Wraps deviceListBox. Each Init call reloads the items for a node and returns their count,
    /// and selection changes are reported to OnSelectedItemsChanged.
    /// </summary>
    private DevicesList devicesList;
    /// <summary>
    /// The entity whose records are listed. LoadSelectedEntity copies it from
    /// GetSelectedEntityData, so setting that property alone changes nothing until
    /// AfterEntitySelect runs.
    /// </summary>
    private TTreeDeviceData selectedEntity;
    /// <summary>
    /// Rebuilt on each entity load. Report paths call PropertyCreator on it to switch it to another
    /// type for a while, and then switch it back.
    /// </summary>
    private PropertyBuilder propertyBuilder;
    /// <summary>
    /// customNodes holds every custom node of the tree, because the selector gets a null filter.
    /// reportNodes holds only the nodes that pass IsReportNode.
    /// </summary>
    private List<TTreeDeviceData> customNodes;
    private List<TTreeDeviceData> reportNodes;
    /// <summary>
    /// Created by the processor in LoadConfiguration, before BindContextMenuActions, which hands it
    /// to the calendar actions.
    /// </summary>
    private TypeEditorClass typeEditor;
    /// <summary>
    /// Report designer controller. It is null until ShowReportEditor or ShowNewReportEditor runs,
    /// and RefreshReportEditor and RegisterReportDeviceLocations do nothing while it is null.
    /// </summary>
    private ReportDesignerController reportEditor;

    /// <summary>
    /// Host callbacks, set through the public properties below. Most call sites check them for
    /// null, but OnRefreshPropertyGridEditor, SelectEntityData (in some paths) and
    /// ShowApplicationMainScreen are called directly, so they must be set before the code paths
    /// that use them.
    /// </summary>
    private Action<object, bool> propertyDataSet;
    private Action refreshPropertyEditor;
    private Action<string> onSelectedDeviceChangeCaption;
    private Action onRemoveExtraEditor;
    private ToolStripItemsDelagate addToolStripItems;
    private ToolStripItemsDelagate addToolbarToPropertyGrid;
    private AddPropertyEditorDelegate onExtraGridEditorNeed;
    private RefreshPropertyEditorDelegate onRefreshPropertyGridEditor;
    /// <summary>
    /// The node the host marks as selected. LoadSelectedEntity reads it into selectedEntity.
    /// </summary>
    private TTreeDeviceData selectedEntityData;
    /// <summary>
    /// The entity list that SearchSettings turns into one property bag per entity.
    /// </summary>
    private List<TTreeDeviceData> allEntityData;
    private Action<EventUdConfigurationChanged> configurationChanged;
    private Action<string> selectEntityData;
    private Action<string> selectSettingData;
    private List<TreeNode> allTreeNodeData;
    private Func<bool> showApplicationMainScreen;

    #endregion

    #region Init

    /// <summary>
    /// Resolves the services, reads the permission flags and registers RefreshDgpEditor with the
    /// processor. No panel data is loaded here; that happens in LoadConfiguration when Initialize
    /// is called.
    /// </summary>
    internal DeviceConfigService(IUdContext udContext, IConfigurationProcessor processor, bool synchronization, Dictionary<string, List<int>> indexesByType)
    {
        failureLog = udContext.Resolve<IUdFailureLog>();
        externalGuids = udContext.Resolve<IExternalGuids>();
        panelId = udContext.Resolve<IUdContextInfo>().DeviceIdentifier;
        customReportsManager = new UdCustomReportsManager(failureLog, processor.Process(udContext));
        configurationProcessor = processor;
        // Keeps a reference to the caller's dictionary, so OnSelectedItemsChanged updates the
        // caller's copy directly.
        selectedIndexesByType = indexesByType;
        context = udContext;
        synchronizationEnabled = synchronization;
        var authorization = udContext.Resolve<IUdContextAuthorization>();
        isConfigurator = authorization.IsAuthorized(UdPermissionType.Configurator);
        isApplicationAdmin = authorization.IsAuthorized(UdPermissionType.ApplicationAdmin);
        canViewReports = authorization.IsAuthorized(UdPermissionType.VisualReports);
        isDataMiner = authorization.IsAuthorized(UdPermissionType.DataMiner);
        // Hands RefreshDgpEditor to the processor as a callback that takes an editor name; the
        // processor decides when to call it.
        processor.Process(new Func<string, string>(RefreshDgpEditor));
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Null until Initialize has created the image list.
    /// </summary>
    public ImageList ImageList => imageList;

    /// <summary>
    /// Needs Initialize to have loaded panel data, because deviceTreeDef stays null otherwise.
    /// </summary>
    public TreeNode[] TreeNodes => deviceTreeDef.NodeList.ToArray();

    /// <summary>
    /// Set-only. The host must assign it before Initialize, because LoadConfiguration hands the
    /// list box to DevicesList.
    /// </summary>
    public ListBox DeviceListControl
    {
        set => deviceListBox = value;
    }

    /// <summary>
    /// Entry point for edits in the main property grid. The work happens in OnDataGridValueChanged.
    /// </summary>
    public void DataGridValueChanged(PropertyValueChangedEventArgs e)
    {
        OnDataGridValueChanged(e);
    }

    /// <summary>
    /// The host must place the chosen node in GetSelectedEntityData before calling this, because
    /// LoadSelectedEntity copies it from there.
    /// </summary>
    public void AfterEntitySelect()
    {
        LoadSelectedEntity();
    }

    /// <summary>
    /// Called with the property bag to show, or with null to clear the grid. Every call in this
    /// class passes false as the second argument.
    /// </summary>
    public Action<object, bool> PropertyDataSet
    {
        get => propertyDataSet;
        set => propertyDataSet = value;
    }

    /// <summary>
    /// Called after modifiers have been applied and after selection changes, so the host can redraw
    /// the grid.
    /// </summary>
    public Action RefreshPropertyEditor
    {
        get => refreshPropertyEditor;
        set => refreshPropertyEditor = value;
    }

    /// <summary>
    /// Receives the selected item's text when one item is selected, a fixed text when several are
    /// selected, and an empty string when the list is empty or no entity type is set.
    /// </summary>
    public Action<string> OnSelectedDeviceChangeCaption
    {
        get => onSelectedDeviceChangeCaption;
        set => onSelectedDeviceChangeCaption = value;
    }

    /// <summary>
    /// Called whenever extra editors must go, for example on entity load, after deletes and after
    /// property writes.
    /// </summary>
    public Action OnRemoveExtraEditor
    {
        get => onRemoveExtraEditor;
        set => onRemoveExtraEditor = value;
    }

    /// <summary>
    /// On each entity load it is called first with null and then with the entity's menu items, when
    /// there are any.
    /// </summary>
    public ToolStripItemsDelagate AddToolStripItems
    {
        get => addToolStripItems;
        set => addToolStripItems = value;
    }

    /// <summary>
    /// Read only during Initialize. A grid toolbar is added only if this is set before that call.
    /// </summary>
    public ToolStripItemsDelagate AddToolbarToPropertyGrid
    {
        get => addToolbarToPropertyGrid;
        set => addToolbarToPropertyGrid = value;
    }

    /// <summary>
    /// Asked to show an extra property grid. The builder stored in the Tag of the returned object
    /// is what OnExtraDetailsValueChanged later expects to find in its grid's Tag.
    /// </summary>
    public AddPropertyEditorDelegate OnExtraGridEditorNeed
    {
        get => onExtraGridEditorNeed;
        set => onExtraGridEditorNeed = value;
    }

    /// <summary>
    /// Called without a null check by RefreshDgpEditor and the DGP branch of
    /// OnExtraDetailsValueChanged, with an editor name, a builder and a localized caption.
    /// </summary>
    public RefreshPropertyEditorDelegate OnRefreshPropertyGridEditor
    {
        get => onRefreshPropertyGridEditor;
        set => onRefreshPropertyGridEditor = value;
    }

    /// <summary>
    /// The host writes the chosen node here before calling AfterEntitySelect; this class only reads
    /// it.
    /// </summary>
    public TTreeDeviceData GetSelectedEntityData
    {
        get => selectedEntityData;
        set => selectedEntityData = value;
    }

    /// <summary>
    /// Read by SearchSettings. If it is null, that method's catch block makes the search do
    /// nothing.
    /// </summary>
    public List<TTreeDeviceData> GetAllEntityData
    {
        get => allEntityData;
        set => allEntityData = value;
    }

    /// <summary>
    /// Loads the panel configuration. Set DeviceListControl and the callbacks first, because
    /// LoadConfiguration reads several of them only once.
    /// </summary>
    public void Initialize()
    {
        LoadConfiguration();
    }

    public string VerifyConfiguration()
    {
        return VerifyConfigurationCore();
    }

    /// <summary>
    /// Expects args[0] to be a device number and args[1] an item kind, both convertible by
    /// Convert.ToInt32. It switches the host to the loop or point device type and selects the first
    /// list item that the state's predicate accepts. If none matches, the current selection stays.
    /// </summary>
    public void SelectCDC4Device(params object[] args)
    {
        var state = new Cdc4SelectionState();
        state.deviceNumber = Convert.ToInt32(args[0]);
        var kind = Convert.ToInt32(args[1]);
        ZENBEZADevices deviceType;
        Predicate<DeviceItemData> match;
        if (kind < FirstPointItemKind || kind > LastPointItemKind)
        {
            deviceType = ZENBEZADevices.LoopDevice;
            match = state.MatchesLoopItem;
        }
        else
        {
            deviceType = ZENBEZADevices.PointDevice;
            match = state.MatchesPointItem;
        }
        // Asks the host to show that device type. The loop below then scans whatever deviceListBox
        // holds once this call returns.
        SelectEntityData?.Invoke(deviceType.ToString());
        foreach (DeviceItemData item in deviceListBox.Items)
        {
            if (match(item))
            {
                // Returns at the first match, so only one item is selected even when several items
                // match.
                deviceListBox.SelectedItem = item;
                return;
            }
        }
    }

    public void ExtraDetailsDataGridValueChanged(object e, PropertyValueChangedEventArgs s)
    {
        OnExtraDetailsValueChanged(e, s);
    }

    /// <summary>
    /// BindContextMenuActions passes the current value of this property into the calendar actions
    /// during Initialize. A delegate assigned later is not seen by those actions.
    /// </summary>
    public Action<EventUdConfigurationChanged> ConfigurationChanged
    {
        get => configurationChanged;
        set => configurationChanged = value;
    }

    /// <summary>
    /// Called with a device type name to have the host select that entity. ShowDevice and
    /// AddReportDevice call it without a null check.
    /// </summary>
    public Action<string> SelectEntityData
    {
        get => selectEntityData;
        set => selectEntityData = value;
    }

    public Action<string> SelectSettingData
    {
        get => selectSettingData;
        set => selectSettingData = value;
    }

    public List<TreeNode> GetAllTreeNodeData
    {
        get => allTreeNodeData;
        set => allTreeNodeData = value;
    }

    /// <summary>
    /// ShowDevice calls this without a null check and goes on only when it returns true.
    /// </summary>
    public Func<bool> ShowApplicationMainScreen
    {
        get => showApplicationMainScreen;
        set => showApplicationMainScreen = value;
    }

    /// <summary>
    /// Disposes the shared command and closes and disposes the connection. Commands created
    /// elsewhere with using blocks are already disposed by then.
    /// </summary>
    public void Dispose()
    {
        command?.Dispose();
        if (connection != null)
        {
            connection.Close();
            connection.Dispose();
        }
    }

    /// <summary>
    /// Callback registered with the processor. For either of two editor names it builds a DGP
    /// property grid controller for the first selected key on the ByLocation page (RAS or DGP
    /// feature) and gives its builder to the host as an extra editor with a localized caption.
    /// Other names do nothing. The result is an empty string in every case, and selectedKeys must
    /// not be empty when one of the two names arrives.
    /// </summary>
    private string RefreshDgpEditor(string editorName)
    {
        if (editorName == StringTable.GetString2(908916099))
        {
            var controller = DgpPropertyGridFactory.Create(failureLog, DgpPageKind.ByLocation, DgpFeature.DGPAssignedRAS,
                            (int)selectedKeys[0],
                            GetCommand(),
                            propertyParser,
                            typeMaker,
                            panelId, typeEditor);
            OnRefreshPropertyGridEditor(editorName, controller.GetPropertyBuilder(), ZENBEZA.Config.CultureResources.GetString(editorName));
        }
        else if (editorName == StringTable.GetString2(908916203))
        {
            var controller = DgpPropertyGridFactory.Create(failureLog, DgpPageKind.ByLocation, DgpFeature.DGPAssignedDGP,
                            (int)selectedKeys[0],
                            GetCommand(),
                            propertyParser,
                            typeMaker,
                            panelId, typeEditor);
            OnRefreshPropertyGridEditor(editorName, controller.GetPropertyBuilder(), ZENBEZA.Config.CultureResources.GetString(editorName));
        }

        return string.Empty;
    }

    #endregion

    #region Private and Internal methods

    /// <summary>
    /// Looks up the serial number stored for this loop index and asks the SYTELOR plugin to open its
    /// editor. Nothing happens when no serial is stored.
    /// </summary>
    private void ActivateLoopDeviceEditor(int index)
    {
        string serial;
        using (var cmd = GetConnection().CreateCommand())
        {
            cmd.CommandText = StringTable.GetString2(908903773);
            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = panelId;
            cmd.AddParameter(StringTable.GetString2(908904167), DbType.Int32).Value = index;
            // ExecuteScalar gives null when no row matches, and DBNull.ToString gives an empty
            // string, so both cases skip the plugin call below.
            serial = cmd.ExecuteScalar()?.ToString();
        }

        if (!string.IsNullOrWhiteSpace(serial))
        {
            // Newtonsoft serializes the pair as an object with Key holding the serial and Value
            // holding the fixed number shown.
            var request = JsonConvert.SerializeObject(new KeyValuePair<string, int>(serial, 1));
            context.Resolve<IUdQuery>().Run(externalGuids.CDC4Plugin, externalGuids.CDC4Plugin_ActivateEditor, request);
        }
    }

    /// <summary>
    /// Same as ActivateLoopDeviceEditor but with its own query and the value 13 in the request. It
    /// does nothing when the stored serial is missing or blank.
    /// </summary>
    private void ActivatePointDeviceEditor(int index)
    {
        string serial;
        using (var cmd = GetConnection().CreateCommand())
        {
            cmd.CommandText = StringTable.GetString2(908904170);
            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = panelId;
            cmd.AddParameter(StringTable.GetString2(908904167), DbType.Int32).Value = index;
            serial = cmd.ExecuteScalar()?.ToString();
        }

        if (!string.IsNullOrWhiteSpace(serial))
        {
            var request = JsonConvert.SerializeObject(new KeyValuePair<string, int>(serial, 13));
            context.Resolve<IUdQuery>().Run(externalGuids.CDC4Plugin, externalGuids.CDC4Plugin_ActivateEditor, request);
        }
    }

    /// <summary>
    /// Returns the indexes of loop devices whose serial number the SYTELOR plugin reports as known. It
    /// returns null when no loop device has a serial, when the plugin answers null, or when its
    /// reply cannot be parsed.
    /// </summary>
    private HashSet<int> FindRegisteredLoopDevices()
    {
        var dialExpressionDictionary = new Dictionary<int, string>();

        // Uses the connection field directly rather than GetConnection, so the connection must
        // already exist. Earlier GetCommand calls in LoadSelectedEntity create it.
        using (var cmd = connection.CreateCommand())
        {
            cmd.CommandText = StringTable.GetString2(908903968);

            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = panelId;

            using (var reader = cmd.ExecuteReader())
            {
                // Looks up the column ordinals once. The loop then needs an int index column and a
                // string serial column.
                var indexOrdinal = reader.GetOrdinal(StringTable.GetString2(908904359));
                var serialOrdinal = reader.GetOrdinal(StringTable.GetString2(908904360));
                while (reader.Read())
                {
                    var loopIndex = reader.GetInt32(indexOrdinal);
                    var serial = reader.GetString(serialOrdinal);

                    // Blank serials are skipped. Dictionary.Add needs distinct loop indexes, so a
                    // repeated index throws out of this method, because this part is outside the
                    // try block.
                    if (!string.IsNullOrWhiteSpace(serial))
                    {
                        dialExpressionDictionary.Add(loopIndex, serial);
                    }
                }
            }
        }

        if (!dialExpressionDictionary.Any()) return null;
        // Only the serial strings are sent, as a JSON array. The index for each serial stays in
        // the local dictionary and is matched back below.
        var request = JsonConvert.SerializeObject(dialExpressionDictionary.Values.ToArray());
        var networkId =
            context.Resolve<IUdQuery>().Run(
                externalGuids.CDC4Plugin,
                externalGuids.CDC4Plugin_FindDevicesBySerialNo,
                request);

        // A null reply counts as unknown, and RefreshRegisteredDevices then leaves registeredItems
        // empty.
        if (networkId == null) return null;

        try
        {
            var serials = new SerialNumberSet();
            // The reply is read as a dictionary from int to serial, and only its values are used
            // to build the serial set.
            var serverResult = JsonConvert.DeserializeObject<IDictionary<int, string>>(networkId);
            serials.serialSet = new HashSet<string>(serverResult.Values);

            // Keeps the local (index, serial) pairs accepted by SerialNumberSet.ContainsSerial
            // over the reply's serials, and maps each one through the cached rowIdSelector into
            // the result set.
            return new HashSet<int>(
                dialExpressionDictionary.Where(serials.ContainsSerial)
                                        .Select(DelegateCache.rowIdSelector ?? (DelegateCache.rowIdSelector = DelegateCache.Instance.Evaluate)));
        }
        catch (Exception)
        {
            // Any failure while parsing or matching the reply is swallowed and reported as null,
            // the same as no reply.
            return null;
        }
    }

    private HashSet<int> FindRegisteredPointDevices()
    {
        // Returns an empty set, so no point device index is ever in registeredItems and point
        // device query items stay disabled.
        return new HashSet<int>();
    }

    /// <summary>
    /// Creates the connection on first use and reopens it when it is later found Closed. The first
    /// call returns the factory's connection without calling Open, so whether it is open then
    /// depends on the factory. Other states are returned as they are.
    /// </summary>
    private IDbConnection GetConnection()
    {
        if (connection == null)
        {
            connection = context.Resolve<IUdDbConnectionFactory>()
                                .CreateConnection();
            return connection;
        }

        if (connection.State == ConnectionState.Closed)
        {
            connection.Open();
            return connection;
        }

        return connection;
    }

    /// <summary>
    /// Creates one command on the shared connection the first time and returns that same object
    /// afterwards. Callers and helpers change its text, so two operations must not use it at the
    /// same time.
    /// </summary>
    private IDbCommand GetCommand()
    {
        if (command == null)
        {
            command = GetConnection().CreateCommand();
            return command;
        }

        return command;
    }

    /// <summary>
    /// Loads everything that depends on the panel: model data, parsers for its firmware version,
    /// the device tree, the DevicesList wrapper and the type editor. It then binds the menu actions
    /// and tells the processor that initialization is complete. If GetPanelData returns null it
    /// stops at once and all of those fields stay null.
    /// </summary>
    private void LoadConfiguration()
    {
        panelData = PanelModelData.GetPanelData(GetCommand(), panelId);

        if (panelData == null)
            return;

        // Read only after panel data is confirmed. IsReservedItemSelected compares selected keys
        // against it.
        reservedItemId = GetReservedItemId();

        // Every model-specific object below is chosen by the panel's model and then by its
        // firmware version.
        var modelData = PanelModelData.ValueOf((PanelModel)panelData.Model);
        locationParser = modelData.GetLocationDevice(panelData.FwVersion);
        typeMaker = modelData.GetTypeMaker(failureLog, panelData.FwVersion);
        propertyParser = modelData.GetPropertyParser(failureLog, panelData.FwVersion);
        imageList = ImageResources.CreateImageList();
        // The menu tree stream is disposed as soon as the ATS1000DeviceTreeDef constructor
        // returns.
        using (var stream = new LoaderStream(modelData.GetMenuTreeDefinition(panelData.FwVersion)))
        {
            // IsNodeVisible is passed in, so the tree hides nodes according to the permission
            // flags read in the constructor.
            deviceTreeDef = new ATS1000DeviceTreeDef(modelData.GetLoaderContext(panelData.FwVersion), stream, imageList, ZENBEZA.Config.CultureResources.GetString, IsNodeVisible);
        }

        customNodes = new List<TTreeDeviceData>(deviceTreeDef.SelectCustomNodes(null));
        reportNodes = new List<TTreeDeviceData>(deviceTreeDef.SelectCustomNodes(IsReportNode));

        // OnSelectedItemsChanged is the route by which list selection reaches this class and fills
        // selectedKeys.
        devicesList = new DevicesList(failureLog, deviceListBox,
                               OnSelectedItemsChanged,
                               typeMaker, imageList, ZENBEZA.Config.CultureResources.GetString, DeviceSqlHelper.HasSingleDeviceRow, synchronizationEnabled);
        // Lets DevicesList ask for an extra upper index limit for each node. Only the SYTELOR type
        // returns one.
        devicesList.OnUpperIndexLimit += GetUpperIndexLimit;

        // The type editor must exist before BindContextMenuActions, because the calendar actions
        // receive it as a constructor argument.
        typeEditor = configurationProcessor.Process(GetCommand(), typeMaker, panelId, propertyParser, locationParser);

        BindContextMenuActions(customNodes);

        // The toolbar is created only when the host set this callback before Initialize.
        if (AddToolbarToPropertyGrid != null)
        {
            var toolbar = new GridToolbar();
            AddToolbarToPropertyGrid(toolbar.CreateButtons());
        }

        configurationProcessor.CompleteInitialization();
    }

    /// <summary>
    /// A node belongs to the report set when its DevType parses as a VisualReportDevTypes name
    /// (Enum.TryParse also accepts numeric text) and its parent id is 0, 52 or 60. For example, a
    /// parent id of 53 excludes a node even when its type is valid.
    /// </summary>
    private static bool IsReportNode(TTreeDeviceData node)
    {
        return Enum.TryParse(node.DevType, out VisualReportDevTypes _) &&
               (node.ParentItemId == 0 || node.ParentItemId == 52 || node.ParentItemId == 60);
    }

    /// <summary>
    /// Only the SYTELOR device type has an upper index limit, taken from the common users settings
    /// when they can be resolved. Every other case returns null, meaning no extra limit.
    /// </summary>
    private int? GetUpperIndexLimit(TTreeDeviceData node)
    {
        if (!Enum.TryParse(node.DevType, out ZENBEZADevices deviceType))
            return null;
        if (deviceType != ZENBEZADevices.CDC4Device)
            return null;
        if (!context.TryResolve(out IUdCommonUsersSettings settings))
            return null;

        // This value caps AddNewRecords: indexes from MinimumUserNumber upward are left out of the
        // allowed range.
        return settings.MinimumUserNumber;
    }

    /// <summary>
    /// Binds each context menu descriptor of the given nodes to a handler chosen by its ActionName.
    /// The switch hashes the name with FNV-1a and then compares the full string. If a name shares a
    /// hash with a case but differs, continue moves on to the next menu and leaves it unbound.
    /// Names that match no case are also left unbound.
    /// </summary>
    private void BindContextMenuActions(List<TTreeDeviceData> nodes)
    {
        // Calendar editing is read-only unless the user is a configurator or an application admin.
        bool readOnlyCalendar = !isConfigurator && !isApplicationAdmin;

        for (var nodeIndex = 0; nodeIndex < nodes.Count; nodeIndex++)
        {
            var node = nodes[nodeIndex];
            if (node.ContextMenuList == null)
                continue;
            for (var menuIndex = 0; menuIndex < node.ContextMenuList.Length; menuIndex++)
            {
                var menu = node.ContextMenuList[menuIndex];
                var actionName = menu.ActionName;

                switch (HashUtility.ComputeFnv1aHash(actionName))
                {
                    case 13121916u:
                        if (actionName != StringTable.GetString2(908902606))
                            continue;
                        // This menu uses a return action: its handler builds and returns a
                        // ToolStripItem instead of running a command.
                        menu.SetReturnAction(CreateCustomReportMenu);
                        break;
                    case 81488732u:
                        if (actionName != StringTable.GetString2(908904377))
                            continue;
                        // Each calendar case creates its own ContextMenuActions. It receives the
                        // current shared command, typeMaker, typeEditor and ConfigurationChanged
                        // value, so later changes to that property are not seen by the action.
                        menu.SetAction(
                                    new ContextMenuActions(failureLog, GetCommand(),
                                                            typeMaker, panelId, propertyParser, typeEditor,
                                                            ConfigurationChanged, readOnlyCalendar).ShowExternalCalendarEditor);
                        break;
                    case 148417809u:
                        if (actionName != StringTable.GetString2(908902559))
                            continue;
                        menu.SetAction(() => ShowNewReportEditor());
                        break;
                    case 309505649u:
                        if (actionName != StringTable.GetString2(908904226))
                            continue;
                        menu.SetAction(() => AddCheckedItems());
                        break;
                    case 384010671u:
                        if (actionName != StringTable.GetString2(908902586))
                            continue;
                        // Both add-item menus share CreateAddItemAction. This one passes true as
                        // the calendar flag, and the next one passes false.
                        menu.SetAction(CreateAddItemAction(menu, true));
                        break;
                    case 431699179u:
                        if (actionName != StringTable.GetString2(908904251))
                            continue;
                        menu.SetAction(() => ExportReport());
                        break;
                    case 817889635u:
                        if (actionName != StringTable.GetString2(908902574))
                            continue;
                        menu.SetAction(CreateAddItemAction(menu, false));
                        break;
                    case 1145124183u:
                        if (actionName != StringTable.GetString2(908902530))
                            continue;
                        menu.SetAction(() => ShowReportEditor());
                        break;
                    case 1618889438u:
                        if (actionName != StringTable.GetString2(908904203))
                            continue;
                        menu.SetAction(() => AddRecordsOnLocation());
                        break;
                    case 1685370897u:
                        if (actionName != StringTable.GetString2(908902634))
                            continue;
                        menu.SetAction(() => SearchSettings());
                        break;
                    case 2419870130u:
                        if (actionName != StringTable.GetString2(908904309))
                            continue;
                        menu.SetAction(() => AddNewRecords());
                        break;
                    case 2876637048u:
                        if (actionName != StringTable.GetString2(908903856))
                            continue;
                        // Receives the selected item indexes. ActivateEditor works only when
                        // exactly one index is selected.
                        menu.SetAction(new Action<ICollection<int>>(ActivateEditor));
                        break;
                    case 3615177107u:
                        if (actionName != StringTable.GetString2(908902619))
                            continue;
                        menu.SetAction(() => ToggleOrderByName());
                        // Remembered so ToggleOrderByName can flip its flag. If several menus
                        // carry this action, the last one bound wins.
                        orderByMenuDescriptor = menu;
                        break;
                    case 3683784189u:
                        if (actionName != StringTable.GetString2(908904312))
                            continue;
                        // Receives the selected item indexes. An empty collection returns at once.
                        menu.SetAction(new Action<ICollection<int>>(DeleteSelectedRecords));
                        break;
                    case 4091236274u:
                        if (actionName != StringTable.GetString2(908904280))
                            continue;
                        menu.SetAction(new Action<int>(
                                    new ContextMenuActions(failureLog, GetCommand(),
                                                            typeMaker, panelId, propertyParser, typeEditor,
                                                            ConfigurationChanged, readOnlyCalendar).ShowCalendar));
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Works only for exactly one index and only when the selected entity is LoopDevice or
    /// PointDevice. A blank or unparsable DevType, or any other type, does nothing.
    /// </summary>
    private void ActivateEditor(ICollection<int> indexes)
    {
        if (indexes.Count != 1)
            return;
        if (string.IsNullOrWhiteSpace(selectedEntity.DevType))
            return;

        if (!Enum.TryParse(selectedEntity.DevType, out ZENBEZADevices deviceType))
            return;

        switch (deviceType)
        {
            case ZENBEZADevices.LoopDevice:
                ActivateLoopDeviceEditor(indexes.Single());
                break;
            case ZENBEZADevices.PointDevice:
                ActivatePointDeviceEditor(indexes.Single());
                break;
        }
    }

    private void ToggleOrderByName()
    {
        // Can only run through the menu bound in BindContextMenuActions, and that binding sets
        // this descriptor, so the field is never null here.
        orderByMenuDescriptor.OrderByName = !orderByMenuDescriptor.OrderByName;
    }

    /// <summary>
    /// Asks for a target file, then builds a report over the custom nodes that pass the cached
    /// filter, using the processor's extra report delegates, and opens the file with its associated
    /// application. Nothing happens when no entity with a DevType is selected or when the dialog is
    /// cancelled.
    /// </summary>
    private void ExportReport()
    {
        if (selectedEntity == null)
            return;
        if (selectedEntity.DevType == null)
            return;

        // The default name starts in the user's Personal folder. BuildReportFileName adds the
        // leading backslash, caption and time stamp.
        string fileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        DateTime now = DateTime.Now;
        fileName += BuildReportFileName(selectedEntity.Caption, now, StringTable.GetString2(908902486));
        var dialog = new SaveFileDialog
                  {
                      FileName = fileName,
                      DefaultExt = StringTable.GetString2(908902491),
                      Filter = string.Format(StringTable.GetString2(908902511),
                                              ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908902407)),
                                              StringTable.GetString2(908902486))
                  };
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            // Disposed in finally even when building throws. The exception itself still reaches
            // the menu caller.
            var template = new LoaderStream(StringTable.GetString2(908902420));
            try
            {
                var builder = new ReportBuilder(failureLog,
                                             StringTable.GetString2(908902453),
                                             DateTime.Now.ToShortDateString(), propertyParser, typeMaker,
                                             GetCommand(),
                                             panelId,
                                             ZENBEZA.Config.CultureResources.GetString, template, typeEditor)
                          {
                              ExtraReportDelegateList = new List<ExtraReportDelegate>()
                          };
                builder.ExtraReportDelegateList.AddRange(configurationProcessor.GetExtraReportDelegates().ToArray());

                List<TTreeDeviceData> nodes = customNodes
                    .Where(DelegateCache.enabledEntityFilter ?? (DelegateCache.enabledEntityFilter = DelegateCache.Instance.Evaluate))
                    .ToList();
                builder.BuildReport(nodes, dialog.FileName, selectedEntity.Caption, null);
                // Process.Start opens the saved file with the shell's associated application.
                System.Diagnostics.Process.Start(dialog.FileName);
            }
            finally
            {
                template.Dispose();
            }
        }
    }

    /// <summary>
    /// Builds one property bag per entity in GetAllEntityData with the current builder and opens
    /// the search dialog. On OK it jumps to the chosen setting through the SelectEntityData and
    /// SelectSettingData callbacks. Any exception, such as a null entity list or a duplicate entity
    /// that makes Dictionary.Add throw, is swallowed, so the menu action just does nothing.
    /// </summary>
    private void SearchSettings()
    {
        try
        {
            var propertyBags = new Dictionary<TTreeDeviceData, PropBag>();

            foreach (TTreeDeviceData entity in GetAllEntityData)
            {
                propertyBags.Add(entity, propertyBuilder.PropertyBagCreator(entity.DevType));
            }

            var search = new SearchForSettings(propertyBuilder, propertyBags, SelectEntityData, SelectSettingData);
            if (search.ShowDialog() == DialogResult.OK) search.GoToSettings();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Creates a new designer controller each time, replacing any earlier one, and registers
    /// callbacks so the designer can add, delete and show devices through this class.
    /// ShowNewReportEditor does the same and differs only in its final call.
    /// </summary>
    private void ShowReportEditor()
    {
        reportEditor = new ReportDesignerController(GetCommand(),
                             panelId, ZENBEZA.Config.CultureResources.GetString);
        reportEditor.Configure(new Action<int, ZENBEZADevices, string, int, string>(AddReportDevice));
        reportEditor.Configure(new Action<int, ZENBEZADevices, int>(DeleteReportDevice));
        reportEditor.Configure(new Action<int, ZENBEZADevices>(ShowDevice));
        reportEditor.Configure(new Action<int, ZENBEZADevices, string, ZENBEZADevices>(AddReportDeviceItems));
        reportEditor.Configure(new Action<int, WPFGraphicalReportElement, string, ZENBEZADevices>(AddGraphicalReportItems));
        // Passes the enum values of a type defined in the panel's TypeMaker.
        reportEditor.Configure(typeMaker.GetDefType(StringTable.GetString2(908902854)).GetEnumValues());
        // Locations and captions are registered after reportEditor has been assigned, because
        // RegisterReportDeviceLocations returns at once while it is null.
        RegisterReportDeviceLocations();
        RegisterReportDeviceCaptions();
        // Uses the TypeMaker resolved from the context, not the typeMaker field built for the
        // panel's firmware.
        reportEditor.Configure(context.Resolve<TypeMaker>());
    }

    /// <summary>
    /// Same setup as ShowReportEditor, but it ends with ConfigureNew instead of Configure.
    /// </summary>
    private void ShowNewReportEditor()
    {
        reportEditor = new ReportDesignerController(GetCommand(),
                             panelId, ZENBEZA.Config.CultureResources.GetString);
        reportEditor.Configure(new Action<int, ZENBEZADevices, string, int, string>(AddReportDevice));
        reportEditor.Configure(new Action<int, ZENBEZADevices, int>(DeleteReportDevice));
        reportEditor.Configure(new Action<int, ZENBEZADevices>(ShowDevice));
        reportEditor.Configure(new Action<int, ZENBEZADevices, string, ZENBEZADevices>(AddReportDeviceItems));
        reportEditor.Configure(new Action<int, WPFGraphicalReportElement, string, ZENBEZADevices>(AddGraphicalReportItems));
        reportEditor.Configure(typeMaker.GetDefType(StringTable.GetString2(908902854)).GetEnumValues());
        RegisterReportDeviceLocations();
        RegisterReportDeviceCaptions();
        reportEditor.ConfigureNew(context.Resolve<TypeMaker>());
    }

    /// <summary>
    /// Called after adds, deletes and property writes, so an open designer sees current locations.
    /// Captions are not registered again here.
    /// </summary>
    private void RefreshReportEditor()
    {
        if (reportEditor != null)
        {
            RegisterReportDeviceLocations();
            reportEditor.Configure();
        }
    }

    /// <summary>
    /// Report nodes whose DevType is not a ZENBEZADevices name are skipped.
    /// </summary>
    private void RegisterReportDeviceCaptions()
    {
        foreach (TTreeDeviceData node in reportNodes)
        {
            if (Enum.TryParse(node.DevType, out ZENBEZADevices deviceType))
            {
                reportEditor.Configure(deviceType, node.Caption);
            }
        }
    }

    private void RegisterReportDeviceLocations()
    {
        if (reportEditor == null) return;

        // Enumerates the VisualReportDevTypes values but treats each as ZENBEZADevices, so the
        // two enums must share numeric values.
        foreach (ZENBEZADevices deviceType in Enum.GetValues(typeof(VisualReportDevTypes)))
        {
            // Passes includeEmpty as true, so module locations appear even when no module row
            // exists. Types that GetDeviceLocations does not handle get an empty dictionary.
            reportEditor.Configure(deviceType, GetDeviceLocations(deviceType, panelId, true));
        }
    }

    /// <summary>
    /// Builds the file name part appended to the folder path. For example, caption "Loop", year Y,
    /// month 3, day 7, hour 9, minute 5 and extension "e" give "\LoopY.3.7_9.5.e". Numbers are not
    /// zero-padded, the year follows the caption with no separator, and a null extension leaves off
    /// the last dot.
    /// </summary>
    private string BuildReportFileName(string caption, DateTime time, string extension)
    {
        var builder = new StringBuilder();
        builder.Append('\\');
        builder.Append(caption);
        builder.Append(time.Year);
        builder.Append('.');
        builder.Append(time.Month);
        builder.Append('.');
        builder.Append(time.Day);
        builder.Append('_');
        builder.Append(time.Hour);
        builder.Append('.');
        builder.Append(time.Minute);
        if (extension != null)
        {
            builder.Append('.');
            builder.Append(extension);
        }

        return builder.ToString();
    }

    /// <summary>
    /// Opens the add-on-location dialog for the selected entity with the current item count and the
    /// parser's maximum. NewLocationState receives the dialog's callbacks and the processor's name
    /// function. If an exception occurs it is logged (when logging is on) and shown, and the
    /// designer refresh runs only when the dialog returned normally.
    /// </summary>
    private void AddRecordsOnLocation()
    {
        var state = new NewLocationState();
        state.owner = this;
        try
        {
            // Only maxCount is used; the returned range is ignored here.
            propertyParser.GetMinMaxValue(selectedEntity.DevType, selectedEntity.IndexField, out int maxCount);
            using (var dialog = new AddNewRecOnLocation(configurationProcessor.Process(selectedEntity, panelId, false, deviceTreeDef, out state.nameFunction), deviceListBox.Items.Count, maxCount,
                                                      ZENBEZA.Config.CultureResources.GetString, selectedEntity.DevType))
            {
                // Reset before the dialog opens, so the state callbacks start from the default
                // location.
                state.location = default(DeviceLocation);
                dialog.NameFunction = state.HandleDialog;
                dialog.AddNewRecordsAction = state.HandleDialog;
                // The dialog uses the three-argument GetOccupiedSlots, which reads the selected
                // entity's table, to mark slots that are already taken.
                dialog.LocationChangedAction = GetOccupiedSlots;

                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ShowDialog();
            }

            RefreshReportEditor();
        }
        catch (Exception ex)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringTable.GetString2(908902871), ex));
            }

            MessageBox.Show(null, ex.Message, ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK,
                             MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
        }
    }

    /// <summary>
    /// Refuses with a message when the list already holds maxCount items. Otherwise it opens the
    /// checked-items form with GetLocationItem for lookups, GetRecordCountLimits for current limits
    /// and AddRecordsAtLocations for committing.
    /// </summary>
    private void AddCheckedItems()
    {
        propertyParser.GetMinMaxValue(selectedEntity.DevType, selectedEntity.IndexField, out int maxCount);
        // The count comes from the list box, so it includes only the items the list currently
        // shows.
        if (deviceListBox.Items.Count >= maxCount)
        {
            MessageBox.Show(
                             ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908902830)) + StringTable.GetString2(908902844) +
                             maxCount,
                             ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK,
                             MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
            return;
        }

        // The processor fills this name function, but this method does not use it afterwards.
        GetNewItemNameDelegate nameFunction = null;
        using (var form = new CheckedItemsForm(
                                    configurationProcessor.Process(selectedEntity, panelId, false, deviceTreeDef, out nameFunction),
                                    GetLocationItem,
                                    GetRecordCountLimits,
                                    AddRecordsAtLocations))
        {
            form.ShowDialog();
        }
    }

    /// <summary>
    /// A pair of the current list count (Key) and the parser's maximum (Value). It is read fresh on
    /// each call, so the form sees counts after its own adds.
    /// </summary>
    private KeyValuePair<int, int> GetRecordCountLimits()
    {
        propertyParser.GetMinMaxValue(selectedEntity.DevType, selectedEntity.IndexField, out int maxCount);
        return new KeyValuePair<int, int>(deviceListBox.Items.Count, maxCount);
    }

    /// <summary>
    /// Maps the four supported locations to numeric codes that are written into location columns.
    /// For example, At2000LoopCardCon1or2 gives 7. Any other location, such as At1000_RDM32, gives
    /// -1, which callers pass on as it is.
    /// </summary>
    private static int GetLocationCode(ELocation location)
    {
        switch (location)
        {
            case ELocation.At1000Console:
                return 1;
            case ELocation.At2000_UDACT_card:
                return 2;
            case ELocation.At3000_Main_Backplane:
                return 3;
            case ELocation.At2000LoopCardCon1or2:
                return 7;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Looks up the (index, name) of the record at a location for the selected entity. The first
    /// string-matched type uses one query with location code, device number and global number. The
    /// second uses a query chosen by location and throws InvalidOperationException for unsupported
    /// ones. Other types end in NotImplementedException. Only the first row is read, and no row
    /// gives (0, empty string).
    /// </summary>
    private KeyValuePair<int, string> GetLocationItem(ELocation location, int deviceNo, int globalNo)
    {
        IDbCommand cmd;
        IDataReader reader;
        var devType = selectedEntity.DevType;
        if (!(devType == StringTable.GetString2(908902724)))
        {
            if (devType == StringTable.GetString2(908902741))
            {
                cmd = GetConnection().CreateCommand();
                try
                {
                    switch (location)
                    {
                        case ELocation.At1000Console:
                            cmd.CommandText = StringTable.GetString2(908903162);
                            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = panelId;
                            cmd.AddParameter(StringTable.GetString2(908903029), DbType.Int32).Value = globalNo;
                            break;
                        case ELocation.At2000LoopCardCon1or2:
                            cmd.CommandText = StringTable.GetString2(908903032);
                            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = panelId;
                            cmd.AddParameter(StringTable.GetString2(908903414), DbType.Int32).Value = deviceNo;
                            cmd.AddParameter(StringTable.GetString2(908903029), DbType.Int32).Value = globalNo;
                            break;
                        default:
                            throw new InvalidOperationException(
                                string.Format(StringTable.GetString2(908903419), location));
                    }

                    reader = cmd.ExecuteReader();
                    try
                    {
                        var index = 0;
                        var name = string.Empty;
                        if (reader.Read())
                        {
                            // Column 0 must hold an int index and column 1 a string name, in that
                            // order.
                            index = reader.GetInt32(0);
                            name = reader.GetString(1);
                            reader.Read();
                        }

                        return new KeyValuePair<int, string>(index, name);
                    }
                    finally
                    {
                        reader?.Dispose();
                    }
                }
                finally
                {
                    cmd?.Dispose();
                }
            }
        }
        else
        {
            cmd = GetConnection().CreateCommand();
            try
            {
                cmd.CommandText = StringTable.GetString2(908902759);
                cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = panelId;
                cmd.AddParameter(StringTable.GetString2(908903131), DbType.Int32).Value = GetLocationCode(location);
                // Device numbers of zero or below are sent as 1, the same rule that
                // AddRecordsAtLocations and CreateRecordsAtLocation apply when they write
                // locations.
                cmd.AddParameter(StringTable.GetString2(908903136), DbType.Int32).Value = (deviceNo > 0 ? deviceNo : 1);
                cmd.AddParameter(StringTable.GetString2(908903157), DbType.Int32).Value = globalNo;
                reader = cmd.ExecuteReader();
                try
                {
                    var index = 0;
                    var name = string.Empty;
                    if (reader.Read())
                    {
                        index = reader.GetInt32(0);
                        name = reader.GetString(1);
                        reader.Read();
                    }

                    return new KeyValuePair<int, string>(index, name);
                }
                finally
                {
                    reader?.Dispose();
                }
            }
            finally
            {
                cmd?.Dispose();
            }
        }

        throw new NotImplementedException(string.Format(StringTable.GetString2(908903320),
                                                         selectedEntity.DevType));
    }

    /// <summary>
    /// For each location, appends the next record through propertyBuilder.AddNewRec and then writes
    /// the location code, device number, start global number and new key with a type-specific
    /// statement. Locations the builder rejects are skipped. After the loop the processor runs and
    /// the list reloads, selecting the first accepted record's index. Types other than the two
    /// string-matched ones throw NotImplementedException before any record is added.
    /// </summary>
    private void AddRecordsAtLocations(DeviceLocation[] locations)
    {
        var addedKeys = new List<int>();
        // Stays -1 when no location is accepted, and then the final refresh block is skipped.
        var index = -1;

        using (var cmd = GetConnection().CreateCommand())
        {
            // The parameters are created once and only their values change for each location, so
            // one command shape serves all rows.
            var locationParameter = cmd.AddParameter(StringTable.GetString2(908903131),
                                                   DbType.Int32);
            var deviceParameter = cmd.AddParameter(StringTable.GetString2(908903136),
                                                   DbType.Int32);
            var globalNoParameter = cmd.AddParameter(StringTable.GetString2(908903157), DbType.Int32);
            var keyParameter = cmd.AddParameter(StringTable.GetString2(908903250), DbType.Int32);
            var devType = selectedEntity.DevType;
            if (!(devType == StringTable.GetString2(908902724)))
            {
                if (devType == StringTable.GetString2(908902741))
                {
                    cmd.CommandText = StringTable.GetString2(908903230);
                }
                else
                {
                    throw new NotImplementedException(
                        string.Format(StringTable.GetString2(908903320),
                                       selectedEntity.DevType));
                }
            }
            else
            {
                cmd.CommandText = StringTable.GetString2(908903256);
            }

            List<int> newKeys = null;
            foreach (var location in locations)
            {
                var addType = new TAddType();
                addType.addType = ENewRec.AddNextRecord;
                if (propertyBuilder.AddNewRec(addType, selectedEntity, out int newIndex, out newKeys, null) ==
                    ERangeChecking.Accepted)
                {
                    // Only the first new key is linked to the location, even if AddNewRec returned
                    // several keys.
                    addedKeys.Add(newKeys[0]);
                    if (index == -1)
                        index = newIndex;

                    locationParameter.Value = GetLocationCode(location.Location);
                    deviceParameter.Value = (location.DeviceNo > 0 ? location.DeviceNo : 1);
                    globalNoParameter.Value = location.StartGlobalNo;
                    keyParameter.Value = newKeys[0];
                    cmd.ExecuteNonQuery();

                    // The index lookup and event run only when ConfigurationChanged is set. Each
                    // new key is mapped back to its item index with a formatted select, because
                    // the event carries indexes, not keys.
                    if (ConfigurationChanged != null)
                    {
                        var indexList = new List<int>();
                        foreach (var key in newKeys)
                        {
                            var sql = string.Format(StringTable.GetString2(908905659),
                                                    selectedEntity.IndexField, selectedEntity.TableName, selectedEntity.KeyField, key);
                            var singleValuesArray =
                                DBMgr.GetSingleValuesArray(GetCommand(), sql);
                            indexList.Add(Convert.ToInt32(singleValuesArray[0]));
                        }

                        ConfigurationChanged(
                                              new EventUdConfigurationChanged(selectedEntity.Caption, indexList,
                                                                          RecordAddedChange, panelId));
                    }
                }
            }
        }

        // Resets the cursor here, although the wait cursor is not set anywhere in this method.
        Cursor.Current = Cursors.Default;

        // Uses index > 0 rather than != -1, so an accepted first record with index 0 skips the
        // processor call, the list reload and the selection.
        if (index > 0)
        {
            configurationProcessor.Process(selectedEntity, addedKeys,
                                             panelData.Language,
                                             propertyParser.GetDeviceMaxRecords(selectedEntity.DevType));
            devicesList.Init(selectedEntity, GetCommand(), panelId, propertyBuilder, customReportsManager,
                     out ToolStripItem[] _, false);
            devicesList.SelectItem(index);
        }
    }

    /// <summary>
    /// Returns a bit mask of which global numbers already have a record for the selected entity.
    /// Slot s counts from 1 over first to last and then continues over the second range, and it
    /// sets bit 1 &lt;&lt; (s - 1). For example, first 10, last 13, second 0, with records 11 and
    /// 13, sets slots 2 and 4, giving mask 0b1010. Ranges wider than 32 return an empty mask.
    /// Errors are logged and shown, and the mask built so far is returned.
    /// </summary>
    private BitVector32 GetOccupiedSlots(int firstGlobalNo, int lastGlobalNo, int secondGlobalNo)
    {
        var slots = new BitVector32(0);
        if (lastGlobalNo - firstGlobalNo > 32)
        {
            return slots;
        }

        try
        {
            var stringBuilder = new StringBuilder();
            // The WHERE text is the panel field, a fixed operator, the panel id, a connector and
            // IN conditions covering both ranges, and the index field is passed again as the last
            // argument.
            var conditions = SqlCommandBuilder
                 .BuildINConditions(selectedEntity.IndexField, firstGlobalNo, lastGlobalNo, secondGlobalNo);
            stringBuilder.Append(selectedEntity.PanelField);
            stringBuilder.Append(StringTable.GetString2(908905569));
            stringBuilder.Append(panelId.ToString());
            stringBuilder.Append(StringTable.GetString2(908905591));
            stringBuilder.Append(conditions);

            var sql = SqlCommandBuilder
                .BuildSelectSQLCommand(selectedEntity.TableName,
                                        selectedEntity.IndexField,
                                        stringBuilder.ToString(),
                                        selectedEntity.IndexField);
            var rows = DBMgr.GetArray(GetCommand(), sql);
            var slot = 1;
            for (var globalNo = firstGlobalNo; globalNo <= lastGlobalNo; globalNo++)
            {
                // Each inner scan stops at the first row above the current number, so the rows
                // must come back in ascending index order.
                foreach (object[] row in rows)
                {
                    var recordNo = Convert.ToInt32(row[0],
                                                CultureInfo.InvariantCulture);
                    if (globalNo == recordNo)
                    {
                        // Subtraction binds tighter than shift, so this is 1 << (slot - 1): slot 1
                        // is bit 0 and slot 4 is bit 3.
                        slots[1 << slot - 1] = true;
                        break;
                    }
                    if (recordNo > globalNo)
                    {
                        break;
                    }
                }

                slot++;
            }

            // The second range always covers 17 numbers, secondGlobalNo through secondGlobalNo +
            // 16, whatever the length of the first range. Its slots continue from where the first
            // range's slots ended.
            if (secondGlobalNo > 0)
            {
                for (var globalNo = secondGlobalNo; globalNo <= secondGlobalNo + 16; globalNo++)
                {
                    foreach (object[] row in rows)
                    {
                        var recordNo = Convert.ToInt32(row[0],
                                                    CultureInfo.InvariantCulture);
                        if (globalNo == recordNo)
                        {
                            slots[1 << slot - 1] = true;
                            break;
                        }

                        if (recordNo > globalNo)
                        {
                            break;
                        }
                    }

                    slot++;
                }
            }
        }
        catch (Exception ex)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(
                           string.Format(StringTable.GetString2(908905595),
                                          firstGlobalNo,
                                          lastGlobalNo,
                                          secondGlobalNo,
                                          ex));
            }

            MessageBox.Show(null, ex.Message, ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK,
                             MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
        }

        return slots;
    }

    /// <summary>
    /// Same as the three-argument overload, but the table, index and panel fields come from the
    /// given node instead of selectedEntity. The report designer paths use it for nodes that need
    /// not be selected.
    /// </summary>
    private BitVector32 GetOccupiedSlots(int firstGlobalNo, int lastGlobalNo, int secondGlobalNo, TTreeDeviceData node)
    {
        var slots = new BitVector32(0);
        if (lastGlobalNo - firstGlobalNo > 32)
        {
            return slots;
        }

        try
        {
            var stringBuilder = new StringBuilder();
            var conditions = SqlCommandBuilder
                 .BuildINConditions(node.IndexField, firstGlobalNo, lastGlobalNo, secondGlobalNo);
            stringBuilder.Append(node.PanelField);
            stringBuilder.Append(StringTable.GetString2(908905569));
            stringBuilder.Append(panelId.ToString());
            stringBuilder.Append(StringTable.GetString2(908905591));
            stringBuilder.Append(conditions);

            var sql = SqlCommandBuilder
                .BuildSelectSQLCommand(node.TableName, node.IndexField,
                                        stringBuilder.ToString(), node.IndexField);
            var rows = DBMgr.GetArray(GetCommand(), sql);
            var slot = 1;
            for (var globalNo = firstGlobalNo; globalNo <= lastGlobalNo; globalNo++)
            {
                foreach (var row in rows)
                {
                    var recordNo = Convert.ToInt32(row[0],
                                                CultureInfo.InvariantCulture);
                    if (globalNo == recordNo)
                    {
                        slots[1 << slot - 1] = true;
                        break;
                    }

                    if (recordNo > globalNo)
                    {
                        break;
                    }
                }

                slot++;
            }

            if (secondGlobalNo > 0)
            {
                for (var globalNo = secondGlobalNo; globalNo <= secondGlobalNo + 16; globalNo++)
                {
                    foreach (var row in rows)
                    {
                        var recordNo = Convert.ToInt32(row[0],
                                                    CultureInfo.InvariantCulture);
                        if (globalNo == recordNo)
                        {
                            slots[1 << slot - 1] = true;
                            break;
                        }

                        if (recordNo > globalNo)
                        {
                            break;
                        }
                    }

                    slot++;
                }
            }
        }
        catch (Exception ex)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(
                           string.Format(StringTable.GetString2(908905595),
                                          firstGlobalNo,
                                          lastGlobalNo,
                                          secondGlobalNo,
                                          ex));
            }

            MessageBox.Show(null, ex.Message, ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK,
                             MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
        }

        return slots;
    }

    /// <summary>
    /// Creates one record for each (global number, name) pair in items. It then runs the processor,
    /// adds records of the connected type when one is configured, raises an add event and reloads
    /// the list, selecting the first item when there is one.
    /// </summary>
    private void CreateRecordsAtLocation(DeviceLocation location, Dictionary<int, string> items)
    {
        var keys = new List<int>();
        foreach (var keyValuePair in items)
        {
            Dictionary<string, object> dictionary = null;
            // For the first string-matched type, extra column values go with each record: location
            // code, device number (at least 1) and position inside the location, 1 + global number
            // - start. For example, start 17 and key 19 give position 3.
            if (selectedEntity.DevType == StringTable.GetString2(908902724))
            {
                dictionary = new Dictionary<string, object>
                             {
                                 {
                                     StringTable.GetString2(908905952),
                                     GetLocationCode(location.Location)
                                 },
                                 {
                                     StringTable.GetString2(908905982),
                                     (location.DeviceNo > 0 ? location.DeviceNo : 1)
                                 },
                                 {
                                     StringTable.GetString2(908905868),
                                     1 + keyValuePair.Key -
                                     location.StartGlobalNo
                                 }
                             };
            }

            var key = propertyBuilder.CreateNewRec(selectedEntity, keyValuePair.Key,
                                            keyValuePair.Value,
                                            dictionary);
            keys.Add(key);
            // For the second string-matched type, two integers from the loader context are
            // formatted into a statement and also bound with the new key. An SqlException from it
            // is ignored, so one failed statement does not stop the loop.
            if (selectedEntity.DevType == StringTable.GetString2(908902741))
            {
                var loaderContext = PanelModelData.ValueOf((PanelModel)panelData.Model)
                                                  .GetLoaderContext(panelData.FwVersion);
                // int.Parse throws when the loader returns null or non-numeric text. That ends the
                // method with the earlier records already created.
                var firstValue = int.Parse(
                                      loaderContext.TryLoadIntegerValue(StringTable.GetString2(908905886)));
                var secondValue = int.Parse(
                                      loaderContext.TryLoadIntegerValue(StringTable.GetString2(908905911)));
                // Uses the connection field directly, so the connection must already exist; the
                // earlier builder work on the shared command creates it.
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = string.Format(StringTable.GetString2(908905807),
                                                     firstValue,
                                                     secondValue);
                    cmd.AddParameter(StringTable.GetString2(908906159), DbType.Int32)
                           .Value = key;
                    cmd.AddParameter(StringTable.GetString2(908906163), DbType.Int32).Value =
                        firstValue;
                    cmd.AddParameter(StringTable.GetString2(908906063), DbType.Int32).Value =
                        secondValue;
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SqlException)
                    {
                    }
                }
            }
        }

        configurationProcessor.Process(selectedEntity, keys,
                                         panelData.Language,
                                         propertyParser.GetDeviceMaxRecords(selectedEntity.DevType));
        // A connected node exists only when the selected entity names a connected record type and
        // the tree has a node of that type.
        TTreeDeviceData connectedNode = null;
        if (selectedEntity.AddConnectedRecordType != null)
        {
            connectedNode = deviceTreeDef.GetNodeByType(selectedEntity.AddConnectedRecordType);
        }

        if (connectedNode != null)
        {
            // The connected node takes the selected entity's panel id, and the shared builder is
            // switched to its type before creating records. SqlException failures are skipped for
            // each item, and the builder is switched back before the list reload.
            connectedNode.PanelId = selectedEntity.PanelId;
            propertyBuilder.PropertyCreator(connectedNode.DevType);
            foreach (var keyValuePair2 in items)
            {
                try
                {
                    propertyBuilder.CreateNewRec(connectedNode, keyValuePair2.Key, null, null);
                }
                catch (SqlException)
                {
                }
            }
        }

        // The event carries the global numbers from items (the dictionary keys), not the database
        // keys returned by CreateNewRec.
        if (items.Count > 0 && ConfigurationChanged != null)
        {
            ConfigurationChanged(
                                  new EventUdConfigurationChanged(selectedEntity.Caption, items.Keys.ToList(),
                                                              RecordAddedChange, panelId));
        }

        propertyBuilder.PropertyCreator(selectedEntity.DevType);
        // Init returns the number of listed items, and the first one is selected only when the
        // list is not empty.
        if (devicesList.Init(selectedEntity, GetCommand(), panelId, propertyBuilder, customReportsManager,
                     out ToolStripItem[] _, false) > 0)
        {
            devicesList.SelectItem(0);
        }
    }

    /// <summary>
    /// Adds records through the add-record dialog. It checks capacity and the requested index range
    /// first, then calls AddNewRec with the dialog's choice, reports the new item indexes, runs the
    /// processor and reloads the list with the new item selected.
    /// </summary>
    private void AddNewRecords()
    {
        int itemCount = deviceListBox.Items.Count;
        // limits.first and limits.second hold the allowed index range, and maxCount holds the
        // record cap that the checks below use.
        var limits = propertyParser.GetMinMaxValue(selectedEntity.DevType, selectedEntity.IndexField, out int maxCount);
        // For the SYTELOR device type the common users settings cap the index range. Indexes from
        // MinimumUserNumber upward are not offered.
        var upperLimit = GetUpperIndexLimit(selectedEntity);
        // The limit cuts the range only when the range reaches it. For example, range 1 to 2000
        // with cap 2000 and limit 1000 gives second 999 and available 999, so the cap drops to
        // 999. A limit at or below first makes available 0, so any add is refused.
        if (upperLimit != null)
        {
            if (limits.second >= upperLimit.Value)
            {
                limits.second = upperLimit.Value - 1;
                var available = Math.Max(0, upperLimit.Value - limits.first);
                maxCount = Math.Min(maxCount, available);
            }
        }

        // Compares the current list count with the cap, which may have been reduced above.
        if (itemCount >= maxCount)
        {
            MessageBox.Show(
                             ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908902830)) +
                             StringTable.GetString2(908902844) + maxCount,
                             ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand,
                             MessageBoxDefaultButton.Button1);
            return;
        }

        var dialog = new AddNewRecord(ENewRec.AddNextRecord,
                                            ZENBEZA.Config.CultureResources.GetString);
        dialog.StartPosition = FormStartPosition.CenterParent;
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            // A range add must lie wholly within first and second. A single add checks only
            // fromRange. AddNextRecord has no check here and relies on the range result from
            // AddNewRec.
            if (dialog.GetAddRecData().addType == ENewRec.AddRangeOfRecords)
            {
                if (dialog.GetAddRecData().fromRange < limits.first ||
                    dialog.GetAddRecData().toRange > limits.second)
                {
                    MessageBox.Show(
                                     ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906078)) + StringTable.GetString2(908906091) +
                                     ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906099)) + StringTable.GetString2(908902844) +
                                     limits.first + StringTable.GetString2(908905984) + limits.second,
                                     ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK,
                                     MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    return;
                }
            }
            else if (dialog.GetAddRecData().addType == ENewRec.AddNewRecord)
            {
                if (dialog.GetAddRecData().fromRange < limits.first ||
                    dialog.GetAddRecData().fromRange > limits.second)
                {
                    MessageBox.Show(
                                     ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906078)) + StringTable.GetString2(908906091) +
                                     ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906099)) + StringTable.GetString2(908902844) +
                                     limits.first + StringTable.GetString2(908905984) + limits.second,
                                     ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK,
                                     MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    return;
                }
            }

            Cursor.Current = Cursors.WaitCursor;
            List<int> newKeys = null;
            var result = propertyBuilder.AddNewRec(dialog.GetAddRecData(), selectedEntity, out int newIndex, out newKeys, null);
            Cursor.Current = Cursors.Default;
            if (result == ERangeChecking.Accepted)
            {
                // The index lookup, the per-key statement for the second string-matched type and
                // the event all run only when ConfigurationChanged is set.
                if (ConfigurationChanged != null)
                {
                    var list = new List<int>();
                    foreach (int id in newKeys)
                    {
                        var sql = string.Format(StringTable.GetString2(908905659),
                                                selectedEntity.IndexField, selectedEntity.TableName, selectedEntity.KeyField, id);
                        var indexValues = DBMgr.GetSingleValuesArray(GetCommand(), sql);
                        list.Add(Convert.ToInt32(indexValues[0]));
                        if (selectedEntity.DevType == StringTable.GetString2(908902741))
                        {
                            var loaderContext = PanelModelData.ValueOf((PanelModel)panelData.Model)
                                                              .GetLoaderContext(panelData.FwVersion);
                            var firstValue = int.Parse(
                                                 loaderContext.TryLoadIntegerValue(StringTable.GetString2(908905886)));
                            var secondValue = int.Parse(
                                                  loaderContext.TryLoadIntegerValue(StringTable.GetString2(908905911)));
                            using (var cmd = connection.CreateCommand())
                            {
                                cmd.CommandText = string.Format(StringTable.GetString2(908905807),
                                                                 firstValue,
                                                                 secondValue);
                                cmd.AddParameter(StringTable.GetString2(908906159), DbType.Int32)
                                       .Value = id;
                                cmd.AddParameter(StringTable.GetString2(908906163), DbType.Int32).Value =
                                    firstValue;
                                cmd.AddParameter(StringTable.GetString2(908906063), DbType.Int32).Value =
                                    secondValue;
                                try
                                {
                                    cmd.ExecuteNonQuery();
                                }
                                catch (SqlException)
                                {
                                }
                            }
                        }
                    }

                    ConfigurationChanged(
                                          new EventUdConfigurationChanged(selectedEntity.Caption, list,
                                                                      RecordAddedChange, panelId));
                }

                // The processor receives the new keys. The list is then reloaded and the item at
                // newIndex is selected before the designer is refreshed.
                configurationProcessor.Process(selectedEntity, newKeys,
                                                 panelData.Language,
                                                 propertyParser.GetDeviceMaxRecords(selectedEntity.DevType));
                devicesList.Init(selectedEntity, GetCommand(), panelId, propertyBuilder, customReportsManager,
                          out ToolStripItem[] _, false);
                devicesList.SelectItem(newIndex);
                RefreshReportEditor();
                return;
            }

            // Shown when AddNewRec does not accept the request.
            MessageBox.Show(ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906006)),
                             ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906008)), MessageBoxButtons.OK,
                             MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }
    }

    /// <summary>
    /// Designer callback that adds one record of the given type at a fixed index. It takes the
    /// first report node with that DevType, adds through AddNewRec with AddNewRecord over index to
    /// index and the file name, selects the new item and then sets one property that depends on the
    /// type, from typeValue or deviceName.
    /// </summary>
    private void AddReportDevice(int index, ZENBEZADevices deviceType, string fileName, int typeValue, string deviceName)
    {
        List<int> newKeys = null;
        // FirstOrDefault gives null when no report node has this type, and the next line then
        // throws NullReferenceException.
        var tTreeDeviceData = reportNodes.FirstOrDefault(node => node.DevType == deviceType.ToString());

        tTreeDeviceData.PanelId = panelId;
        // The shared builder is switched to the report device type and left there. The
        // GetPropertySpec and SetPropertyValue calls below rely on that.
        propertyBuilder.PropertyCreator(deviceType.ToString());
        Dictionary<string, object> dictionary = null;
        // For the first string-matched type, typeValue goes into the new record as an extra column
        // value.
        if (tTreeDeviceData.DevType == StringTable.GetString2(908902724))
        {
            dictionary = new Dictionary<string, object>();
            dictionary.Add(StringTable.GetString2(908906027), typeValue);
        }

        var result = propertyBuilder.AddNewRec(new TAddType
                                    {
                                        addType = ENewRec.AddNewRecord,
                                        fromRange = index,
                                        toRange = index,
                                        fileName = fileName
                                    }, tTreeDeviceData, out int newIndex,
                                    out newKeys, dictionary);
        Cursor.Current = Cursors.Default;
        if (result == ERangeChecking.Accepted)
        {
            if (ConfigurationChanged != null)
            {
                var list = new List<int>();
                foreach (int key in newKeys)
                {
                    var sql = string.Format(StringTable.GetString2(908905659),
                                            tTreeDeviceData.IndexField, tTreeDeviceData.TableName, tTreeDeviceData.KeyField, key);
                    var indexValues =
                        DBMgr.GetSingleValuesArray(GetCommand(), sql);
                    list.Add(Convert.ToInt32(indexValues[0]));
                    // The extra statement for PointDevice runs only when ConfigurationChanged is
                    // set, because it sits inside that check.
                    if (deviceType == ZENBEZADevices.PointDevice)
                    {
                        var loaderContext = PanelModelData.ValueOf((PanelModel)panelData.Model)
                                                          .GetLoaderContext(panelData.FwVersion);
                        var firstValue = int.Parse(
                                              loaderContext.TryLoadIntegerValue(StringTable.GetString2(908905886)));
                        var secondValue = int.Parse(
                                              loaderContext.TryLoadIntegerValue(StringTable.GetString2(908905911)));
                        using (var deviceLocationDefinitions = connection.CreateCommand())
                        {
                            deviceLocationDefinitions.CommandText = string.Format(StringTable.GetString2(908905807),
                                                                                   firstValue, secondValue);
                            deviceLocationDefinitions.AddParameter(StringTable.GetString2(908906159),
                                                                    DbType.Int32)
                                                      .Value = key;
                            deviceLocationDefinitions.AddParameter(StringTable.GetString2(908906163),
                                                                    DbType.Int32)
                                                      .Value = firstValue;
                            deviceLocationDefinitions.AddParameter(StringTable.GetString2(908906063),
                                                                    DbType.Int32)
                                                      .Value = secondValue;
                            try
                            {
                                deviceLocationDefinitions.ExecuteNonQuery();
                            }
                            catch (SqlException)
                            {
                            }
                        }
                    }
                }

                ConfigurationChanged(
                                      new EventUdConfigurationChanged(tTreeDeviceData.Caption, list,
                                                                  RecordAddedChange, panelId));
            }

            configurationProcessor.Process(tTreeDeviceData, newKeys,
                                             panelData.Language,
                                             propertyParser.GetDeviceMaxRecords(tTreeDeviceData.DevType));
            // SetPropertyValue below writes to selectedEntity and selectedKeys, so it depends on
            // this callback and SelectItem having moved both to the new record.
            SelectEntityData(tTreeDeviceData.DevType);
            devicesList.Init(tTreeDeviceData, GetCommand(), panelId, propertyBuilder,
                      customReportsManager, out ToolStripItem[] _, false);
            devicesList.SelectItem(newIndex);
            if (tTreeDeviceData.DevType == StringTable.GetString2(908902724))
            {
                propertyBuilder.GetPropertySpec(StringTable.GetString2(908906027),
                                     out PropertySpec propertySpec);
                // Passes 1 as the old value to the processor and modifier steps.
                SetPropertyValue(StringTable.GetString2(908906027), typeValue, 1, propertySpec);
                return;
            }

            if (tTreeDeviceData.DevType == StringTable.GetString2(908906044))
            {
                var maker = context.Resolve<TypeMaker>();
                propertyBuilder.GetPropertySpec(StringTable.GetString2(908906447),
                                     out PropertySpec propertySpec2);
                // When deviceName contains '(' or '/', the second piece is used. Two fixed
                // substrings are removed and each 'x' becomes '0'. The property gets the position
                // of the first enum name that contains the result, or -1 when none does. For
                // example, "Mod/2x" gives "20" when neither removed substring occurs in it.
                if (deviceName.Split('(', '/').Length >= 2)
                {
                    SetPropertyValue(StringTable.GetString2(908906447), maker.GetDefType(StringTable.GetString2(908906448))
                                                            .GetEnumNames()
                                                            .ToList().FindIndex(name =>
                                                                name.Contains(deviceName.Split('(', '/')[1]
                                                                                        .Replace(StringTable.GetString2(908903759), string.Empty)
                                                                                        .Replace(StringTable.GetString2(908903767), string.Empty)
                                                                                        .Replace('x', '0'))), 0, propertySpec2);
                    return;
                }

                SetPropertyValue(StringTable.GetString2(908906447), maker.GetDefType(StringTable.GetString2(908906448)).GetEnumNames()
                                       .ToList()
                                       .FindIndex(name =>
                                           name.Contains(deviceName.Replace(StringTable.GetString2(908903759), string.Empty)
                                                                   .Replace(StringTable.GetString2(908903767), string.Empty)
                                                                   .Replace('x', '0'))), 0, propertySpec2);
                return;
            }

            if (tTreeDeviceData.DevType == StringTable.GetString2(908906466))
            {
                var maker = context.Resolve<TypeMaker>();
                propertyBuilder.GetPropertySpec(StringTable.GetString2(908906485),
                                     out PropertySpec propertySpec3);
                // Here the value written is the enum value at the matched name's position, not the
                // position itself. If no name contains deviceName the position is -1, and GetValue
                // throws.
                SetPropertyValue(StringTable.GetString2(908906485),
                     (int)maker.GetDefType(StringTable.GetString2(908906374))
                               .GetEnumValues()
                               .GetValue(maker.GetDefType(StringTable.GetString2(908906374))
                                              .GetEnumNames()
                                              .ToList()
                                              .FindIndex(name => name.Contains(deviceName))), 0,
                     propertySpec3);
                return;
            }

            // Only types that fall through to here refresh the designer at this point. The three
            // branches above return after SetPropertyValue, which refreshes it itself.
            RefreshReportEditor();
            return;
        }

        MessageBox.Show(ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906006)),
                         ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906008)), MessageBoxButtons.OK,
                         MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
    }

    /// <summary>
    /// Returns a drop-down button that the selected type's custom report program fills, or null
    /// when there is no manager or no program. The menu framework receives it through
    /// SetReturnAction.
    /// </summary>
    private ToolStripItem CreateCustomReportMenu()
    {
        if (customReportsManager != null)
        {
            var program = customReportsManager.LoadProgram(selectedEntity.DevType);
            if (program != null)
            {
                var button = new ToolStripDropDownButton(null, Resources2.GetBitmap3());
                button.ToolTipText = Resources2.GetBatteryLow();
                program.SetupMenu(panelId, GetCommand(), button);
                return button;
            }
        }

        return null;
    }

    /// <summary>
    /// Deletes the selected records after three checks: the processor must approve the full item
    /// data, the user must confirm, and the processor must not answer TheDeviceCantBeRemoved. It
    /// then deletes through the builder, removes connected rows, reloads the list and reports the
    /// indexes that were passed in.
    /// </summary>
    private void DeleteSelectedRecords(ICollection<int> indexes)
    {
        if (indexes.Count == 0)
            return;

        if (!configurationProcessor.Process(selectedEntity.DevType,
                                              devicesList.GetSelectedItemsFullData()))
        {
            return;
        }

        // The count is formatted with the invariant culture into the localized confirmation text.
        var message = string.Format(CultureInfo.InvariantCulture,
                                     ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906391)),
                                     indexes.Count);
        if (MessageBox.Show(null, message,
                             ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906405)),
                             MessageBoxButtons.OKCancel,
                             MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) ==
            DialogResult.Cancel)
        {
            return;
        }

        if (configurationProcessor.Process(indexes, selectedEntity,
                                             deviceTreeDef) ==
            DeviceTreeNode.TheDeviceCantBeRemoved)
        {
            return;
        }

        propertyBuilder.DeleteRecord(devicesList.GetSelectedItemsFullData(),
                          selectedEntity, null);
        var devType = selectedEntity.DevType;

        if (selectedEntity.DeleteConnectedRecordType != null)
        {
            // This runs before devicesList.Init, so the list selection still holds the deleted
            // items. Connected rows are removed by item index, not by key.
            var indexList = devicesList.GetSelectedItemsIndexes();
            var nodeByType = deviceTreeDef.GetNodeByType(selectedEntity.DeleteConnectedRecordType);
            if (nodeByType != null)
            {
                DeleteConnectedRecords(indexList,
                     nodeByType.TableName, panelId, GetCommand());
            }

            deviceTreeDef.GetNodeByType(devType);
        }

        if (devicesList.Init(selectedEntity, GetCommand(), panelId, propertyBuilder, customReportsManager,
                     out ToolStripItem[] _, false) > 0)
        {
            devicesList.SelectItem(0);
        }
        else
        {
            // An empty list after the reload clears the property grid.
            PropertyDataSet?.Invoke(null, false);
        }

        if (ConfigurationChanged != null)
        {
            var list = new List<int>();
            list.AddRange(indexes.Cast<int>().ToList());
            ConfigurationChanged(
                                  new EventUdConfigurationChanged(selectedEntity.Caption, list,
                                                              RecordDeletedChange, panelId));
        }

        OnRemoveExtraEditor?.Invoke();
        RefreshReportEditor();
    }

    private void DeleteReportDevice(int index, ZENBEZADevices deviceType, int key)
    {
        DeleteDeviceRecord(index, deviceType, key);
    }

    /// <summary>
    /// Runs one formatted statement for each value through DBMgr.ModifyData on the given command.
    /// Table name, value and panel id are written into the SQL text, not bound as parameters.
    /// </summary>
    private static void DeleteConnectedRecords(IEnumerable<int> keys, string tableName, int panel, IDbCommand cmd)
    {
        foreach (var num in keys)
        {
            var sqlCommand = string.Format(StringTable.GetString2(908906418),
                                            tableName, num, panel);
            DBMgr.ModifyData(cmd, sqlCommand);
        }
    }

    /// <summary>
    /// Single-record version of DeleteSelectedRecords for the report designer. It uses the report
    /// node of the given type and removes connected records by the item index.
    /// </summary>
    private void DeleteDeviceRecord(int index, ZENBEZADevices deviceType, int key)
    {
        var typeName = deviceType.ToString();
        // The processor check uses a single DeviceItemData with an empty name built from the index
        // and key.
        if (!configurationProcessor.Process(typeName,
                                              new List<DeviceItemData>(1)
                                              {
                                                  new DeviceItemData(string.Empty,
                                                                      index, key)
                                              }))
        {
            return;
        }

        var message = string.Format(CultureInfo.InvariantCulture,
                                     ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906391)),
                                     1);
        if (MessageBox.Show(null, message,
                             ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906405)),
                             MessageBoxButtons.OKCancel,
                             MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) ==
            DialogResult.Cancel)
        {
            return;
        }

        // Unlike DeleteSelectedRecords, the node comes from reportNodes. The removal check,
        // deletion and list reload all use it, and confirmation has already happened by this
        // point.
        var tTreeDeviceData = reportNodes.Find(node => node.DevType == deviceType.ToString());
        if (configurationProcessor.Process(new List<int>(1) { index }, tTreeDeviceData,
                                             deviceTreeDef) ==
            DeviceTreeNode.TheDeviceCantBeRemoved)
        {
            return;
        }

        propertyBuilder.DeleteRecord(new List<DeviceItemData>(1)
                          {
                              new DeviceItemData(string.Empty, index, key)
                          },
                          tTreeDeviceData, null);
        if (tTreeDeviceData.DeleteConnectedRecordType != null)
        {
            var keys = new List<int>(1) { index };
            var nodeByType =
                deviceTreeDef.GetNodeByType(tTreeDeviceData.DeleteConnectedRecordType);
            if (nodeByType != null)
            {
                DeleteConnectedRecords(keys, nodeByType.TableName, panelId,
                     GetCommand());
            }

            deviceTreeDef.GetNodeByType(typeName);
        }

        if (devicesList.Init(tTreeDeviceData, GetCommand(), panelId, propertyBuilder,
                     customReportsManager, out ToolStripItem[] _, false) > 0)
        {
            devicesList.SelectItem(0);
        }
        else
        {
            PropertyDataSet?.Invoke(null, false);
        }

        ConfigurationChanged?.Invoke(
                                      new EventUdConfigurationChanged(tTreeDeviceData.Caption,
                                                                  new List<int> { index },
                                                                  RecordDeletedChange, panelId));
        OnRemoveExtraEditor?.Invoke();
        RefreshReportEditor();
    }

    /// <summary>
    /// Decides how a change to a field that drives an extra grid is committed. Fields not listed in
    /// ExtraGridData, and unchanged values, commit at once. A change from 5 to 8 or 10 asks
    /// yes/no/cancel: Yes gives CommitLostFLag, No gives Commit and Cancel gives ContinueEditing.
    /// Every other change asks OK/Cancel, where Cancel keeps editing.
    /// </summary>
    private ConfigPropertyState ConfirmExtraGridChange(string fieldName, object newValue, object oldValue)
    {
        var flag = selectedEntity.ExtraGridData
                       ?.Any(data => StringComparer.InvariantCultureIgnoreCase.Equals(fieldName, data.FieldName));
        if (!flag.HasValue || !flag.Value)
        {
            return ConfigPropertyState.Commit;
        }

        // Both values must convert to int. Non-numeric text throws from Convert.ToInt32 before any
        // prompt appears.
        var oldCode = Convert.ToInt32(oldValue, CultureInfo.InvariantCulture);
        var newCode = Convert.ToInt32(newValue, CultureInfo.InvariantCulture);
        if (oldCode == newCode)
        {
            return ConfigPropertyState.Commit;
        }

        if (oldCode == 5)
        {
            if (newCode == 8 || newCode == 10)
            {
                switch (MessageBox.Show(null,
                                         Resources2.GetBatteryDisconn(),
                                         ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906405)), MessageBoxButtons.YesNoCancel,
                                         MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0))
                {
                    case DialogResult.Yes:
                        return ConfigPropertyState.CommitLostFLag;
                    case DialogResult.No:
                        return ConfigPropertyState.Commit;
                    case DialogResult.Cancel:
                        return ConfigPropertyState.ContinueEditing;
                }
            }
        }

        if (MessageBox.Show(null, ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906356)),
                             ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906405)),
                             MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation,
                             MessageBoxDefaultButton.Button1) != DialogResult.Cancel)
        {
            return ConfigPropertyState.Commit;
        }

        return ConfigPropertyState.ContinueEditing;
    }

    /// <summary>
    /// Converts string input through the descriptor's type converter when the spec has a
    /// DevTypeConverter and one specific type name, using the current UI culture. Every other value
    /// is returned unchanged.
    /// </summary>
    private static object ConvertPropertyValue(PropertySpecDescriptor descriptor, object value)
    {
        var pSpec = descriptor.pSpec;
        if (descriptor != null && pSpec.DevTypeConverter != null &&
            pSpec.TypeName == StringTable.GetString2(908906243) && value is string)
        {
            var converter = descriptor.Converter;
            if (converter != null)
            {
                var typeDescriptorContext = new TemporaryTypeDescriptor(descriptor.pBag, descriptor);
                var currentUICulture = Thread.CurrentThread.CurrentUICulture;
                return converter.ConvertFrom(typeDescriptorContext, currentUICulture, value);
            }
        }

        return value;
    }

    /// <summary>
    /// Handles an edit in the main grid. If ConfirmExtraGridChange or the processor refuses, the
    /// grid is reloaded from the database. Otherwise the value is written for all selected keys:
    /// through the builder for editor-typed properties, encrypted for DES-protected ones and
    /// plainly otherwise. Keys are then mapped to indexes, extra editors are swapped when a driving
    /// field changed, list names are updated for the description field, and modifiers are applied
    /// again.
    /// </summary>
    private void OnDataGridValueChanged(PropertyValueChangedEventArgs e)
    {
        var currentValue = e.ChangedItem.Value;
        var oldValue = e.OldValue;
        var value = currentValue;
        var changedItem = e.ChangedItem;
        var propertyDescriptor =
            (changedItem.PropertyDescriptor as PropertySpecDescriptor);
        // GetPropId is the database field name used throughout this method. A descriptor that is
        // not a PropertySpecDescriptor makes this line throw.
        var gridEditorTag = ConfirmExtraGridChange(propertyDescriptor.GetPropId, currentValue, oldValue);

        if (gridEditorTag == ConfigPropertyState.ContinueEditing)
        {
            // Reading the stored values back replaces the value typed into the grid, so the edit
            // is discarded.
            propertyBuilder.FillPropertiesWithData(selectedEntity.KeyField, selectedKeys);
            return;
        }

        // currentValue is passed by reference, so the processor can replace it before it is
        // written.
        if (!configurationProcessor.Process(propertyDescriptor, oldValue,
                                              ref currentValue, selectedKeys, selectedEntity.DevType,
                                              gridEditorTag))
        {
            propertyBuilder.FillPropertiesWithData(selectedEntity.KeyField, selectedKeys);
            return;
        }

        // Editor-typed properties are written only by the builder's EditWriteSQL. Without that
        // statement the grid is just reloaded.
        if (propertyDescriptor.pSpec.EditorTypeName != null)
        {
            if (propertyDescriptor.pSpec.ExtEditorData.EditWriteSQL != null)
            {
                propertyBuilder.WritePropertyDataToDB(propertyDescriptor.pSpec,
                                           selectedEntity.KeyField, selectedKeys);
            }
            else
            {
                propertyBuilder.FillPropertiesWithData(selectedEntity.KeyField, selectedKeys);
            }
        }
        else if (propertyDescriptor.pSpec.Protected == ProtectedLevel.DESPassword)
        {
            // Null, DBNull and empty values are stored as DBNull. Anything else is encrypted with
            // IUdPocketCipher and written to the binary field.
            value = ConvertPropertyValue(propertyDescriptor, currentValue);
            object obj;
            if (value == null ||
                value == DBNull.Value ||
                string.IsNullOrEmpty(value.ToString()))
            {
                obj = DBNull.Value;
            }
            else
            {
                obj =
                    context.Resolve<IUdPocketCipher>()
                           .EncryptData(value.ToString());
            }

            var encryptedValue = obj;
            DbCommandExtensions.UpdateBinaryField(GetCommand(),
                                                  selectedEntity.TableName, selectedEntity.KeyField,
                                                  selectedKeys,
                                                  propertyDescriptor.GetPropId,
                                                  encryptedValue);
        }
        else
        {
            value = ConvertPropertyValue(propertyDescriptor, currentValue);
            DbCommandExtensions.UpdateField(
                                            GetCommand(),
                                            selectedEntity.TableName,
                                            selectedEntity.KeyField,
                                            selectedKeys,
                                            propertyDescriptor.GetPropId,
                                            value ?? DBNull.Value);
        }

        ArrayList indexValues = null;
        var list = new List<int>();
        // Entities without an index field call HandleRowChanged(1) for each key. Otherwise each
        // key's index is read back, and HandleRowChanged is skipped for one specific property
        // name.
        foreach (long key in selectedKeys)
        {
            var keyId = (int)key;
            if (selectedEntity.IndexField == null)
            {
                HandleRowChanged(1);
            }
            else
            {
                var sql = string.Format(StringTable.GetString2(908905659),
                                        selectedEntity.IndexField, selectedEntity.TableName, selectedEntity.KeyField, keyId);
                indexValues =
                    DBMgr.GetSingleValuesArray(GetCommand(), sql);
                if (indexValues.Count > 0)
                {
                    list.Add(Convert.ToInt32(indexValues[0]));
                    if (!propertyDescriptor.GetPropId.Equals(StringTable.GetString2(908906256), StringComparison.CurrentCultureIgnoreCase))
                    {
                        HandleRowChanged(Convert.ToInt32(indexValues[0]));
                    }
                }
            }
        }

        // The host receives the changed item indexes through the Tag of the changed grid item.
        e.ChangedItem.Tag = list;
        if (selectedEntity.ExtraGridData == null)
        {
            OnRemoveExtraEditor?.Invoke();
        }
        else
        {
            // Lazy values convert the codes only if a matching extra grid entry is reached.
            var oldCode = new Lazy<int>(() => Convert.ToInt32(oldValue, CultureInfo.InvariantCulture));
            var newCode = new Lazy<int>(() => Convert.ToInt32(currentValue, CultureInfo.InvariantCulture));
            foreach (var gridData in selectedEntity.ExtraGridData
                                                   .Where(data => propertyDescriptor.GetPropId.Equals(data.FieldName,
                                                                                                      StringComparison.InvariantCultureIgnoreCase)))
            {
                // An unchanged code skips the entry, so its extra editor stays as it is.
                if (oldCode.Value == newCode.Value)
                {
                    continue;
                }

                // When the old code maps to extra data with a table, that table's rows for the
                // selected items are deleted. For a LoopDevice leaving code 8 or 10 on one
                // specific field, the processor is told about each selected key and the registered
                // devices are refreshed first.
                if (gridData.FindDeviceDataByParam(oldCode.Value, out AdditionalDeviceData additionalDeviceData))
                {
                    var tableName = additionalDeviceData.TableName;
                    if (!string.IsNullOrEmpty(tableName))
                    {
                        if ((oldCode.Value == 8 || oldCode.Value == 10) &&
                            Enum.TryParse(selectedEntity.DevType, out ZENBEZADevices deviceType) &&
                            deviceType == ZENBEZADevices.LoopDevice &&
                            propertyDescriptor.GetPropId.Equals(
                                                                 StringTable.GetString2(908906447),
                                                                 StringComparison
                                                                    .InvariantCultureIgnoreCase))
                        {
                            foreach (long key in selectedKeys)
                            {
                                configurationProcessor.Process((int)key);
                            }

                            RefreshRegisteredDevices();
                        }

                        propertyBuilder.DeleteRecord(
                                          devicesList.GetSelectedItemsFullData(),
                                          selectedEntity,
                                          tableName);
                    }

                    OnRemoveExtraEditor?.Invoke();
                }

                // The result of this lookup is not checked. A null DeviceType, or no host
                // callback, skips showing the new editor.
                gridData.FindDeviceDataByParam(newCode.Value, out additionalDeviceData);
                if (additionalDeviceData.DeviceType == null ||
                    OnExtraGridEditorNeed == null)
                {
                    continue;
                }

                var extraBuilder = new PropertyBuilder(failureLog, propertyParser,
                    typeMaker,
                    GetCommand(), panelId,
                    ZENBEZA.Config.CultureResources.GetString, typeEditor,
                    DeviceSqlHelper.DeleteDeviceEntries);
                extraBuilder.PropertyCreator(additionalDeviceData
                   .DeviceType);
                try
                {
                    OnExtraGridEditorNeed(StringTable.GetString2(908906287), extraBuilder,
                                           ZENBEZA.Config.CultureResources
                                              .GetString(StringTable.GetString2(908906301))).Tag =
                        extraBuilder;
                    // With CommitLostFLag the related record and its default values are not added,
                    // so only the editor is shown.
                    if (gridEditorTag != ConfigPropertyState.CommitLostFLag)
                    {
                        extraBuilder.AddReletedRec(selectedEntity.KeyField,
                                                       Convert.ToInt32(selectedKeys[0]));
                        extraBuilder.AddReletedRecDefaultValue(selectedEntity,
                            Convert.ToInt32(selectedKeys[0]));
                    }
                }
                catch (SqlException)
                {
                }

                // Reloads the entity, which rebuilds propertyBuilder and the list, and then
                // reselects the index found for the last selected key.
                LoadSelectedEntity();
                if (indexValues != null && indexValues.Count > 0)
                {
                    devicesList.SelectItem(Convert.ToInt32(indexValues[0]));
                }
            }
        }

        if (propertyDescriptor.GetPropId.Equals(selectedEntity.DescrField,
                                                 StringComparison
                                                    .InvariantCultureIgnoreCase))
        {
            // Updates the list item names to the new text when the edited field is the entity's
            // description field.
            devicesList.UpdateDeviceName(selectedKeys, currentValue.ToString());
        }

        // The processor receives the spec, the old value and the key values of the current
        // property bag.
        configurationProcessor.Process(propertyDescriptor.pSpec, oldValue,
                                         propertyBuilder.GetPropertyBag()
                                            .AdditionlData.keyValuesList);
        ApplyPropertyModifiers(propertyBuilder, propertyDescriptor.pSpec, selectedEntity.KeyField, selectedEntity.DevType,
             oldValue, panelId, value);
        RefreshReportEditor();
    }

    /// <summary>
    /// Writes an int straight to the field for all selected keys without asking the processor for
    /// approval. It then maps keys to indexes, removes extra editors, updates names for the
    /// description field and applies modifiers, like a grid edit.
    /// </summary>
    private void SetPropertyValue(string propertyName, int value, int oldValue, PropertySpec spec)
    {
        DbCommandExtensions.UpdateField(GetCommand(), selectedEntity.TableName,
                                        selectedEntity.KeyField, selectedKeys, propertyName,
                                        value);
        ArrayList locationList = null;
        var integerList = new List<int>();
        foreach (long key in selectedKeys)
        {
            var locationId = (int)key;
            if (selectedEntity.IndexField == null)
            {
                HandleRowChanged(1);
            }
            else
            {
                var sql = string.Format(StringTable.GetString2(908905659),
                                        selectedEntity.IndexField, selectedEntity.TableName, selectedEntity.KeyField, locationId);
                locationList = DBMgr.GetSingleValuesArray(GetCommand(), sql);
                if (locationList.Count <= 0)
                    continue;
                integerList.Add(Convert.ToInt32(locationList[0]));
                if (!propertyName.Equals(StringTable.GetString2(908906256), StringComparison.CurrentCultureIgnoreCase))
                {
                    HandleRowChanged(Convert.ToInt32(locationList[0]));
                }
            }
        }

        OnRemoveExtraEditor?.Invoke();
        if (propertyName.Equals(selectedEntity.DescrField, StringComparison.InvariantCultureIgnoreCase))
        {
            devicesList.UpdateDeviceName(selectedKeys, value.ToString());
        }

        configurationProcessor.Process(spec, oldValue, propertyBuilder.GetPropertyBag()
                                                     .AdditionlData
                                                     .keyValuesList);
        ApplyPropertyModifiers(propertyBuilder, spec, selectedEntity.KeyField, selectedEntity.DevType, oldValue, panelId,
             value);
        RefreshReportEditor();
    }

    /// <summary>
    /// The order matters. Gray-out and type modifier defaults are written to the database first,
    /// then FillPropertiesWithData reloads the grid so it shows them, and then access limits apply,
    /// blocking record editing when more than one key is selected.
    /// </summary>
    private void ApplyPropertyModifiers(PropertyBuilder builder, PropertySpec spec, string keyField, string devType, object oldValue, int panel,
        object newValue)
    {
        ApplyGrayOut(spec, oldValue, builder, keyField, newValue);
        ApplyTypeModifiers(spec, builder, keyField);
        builder.FillPropertiesWithData(keyField, selectedKeys);
        var blockRecordEdit = selectedKeys.Count > 1;
        builder.ApplyAccessLimits(devType, panel, blockRecordEdit);

        RefreshPropertyEditor?.Invoke();
    }

    /// <summary>
    /// Builds a map from caption to location for one device type from the location parser. Fixed
    /// locations give one entry each with device number 0, and loop card and RDM32 locations give
    /// one entry per module through AddModuleLocations. Unlisted types return an empty map, and a
    /// listed type with a null parser list gets one console entry of 200 items starting at global
    /// number 0.
    /// </summary>
    private IDictionary<string, DeviceLocation> GetDeviceLocations(ZENBEZADevices deviceType, int panel,
        bool includeEmpty)
    {
        var locations = new Dictionary<string, DeviceLocation>();
        DeviceLocation[] list = null;
        var location = string.Empty;
        var location2 = string.Empty;
        switch (deviceType)
        {
            case ZENBEZADevices.LEDModule:
                list = locationParser.Get(StringTable.GetString2(908904653));
                location = ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908904658));
                location2 = ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908904672));
                break;
            case ZENBEZADevices.NACSystem:
                list = locationParser.Get(StringTable.GetString2(908904701));
                location = ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908904576));
                location2 = ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908904606));
                break;
            case ZENBEZADevices.ModemModule:
                list = locationParser.Get(StringTable.GetString2(908904619));
                location = ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908904658));
                location2 = ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908904672));
                break;
            case ZENBEZADevices.JunctionBox:
                list = locationParser.Get(StringTable.GetString2(908904638));
                break;
            case ZENBEZADevices.PointDevice:
                list = locationParser.Get(StringTable.GetString2(908904513));
                break;
            case ZENBEZADevices.DIALCard:
                list = locationParser.Get(StringTable.GetString2(908904534));
                break;
            case ZENBEZADevices.DIALModule:
                list = locationParser.Get(StringTable.GetString2(908904540));
                location = ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908904576));
                location2 = ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908904606));
                break;
            default:
                return locations;
        }

        // The WHERE text for the module queries, with the panel id formatted in.
        var text = string.Format(StringTable.GetString2(908904546), panel.ToString());
        if (list != null)
        {
            foreach (var deviceLocation in list)
            {
                switch (deviceLocation.Location)
                {
                    case ELocation.At1000Console:
                        // Captions are the keys, so each caption can occur only once per call;
                        // Dictionary.Add throws on a repeat.
                        locations.Add(
                                ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908904573)),
                                new DeviceLocation(ELocation.At1000Console, 0,
                                    deviceLocation.ItemsCount,
                                    deviceLocation.StartGlobalNo, 0));
                        break;
                    case ELocation.At2000_UDACT_card:
                        locations.Add(location,
                                new DeviceLocation(ELocation.At2000_UDACT_card, 0,
                                    deviceLocation.ItemsCount,
                                    deviceLocation.StartGlobalNo, 0));
                        break;
                    case ELocation.At3000_Main_Backplane:
                        locations.Add(location2,
                                new DeviceLocation(ELocation.At3000_Main_Backplane, 0,
                                    deviceLocation.ItemsCount,
                                    deviceLocation.StartGlobalNo, 0));
                        break;
                    case ELocation.At2000LoopCardCon1or2:
                        AddModuleLocations(locations, deviceLocation, SqlCommandBuilder
                                                .BuildSelectSQLCommand(
                                                                        StringTable.GetString2(908904460),
                                                                        StringTable.GetString2(908904359),
                                                                        text,
                                                                        StringTable.GetString2(908904359)),
                             ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908904465)), includeEmpty);
                        break;
                    case ELocation.At1000_RDM32:
                        AddModuleLocations(locations, deviceLocation, SqlCommandBuilder
                                                .BuildSelectSQLCommand(
                                                                        StringTable.GetString2(908904485),
                                                                        StringTable.GetString2(908904359),
                                                                        text,
                                                                        StringTable.GetString2(908904359)),
                             ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908904489)), includeEmpty);
                        break;
                }
            }
        }
        else
        {
            locations.Add(ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908904573)),
                    new DeviceLocation(ELocation.At1000Console, 0, 200, 0,
                                        0));
        }

        return locations;
    }

    /// <summary>
    /// Reads the existing module numbers with the query. For each module number from 1 to
    /// source.DeviceNo it adds an entry when that module exists or when includeEmpty is set. Global
    /// numbers move on by ItemsCount for each module; for example, start 101 with 16 items gives
    /// module 3 the start 101 + 2 * 16 = 133.
    /// </summary>
    private void AddModuleLocations(IDictionary<string, DeviceLocation> locations, DeviceLocation source,
        string query, string captionFormat, bool includeEmpty)
    {
        List<object[]> rows;
        using (var cmd = GetConnection().CreateCommand())
        {
            rows = DBMgr.GetArray(cmd, query);
        }

        for (var deviceNo = 1; deviceNo <= source.DeviceNo; deviceNo++)
        {
            var found = false;
            // Stays empty, so the caption's second placeholder is always blank.
            var suffix = string.Empty;
            foreach (var row in rows)
            {
                var recordNo = Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
                if (deviceNo == recordNo)
                {
                    found = true;
                    break;
                }
            }

            // The non-short-circuit | gives the same result as || for these two bools.
            if (found | includeEmpty)
            {
                var moduleStart = (deviceNo - 1) * source.ItemsCount + source.StartGlobalNo;
                // A second range is kept only when SecondGlobalNo lies above StartGlobalNo. It
                // moves on by the same ItemsCount step, and otherwise it is 0.
                var moduleSecondStart = source.SecondGlobalNo > source.StartGlobalNo
                               ? (deviceNo - 1) * source.ItemsCount + source.SecondGlobalNo
                               : 0;
                var deviceLocation = new DeviceLocation(source.Location, deviceNo,
                                                         source.ItemsCount, moduleStart, moduleSecondStart);
                var value = string.Format(captionFormat, deviceNo, suffix);
                locations.Add(value, deviceLocation);
            }
        }
    }

    /// <summary>
    /// When the spec has type modifier data, it takes the current selector value: the first item's
    /// index for editor-typed specs, or the int or enum value otherwise. It then sets type and mask
    /// overrides on the builder and writes each modifier's default, or DBNull, to the selected
    /// keys. It returns whether modifier data was applied.
    /// </summary>
    private bool ApplyTypeModifiers(PropertySpec spec, PropertyBuilder builder, string keyField)
    {
        if (!spec.HasAnyTypeModifierData)
        {
            return false;
        }

        int modifierIndex;
        if (spec.EditorTypeName != null)
        {
            var obj = spec.Value as DeviceDataCollection;
            if (obj == null)
            {
                return false;
            }

            if (obj.Count <= 0)
            {
                return false;
            }

            modifierIndex = obj[0].Index;
        }
        else if (spec.Value is int || spec.Value is Enum)
        {
            modifierIndex = Convert.ToInt32(spec.Value, CultureInfo.InvariantCulture);
        }
        else
        {
            return false;
        }

        var typeModifierData = spec.GetTypeModifierData(modifierIndex);
        if (typeModifierData == null)
        {
            return false;
        }

        object key = string.Empty;
        foreach (var tuple in typeModifierData)
        {
            if (tuple.TypeName.Length > 0)
            {
                builder.SetProperty(PropertyType.Type, tuple.Name, tuple.TypeName);
            }

            if (tuple.Mask != null && tuple.Mask.Length > 0)
            {
                builder.SetProperty(PropertyType.Mask, tuple.Name, tuple.Mask);
            }

            if (tuple.DefValue != null)
            {
                key = tuple.DefValue;
            }
            else
            {
                key = DBNull.Value;
            }

            // Writes to the builder's main table for every selected key, once for each modifier
            // entry.
            DbCommandExtensions.UpdateField(GetCommand(),
                                            builder.GerPropertyMainTable(),
                                            keyField, selectedKeys, tuple.Name, key);
        }

        return true;
    }

    /// <summary>
    /// For specs with gray-out data, looks up the entries for the current selector value and writes
    /// each non-empty default to the selected keys. The selector is the first item's index for
    /// editor-typed specs, otherwise newValue, and it stays null when newValue is null.
    /// </summary>
    private void ApplyGrayOut(PropertySpec spec, object oldValue, PropertyBuilder builder, string keyField, object newValue)
    {
        if (!spec.HasAnyGrayOutData)
        {
            return;
        }

        int? integer = null;
        if (spec.EditorTypeName != null)
        {
            var obj = spec.Value as DeviceDataCollection;
            if (obj == null)
            {
                return;
            }

            if (obj.Count > 0)
            {
                integer = obj[0].Index;
            }
            else
            {
                return;
            }
        }
        else if (newValue != null)
        {
            integer = Convert.ToInt32(newValue, CultureInfo.InvariantCulture);
        }

        var grayOutData = spec.GetGrayOutData(integer);
        if (grayOutData != null)
        {
            foreach (var nameDefValue in grayOutData)
            {
                if (nameDefValue.DefValue != null)
                {
                    if (nameDefValue.DefValue.ToString().Length > 0)
                    {
                        DbCommandExtensions.UpdateField(
                                                        GetCommand(),
                                                        builder.GerPropertyMainTable(),
                                                        keyField, selectedKeys,
                                                        nameDefValue.Name,
                                                        nameDefValue.DefValue);
                    }

                    builder.GetPropertyValue(nameDefValue.Name, SpecType.Value, out oldValue);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds everything for the entity the host selected: a new PropertyBuilder, the device list
    /// and its tool strip items, read-only handling, query item state, captions and grid contents,
    /// then the initial selection and extra editors, and finally the orphan cleanup.
    /// </summary>
    private void LoadSelectedEntity()
    {
        ClearQueryItems();

        propertyBuilder = new PropertyBuilder(failureLog, propertyParser, typeMaker, GetCommand(),
                                   panelId, ZENBEZA.Config.CultureResources.GetString, typeEditor, DeviceSqlHelper.DeleteDeviceEntries);

        // Copied here, so later changes to GetSelectedEntityData do not take effect until the next
        // load.
        selectedEntity = GetSelectedEntityData;
        ToolStripItem[] menuItems = null;
        var items = devicesList.Init(selectedEntity, GetCommand(), panelId, propertyBuilder, customReportsManager,
                              out menuItems, false);
        if (AddToolStripItems != null)
        {
            AddToolStripItems(null);
        }

        if (menuItems != null && AddToolStripItems != null)
        {
            AddToolStripItems(menuItems);
        }

        // A node without DevType clears the grid and caption and returns before the selection,
        // extra editors and cleanup.
        if (selectedEntity.DevType == null)
        {
            PropertyDataSet?.Invoke(null, false);
            OnSelectedDeviceChangeCaption?.Invoke(string.Empty);
            return;
        }

        propertyBuilder.PropertyCreator(selectedEntity.DevType);

        // Read-only handling runs before CollectQueryItems, so items disabled here are still
        // collected and UpdateQueryItemsState may enable them again.
        if (!CanEditSelectedEntity())
        {
            MakeReadOnly(propertyBuilder.GetPropertyBag());
            DisableEditItems(menuItems);
            DisableEditItems(devicesList.GetContextMenuItems());
        }

        CollectQueryItems(new IEnumerable<ToolStripItem>[] { menuItems, devicesList.GetContextMenuItems() });
        // Must follow CollectQueryItems, because RefreshRegisteredDevices does nothing while
        // queryItems is empty.
        RefreshRegisteredDevices();

        if (deviceListBox.Items.Count > 0)
        {
            if (deviceListBox.SelectedIndices.Count == 1)
            {
                OnSelectedDeviceChangeCaption?.Invoke(deviceListBox.SelectedItem
                   .ToString());
            }
            else
            {
                OnSelectedDeviceChangeCaption?.Invoke(StringTable.GetString2(908904509));
            }
        }
        else
        {
            OnSelectedDeviceChangeCaption?.Invoke(string.Empty);
        }

        selectedEntity.PanelId = panelId;

        PropertyDataSet?.Invoke(propertyBuilder.GetPropertyBag(), false);
        propertyBuilder.ApplyAccessLimits(selectedEntity.DevType,
                                          panelId,
                                          false);
        propertyBuilder.ApplyTypesModifiers();
        // Remembered indexes for this type that still exist are reselected. For example,
        // remembered {2, 5} against current {1, 2, 3} reselects only 2. When none survive, or the
        // type has no memory, the first item is selected.
        if (items > 0)
        {
            var list = new List<int>();
            if (selectedIndexesByType.ContainsKey(selectedEntity.DevType))
            {
                foreach (int previousIndex in selectedIndexesByType[selectedEntity.DevType])
                {
                    foreach (int index in devicesList.GetIndexesList())
                    {
                        if (previousIndex == index)
                        {
                            list.Add(previousIndex);
                        }
                    }
                }

                if (list.Count > 0)
                {
                    devicesList.SelectItems(list);
                }
                else
                {
                    devicesList.SelectItem(0);
                }
            }
            else
            {
                devicesList.SelectItem(0);
            }
        }
        else if (selectedEntity.IndexField == null)
        {
            selectedKeys.Clear();
            selectedKeys.Add(panelId);
            propertyBuilder.FillPropertiesWithData(selectedEntity.KeyField, selectedKeys);
            propertyBuilder.ApplyAccessLimits(selectedEntity.DevType,
                                              panelId,
                                              false);
            propertyBuilder.ApplyTypesModifiers();
        }
        else
        {
            PropertyDataSet?.Invoke(null, false);
        }

        OnRemoveExtraEditor?.Invoke();
        ShowExtraEditors();
        // Runs on every entity load, after the selection and extra editors have been set up.
        CleanupOrphanRecords();
    }

    /// <summary>
    /// Two passes, each with its own command. A select returns ids for the panel. For each id, a
    /// statement runs with the panel and id bound, and then DeleteDeviceRow runs for a LoopDevice
    /// with that id. Both passes pass LoopDevice.
    /// </summary>
    private void CleanupOrphanRecords()
    {
        using (var cmd = GetConnection().CreateCommand())
        {
            cmd.CommandText = StringTable.GetString2(908904899);
            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = panelId;
            // DBMgr.GetArray runs the command's own text with the panel parameter still bound.
            // Each id must be stored as an int, because of the casts below.
            var array = DBMgr.GetArray(cmd, cmd.CommandText);
            if (array != null && array.Count > 0)
            {
                for (var i = 0; i < array.Count; i++)
                {
                    // Parameters are cleared before each statement, because the command is reused
                    // and AddParameter appends.
                    cmd.Parameters.Clear();
                    cmd.CommandText = StringTable.GetString2(908904776);
                    cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = panelId;
                    cmd.AddParameter(StringTable.GetString2(908905192), DbType.Int32).Value =
                        (int) array[i][0];
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                    DeviceSqlHelper.DeleteDeviceRow(panelId, ZENBEZADevices.LoopDevice,
                            (int) array[i][0], cmd);
                }
            }
        }

        using (var cmd = GetConnection().CreateCommand())
        {
            cmd.Parameters.Clear();
            cmd.CommandText = StringTable.GetString2(908905213);
            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = panelId;
            var array2 = DBMgr.GetArray(cmd, cmd.CommandText);
            if (array2 != null && array2.Count > 0)
            {
                for (var j = 0; j < array2.Count; j++)
                {
                    cmd.Parameters.Clear();
                    cmd.CommandText = StringTable.GetString2(908904985);
                    cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = panelId;
                    cmd.AddParameter(StringTable.GetString2(908905192), DbType.Int32).Value =
                        (int) array2[j][0];
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                    DeviceSqlHelper.DeleteDeviceRow(panelId, ZENBEZADevices.LoopDevice,
                            (int) array2[j][0], cmd);
                }
            }
        }
    }

    /// <summary>
    /// Decides tree node visibility from the permission flags. Three named node types need admin or
    /// report viewing, one also lets data miners in, two need report viewing, and device type names
    /// follow the switch below. Names that are not device types, and any exception, fall back to
    /// canViewReports.
    /// </summary>
    private bool IsNodeVisible(string nodeType)
    {
        ZENBEZADevices zenbezaDevices2;
        try
        {
            if (nodeType == StringTable.GetString2(908905305) || nodeType == StringTable.GetString2(908905327) ||
                nodeType == StringTable.GetString2(908905333))
            {
                return isApplicationAdmin || canViewReports;
            }

            if (nodeType == StringTable.GetString2(908905236))
            {
                return isApplicationAdmin || canViewReports || isDataMiner;
            }

            if (nodeType == StringTable.GetString2(908905242) || nodeType == StringTable.GetString2(908905249))
            {
                return canViewReports;
            }

            // Parses case-insensitively. The switch after the try block relies on this parse
            // having succeeded.
            if (!Enum.TryParse(nodeType, true, out zenbezaDevices2))
            {
                return canViewReports;
            }
        }
        catch (Exception ex)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringTable.GetString2(908905271), nodeType, ex));
            }

            return canViewReports;
        }

        switch (zenbezaDevices2)
        {
            case ZENBEZADevices.CDC4Device:
            case ZENBEZADevices.ApertureArray:
            case ZENBEZADevices.CircuitPath:
            case ZENBEZADevices.CircuitElement:
            case ZENBEZADevices.ApplicationPoint:
            case ZENBEZADevices.QuickButtonDevice:
            case ZENBEZADevices.DGP:
                return isApplicationAdmin || canViewReports;
            case ZENBEZADevices.VisualReport:
            case ZENBEZADevices.AnalyticsReport:
            case ZENBEZADevices.DataMiner:
                return isDataMiner || canViewReports;
            default:
                return canViewReports;
        }
    }

    /// <summary>
    /// True when the SYTELOR device type is selected and one of the selected keys equals the reserved
    /// item id read at load time.
    /// </summary>
    private bool IsReservedItemSelected()
    {
        if (StringComparer.OrdinalIgnoreCase.Equals(ZENBEZADevices.CDC4Device.ToString(), selectedEntity?.DevType) && selectedKeys != null)
        {
            foreach (long key in selectedKeys)
            {
                if ((int) key == reservedItemId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Convert.ToInt32 turns a null scalar into 0, so with no row the reserved id is 0. A DBNull
    /// result throws InvalidCastException.
    /// </summary>
    private int GetReservedItemId()
    {
        using (var cmd = GetConnection().CreateCommand())
        {
            cmd.CommandText = StringTable.GetString2(908915848);
            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = panelId;
            return Convert.ToInt32(cmd.ExecuteScalar());
        }
    }

    /// <summary>
    /// Edit rights per device type. SYTELOR devices are admin only. The visual report check reads as
    /// (configurator and admin) or data miner, because &amp;&amp; binds tighter than ||. Names that
    /// are not device types require report viewing.
    /// </summary>
    private bool CanEditSelectedEntity()
    {
        var Text = selectedEntity.DevType;
        // The same named node type that IsNodeVisible opens to admins and report viewers is also
        // editable by them.
        if (selectedEntity.DevType == StringTable.GetString2(908905333))
        {
            return isApplicationAdmin || canViewReports;
        }

        ZENBEZADevices zenbezaDevices2;
        if (Enum.TryParse(Text, true, out zenbezaDevices2))
        {
            switch (zenbezaDevices2)
            {
                case ZENBEZADevices.CDC4Device:
                    return isApplicationAdmin;
                case ZENBEZADevices.ApertureArray:
                case ZENBEZADevices.CircuitPath:
                case ZENBEZADevices.CircuitElement:
                case ZENBEZADevices.ApplicationPoint:
                case ZENBEZADevices.QuickButtonDevice:
                case ZENBEZADevices.DGP:
                    return isConfigurator || isApplicationAdmin;
                case ZENBEZADevices.VisualReport:
                    return isConfigurator && isApplicationAdmin || isDataMiner;
                case ZENBEZADevices.AnalyticsReport:
                case ZENBEZADevices.DataMiner:
                    return isConfigurator || isDataMiner;
                default:
                    return isConfigurator;
            }
        }
        else
        {
            return canViewReports;
        }
    }

    /// <summary>
    /// Sets both read-only flags on every spec and recurses into nested bags, so sub-properties are
    /// locked as well.
    /// </summary>
    private static void MakeReadOnly(PropBag bag)
    {
        foreach (var propertySpec in bag.PropertySpecList)
        {
            propertySpec.PermanentReadOnly = true;
            propertySpec.ReadOnly = true;
            if (propertySpec.SubProperty != null)
            {
                MakeReadOnly(propertySpec.SubProperty);
            }
        }
    }

    /// <summary>
    /// A null array is ignored. Items that pass the cached DelegateCache filter are disabled.
    /// </summary>
    private static void DisableEditItems(ToolStripItem[] items)
    {
        if (items != null)
        {
            foreach (var item in items.Where(DelegateCache.disableItemFilter ??
                                             (DelegateCache.disableItemFilter = DelegateCache.Instance.Evaluate)))
            {
                item.Enabled = false;
            }
        }
    }

    /// <summary>
    /// Runs at the start of each entity load, so items and registrations from the previous entity
    /// are dropped.
    /// </summary>
    private void ClearQueryItems()
    {
        queryItems.Clear();
        registeredItems.Clear();
    }

    /// <summary>
    /// From each group that passes the cached group filter, adds the items that the cached item
    /// filter accepts.
    /// </summary>
    private void CollectQueryItems(IEnumerable<ToolStripItem>[] items)
    {
        queryItems.Clear();
        foreach (var toolStripItems in items.Where(DelegateCache.itemGroupFilter ??
                                                   (DelegateCache.itemGroupFilter = DelegateCache.Instance.Evaluate)))
        {
            queryItems.AddRange(toolStripItems.Where(DelegateCache.itemFilter ??
                                                     (DelegateCache.itemFilter = DelegateCache.Instance.EvaluateItem)));
        }
    }

    /// <summary>
    /// Recomputes registeredItems for loop or point devices when there are query items to drive.
    /// Other types, or no query items, leave it empty.
    /// </summary>
    private void RefreshRegisteredDevices()
    {
        registeredItems.Clear();
        if (!ArrayHelper.HasItems(queryItems)) return;

        if (!Enum.TryParse(selectedEntity.DevType, true, out ZENBEZADevices deviceType))
            return;

        HashSet<int> hashSet = null;
        switch (deviceType)
        {
            case ZENBEZADevices.LoopDevice:
                hashSet = FindRegisteredLoopDevices();
                break;
            case ZENBEZADevices.PointDevice:
                hashSet = FindRegisteredPointDevices();
                break;
            default:
                return;
        }

        if (hashSet != null)
        {
            registeredItems.UnionWith(hashSet);
        }
    }

    /// <summary>
    /// The Lazy value is computed once, and only if there is at least one item. Selecting only
    /// index 4 enables every item when 4 is registered, and selecting two items disables them all.
    /// </summary>
    private void UpdateQueryItemsState(ICollection<int> indexes)
    {
        var enabled = new Lazy<bool>(() =>
        {
            return indexes.Count == 1 && registeredItems.Contains(indexes.First());
        });
        foreach (var toolStripItem in queryItems)
        {
            toolStripItem.Enabled = enabled.Value;
        }
    }

    /// <summary>
    /// For each extra grid field of the selected entity, reads its code from the property bag, or
    /// by running the field name as SQL for the first selected index. It then finds the matching
    /// extra device data and shows an extra grid, read-only for non-configurators. A missing or
    /// empty code ends the whole loop with return instead of moving to the next entry.
    /// </summary>
    private void ShowExtraEditors()
    {
        if (selectedEntity.ExtraGridData != null)
        {
            if (OnRemoveExtraEditor != null)
            {
                OnRemoveExtraEditor();
            }

            foreach (var data in selectedEntity.ExtraGridData)
            {
                propertyBuilder.GetPropertyValue(data.FieldName,
                                      SpecType.Value, out object value);
                if (value == null)
                {
                    // With no value in the bag, the field name serves as a query only if it
                    // contains a fixed marker and items are selected; otherwise the method
                    // returns.
                    if (!(data.FieldName.ToLower().Contains(StringTable.GetString2(908915823)) &&
                          devicesList.GetSelectedItemsIndexes().Count > 0))
                        return;

                    using (var cmd = GetConnection().CreateCommand())
                    {
                        cmd.CommandText = data.FieldName;
                        // Parameter names are a fixed prefix followed by the entity's index and
                        // panel field names.
                        cmd.AddParameter(StringTable.GetString2(908915826) + selectedEntity.IndexField, DbType.Int32)
                            .Value = devicesList.GetSelectedItemsIndexes()
                                        .First();
                        cmd.AddParameter(StringTable.GetString2(908915826) + selectedEntity.PanelField, DbType.Int32)
                           .Value = selectedEntity.PanelId;
                        value = cmd.ExecuteScalar();
                    }
                }

                if (value == null || value.ToString().Length == 0)
                    return;

                // The code is converted to Int16, so a value outside that range throws
                // OverflowException here.
                if (!data.FindDeviceDataByParam(
                                                 Convert.ToInt16(value,
                                                                  CultureInfo
                                                                     .InvariantCulture),
                                                 out AdditionalDeviceData param))
                    continue;

                if (OnExtraGridEditorNeed == null)
                    continue;

                // Wraps the host callback so that every extra editor opened through it, including
                // those the processor adds, is read-only for non-configurators.
                AddPropertyEditorDelegate func = (name, editorBuilder, caption) =>
                {
                    if (!isConfigurator)
                    {
                        MakeReadOnly(editorBuilder.GetPropertyBag());
                    }

                    return OnExtraGridEditorNeed(name, editorBuilder, caption);
                };

                if (!string.IsNullOrEmpty(param.TableName))
                {
                    // For one specific table name, a formatted query on the first selected key
                    // must return rows; otherwise the method returns without an editor.
                    if (param.TableName == StringTable.GetString2(908915834))
                    {
                        var sql = string.Format(StringTable.GetString2(908915724) + selectedKeys[0]);
                        var array =
                            DBMgr.GetArray(GetCommand(), sql);
                        if (array.Count == 0) return;
                    }

                    var extraBuilder = new PropertyBuilder(failureLog, propertyParser, typeMaker,
                        GetCommand(),
                        panelId,
                        ZENBEZA.Config.CultureResources
                           .GetString,
                        typeEditor,
                        DeviceSqlHelper.DeleteDeviceEntries);
                    extraBuilder.PropertyCreator(param.DeviceType);
                    func(StringTable.GetString2(908906287),
                          extraBuilder,
                          ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908906301)))
                       .Tag = extraBuilder;
                    extraBuilder.FillPropertiesWithData(selectedEntity.KeyField, selectedKeys);
                    extraBuilder.ApplyAccessLimits(param.DeviceType, panelId, false);
                    extraBuilder.ApplyTypesModifiers();
                }

                try
                {
                    // The processor may add its own editors through func. A NullReferenceException
                    // from it is swallowed.
                    configurationProcessor.Process(param.DeviceType, func,
                                                     (int)selectedKeys[0]);
                }
                catch (NullReferenceException)
                {
                }
            }
        }
    }

    /// <summary>
    /// Clears the grid, the caption and any extra editors together.
    /// </summary>
    private void ClearPropertyEditor()
    {
        PropertyDataSet?.Invoke(null, false);
        OnSelectedDeviceChangeCaption?.Invoke(string.Empty);
        OnRemoveExtraEditor?.Invoke();
    }

    /// <summary>
    /// Stores the new selection, remembers its indexes per device type and updates the property
    /// grid. Non-bulk types clear the grid for more than one key, and SYTELOR devices clear it above
    /// 300 keys.
    /// </summary>
    private void OnSelectedItemsChanged(ICollection<long> keys)
    {
        selectedKeys.Clear();
        selectedKeys.AddRange(keys);
        // The remembered list for this type is replaced rather than appended to, so it holds only
        // the latest selection.
        if (selectedIndexesByType.ContainsKey(selectedEntity.DevType))
        {
            selectedIndexesByType[selectedEntity.DevType] = new List<int>();
        }
        else
        {
            selectedIndexesByType.Add(selectedEntity.DevType, new List<int>());
        }

        var selectedItemsIndexes = devicesList.GetSelectedItemsIndexes();
        // Enables or disables the query items before the grid is filled.
        UpdateQueryItemsState(selectedItemsIndexes);
        foreach (var item in selectedItemsIndexes)
        {
            selectedIndexesByType[selectedEntity.DevType].Add(item);
        }

        if (!selectedEntity.BulkEditPossible)
        {
            if (keys.Count > 1)
            {
                ClearPropertyEditor();
                return;
            }
        }
        else if (selectedEntity.DevType == ZENBEZADevices.CDC4Device.ToString() && keys.Count > maxBulkEditCount)
        {
            ClearPropertyEditor();
            return;
        }

        // Reads the stored values of every selected key into the builder's bag before the host
        // gets it.
        propertyBuilder.FillPropertiesWithData(selectedEntity.KeyField, selectedKeys);
        var propertyBag = propertyBuilder.GetPropertyBag();
        PropertyDataSet?.Invoke(propertyBag, false);
        // More than one selected key blocks record editing in the access limits.
        var blockRecordEdit = keys.Count > 1;
        propertyBuilder.ApplyAccessLimits(selectedEntity.DevType, panelId, blockRecordEdit);
        // The reserved SYTELOR item stays read-only for everyone except configurators.
        if (IsReservedItemSelected() && !isConfigurator)
        {
            propertyBuilder.SetAllReadOnly();
        }

        // Runs after the read-only step and before the host redraws the grid.
        propertyBuilder.ApplyTypesModifiers();
        RefreshPropertyEditor?.Invoke();
        // Extra editors are rebuilt on every selection change that reaches this point.
        ShowExtraEditors();
        if (deviceListBox.Items.Count > 0)
        {
            if (deviceListBox.SelectedIndices.Count == 1)
            {
                OnSelectedDeviceChangeCaption?.Invoke(deviceListBox.SelectedItem.ToString());
                return;
            }

            OnSelectedDeviceChangeCaption?.Invoke(StringTable.GetString2(908904509));
            return;
        }

        OnSelectedDeviceChangeCaption?.Invoke(string.Empty);
    }

    private string VerifyConfigurationCore()
    {
        return configurationProcessor.VerifyConfiguration();
    }

    /// <summary>
    /// Handles edits in an extra grid. The grid's Tag is either a PropertyBuilder or an object
    /// array whose slots 1 to 5 hold a table name, a builder, a key field, a key value and an
    /// optional Action&lt;IDbCommand&gt;. It writes the value to the matching extra table,
    /// refreshes that grid, swaps DGP editors for one property type, maps selected keys to indexes
    /// and then runs the array's action.
    /// </summary>
    private void OnExtraDetailsValueChanged(object sender, PropertyValueChangedEventArgs e)
    {
        var propertyDescriptor =
            (e.ChangedItem.PropertyDescriptor as PropertySpecDescriptor);
        var value = e.OldValue;
        // The new value is read from the descriptor with a null component.
        var value2 = propertyDescriptor.GetValue(null);
        var propertyGrid = sender as PropertyGrid;
        // A grid without a Tag is ignored completely.
        if (propertyGrid.Tag == null)
        {
            return;
        }

        var builder = propertyGrid.Tag as PropertyBuilder;
        object[] array = null;
        Action<IDbCommand> action = null;
        if (builder == null)
        {
            array = propertyGrid.Tag as object[];
            builder = (array[2] as PropertyBuilder);
            action = (array[5] as Action<IDbCommand>);
        }

        var devType = builder.DevType;
        if (selectedEntity.ExtraGridData != null)
        {
            foreach (var data in selectedEntity.ExtraGridData)
            {
                // The first extra grid entry whose data matches the builder's DevType and has a
                // table does the write, refreshes the grid and ends the loop.
                if (data.FindDeviceDataByDevType(devType, out AdditionalDeviceData param) && param.TableName != null)
                {
                    if (string.IsNullOrEmpty(propertyDescriptor.pSpec.EditorTypeName))
                    {
                        value2 = ConvertPropertyValue(propertyDescriptor, value2);
                        DbCommandExtensions.UpdateField(GetCommand(),
                                                        param.TableName,
                                                        selectedEntity.KeyField,
                                                        selectedKeys,
                                                        propertyDescriptor.pSpec.Id,
                                                        value2 ??
                                                        DBNull.Value);
                    }

                    if (propertyDescriptor.pSpec.EditorTypeName != null)
                    {
                        var extEditorData =
                            propertyDescriptor.pSpec.ExtEditorData;
                        if (extEditorData.EditWriteSQL != null)
                        {
                            builder.WritePropertyDataToDB(
                                                          propertyDescriptor.pSpec,
                                                          selectedEntity.KeyField, selectedKeys);
                        }
                        else
                        {
                            builder.FillPropertiesWithData(selectedEntity.KeyField,
                                selectedKeys);
                        }
                    }

                    if (OnExtraGridEditorNeed == null) break;

                    var propertyBuilder2 = new PropertyBuilder(failureLog, propertyParser, typeMaker,
                        GetCommand(),
                        panelId,
                        ZENBEZA.Config.CultureResources
                           .GetString,
                        typeEditor,
                        DeviceSqlHelper.DeleteDeviceEntries);
                    propertyBuilder2.PropertyCreator(param.DeviceType);
                    // Gray-out defaults are applied through a fresh builder for the extra device
                    // type, and the grid then shows that builder's bag.
                    ApplyGrayOut(propertyDescriptor.pSpec, value, propertyBuilder2, selectedEntity.KeyField,
                         value2);
                    propertyBuilder2.FillPropertiesWithData(selectedEntity.KeyField, selectedKeys);
                    propertyBuilder2.ApplyAccessLimits(param.DeviceType, panelId, false);
                    propertyBuilder2.ApplyTypesModifiers();
                    propertyGrid.SelectedObject = propertyBuilder2.GetPropertyBag();
                    propertyGrid.Invalidate();
                    propertyGrid.Refresh();
                    break;
                }

                // Fallback path: the value is written to the table and key carried in the Tag
                // array. When the Tag was a builder there is no array, so the next entry is tried.
                if (array == null)
                    continue;
                var keys = new List<long> { Convert.ToInt64(array[4]) };
                if (string.IsNullOrEmpty(propertyDescriptor.pSpec.EditorTypeName))
                {
                    DbCommandExtensions.UpdateField(GetCommand(),
                                                    array[1] as string,
                                                    array[3] as string,
                                                    keys,
                                                    propertyDescriptor.pSpec.Id,
                                                    value2);
                }

                if (propertyDescriptor.pSpec.EditorTypeName != null)
                {
                    var extEditorData = propertyDescriptor.pSpec.ExtEditorData;
                    if (extEditorData.EditWriteSQL != null)
                    {
                        builder.WritePropertyDataToDB(
                                                      propertyDescriptor.pSpec,
                                                      array[3] as string, keys);
                    }
                    else
                    {
                        builder.FillPropertiesWithData(
                                                       array[3] as string, keys);
                    }
                }

                // Without the host callback the grid is not refreshed here, and the loop moves on
                // to the next entry.
                if (OnExtraGridEditorNeed == null)
                    continue;

                builder.FillPropertiesWithData(array[3] as string,
                                               keys);
                builder.ApplyAccessLimits(devType, panelId, false);
                builder.ApplyTypesModifiers();
                propertyGrid.SelectedObject = builder.GetPropertyBag();
                propertyGrid.Invalidate();
                propertyGrid.Refresh();
            }

            // For properties whose type name contains a fixed marker and whose new value is a
            // string, the first word is parsed as a member of a TypeMaker-defined enum. Value 2
            // shows the DGP-assigned editor and 3 the RAS-assigned one, the same pair
            // RefreshDgpEditor builds. Parse failures are ignored.
            if (propertyDescriptor.PropertyType.Name.Contains(StringTable.GetString2(908915769)) &&
                value2 is string)
            {
                var defType = typeMaker.GetDefType(StringTable.GetString2(908916189));
                try
                {
                    DgpPropertyGridController controller;
                    switch ((int) Enum.Parse(defType, (value2 as string).Split(' ')[0]))
                    {
                        case 2:
                            controller =
                                DgpPropertyGridFactory.Create(failureLog, DgpPageKind.ByLocation, DgpFeature.DGPAssignedDGP,
                                        (int)selectedKeys[0],
                                        GetCommand(), propertyParser, typeMaker, panelId, typeEditor);
                            OnRefreshPropertyGridEditor(StringTable.GetString2(908916203), controller.GetPropertyBuilder(),
                                ZENBEZA.Config.CultureResources.GetString(
                                    StringTable.GetString2(908916203)));
                            break;
                        case 3:
                            controller =
                                DgpPropertyGridFactory.Create(failureLog, DgpPageKind.ByLocation, DgpFeature.DGPAssignedRAS,
                                        (int)selectedKeys[0],
                                        GetCommand(), propertyParser, typeMaker, panelId, typeEditor);
                            OnRefreshPropertyGridEditor(StringTable.GetString2(908916099), controller.GetPropertyBuilder(),
                                ZENBEZA.Config.CultureResources.GetString(
                                    StringTable.GetString2(908916099)));
                            break;
                    }
                }
                catch (OverflowException)
                {
                }
                catch (ArgumentException)
                {
                }
            }
        }

        // Runs whether or not ExtraGridData exists. Unlike the main grid, HandleRowChanged runs
        // for every index found.
        var list = new List<int>();
        foreach (long key in selectedKeys)
        {
            var keyId = (int)key;
            var sql = string.Format(StringTable.GetString2(908905659),
                                    selectedEntity.IndexField, selectedEntity.TableName, selectedEntity.KeyField, keyId);
            var indexValues = DBMgr.GetSingleValuesArray(GetCommand(), sql);
            if (indexValues.Count <= 0)
                continue;
            list.Add(Convert.ToInt32(indexValues[0]));
            HandleRowChanged(Convert.ToInt32(indexValues[0]));
        }

        e.ChangedItem.Tag = list;

        // The Tag array's action runs last, on the shared command, after all writes.
        action?.Invoke(GetCommand());
        propertyGrid.Invalidate();
        propertyGrid.Refresh();
    }

    /// <summary>
    /// Designer callback. Only when the host reports the main screen shown does it switch to the
    /// type and, except for LoopElement, select the index.
    /// </summary>
    private void ShowDevice(int index, ZENBEZADevices deviceType)
    {
        if (ShowApplicationMainScreen())
        {
            SelectEntityData(deviceType.ToString());
            if (deviceType != ZENBEZADevices.LoopElement)
            {
                devicesList.SelectItem(index);
            }
        }
    }

    /// <summary>
    /// Fills the designer's list of free positions for a report device. For types other than
    /// LoopDevice, each location the filter accepts adds numbered entries for its global numbers,
    /// occupied ones are removed, and each location with free entries is offered with a default
    /// name. Loop devices offer numbers 1 to 30 minus the existing ones. With nothing free it
    /// throws IndexOutOfRangeException when entries were occupied, and NotSupportedException when
    /// no location matched.
    /// </summary>
    private void AddReportDeviceItems(int index, ZENBEZADevices deviceType, string caption, ZENBEZADevices panelKind)
    {
        var filter = new ReportDeviceFilter();
        filter.reportDeviceKind = deviceType;
        filter.reportCaption = caption;
        filter.reportPanelKind = panelKind;
        reportEditor.ClearItems();
        var tTreeDeviceData = reportNodes.FirstOrDefault(filter.Matches);
        propertyParser.GetMinMaxValue(deviceType.ToString(), tTreeDeviceData.IndexField,
                            out int _);

        GetNewItemNameDelegate nameFunction = null;
        if (deviceType != ZENBEZADevices.LoopDevice)
        {
            var dictionary = configurationProcessor.Process(
                                  tTreeDeviceData, panelId, false, deviceTreeDef, out nameFunction);
            var freeEntries = new List<string>();
            var occupiedEntries = new List<string>();
            foreach (var deviceNameRange in dictionary.Where(filter.locationFilter ??
                                                             (filter.locationFilter = filter.Matches)))
            {
                var value = deviceNameRange.Value;
                var start = freeEntries.Count;
                var globalNo = value.StartGlobalNo;
                for (var k = 1; k <= value.ItemsCount; k++)
                {
                    // Each entry is the position number, a fixed separator, the global number and
                    // a fixed suffix. int.Parse later reads the text before the first '(' as a
                    // number.
                    freeEntries.Add(k.ToString() + StringTable.GetString2(908916123) + globalNo.ToString() + StringTable.GetString2(908903759));
                    globalNo++;
                }

                if (value.SecondGlobalNo > 0)
                {
                    // The second range starts after the first. For example, start 101, 8 items and
                    // second 120 give 120 + 101 - 8 - 1 = 212. The same expression is passed to
                    // GetOccupiedSlots, and the entries are numbered from ItemsCount + 1.
                    var globalIndex = value.SecondGlobalNo + value.StartGlobalNo - value.ItemsCount - 1;
                    for (var l = 1; l <= value.ItemsCount; l++)
                    {
                        var item = string.Format(StringTable.GetString2(908916130), value.ItemsCount + l, globalIndex);
                        freeEntries.Add(item);
                        globalIndex++;
                    }
                }

                // Steps back to the last global number of the first range; for example, start 101
                // with 8 items ends at 108.
                globalNo--;
                var bitVector =
                    GetOccupiedSlots(value.StartGlobalNo, globalNo,
                         value.SecondGlobalNo > 0
                             ? value.SecondGlobalNo + value.StartGlobalNo -
                               value.ItemsCount - 1
                             : 0, tTreeDeviceData);
                // List position m, counted from this location's first entry, corresponds to slot
                // m + 1, which GetOccupiedSlots stores in bit 1 << m. Positions past bit 31 are
                // tested against a mask that has no such bit.
                for (var m = start; m < freeEntries.Count; m++)
                {
                    if (bitVector[1 << (m - start)])
                    {
                        occupiedEntries.Add(freeEntries[m]);
                    }
                }

                // Occupied entries are removed after the scan, so positions in freeEntries still match
                // bit positions during the scan.
                foreach (var item in occupiedEntries)
                {
                    freeEntries.Remove(item);
                }

                if (freeEntries.Count > 0)
                {
                    // The shared builder is switched to the report type for GetDefaultName and
                    // then switched back to its earlier type.
                    var devType = propertyBuilder.DevType;
                    propertyBuilder.PropertyCreator(deviceType.ToString());
                    reportEditor.Configure(freeEntries, propertyBuilder.GetDefaultName(tTreeDeviceData) + StringTable.GetString2(908902844) +
                                   nameFunction(value, freeEntries.Count > 0 ? int.Parse(freeEntries[0].Split('(')[0]) : 0,
                                          deviceType.ToString()),
                             ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908916145)) + StringTable.GetString2(908902844) +
                             deviceType.ToString().Replace(StringTable.GetString2(908916035), string.Empty));
                    propertyBuilder.PropertyCreator(devType.ToString());
                }
            }

            // freeEntries and occupiedEntries accumulate across all matched locations, so these checks judge the
            // combined result.
            if (freeEntries.Count == 0)
            {
                if (occupiedEntries.Count > 0)
                {
                    throw new IndexOutOfRangeException();
                }

                throw new NotSupportedException();
            }
        }
        else if (deviceType == ZENBEZADevices.LoopDevice)
        {
            var freeNumbers = new List<string>();
            // Candidates are numbers 1 to 30, each formatted the same way as the existing rows
            // below so that Remove can match them.
            for (var n = 1; n <= 30; n++)
            {
                freeNumbers.Add(n.ToString() + StringTable.GetString2(908916123) + n.ToString() + StringTable.GetString2(908903759));
            }

            // For example, rows 3 and 7 leave 28 entries. A formatted query with the panel id
            // supplies the existing numbers.
            foreach (object[] row in DBMgr.GetArray(GetCommand(),
                                                    string.Format(StringTable.GetString2(908916041), panelId)))
            {
                freeNumbers.Remove(row[0].ToString() + StringTable.GetString2(908916123) + row[0].ToString() +
                             StringTable.GetString2(908903759));
            }

            if (freeNumbers.Count > 0)
            {
                reportEditor.Configure(freeNumbers, freeNumbers.Count > 0
                                   ? tTreeDeviceData.Caption.Split(' ')[0] + StringTable.GetString2(908902844) +
                                     freeNumbers[0].Split('(')[0]
                                   : string.Empty,
                         ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908916145)) + StringTable.GetString2(908902844) +
                         deviceType.ToString().Replace(StringTable.GetString2(908916035), string.Empty));
                return;
            }

            throw new IndexOutOfRangeException();
        }
    }

    /// <summary>
    /// Returns the Execute method of a new state object holding the flag, this instance and the
    /// menu, so each bound menu gets its own state.
    /// </summary>
    private Action CreateAddItemAction(ContextMenuDescriptor menu, bool calendarMode)
    {
        return new ContextMenuActionState
               {
                   isCalendarMode = calendarMode,
                   owner = this,
                   menuDescriptor = menu
               }.Execute;
    }

    /// <summary>
    /// Like AddReportDeviceItems, but for a graphical element. The node and locations come from
    /// GraphicalReportFilter, a location is used only when some dictionary entry passes the second
    /// filter, and the element's DeviceName is the default name.
    /// </summary>
    private void AddGraphicalReportItems(int index, WPFGraphicalReportElement element, string caption, ZENBEZADevices panelKind)
    {
        var filter = new GraphicalReportFilter();
        filter.graphicalElement = element;
        filter.reportCaption = caption;
        filter.reportKind = panelKind;
        reportEditor.ClearItems();
        var tTreeDeviceData = reportNodes.FirstOrDefault(filter.Matches);
        propertyParser.GetMinMaxValue(element.DeviceType.ToString(), tTreeDeviceData.IndexField, out int _);
        var dictionary = configurationProcessor.Process(tTreeDeviceData, panelId, false, deviceTreeDef, out GetNewItemNameDelegate _);
        var freeEntries = new List<string>();
        var occupiedEntries = new List<string>();
        foreach (var deviceNameRange in dictionary.Where(filter.firstLocationFilter ??
                                                         (filter.firstLocationFilter = filter.Matches)))
        {
            if (!dictionary.Any(filter.secondLocationFilter ??
                                (filter.secondLocationFilter = filter.MatchesLocation)))
            {
                continue;
            }

            var value = deviceNameRange.Value;
            var globalNo = value.StartGlobalNo;
            for (var k = 1; k <= value.ItemsCount; k++)
            {
                freeEntries.Add(k.ToString() + StringTable.GetString2(908916123) + globalNo.ToString() + StringTable.GetString2(908903759));
                globalNo++;
            }

            if (value.SecondGlobalNo > 0)
            {
                var globalIndex = value.SecondGlobalNo + value.StartGlobalNo - value.ItemsCount - 1;
                for (var l = 1; l <= value.ItemsCount; l++)
                {
                    var item = string.Format(StringTable.GetString2(908916130), value.ItemsCount + l, globalIndex);
                    freeEntries.Add(item);
                    globalIndex++;
                }
            }

            globalNo--;
            var bitVector =
                GetOccupiedSlots(value.StartGlobalNo, globalNo,
                     value.SecondGlobalNo > 0
                         ? value.SecondGlobalNo + value.StartGlobalNo -
                           value.ItemsCount - 1
                         : 0, tTreeDeviceData);
            // Positions count from the start of freeEntries, which still holds the free entries
            // kept from earlier locations.
            for (var m = 0; m < freeEntries.Count; m++)
            {
                if (bitVector[1 << m])
                {
                    occupiedEntries.Add(freeEntries[m]);
                }
            }

            foreach (var item in occupiedEntries)
            {
                freeEntries.Remove(item);
            }

            if (freeEntries.Count > 0)
            {
                var devType = propertyBuilder.DevType;
                propertyBuilder.PropertyCreator(element.DeviceType.ToString());
                reportEditor.Configure(freeEntries, element.DeviceName,
                         ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908916145)) + StringTable.GetString2(908902844) +
                         element.DeviceType.ToString().Replace(StringTable.GetString2(908916035), string.Empty));
                propertyBuilder.PropertyCreator(devType.ToString());
            }
        }

        // Runs before the loop device block, so a loop element reaches the 1 to 30 list only after
        // some location produced free entries, and those entries stay in the list.
        if (freeEntries.Count == 0)
        {
            if (occupiedEntries.Count > 0)
            {
                throw new IndexOutOfRangeException();
            }

            throw new NotSupportedException();
        }

        if (element.DeviceType == ZENBEZADevices.LoopDevice)
        {
            for (var n = 1; n <= 30; n++)
            {
                freeEntries.Add(n.ToString() + StringTable.GetString2(908916123) + n.ToString() + StringTable.GetString2(908903759));
            }

            foreach (object[] row in DBMgr.GetArray(GetCommand(),
                                                    string.Format(StringTable.GetString2(908916041), panelId)))
            {
                freeEntries.Remove(row[0].ToString() + StringTable.GetString2(908916123) + row[0].ToString() +
                            StringTable.GetString2(908903759));
            }

            if (freeEntries.Count > 0)
            {
                reportEditor.Configure(freeEntries, freeEntries.Count > 0
                                   ? tTreeDeviceData.Caption.Split(' ')[0] + StringTable.GetString2(908902844) +
                                     freeEntries[0].Split('(')[0]
                                   : string.Empty,
                         ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908916145)) + StringTable.GetString2(908902844) +
                         element.DeviceType.ToString().Replace(StringTable.GetString2(908916035), string.Empty));
                return;
            }

            throw new IndexOutOfRangeException();
        }
    }

    /// <summary>
    /// Deletes the dependent device row for the selected entity's type at this index. Types that
    /// are not ZENBEZADevices names are ignored.
    /// </summary>
    private void HandleRowChanged(int index)
    {
        var devType = selectedEntity.DevType;
        if (string.IsNullOrEmpty(devType))
        {
            return;
        }

        // Enum.IsDefined with a string is case-sensitive and rejects numeric text, unlike the
        // case-insensitive TryParse used elsewhere in this class.
        if (Enum.IsDefined(typeof(ZENBEZADevices), devType))
        {
            DeviceSqlHelper.DeleteDeviceRow(panelId,
                    (ZENBEZADevices)Enum.Parse(typeof(ZENBEZADevices), devType),
                    index, GetCommand());
        }
    }

    private void HandleRowChanged(ZENBEZADevices deviceType, int index)
    {
        if (Enum.IsDefined(typeof(ZENBEZADevices), deviceType))
        {
            DeviceSqlHelper.DeleteDeviceRow(panelId, deviceType, index, GetCommand());
        }
    }

    #endregion

    private sealed partial class DelegateCache
    {
        /// <summary>
        /// Lazily filled static delegate slots. Each call site stores an Instance method in its
        /// slot the first time and reuses it afterwards.
        /// </summary>
        public static readonly DelegateCache Instance = new DelegateCache();
        public static Func<KeyValuePair<int, string>, int> rowIdSelector;
        public static Func<TTreeDeviceData, bool> enabledEntityFilter;
        public static Func<ToolStripItem, bool> disableItemFilter;
        public static Func<IEnumerable<ToolStripItem>, bool> itemGroupFilter;
        public static Func<ToolStripItem, bool> itemFilter;
    }

    private sealed partial class ReportDeviceFilter
    {
        /// <summary>
        /// Inputs for the filter's Matches method when AddReportDeviceItems picks the report node
        /// and its locations. locationFilter caches the method group delegate.
        /// </summary>
        public ZENBEZADevices reportDeviceKind;
        public string reportCaption;
        public ZENBEZADevices reportPanelKind;
        public Func<KeyValuePair<string, DeviceLocation>, bool> locationFilter;
    }

    private sealed partial class ContextMenuActionState
    {
        /// <summary>
        /// State behind the action that CreateAddItemAction returns, one instance for each bound
        /// menu.
        /// </summary>
        public bool isCalendarMode;
        public DeviceConfigService owner;
        public ContextMenuDescriptor menuDescriptor;
    }

    private sealed partial class Cdc4SelectionState
    {
        /// <summary>
        /// Device number from SelectCDC4Device's first argument, read by the loop and point match
        /// predicates.
        /// </summary>
        public int deviceNumber;
    }

    private sealed partial class GraphicalReportFilter
    {
        /// <summary>
        /// Inputs for AddGraphicalReportItems. The two filter fields cache the method group
        /// delegates for the location checks.
        /// </summary>
        public WPFGraphicalReportElement graphicalElement;
        public string reportCaption;
        public ZENBEZADevices reportKind;
        public Func<KeyValuePair<string, DeviceLocation>, bool> firstLocationFilter;
        public Func<KeyValuePair<string, DeviceLocation>, bool> secondLocationFilter;
    }

    private sealed partial class SerialNumberSet
    {
        /// <summary>
        /// Filled from the values in the plugin reply in FindRegisteredLoopDevices.
        /// </summary>
        public HashSet<string> serialSet;
    }

    private sealed partial class NewLocationState
    {
        /// <summary>
        /// Shared between AddRecordsOnLocation and the dialog callbacks. location is reset to its
        /// default before the dialog opens.
        /// </summary>
        public DeviceConfigService owner;
        public GetNewItemNameDelegate nameFunction;
        public DeviceLocation location;
    }
}
