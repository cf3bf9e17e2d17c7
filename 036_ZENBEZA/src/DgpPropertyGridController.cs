/*
 * Shows a numbered list of slots for one box in a WinForms PropertyGrid, where each slot's value
 * is text looked up from the database through a helper class picked by page kind and feature.
 * After construction, InitializeProperties must run before anything else touches the bag:
 * GetMemberList builds the row templates, PropertyBuilder turns them into a PropBag, and
 * RefreshPropertyGrid fills each row's value through GetReferencedSensor. The grid's context menu
 * offers Create and Assign. Create stores a sensor in a static field shared by every controller
 * instance, and Assign saves that sensor against the selected row. Dialog helpers get
 * RefreshPropertyGrid as a callback, so any change they save re-reads every row.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using ZENBEZA.ConfigurationControl.DGP;
using ZENBEZA.Config;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using System.Data;
using UdPluginApi.Utilities;

internal sealed class DgpPropertyGridController
{
    private readonly IUdFailureLog mFailLog;
    private readonly PropertyBuilder mPB;
    /// <summary>
    /// Together with mPageKind, picks the editor type, the table name, the caption pattern and the
    /// lookup helper for every row.
    /// </summary>
    private DgpFeature mFeature;
    /// <summary>
    /// Number of rows GetMemberList creates; zero or a negative value gives an empty grid.
    /// </summary>
    private int mCount;
    /// <summary>
    /// Rebuilt on each GetMemberList call and attached to the bag as AdditionlData;
    /// keyValuesList[0] is always mBoxId, which Context_AssignSensor reads back.
    /// </summary>
    private TTableData mTableData;
    private int mBoxId;
    /// <summary>
    /// Set by GetMemberList from the page kind; it stays null for the main board and for pages that
    /// match no case.
    /// </summary>
    private Type dgpSensor;
    /// <summary>
    /// Null until InitializeProperties runs, and RefreshPropertyGrid dereferences it, so the
    /// refresh callbacks must not fire before that.
    /// </summary>
    private PropBag mPropBag;
    private TypeMaker mTypesMaker;
    private IDbCommand mCommand;
    /// <summary>
    /// Holds the aLogicType value exactly as passed; the same value also goes to PropertyBuilder.
    /// </summary>
    private int mErrorCode;
    /// <summary>
    /// Static, so a sensor created from one grid's menu can be assigned from any other controller's
    /// grid.
    /// </summary>
    private static DGPSensor mContextMenuSensor;
    private DgpPageKind mPageKind;
    /// <summary>
    /// Only the module-number constructor sets this; otherwise it is 0, and floor features still
    /// append it as the second key.
    /// </summary>
    private int mModuleNumber;
    /// <summary>
    /// Only the notify constructor sets this; otherwise it is null and FireNotifyChanges does
    /// nothing.
    /// </summary>
    private Func<String, String> mRaiseNotifyChangesFun;
    /// <summary>
    /// Passed to most lookup helpers during one refresh pass and emptied at the start of each pass,
    /// so values from an earlier pass are not reused.
    /// </summary>
    private readonly Dictionary<int, string> referRegionPropIdWithStringValues = new Dictionary<int, string>();
    /// <summary>
    /// None of the constructors builds rows or reads the database; the caller must call
    /// InitializeProperties afterwards. All three pass CultureResources.GetString to the builder as
    /// its text lookup.
    /// </summary>
    internal DgpPropertyGridController(IUdFailureLog aFailLog, DgpPageKind aPageKind, DgpFeature aFeature, int aId, int aCount, IDbCommand aCommand, XmlPropertyParser aXmlPropertyParser, TypeMaker aTypesMaker, int aLogicType, TypeEditorClass aType)
    {
        mFailLog = aFailLog;
        mFeature = aFeature;
        mCount = aCount;
        mBoxId = aId;
        mCommand = aCommand;
        mTypesMaker = aTypesMaker;
        mPageKind = aPageKind;
        mErrorCode = aLogicType;
        mPB = new PropertyBuilder(aFailLog, aXmlPropertyParser,
            aTypesMaker, aCommand, aLogicType, CultureResources.GetString, aType, null);
    }

    /// <summary>
    /// Variant for floor input and output pages, where the module number becomes the second table
    /// key.
    /// </summary>
    internal DgpPropertyGridController(IUdFailureLog aFailLog, DgpPageKind aPageKind, DgpFeature aFeature, int aId, int aCount, IDbCommand aCommand, XmlPropertyParser aXmlPropertyParser, TypeMaker aTypesMaker, int aLogicType, TypeEditorClass aType, int moduleNumber)
    {
        mFailLog = aFailLog;
        mFeature = aFeature;
        mCount = aCount;
        mBoxId = aId;
        mCommand = aCommand;
        mTypesMaker = aTypesMaker;
        mPageKind = aPageKind;
        mErrorCode = aLogicType;
        mModuleNumber = moduleNumber;
        mPB = new PropertyBuilder(aFailLog, aXmlPropertyParser,
            aTypesMaker, aCommand, aLogicType, CultureResources.GetString, aType, null);
    }

    /// <summary>
    /// Variant that forwards the bag's change notifications to the given function.
    /// </summary>
    internal DgpPropertyGridController(IUdFailureLog aFailLog, DgpPageKind aPageKind, DgpFeature aFeature, int aId, int aCount, IDbCommand aCommand, XmlPropertyParser aXmlPropertyParser, TypeMaker aTypesMaker, int aLogicType, TypeEditorClass aType, Func<String, String> notifyChangesFun)
    {
        mFailLog = aFailLog;
        mFeature = aFeature;
        mCount = aCount;
        mBoxId = aId;
        mCommand = aCommand;
        mTypesMaker = aTypesMaker;
        mPageKind = aPageKind;
        mErrorCode = aLogicType;
        mRaiseNotifyChangesFun = notifyChangesFun;
        this.mPB = new PropertyBuilder(aFailLog, aXmlPropertyParser, aTypesMaker, aCommand, aLogicType, CultureResources.GetString, aType, null);
    }

    /// <summary>
    /// Returns the same builder that InitializeProperties uses to create the bag.
    /// </summary>
    internal PropertyBuilder GetPropertyBuilder()
    {
        return mPB;
    }

    /// <summary>
    /// Runs each time the menu opens, so the enabled state follows the row selected at that moment.
    /// It relies on the item order set by BuildContextMenu (0 is Create, 1 is Assign) and on each
    /// item's Tag holding the grid.
    /// </summary>
    internal void OnContextMenuPopup(object sender, EventArgs e)
    {
        ContextMenu cm = (ContextMenu)sender;
        // Create is enabled only when the selected row already shows a value; a row whose value is
        // null counts as empty.
        if (!Convert.ToString(((PropertyGrid)(cm.MenuItems[0].Tag)).SelectedGridItem.Value).Equals(String.Empty, StringComparison.InvariantCulture))
        {
            cm.MenuItems[0].Enabled = true;
        }
        else
        {
            cm.MenuItems[0].Enabled = false;
        }
        // Assign becomes usable only after a Create in any instance has stored a sensor; otherwise
        // the item falls back to its plain caption and is disabled.
        if (mContextMenuSensor != null)
        {
            cm.MenuItems[1].Text = String.Format("cAssigned", CultureResources.GetString("cValueTypeSensor"), mContextMenuSensor.GetName());
            cm.MenuItems[1].Enabled = true;
        }
        else
        {
            cm.MenuItems[1].Text = CultureResources.GetString("cValueTypeSensor");
            cm.MenuItems[1].Enabled = false;
        }
    }

    /// <summary>
    /// Items are tagged with the grid so the click handlers can find the grid and its selected row
    /// from the sender alone. Each call replaces the grid's menu and hooks Popup on the new menu;
    /// the returned array is the same pair the menu holds.
    /// </summary>
    internal MenuItem[] BuildContextMenu(PropertyGrid grid)
    {
        MenuItem[] menu = new MenuItem[2];
        MenuItem tmp = new MenuItem(CultureResources.GetString("cCreateSensor"), new EventHandler(Context_CreateSensor));
        tmp.Tag = grid;
        menu[0] = tmp;

        tmp = new MenuItem(CultureResources.GetString("cValueTypeSensor"), new EventHandler(Context_AssignSensor));
        tmp.Tag = grid;
        menu[1] = tmp;
        grid.ContextMenu = new ContextMenu(menu);
        grid.ContextMenu.Popup += new EventHandler(this.OnContextMenuPopup);
        return menu;
    }

    /// <summary>
    /// Does something only for the fob feature. The selected row's property id becomes TypeIndex
    /// for the new dialog, which is kept in the static field so a later Assign can use it.
    /// </summary>
    private void Context_CreateSensor(object sender, EventArgs e)
    {
        if (mFeature == DgpFeature.DGPFob)
        {
            int parValueTypeSensor = Convert.ToInt32(((PropertySpecDescriptor)(((PropertyGrid)((MenuItem)sender).Tag).SelectedGridItem.PropertyDescriptor)).GetPropId);
            var Ids = new Dictionary<string, int>
            {
                { "DGPMacroLogic_ID", mBoxId },
                { "TypeIndex", parValueTypeSensor }
            };
            mContextMenuSensor = new SensorIdDialog(mFailLog, Ids, "DGPAccessFobs", mCommand, mTypesMaker, new Action(RefreshPropertyGrid));
            return;
        }
    }

    /// <summary>
    /// The target box id is read from the bag's AdditionlData, whose first key InitializeProperties
    /// set to mBoxId. The row's property id is used as ValueTypeSensor.
    /// </summary>
    private void Context_AssignSensor(object sender, EventArgs e)
    {
        if (mContextMenuSensor == null)
            return;

        GridItem item = ((PropertyGrid)((MenuItem)sender).Tag).SelectedGridItem;
        int dgpId = Convert.ToInt32(((PropertySpecDescriptor)(item.PropertyDescriptor)).pBag.AdditionlData.keyValuesList[0]);
        int valueTypeSensor = Convert.ToInt32(((PropertySpecDescriptor)(item.PropertyDescriptor)).GetPropId);
        String table;
        // SensorId and SensorType are read through .Value, so the held sensor must have both set;
        // an empty nullable throws InvalidOperationException.
        bool ret = mContextMenuSensor.SensorAlreadyExists(mContextMenuSensor.SensorId.Value, mContextMenuSensor.SensorType.Value, dgpId);

        // A sensor that is already assigned is rejected with an error box, and nothing is changed.
        if (ret == true)
        {
            String msg = String.Format(CultureResources.GetString("cAssignFailedAlreadyAssigned"), DGPSensor.GetInvertedToGUI( mContextMenuSensor.SensorId.Value));
            MessageBox.Show(null, msg, CultureResources.GetString("cAssignSensor"),
                                         MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        // When the row already shows a value, Cancel leaves everything unchanged. OK deletes the
        // existing mapping for this box and type index before saving, so the row ends with one
        // mapping.
        if (!Convert.ToString(item.Value).Equals(String.Empty, StringComparison.InvariantCulture))
        {
            if (MessageBox.Show(null, CultureResources.GetString("cReplaceReferenceWarning"),
                CultureResources.GetString("cReplaceReferenceTitle"),
                                 MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)
                == DialogResult.Cancel)
                return;
            table = String.Format("delete from DGPSensor_AccessFobs where DGPAccessFobs_ID = {0} and ValueTypeSensor = {1}", dgpId, valueTypeSensor);
            DBMgr.ModifyData(mCommand, table);
        }

        // Uses the same key names as Create and GetReferencedSensor, but with the box id taken
        // from the bag rather than mBoxId.
        var saveData = new Dictionary<string, int> { { "DGPMacroLogic_ID", dgpId }, { "TypeIndex", valueTypeSensor } };
        mContextMenuSensor.SaveData(saveData);
        // Values are written straight onto the specs, so the grid is invalidated and refreshed
        // afterwards to show them.
        RefreshPropertyGrid();

        ((PropertyGrid)((MenuItem)sender).Tag).Invalidate();
        ((PropertyGrid)((MenuItem)sender).Tag).Refresh();
    }

    /// <summary>
    /// Chooses one editor type name and one table name for all rows, then makes mCount nodes whose
    /// TPropertyData uses the 1-based slot number as both Id and Ord. Example: mCount 3 gives ids
    /// "1", "2", "3".
    /// </summary>
    private TreeNodeCollection GetMemberList()
    {
        String type;
        TPropertyData data;
        TreeNode memberNode = new TreeNode();

        // Fresh per call: the box id is always the first key, and floor features add a second one.
        mTableData = new TTableData();
        mTableData.keyValuesList = new List<long>();
        mTableData.keyValuesList.Add(mBoxId);
        mTableData.keyFieldName = "DGPMacroLogic_ID";
        mTableData.selectedFieldName = "TypeIndex";

        // Stays null if the page kind matches no case, and the rows then carry a null editor type.
        type = null;
        switch (mPageKind)
        {
            // The four sensor-style pages choose only between two branches: the sensors feature,
            // or any other feature, which uses the fob table.
            case DgpPageKind.DGPMacroLogic:

                dgpSensor = mTypesMaker.GetDefType("DGPMacroLogic_SensorPoint");
                if (mFeature == DgpFeature.DGPSensors)
                {
                    type = typeof(DateEditor).AssemblyQualifiedName;
                    mTableData.tableName = "DGPMacroLogic_SensorPoint_DerAud";
                }
                else
                {
                    type = typeof(FormValueEditor).AssemblyQualifiedName;
                    mTableData.tableName = "DGPAccessFobs";
                }
                break;
            case DgpPageKind.DGPSchedules:

                dgpSensor = mTypesMaker.GetDefType("DGPSchedule_SensorPoint");
                if (mFeature == DgpFeature.DGPSensors)
                {
                    type = typeof(DialogTypeEditor).AssemblyQualifiedName;
                    mTableData.tableName = "DGPMacroLogic_SensorPoint_DerAud";
                }
                else
                {
                    type = typeof(CenteredDialogTypeEditor).AssemblyQualifiedName;
                    mTableData.tableName = "DGPAccessFobs";
                }
                break;
            case DgpPageKind.DGPLights:

                dgpSensor = mTypesMaker.GetDefType("DGPLogicalGroup");
                if (mFeature == DgpFeature.DGPSensors)
                {
                    type = typeof(DeviceSelectionEditor2).AssemblyQualifiedName;
                    mTableData.tableName = "DGPMacroLogic_SensorPoint_DerAud";
                }
                else
                {
                    type = typeof(ScheduleTypeEditor).AssemblyQualifiedName;
                    mTableData.tableName = "DGPAccessFobs";
                }
                break;
            case DgpPageKind.DGPSensors:

                dgpSensor = mTypesMaker.GetDefType("DGPSchedule_SensorPoint");
                if (mFeature == DgpFeature.DGPSensors)
                {
                    type = typeof(DialogTypeEditor).AssemblyQualifiedName;
                    mTableData.tableName = "DGPMacroLogic_SensorPoint_DerAud";
                }
                else
                {
                    type = typeof(TableSelectionEditor).AssemblyQualifiedName;
                    mTableData.tableName = "DGPAccessFobs";
                }
                break;

            // The main board ignores the feature and always reads DGPSDC.
            case DgpPageKind.DGPMainBoard:
                dgpSensor = null;
                type = typeof(PropertyDialogEditor).AssemblyQualifiedName;
                mTableData.tableName = "DGPSDC";
                break;
            // Expansion and network pages share one feature table. A feature not listed here
            // returns the empty collection at once, so the grid gets no rows.
            case DgpPageKind.DGPControllerExpansion:
            case DgpPageKind.DGPNetwork:
                switch (mFeature)
                {

                    case DgpFeature.DGPAssignedInputs:
                        type = typeof(DialogValueEditor2).AssemblyQualifiedName;
                        mTableData.tableName = string.Empty;
                        break;
                    case DgpFeature.DGPAssignedOutputs:
                        type = typeof(NotifyingTypeEditor).AssemblyQualifiedName;
                        mTableData.tableName = string.Empty;
                        break;
                    case DgpFeature.DGPCommPaths:
                        type = typeof(ResetValueEditor).AssemblyQualifiedName;
                        mTableData.tableName = "CommunicationPath_SDC";
                        break;
                    case DgpFeature.DGPAssignedDGP:
                        type = typeof(SelectionTypeEditor).AssemblyQualifiedName;
                        mTableData.tableName = string.Empty;
                        break;
                    case DgpFeature.DGPAssignedRAS:
                        type = typeof(KeyValueTypeEditor).AssemblyQualifiedName;
                        mTableData.tableName = string.Empty;
                        break;
                    case DgpFeature.DGPDoorReades:
                        type = typeof(DbBackedValueEditor).AssemblyQualifiedName;
                        mTableData.tableName = string.Empty;
                        break;
                    case DgpFeature.DGPAlarmControlLevel:
                        type = typeof(SingleValueEditor).AssemblyQualifiedName;
                        mTableData.tableName = string.Empty;
                        break;
                    case DgpFeature.DGPDoorControllerMacroLogic:
                        type = typeof(SelectionValueEditor).AssemblyQualifiedName;
                        mTableData.tableName = "DoorControllerMacroLogic";
                        break;
                    case DgpFeature.DGPScheduledAction:
                        type = typeof(MappedValueEditor).AssemblyQualifiedName;
                        mTableData.tableName = "DGPSchedule";
                        break;
                    case DgpFeature.DGPRegionConfiguration:
                        type = typeof(DoorGroupEditor).AssemblyQualifiedName;
                        mTableData.tableName = "DGPRegionConfiguration";
                        break;
                    case DgpFeature.DGPLiftsControlLevel:
                        type = typeof(DialogValueEditor).AssemblyQualifiedName;
                        mTableData.tableName = "Lift_ControlLevelBox";
                        break;
                    case DgpFeature.DGPFloorOutputs:
                        type = typeof(MultiValueEditor).AssemblyQualifiedName;
                        mTableData.tableName = "Lift_Floor_Output";
                        // Keys become [box, module], for example box 7 and module 2 give [7, 2].
                        mTableData.keyValuesList.Add(mModuleNumber);
                        break;
                    case DgpFeature.DGPFloorInputs:
                        type = typeof(ScheduleEditor).AssemblyQualifiedName;
                        mTableData.tableName = "Lift_Floor_InitOut";
                        mTableData.keyValuesList.Add(mModuleNumber);
                        break;
                    default:
                        return memberNode.Nodes;
                }
                break;

            // Hardware state has rows only for the sensors feature; any other feature yields no
            // rows.
            case DgpPageKind.DGPHardwareState:
                if (mFeature == DgpFeature.DGPSensors)
                {
                    type = typeof(HardwareStateTypeEditor).AssemblyQualifiedName;
                    mTableData.tableName = string.Empty;
                }
                else
                {
                    return memberNode.Nodes;
                }
                break;
        }

        // Example: mCount 2 gives offSet 1 and 2, so the captions, ids and ords all start at 1.
        for (int i = 0; i < mCount; i++)
        {
            TreeNode node = new TreeNode();

            data = new TPropertyData();
            int offSet = i + 1;
            data.Caption = GetCaptionAsDGPType(mFeature, offSet);
            // Type and Editor both hold the same assembly-qualified name chosen above.
            data.Type = type;
            data.Id = offSet.ToString();
            data.Ord = offSet;
            data.Editor = type;
            node.Tag = data;

            memberNode.Nodes.Add(node);
        }
        return memberNode.Nodes;
    }

    /// <summary>
    /// Formats a resource pattern with the 1-based slot number. The default branch returns a
    /// diagnostic text naming the feature and index instead of throwing.
    /// </summary>
    private static string GetCaptionAsDGPType(DgpFeature feature, int offSet)
    {
        switch (feature)
        {
            case DgpFeature.DGPZone:
                return String.Format(Resources2.GetBatteryVolt(), offSet);
            case DgpFeature.DGPFob:
                return String.Format(Resources2.GetBatteryUndercharged(), offSet);
            case DgpFeature.DGPMacroLogic:
                return String.Format(Resources2.GetBzDisOut(), offSet);
            case DgpFeature.DGPDoorControllerMacroLogic:
                return String.Format(Resources2.GetBzDisOut(), offSet);
            case DgpFeature.DGPScheduledAction:
                return String.Format(Resources2.GetBuzzer_ImgLocation(), offSet);
            case DgpFeature.DGPRegionConfiguration:
                return String.Format(Resources2.GetBzDisOut_ImgLocation(), offSet);
            case DgpFeature.DGPDoors:
                return String.Format(Resources2.GetDisconnectedOutput_ImgLocation(), offSet);
            case DgpFeature.DGPAssignedInputs:
                return String.Format(Resources2.GetDisconnectedOutput_Offset(), offSet);
            case DgpFeature.DGPAssignedOutputs:
                return String.Format(Resources2.GetDisconnectedOutput_Orientation(), offSet);
            case DgpFeature.DGPAssignedDGP:
                // Adds a group of 16 and a position within it. Offset 17 gives group (16/16)+1 = 2
                // and position 17%16 = 1. Offset 16 gives group 15/16+1 = 1 and position 16,
                // because remainder 0 maps to 16.
                return String.Format(Resources2.GetCtrlName(), offSet, (offSet - 1) / 16 + 1, offSet % 16 == 0 ? 16 : offSet % 16);
            case DgpFeature.DGPAssignedRAS:
                return String.Format(Resources2.GetCurrent(), offSet, (offSet - 1) / 16 + 1, offSet % 16 == 0 ? 16 : offSet % 16);
            case DgpFeature.DGPDoorReades:
                return String.Format(Resources2.GetCurrent_ImageLocation(), offSet);
            case DgpFeature.DGPCommPaths:
                return String.Format(Resources2.GetCurrent_ImageSize(), offSet);
            case DgpFeature.DGPAlarmControlLevel:
                return String.Format(Resources2.GetCBit_SwTh4_ImgSize(), offSet);
            case DgpFeature.DGPLifts:
                return String.Format(Resources2.GetDisConnOutFailure_ImgLocation(), offSet);
            case DgpFeature.DGPLiftsControlLevel:
                return String.Format(Resources2.GetDoorOpen(), offSet);
            // Both floor features share one caption pattern.
            case DgpFeature.DGPFloorOutputs:
            case DgpFeature.DGPFloorInputs:
                return String.Format(Resources2.GetDisconnOut_ImgSize(), offSet);
            default:
                return String.Format("Unkown DGP Type {0}, index {1} ", feature, offSet);
        }
    }

    /// <summary>
    /// The order matters: the specs must exist before the bag is fetched, and the callbacks must be
    /// wired before the first refresh. AdditionlData is attached last because refresh does not read
    /// it, while Assign does.
    /// </summary>
    internal void InitializeProperties()
    {
        mPB.PropertyCreator(GetMemberList(), null);
        mPropBag = mPB.GetPropertyBag();
        mPropBag.mOnServiceFun = new Action(RefreshPropertyGrid);
        mPropBag.mOnNotifyChanges = new Action<String>(FireNotifyChanges);
        RefreshPropertyGrid();
        mPropBag.AdditionlData = this.mTableData;
    }

    /// <summary>
    /// Forwards a change notice from the bag to the constructor's callback, if one was given.
    /// </summary>
    private void FireNotifyChanges(String value)
    {
        if(mRaiseNotifyChangesFun != null)
            mRaiseNotifyChangesFun(value);
    }

    /// <summary>
    /// Recomputes every row's value from the database; each row's Id is the slot number string from
    /// GetMemberList, parsed back to an int.
    /// </summary>
    private void RefreshPropertyGrid()
    {
        referRegionPropIdWithStringValues.Clear();
        foreach (PropertySpec ps in mPropBag.PropertySpecList)
        {
            ps.Value = GetReferencedSensor(int.Parse(ps.Id));
            bool isInputModule = (mPageKind == DgpPageKind.DGPControllerExpansion || mPageKind == DgpPageKind.DGPNetwork);
            // On expansion and network pages, slot 16 of the assigned-DGP list is locked.
            if (isInputModule && mFeature == DgpFeature.DGPAssignedDGP && int.Parse(ps.Id) == 16)
            {
                ps.PermanentReadOnly = true;
                ps.ReadOnly = true;
            }

            // Floor rows whose lookup returned null are locked. This method only sets these flags
            // and never clears them, so a row locked here is not unlocked by a later pass.
            if(isInputModule)
            {
                if((mFeature == DgpFeature.DGPFloorInputs || mFeature == DgpFeature.DGPFloorOutputs) && ps.Value == null)
                {
                    ps.PermanentReadOnly = true;
                    ps.ReadOnly = true;
                }
            }
        }
    }

    /// <summary>
    /// Builds the row's key pair (box id and slot number) and returns the display text from a
    /// helper chosen by page kind and feature. A new helper object is made for each row on every
    /// refresh.
    /// </summary>
    private string GetReferencedSensor(int aId)
    {
        Dictionary<string, int> ids = new Dictionary<string, int>
        {
            { "DGPMacroLogic_ID",this.mBoxId },
            { "TypeIndex",aId }
        };
        switch (mPageKind)
        {
            case DgpPageKind.DGPMacroLogic:
                DGPSensor sensor;

                // Only the fob feature takes the fob picker; every other feature uses the zone
                // editor on the sensor point table.
                if (mFeature != DgpFeature.DGPFob)
                {
                    sensor = new DgpSensorZoneEditor(mFailLog, ids, "DGPMacroLogic_SensorPoint_DerAud", mCommand, mTypesMaker, new Action(RefreshPropertyGrid));
                }
                else
                {
                    sensor = new DgpSensorFobPicker(mFailLog, ids, "DGPAccessFobs", mCommand, mTypesMaker, new Action(RefreshPropertyGrid));
                }

                return sensor.GetName();

            case DgpPageKind.DGPSchedules:

                DGPSensor sensorSchedule;

                if (mFeature != DgpFeature.DGPFob)
                {
                    sensorSchedule = new DgpSensorEditor(mFailLog, ids, "DGPMacroLogic_SensorPoint_DerAud", mCommand, mTypesMaker, new Action(RefreshPropertyGrid));
                }
                else
                {
                    sensorSchedule = new SensorIdDialog(mFailLog, ids, "DGPAccessFobs", mCommand, mTypesMaker, new Action(RefreshPropertyGrid));
                }
                return sensorSchedule.GetName();

            // Lights use helpers built from the connection and raw ids instead of the ids
            // dictionary.
            case DgpPageKind.DGPLights:

                if (mFeature != DgpFeature.DGPFob)
                {
                    return new DeviceEditorDialog(mBoxId, aId, mCommand.Connection, mTypesMaker, new Action(RefreshPropertyGrid)).GetName();
                }
                return new DgpFobNamer(mBoxId, aId, mCommand.Connection, mTypesMaker, new Action(RefreshPropertyGrid)).GetName();

            case DgpPageKind.DGPSensors:

                DGPSensor sensorRepeater;

                if (mFeature != DgpFeature.DGPFob)
                {
                    sensorRepeater = new DgpSensorEditor(mFailLog, ids, "DGPMacroLogic_SensorPoint_DerAud", mCommand, mTypesMaker, new Action(RefreshPropertyGrid));
                }
                else
                {
                    sensorRepeater = new HexValueForm(mFailLog, ids, "DGPAccessFobs", mCommand, mTypesMaker, new Action(RefreshPropertyGrid));
                }
                return sensorRepeater.GetName();

            // Dispose runs in finally, so the helper is released even when building the summary
            // throws.
            case DgpPageKind.DGPHardwareState:

                DGPSensor_PID pid = new DGPSensor_PID(mBoxId, aId, "DGPSensor_PID", mCommand, mTypesMaker);
                string tmpRetval;
                try
                {
                    tmpRetval = pid.GetSelectionSummary();
                }
                finally
                {
                    ((IDisposable)pid).Dispose();
                }
                return tmpRetval;
            // The main board shares the per-pass dictionary with the lookup, as most expansion and
            // network features do.
            case DgpPageKind.DGPMainBoard:

                return PropertyEditDialog.GetPropertyValue(mCommand, this.mBoxId, aId, this.mTypesMaker, this.referRegionPropIdWithStringValues);

            case DgpPageKind.DGPControllerExpansion:
            case DgpPageKind.DGPNetwork:

                // Each case opens a separate command on the same connection. The using block
                // disposes it after the return value has been computed.
                switch (mFeature)
                {
                    case DgpFeature.DGPDoors:
                        using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                        {
                            return DevicePropertyDialog.QueryScalarString(tmpCommand, this.mBoxId, aId, this.mTypesMaker);
                        }
                    case DgpFeature.DGPAssignedDGP:
                        using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                        {
                            return ItemSelectionForm.GetCachedCaption(tmpCommand, this.mBoxId, aId, this.mTypesMaker, this.referRegionPropIdWithStringValues);
                        }

                    case DgpFeature.DGPCommPaths:

                        using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                        {
                            return PageSettingsDialog.LoadDescription(tmpCommand, this.mBoxId, aId);
                        }
                    case DgpFeature.DGPAssignedRAS:

                        using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                        {
                            return PropertyDialogBase.GetCachedLabel(tmpCommand, this.mBoxId, aId, this.mTypesMaker, this.referRegionPropIdWithStringValues);
                        }
                    case DgpFeature.DGPAssignedInputs:
                    {
                        using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                        {
                            return TimeFrameEditorDialog.LookupCachedName(tmpCommand, this.mBoxId, aId, this.mTypesMaker, this.referRegionPropIdWithStringValues);
                        }
                    }
                    case DgpFeature.DGPAssignedOutputs:
                    {
                        using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                        {
                            return EnumLabelDialog.GetCachedLabel(tmpCommand, this.mBoxId, aId, this.mTypesMaker, this.referRegionPropIdWithStringValues);
                        }
                    }
                    case DgpFeature.DGPDoorReades:
                        {
                            using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                            {
                                return DeviceSettingsDialog.BuildGroupText(tmpCommand, this.mBoxId, aId, this.mTypesMaker, this.referRegionPropIdWithStringValues);
                            }
                        }
                    // Unlike most cases here, this lookup takes no TypeMaker.
                    case DgpFeature.DGPAlarmControlLevel:
                        using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                        {
                            return SingleSelectDialog.LookupEnumName(tmpCommand, this.mBoxId, aId, this.referRegionPropIdWithStringValues);
                        }
                    case DgpFeature.DGPDoorControllerMacroLogic:
                        using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                        {
                            return SettingsForm.GetCachedDescription(tmpCommand, this.mBoxId, aId, this.mTypesMaker, this.referRegionPropIdWithStringValues);
                        }
                    case DgpFeature.DGPScheduledAction:
                        using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                        {
                            return AccessModeDialog.BuildModeText(tmpCommand, this.mBoxId, aId, this.mTypesMaker, this.referRegionPropIdWithStringValues);
                        }
                    case DgpFeature.DGPRegionConfiguration:
                        using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                        {
                            return SimpleListDialogBase.GetCachedValueText(tmpCommand, this.mBoxId, aId, this.mTypesMaker, this.referRegionPropIdWithStringValues);
                        }
                    case DgpFeature.DGPLiftsControlLevel:
                        using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                        {
                            return DeviceDialog.LookupText(tmpCommand, this.mBoxId, aId, this.mTypesMaker, this.referRegionPropIdWithStringValues);
                        }
                    case DgpFeature.DGPFloorOutputs:
                        using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                        {
                            return SingleRecordDialog.LoadLookupText(tmpCommand, this.mBoxId, aId, this.mTypesMaker, this.referRegionPropIdWithStringValues);
                        }
                    case DgpFeature.DGPFloorInputs:
                        using (IDbCommand tmpCommand = mCommand.Connection.CreateCommand())
                        {
                            return NewPanelDialog.LookupDescription(tmpCommand, this.mBoxId, aId, this.mTypesMaker, this.referRegionPropIdWithStringValues);
                        }
                    // Features with no lookup here show an empty value; floor rows are locked only
                    // for null, so an empty string stays editable.
                    default:
                        return String.Empty;
                }
            // Page kinds not handled here always show an empty value.
            default:
                return String.Empty;
        }
    }
}
