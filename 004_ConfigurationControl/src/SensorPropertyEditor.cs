/*
 * Builds a property grid with one numbered row per item of a sensor record, and fills each row
 * with text read from the database. Callers construct the editor and then call Initialize.
 * Initialize passes the nodes from BuildPropertyNodes to the PropertyBuilder, hooks RefreshValues
 * and NotifyChanges into the resulting property bag, loads the values and attaches the table key
 * data to the bag. BuildPropertyNodes and GetPropertyValue both branch on the same pair of class
 * code and item kind: the first picks each row's editor type and table, the second picks the
 * reader for its value. A two-item context menu copies a fob row into a static field shared by
 * every instance and pastes it onto a row of any grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using BraleNix.Config;
using BraleNix.ConfigurationControl.DGP;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class SensorPropertyEditor
{
    /// <summary>
    /// Failure log handed, through GetFailureLog, to every sensor object this class creates.
    /// </summary>
    private readonly IUdFailureLog failureLog;
    /// <summary>
    /// Item kind that, together with classCode, picks the editor type, table, caption and value
    /// reader for every row; copying is possible only when it is DGPFob.
    /// </summary>
    private DgpItemKind itemKind;                   //m_DGPDBTable
    /// <summary>
    /// Lookup cache shared with several value readers; RefreshValues clears it first, so each
    /// refresh pass starts from an empty cache.
    /// </summary>
    private readonly Dictionary<int, string> textCache = new Dictionary<int, string>();
    /// <summary>
    /// Number of rows to build; BuildPropertyNodes numbers them 1..quantity, so zero or a negative
    /// value yields an empty grid.
    /// </summary>
    private int quantity;         //m_DGPQuantity
    /// <summary>
    /// Key data attached to the bag by Initialize; BuildPropertyNodes rebuilds it with sensorId as
    /// the first key, and the paste handler later reads that first key back from the row's bag.
    /// </summary>
    private TTableData tableData;
    private int sensorId;
    /// <summary>
    /// Set by BuildPropertyNodes from typeMaker for some class codes, and to null for
    /// DgpClassCode.defType.
    /// </summary>
    private Type defType;
    /// <summary>
    /// Null until Initialize runs; RefreshValues reads its PropertySpecList, so calling it any
    /// earlier throws.
    /// </summary>
    private PropBag propertyBag;
    private TypeMaker typeMaker;
    /// <summary>
    /// Shared command: the paste handler runs its modification through it directly and sensor
    /// objects receive it. Most trigger readers instead create a command of their own from its
    /// Connection.
    /// </summary>
    private IDbCommand command;
    private int zone;             //m_ZoneId
    /// <summary>
    /// Static, so a sensor copied in one editor instance stays available to paste in any other
    /// until the next copy replaces it; only OnCopySensorClick assigns it.
    /// </summary>
    private static DGPSensor selectedSensor;
    private readonly PropertyBuilder propertyBuilder;
    private DgpClassCode classCode;           //DGPType
    /// <summary>
    /// Set only by the floor-aware constructor; with the other constructors it stays 0, and that 0
    /// is still appended as a key for floor kinds.
    /// </summary>
    private int floorId;
    /// <summary>
    /// Set only by the third constructor; when it is null, NotifyChanges does nothing.
    /// </summary>
    private Func<string, string> changeCallback;

    /// <summary>
    /// Basic constructor: floorId stays 0 and no change callback is registered. Every constructor
    /// builds the PropertyBuilder with the same arguments, passing CultureResources.GetString as
    /// the text lookup.
    /// </summary>
    internal SensorPropertyEditor(IUdFailureLog _FailureLog, DgpClassCode _currentType, DgpItemKind DGPsensorType, int _sensorId, int _quantity, IDbCommand _dbCommand, XmlPropertyParser _xmlPropertyParser, TypeMaker _typeMaker, int _zone, TypeEditorClass _typeEditorClass)
    {
        failureLog = _FailureLog;
        itemKind = DGPsensorType;
        quantity = _quantity;
        sensorId = _sensorId;
        command = _dbCommand;
        zone = _zone;
        typeMaker = _typeMaker;
        classCode = _currentType;

        propertyBuilder = new PropertyBuilder(_FailureLog, _xmlPropertyParser, _typeMaker, _dbCommand, _zone, CultureResources.GetString, _typeEditorClass, null);
    }

    /// <summary>
    /// Variant for floor input and output kinds: floorId becomes the second key in tableData, after
    /// sensorId.
    /// </summary>
    internal SensorPropertyEditor(IUdFailureLog _FailureLog, DgpClassCode _currentType, DgpItemKind DGPsensorType, int _sensorId, int _quantity, IDbCommand _dbCommand, XmlPropertyParser _xmlPropertyParser, TypeMaker _typeMaker, int _zone, TypeEditorClass _typeEditorClass, int _floorId)
    {
        failureLog = _FailureLog;
        itemKind = DGPsensorType;
        quantity = _quantity;
        sensorId = _sensorId;
        command = _dbCommand;
        zone = _zone;
        typeMaker = _typeMaker;
        classCode = _currentType;
        floorId = _floorId;

        propertyBuilder = new PropertyBuilder(_FailureLog, _xmlPropertyParser, _typeMaker, _dbCommand, _zone, CultureResources.GetString, _typeEditorClass, null);
    }

    /// <summary>
    /// Variant that registers a callback which NotifyChanges forwards each changed property value
    /// to.
    /// </summary>
    internal SensorPropertyEditor(IUdFailureLog _FailureLog, DgpClassCode _currentType, DgpItemKind DGPsensorType, int _sensorId, int _quantity, IDbCommand _dbCommand, XmlPropertyParser _xmlPropertyParser, TypeMaker _typeMaker, int _zone, TypeEditorClass _typeEditorClass, Func<string, string> GenericControlChangeDelegate)
    {
        failureLog = _FailureLog;
        itemKind = DGPsensorType;
        quantity = _quantity;
        sensorId = _sensorId;
        command = _dbCommand;
        zone = _zone;
        typeMaker = _typeMaker;
        classCode = _currentType;
        changeCallback = GenericControlChangeDelegate;

        propertyBuilder = new PropertyBuilder(_FailureLog, _xmlPropertyParser, _typeMaker, _dbCommand, _zone, CultureResources.GetString, _typeEditorClass, null);
    }

    private IUdFailureLog GetFailureLog()
    {
        return failureLog;
    }

    internal PropertyBuilder GetPropertyBuilder()
    {
        return propertyBuilder;
    }

    /// <summary>
    /// Runs each time the grid's menu opens and sets the state of both items by index: 0 is copy
    /// and 1 is paste, as laid out by CreateContextMenu. Item 0's Tag must be the PropertyGrid,
    /// otherwise the cast gives null and the lookup throws.
    /// </summary>
    internal void OnContextMenuPopup(object sender, EventArgs e)
    {
        var context = sender as ContextMenu;
        // Convert.ToString returns an empty string for a null value, so copy is enabled only when
        // the selected row shows non-empty text.
        if (!Convert.ToString((context.MenuItems[0].Tag as PropertyGrid).SelectedGridItem.Value).Equals(string.Empty, StringComparison.InvariantCulture))
        {
            context.MenuItems[0].Enabled = true;
        }
        else
        {
            context.MenuItems[0].Enabled = false;
        }

        // Once something has been copied, the paste caption includes the copied sensor's name;
        // before that, the plain caption is shown and the item is disabled.
        if (selectedSensor != null)
        {
            context.MenuItems[1].Text = string.Format(StringTable.Get(-1942033406), CultureResources.GetString(StringTable.Get(-1942032397)), selectedSensor.GetName());
            context.MenuItems[1].Enabled = true;
        }
        else
        {
            context.MenuItems[1].Text = CultureResources.GetString(StringTable.Get(-1942032397));
            context.MenuItems[1].Enabled = false;
        }
    }

    /// <summary>
    /// Both items carry the grid in Tag so the click handlers can find the selected row. The array
    /// order defines the indexes that OnContextMenuPopup relies on, and the Popup hook keeps the
    /// enabled state current each time the menu opens.
    /// </summary>
    internal MenuItem[] CreateContextMenu(PropertyGrid _propertyGrid)
    {
        var list = new MenuItem[2];

        var menuItem = new MenuItem(CultureResources.GetString(StringTable.Get(-1942032405)), OnCopySensorClick);
        menuItem.Tag = _propertyGrid;
        list[0] = menuItem;

        menuItem = new MenuItem(CultureResources.GetString(StringTable.Get(-1942032397)), OnSensorTriggeringClick);
        menuItem.Tag = _propertyGrid;
        list[1] = menuItem;

        _propertyGrid.ContextMenu = new ContextMenu(list);
        _propertyGrid.ContextMenu.Popup += OnContextMenuPopup;

        return list;
    }

    /// <summary>
    /// Copy: only fob rows can be copied; for any other item kind the click does nothing and any
    /// earlier copy stays selected.
    /// </summary>
    private void OnCopySensorClick(object _data, EventArgs e)
    {
        if (itemKind == DgpItemKind.DGPFob)
        {
            // The selected row's prop id, together with sensorId, forms the key of the copied
            // item; the row's descriptor must be a PropertySpecDescriptor.
            var propId = Convert.ToInt32((((_data as MenuItem).Tag as PropertyGrid).SelectedGridItem.PropertyDescriptor as PropertySpecDescriptor).GetPropId);
            var dictionary = new Dictionary<string, int>
            {
                { StringTable.Get(-1942049549), sensorId },
                { StringTable.Get(-1942053275), propId }
            };
            // The copy is stored statically and holds this instance's RefreshValues as its
            // callback.
            selectedSensor = new FobSensorEditor(GetFailureLog(), dictionary, StringTable.Get(-1942032448), command, typeMaker, RefreshValues);
        }
    }

    /// <summary>
    /// Paste: writes the copied sensor onto the selected row of the grid that opened the menu. It
    /// does nothing when no copy exists, refuses duplicates, asks before overwriting a row that has
    /// a value, then saves, refreshes and redraws the grid.
    /// </summary>
    private void OnSensorTriggeringClick(object _data, EventArgs e)
    {
        if (selectedSensor == null)
        {
            return;
        }

        GridItem selectedGridItem = ((_data as MenuItem).Tag as PropertyGrid).SelectedGridItem;
        // Target record id: the first key stored on the row's bag, which is the owning editor's
        // sensorId, because Initialize attaches tableData and BuildPropertyNodes puts sensorId
        // first.
        var lastItemId = Convert.ToInt32(((PropertySpecDescriptor)selectedGridItem.PropertyDescriptor).pBag.AdditionlData.keyValuesList[0]);
        var propId = Convert.ToInt32(((PropertySpecDescriptor)selectedGridItem.PropertyDescriptor).GetPropId);
        var text = string.Empty;

        // If the copied sensor already exists under the target record, an error naming its id in
        // GUI form (via GetInvertedToGUI) is shown and nothing is written.
        if (selectedSensor.SensorAlreadyExists(selectedSensor.SensorId.Value, selectedSensor.SensorType.Value, lastItemId))
        {
            string message = string.Format(CultureResources.GetString(StringTable.Get(-1942032463)), DGPSensor.GetInvertedToGUI(selectedSensor.SensorId.Value));
            MessageBox.Show(null, message, CultureResources.GetString(StringTable.Get(-1942058599)), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            return;
        }

        // An occupied row needs OK before anything changes; Cancel leaves the database untouched.
        // After OK, a statement formatted from lastItemId and propId runs through the shared
        // command before the new data is saved.
        if (!Convert.ToString(selectedGridItem.Value).Equals(string.Empty, StringComparison.InvariantCulture))
        {
            if (MessageBox.Show(null, CultureResources.GetString(StringTable.Get(-1942032476)), CultureResources.GetString(StringTable.Get(-1942055305)), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
            {
                return;
            }

            text = string.Format(StringTable.Get(-1942032485), lastItemId, propId);
            DBMgr.ModifyData(command, text);
        }

        // Target key, with the same two names used for copying, now pointing at lastItemId and the
        // selected row.
        var dictionary = new Dictionary<string, int>
        {
            { StringTable.Get(-1942049549), lastItemId },
            { StringTable.Get(-1942053275), propId }
        };

        // RefreshValues must run after SaveData; otherwise the grid keeps showing the values
        // loaded before the paste. Invalidate and Refresh then repaint it.
        selectedSensor.SaveData(dictionary);
        RefreshValues();
        ((_data as MenuItem).Tag as PropertyGrid).Invalidate();
        ((_data as MenuItem).Tag as PropertyGrid).Refresh();
    }

    /// <summary>
    /// Chooses one editor type name and one table name for the whole grid from classCode and
    /// itemKind, then makes quantity child nodes tagged with TPropertyData. Unsupported kinds
    /// return the empty collection of a throwaway root, so the grid gets no rows. Class codes not
    /// listed fall through with a null editor type but still get rows.
    /// </summary>
    private TreeNodeCollection BuildPropertyNodes()
    {
        var treeNode = new TreeNode();
        // Resets tableData, so no table name or extra key from an earlier call survives; the key
        // list then starts with sensorId alone.
        tableData = default;
        tableData.keyValuesList = new List<long>();
        tableData.keyValuesList.Add(sensorId);
        tableData.keyFieldName = StringTable.Get(-1942049549);
        tableData.selectedFieldName = StringTable.Get(-1942053275);
        var text = (string)null;

        switch (classCode)
        {
            // Zone items use one table and editor; every other item kind uses the second table and
            // a device-style editor. The cases below follow the same split.
            case DgpClassCode.Io:
            case DgpClassCode.io:
                defType = typeMaker.GetDefType(StringTable.Get(-1942032550));
                if (itemKind == DgpItemKind.DGPZone)
                {
                    text = typeof(DialogEditor).AssemblyQualifiedName;
                    tableData.tableName = StringTable.Get(-1942032586);
                }
                else
                {
                    text = typeof(DeviceAddressEditor).AssemblyQualifiedName;
                    tableData.tableName = StringTable.Get(-1942032448);
                }
                break;
            case DgpClassCode.ioo:
                defType = typeMaker.GetDefType(StringTable.Get(-1942032602));
                if (itemKind == DgpItemKind.DGPZone)
                {
                    text = typeof(ChannelEditor).AssemblyQualifiedName;
                    tableData.tableName = StringTable.Get(-1942032586);
                }
                else
                {
                    text = typeof(FobLevelData).AssemblyQualifiedName;
                    tableData.tableName = StringTable.Get(-1942032448);
                }
                break;
            case DgpClassCode.installerSecurityLevel:
                defType = typeMaker.GetDefType(StringTable.Get(-1942032634));
                if (itemKind == DgpItemKind.DGPZone)
                {
                    text = typeof(ZoneSettings).AssemblyQualifiedName;
                    tableData.tableName = StringTable.Get(-1942032586);
                }
                else
                {
                    text = typeof(ChannelValueEditor).AssemblyQualifiedName;
                    tableData.tableName = StringTable.Get(-1942032448);
                }
                break;
            case DgpClassCode.schedule:
                defType = typeMaker.GetDefType(StringTable.Get(-1942032602));
                if (itemKind == DgpItemKind.DGPZone)
                {
                    text = typeof(ChannelEditor).AssemblyQualifiedName;
                    tableData.tableName = StringTable.Get(-1942032586);
                }
                else
                {
                    text = typeof(FobReaderData).AssemblyQualifiedName;
                    tableData.tableName = StringTable.Get(-1942032448);
                }
                break;
            // Definition rows use no def type from typeMaker and a fixed table, whatever the item
            // kind.
            case DgpClassCode.defType:
                defType = null;
                text = typeof(TableEditorDisplay).AssemblyQualifiedName;
                tableData.tableName = StringTable.Get(-1942032666);
                break;
            //(TriggerDGPSensor, In, TriggerMacroLogic, TriggerDGPScheduledActions, RegionCfgs)
            case DgpClassCode.triggerDGPSensor:
            case DgpClassCode.in2:
                switch (itemKind)
                {
                    case DgpItemKind.DGPAssignedInputs:
                        text = typeof(AssignedInputData).AssemblyQualifiedName;
                        tableData.tableName = string.Empty;
                        break;
                    case DgpItemKind.DGPAssignedOutputs:
                        text = typeof(NotifyingValueEditor).AssemblyQualifiedName;
                        tableData.tableName = string.Empty;
                        break;
                    case DgpItemKind.DGPCommPaths:
                        text = typeof(CommPathData).AssemblyQualifiedName;
                        tableData.tableName = StringTable.Get(-1942047791);
                        break;
                    case DgpItemKind.DGPAssignedDGP:
                        text = typeof(DialogValueEditor).AssemblyQualifiedName;
                        tableData.tableName = string.Empty;
                        break;
                    case DgpItemKind.DGPAssignedRAS:
                        text = typeof(AssignedRasData).AssemblyQualifiedName;
                        tableData.tableName = string.Empty;
                        break;
                    case DgpItemKind.DGPDoorReades:
                        text = typeof(PanelSetupEditor).AssemblyQualifiedName;
                        tableData.tableName = string.Empty;
                        break;
                    case DgpItemKind.DGPAlarmControlLevel:
                        text = typeof(AlarmControlData).AssemblyQualifiedName;
                        tableData.tableName = string.Empty;
                        break;
                    case DgpItemKind.DGPDoorControllerMacroLogic:
                        text = typeof(DoorMacroLogicData).AssemblyQualifiedName;
                        tableData.tableName = StringTable.Get(-1942032666);
                        break;
                    case DgpItemKind.DGPScheduledAction:
                        text = typeof(DisplayEditor).AssemblyQualifiedName;
                        tableData.tableName = StringTable.Get(-1942048758);
                        break;
                    case DgpItemKind.DGPRegionConfiguration:
                        text = typeof(NotifyingEditor).AssemblyQualifiedName;
                        tableData.tableName = StringTable.Get(-1942048728);
                        break;
                    case DgpItemKind.DGPLiftsControlLevel:
                        text = typeof(LiftControlData).AssemblyQualifiedName;
                        tableData.tableName = StringTable.Get(-1942032679);
                        break;
                    case DgpItemKind.DGPFloorOutputs:
                        text = typeof(AlarmEditor).AssemblyQualifiedName;
                        tableData.tableName = StringTable.Get(-1942048144);
                        // Floor kinds key on two values, e.g. sensorId 5 and floorId 2 give keys
                        // [5, 2]; the floor inputs case below does the same.
                        tableData.keyValuesList.Add(floorId);
                        break;
                    case DgpItemKind.DGPFloorInputs:
                        text = typeof(FloorInputData).AssemblyQualifiedName;
                        tableData.tableName = StringTable.Get(-1942048065);
                        tableData.keyValuesList.Add(floorId);
                        break;
                    default:
                        return treeNode.Nodes;
                }
                break;
            //(AlarmLevel)
            case DgpClassCode.alarmLevel:
                // Alarm level rows exist only for zones; any other item kind yields no rows.
                if (itemKind == DgpItemKind.DGPZone)
                {
                    text = typeof(ZoneTableData).AssemblyQualifiedName;
                    tableData.tableName = string.Empty;
                }
                else
                {
                    return treeNode.Nodes;
                }
                break;
        }

        // Rows are numbered from 1: quantity 3 gives Ids "1", "2", "3" with matching Ord.
        // RefreshValues parses these Ids back as the item number.
        for (int i = 0; i < quantity; i++)
        {
            var treeNode2 = new TreeNode();
            var tPropertyData = new TPropertyData();
            int num = i + 1;
            tPropertyData.Caption = GetCaption(itemKind, num);
            tPropertyData.Type = text;
            tPropertyData.Id = num.ToString();
            tPropertyData.Ord = num;
            tPropertyData.Editor = text;
            treeNode2.Tag = tPropertyData;
            treeNode.Nodes.Add(treeNode2);
        }

        return treeNode.Nodes;
    }

    /// <summary>
    /// Caption for row _id of the given kind, built from the Defaults format strings. Kinds without
    /// their own format fall back to a generic format of the kind and the number.
    /// </summary>
    private static string GetCaption(DgpItemKind DGPDBTable, int _id)
    {
        switch (DGPDBTable)
        {
            case DgpItemKind.DGPZone:
                return string.Format(Defaults.ZoneCaptionFormat(), _id);
            case DgpItemKind.DGPFob:
                return string.Format(Defaults.FobCaptionFormat(), _id);
            case DgpItemKind.DGPMacroLogic:
                return string.Format(Defaults.MacroLogicCaptionFormat(), _id);
            case DgpItemKind.DGPDoorControllerMacroLogic:
                return string.Format(Defaults.MacroLogicCaptionFormat(), _id);
            case DgpItemKind.DGPScheduledAction:
                return string.Format(Defaults.ScheduledActionCaptionFormat(), _id);
            case DgpItemKind.DGPRegionConfiguration:
                return string.Format(Defaults.RegionConfigurationCaptionFormat(), _id);
            case DgpItemKind.DGPDoors:
                return string.Format(Defaults.DoorCaptionFormat(), _id);
            case DgpItemKind.DGPAssignedInputs:
                return string.Format(Defaults.AssignedInputCaptionFormat(), _id);
            case DgpItemKind.DGPAssignedOutputs:
                return string.Format(Defaults.AssignedOutputCaptionFormat(), _id);
            case DgpItemKind.DGPAssignedDGP:
                // Adds a group and a slot within groups of 16: id 17 gives group 16/16+1 = 2 and
                // slot 1, and id 32 gives group 31/16+1 = 2 and slot 16, because 32 % 16 is 0. The
                // RAS case below uses the same arithmetic.
                return string.Format(Defaults.AssignedDgpCaptionFormat(), _id, (_id - 1) / 16 + 1, (_id % 16 == 0) ? 16 : (_id % 16));
            case DgpItemKind.DGPAssignedRAS:
                return string.Format(Defaults.AssignedRasCaptionFormat(), _id, (_id - 1) / 16 + 1, (_id % 16 == 0) ? 16 : (_id % 16));
            case DgpItemKind.DGPDoorReades:
                return string.Format(Defaults.DoorReaderCaptionFormat(), _id);
            case DgpItemKind.DGPCommPaths:
                return string.Format(Defaults.CommPathCaptionFormat(), _id);
            case DgpItemKind.DGPAlarmControlLevel:
                return string.Format(Defaults.AlarmControlLevelCaptionFormat(), _id);
            case DgpItemKind.DGPLifts:
                return string.Format(Defaults.LiftCaptionFormat(), _id);
            case DgpItemKind.DGPLiftsControlLevel:
                return string.Format(Defaults.LiftControlLevelCaptionFormat(), _id);
            case DgpItemKind.DGPFloorOutputs:
                return string.Format(Defaults.FloorCaptionFormat(), _id);
            case DgpItemKind.DGPFloorInputs:
                return string.Format(Defaults.FloorCaptionFormat(), _id);
            default:
                return string.Format(StringTable.Get(-1942032714), DGPDBTable, _id);
        }
    }

    /// <summary>
    /// The order matters: the bag exists only after PropertyCreator, the callbacks must be hooked
    /// before values load, and tableData is attached last. The paste handler reads it from the bag,
    /// so it needs Initialize to have run.
    /// </summary>
    internal void Initialize()
    {
        GetPropertyBuilder().PropertyCreator(BuildPropertyNodes(), null);
        propertyBag = GetPropertyBuilder().GetPropertyBag();
        propertyBag.mOnServiceFun = RefreshValues;
        propertyBag.mOnNotifyChanges = NotifyChanges;
        RefreshValues();
        propertyBag.AdditionlData = tableData;
    }

    /// <summary>
    /// Passes a changed value to the callback supplied to the third constructor, if any.
    /// </summary>
    private void NotifyChanges(string propertyValue)
    {
        changeCallback?.Invoke(propertyValue);
    }

    /// <summary>
    /// Reloads every row's text from the database, one GetPropertyValue call per row. It works over
    /// an array copy of the spec list. Each Id must parse as an int, or int.Parse throws.
    /// </summary>
    private void RefreshValues()
    {
        textCache.Clear();
        var list = System.Linq.Enumerable.ToArray(propertyBag.PropertySpecList);
        for (var i = 0; i < list.Length; i++)
        {
            var propertySpec = list[i];
            propertySpec.Value = GetPropertyValue(int.Parse(propertySpec.Id));

            // For assigned DGP items on these forms, row 16 is locked as permanently read-only.
            var isSettingsForm = (classCode == DgpClassCode.triggerDGPSensor) || (classCode == DgpClassCode.in2);
            if (isSettingsForm && 
                itemKind == DgpItemKind.DGPAssignedDGP)
            {
                if (int.Parse(propertySpec.Id) == 16)
                {
                    propertySpec.PermanentReadOnly = true;
                    propertySpec.ReadOnly = true;
                }
            }
            
            // Read-only flags are only set here and never cleared, so a row locked by one refresh
            // stays locked in later refreshes.
            if (isSettingsForm)
            {
                if (itemKind == DgpItemKind.DGPFloorInputs || itemKind == DgpItemKind.DGPFloorOutputs)
                {
                    if (propertySpec.Value == null)                // ConfigField does not exist in database
                    {
                        propertySpec.PermanentReadOnly = true;
                        propertySpec.ReadOnly = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the display text for item id of this record, choosing the reader from classCode and
    /// itemKind as BuildPropertyNodes chose the editor. Unhandled combinations return an empty
    /// string, and readers may return null, which RefreshValues uses to lock floor rows.
    /// </summary>
    private string GetPropertyValue(int id)
    {
        string text;
        switch (classCode)
        {
            case DgpClassCode.Io:
            case DgpClassCode.io:
            {
                // A new sensor object keyed by sensorId and id is built per row on every refresh;
                // fob items and other items use different tables, and only its name is returned.
                // The schedule and ioo cases follow the same pattern with other sensor types.
                DGPSensor dpgsensor;
                if (itemKind == DgpItemKind.DGPFob)
                {
                    dpgsensor = new FobSensorControl(GetFailureLog(), new Dictionary<string, int>
                    {
                        { StringTable.Get(-1942049549), sensorId },
                        { StringTable.Get(-1942053275), id }
                    }, StringTable.Get(-1942032448), command, typeMaker, RefreshValues);
                }
                else
                {
                    dpgsensor = new ServiceDialog(GetFailureLog(), new Dictionary<string, int>
                    {
                        { StringTable.Get(-1942049549), sensorId },
                        { StringTable.Get(-1942053275), id }
                    }, StringTable.Get(-1942032586), command, typeMaker, RefreshValues);
                }
                return dpgsensor.GetName();
            }
            case DgpClassCode.schedule:
            {
                DGPSensor dpgsensor;
                if (itemKind == DgpItemKind.DGPFob)
                {
                    dpgsensor = new FobSensorPicker(GetFailureLog(), new Dictionary<string, int>
                    {
                        { StringTable.Get(-1942049549), sensorId },
                        { StringTable.Get(-1942053275), id }
                    }, StringTable.Get(-1942032448), command, typeMaker, RefreshValues);
                }
                else
                {
                    dpgsensor = new ZoneSensorPicker(GetFailureLog(), new Dictionary<string, int>
                    {
                        { StringTable.Get(-1942049549), sensorId },
                        { StringTable.Get(-1942053275), id }
                    }, StringTable.Get(-1942032586), command, typeMaker, RefreshValues);
                }
                return dpgsensor.GetName();
            }
            case DgpClassCode.ioo:
            {
                DGPSensor dpgsensor;
                if (itemKind == DgpItemKind.DGPFob)
                {
                    dpgsensor = new FobSensorEditor(GetFailureLog(), new Dictionary<string, int>
                    {
                        { StringTable.Get(-1942049549), sensorId },
                        { StringTable.Get(-1942053275), id }
                    }, StringTable.Get(-1942032448), command, typeMaker, RefreshValues);
                }
                else
                {
                    dpgsensor = new ZoneSensorPicker(GetFailureLog(), new Dictionary<string, int>
                    {
                        { StringTable.Get(-1942049549), sensorId },
                        { StringTable.Get(-1942053275), id }
                    }, StringTable.Get(-1942032586), command, typeMaker, RefreshValues);
                }
                return dpgsensor.GetName();
            }
            case DgpClassCode.installerSecurityLevel:
                // These readers take the connection instead of the command, with fobs summarised
                // differently from other items.
                if (itemKind == DgpItemKind.DGPFob)
                {
                    return new DeviceEntryForm(sensorId, id, command.Connection, typeMaker, RefreshValues).BuildSummary();
                }

                return new ZoneSensorValue(sensorId, id, command.Connection, typeMaker, RefreshValues).GetText();

            case DgpClassCode.defType:
                // Definition names are looked up through the shared command and reuse textCache
                // within one refresh pass.
                return DefinitionEditorForm.LookupName(command, sensorId, id, typeMaker, textCache);
            case DgpClassCode.alarmLevel:
            {
                // The reader is disposed as soon as its display text has been read.
                var dpgs = new DGPSensor_PID(sensorId, id, StringTable.Get(-1942032732), command, typeMaker);
                using (dpgs)
                {
                    text = dpgs.GetDisplayText();
                }

                break;
            }
            //(TriggerDGPSensor, In, TriggerMacroLogic, TriggerDGPScheduledActions, RegionCfgs)
            case DgpClassCode.triggerDGPSensor:
            case DgpClassCode.in2:
                switch (itemKind)
                {
                    case DgpItemKind.DGPDoors:
                    {
                        // Each trigger reader gets its own command, created from the shared
                        // connection and disposed after the call, rather than reusing the shared
                        // command.
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = BasePropertyForm.QueryDisplayText(dbCommand, sensorId, id, typeMaker);
                        }

                        break;
                    }

                    case DgpItemKind.DGPAssignedDGP:
                    {
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = ScheduleDialog.GetEnumLabel(dbCommand, sensorId, id, typeMaker, textCache);
                        }

                        break;
                    }

                    case DgpItemKind.DGPCommPaths:
                    {
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = TabbedPropertiesDialog.LoadDescriptionText(dbCommand, sensorId, id);
                        }

                        break;
                    }

                    case DgpItemKind.DGPAssignedRAS:
                    {
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = AssignedRasValueReader.GetValueText(dbCommand, sensorId, id, typeMaker, textCache);
                        }

                        break;
                    }

                    case DgpItemKind.DGPAssignedInputs:
                    {
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = ConfigDialog2.BuildLabelCache(dbCommand, sensorId, id, typeMaker, textCache);
                        }

                        break;
                    }

                    case DgpItemKind.DGPAssignedOutputs:
                    {
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = DescriptionDialog.LookupDescription(dbCommand, sensorId, id, typeMaker, textCache);
                        }

                        break;
                    }

                    case DgpItemKind.DGPDoorReades:
                    {
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = DoorReaderValueReader.GetValueText(dbCommand, sensorId, id, typeMaker, textCache);
                        }

                        break;
                    }

                    case DgpItemKind.DGPAlarmControlLevel:
                    {
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = ConfigDialog.LookupLabel(dbCommand, sensorId, id, textCache);
                        }

                        break;
                    }

                    case DgpItemKind.DGPDoorControllerMacroLogic:
                    {
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = DeviceSettingsForm.LookupCachedText(dbCommand, sensorId, id, typeMaker, textCache);
                        }

                        break;
                    }

                    case DgpItemKind.DGPScheduledAction:
                    {
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = ScheduledActionValueReader.GetValueText(dbCommand, sensorId, id, typeMaker, textCache);
                        }

                        break;
                    }

                    case DgpItemKind.DGPRegionConfiguration:
                    {
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = SelectionDialog.GetCachedText(dbCommand, sensorId, id, typeMaker, textCache);
                        }

                        break;
                    }

                    case DgpItemKind.DGPLiftsControlLevel:
                    {
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = LiftValueReader.GetValueText(dbCommand, sensorId, id, typeMaker, textCache);
                        }
                        break;
                    }
                    case DgpItemKind.DGPFloorOutputs:
                    {
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = SubPanelForm.LoadPanelLookup(dbCommand, sensorId, id, typeMaker, textCache);
                        }
                        break;
                    }
                    case DgpItemKind.DGPFloorInputs:
                    {
                        using (IDbCommand dbCommand = command.Connection.CreateCommand())
                        {
                            text = FloorInputValueReader.GetValueText(dbCommand, sensorId, id, typeMaker, textCache);
                        }
                        break;
                    }

                    // Item kinds with no reader show an empty value.
                    default:
                        return string.Empty;
                }

                break;
            // Class codes not handled above also show an empty value.
            default:
                return string.Empty;
        }

        return text;
    }
}
