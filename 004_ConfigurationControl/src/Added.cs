// Types the part's files use that no part of the tree declares, written from their callers
// (plainest form, only the members called). Numbers are this tree's own where nothing tells them.
using System.Collections.Generic;
using System.Data;
using BraleNix.Utilities;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;
using ZalvaRel.CustomReports;

/// <summary>
/// The part's string table, called by number (SQL text and names); its table and decoder are not in
/// the tree, so each lookup gives the number itself.
/// </summary>
internal static class StringTable
{
    internal static string Get(int key)
    {
        return "#" + key;
    }

    // Named entries (ZoneSelectorEditor's and EventRecordEditor's SQL, the name format): their text is not in the tree either,
    // so each gives its name.
    internal static string MaskListSql => "#MaskListSql";
    internal static string MaskInsUpdSql => "#MaskInsUpdSql";
    internal static string SelectedPanelIDSqlFormat => "#SelectedPanelIDSqlFormat";
    internal static string SelectedPanelIDsEndSql => "#SelectedPanelIDsEndSql";
    internal static string ZoneSqlFormat => "#ZoneSqlFormat";
    internal static string XDefaultDeviceNameFormat => "#XDefaultDeviceNameFormat";
    internal static string DuressPanelTypeDBCommandText => "#DuressPanelTypeDBCommandText";
    // DeviceConfigReader's panel query, its parameter and column names, the duress PIN loader name and the flagged-type message.
    internal static string Key_GetDuressValue_SQL => "#Key_GetDuressValue_SQL";
    internal static string Key_ParamIndex_SQL => "#Key_ParamIndex_SQL";
    internal static string Key_PanelType_SQL => "#Key_PanelType_SQL";
    internal static string Key_DuressPinLength_SQL => "#Key_DuressPinLength_SQL";
    internal static string Key_PanelModel_SQL => "#Key_PanelModel_SQL";
    internal static string Key_LoaderParams_SQL => "#Key_LoaderParams_SQL";
    internal static string Key_DuressPin_Loader => "#Key_DuressPin_Loader";
    internal static string InvalidTypeDurressException => "#InvalidTypeDurressException";

    internal static string bdb(int key)
    {
        return "#" + key;
    }
}

/// <summary>
/// Outcome of deleting the devices that depend on a deleted item (BraleNix's form of EvteTix's RelatedItemService).
/// </summary>
internal enum DeviceDeleteResult
{
    None,
    Deleted,
    Cancelled
}

/// <summary>
/// Where a property edit comes from.
/// </summary>
internal enum EditOrigin
{
    PropertyGrid,
    ExtraGrid
}

/// <summary>
/// Class code of a DGP device (the class column of its record): expanders 3, 4 (wireless) and 7,
/// door controllers 5, 8 and 10 (AtsDeviceConfigurator's class checks). The lower-case members are
/// the sensor editor's own kinds.
/// </summary>
internal enum DgpClassCode
{
    ZoneExpander = 1,
    OutputExpander = 2,
    InputExpander = 3,
    WirelessExpander = 4,
    IntelligentDgp = 5,
    Io = 6,
    InputOutputExpander = 7,
    DoorController = 8,
    FourDoorController = 10,
    io = 11,
    ioo = 12,
    installerSecurityLevel = 13,
    schedule = 14,
    defType = 15,
    triggerDGPSensor = 16,
    alarmLevel = 17,
    in2 = 18
}

/// <summary>
/// The kind of item a DGP editor shows (ZENBEZA's DgpFeature numbers).
/// </summary>
internal enum DgpItemKind
{
    DGPZone = 0,
    DGPFob = 1,
    DGPMacroLogic = 2,
    DGPDoors = 3,
    DGPAssignedInputs = 4,
    DGPAssignedOutputs = 5,
    DGPAssignedDGP = 6,
    DGPAssignedRAS = 7,
    DGPDoorReades = 8,
    DGPAlarmControlLevel = 9,
    DGPOnboardEthernet = 10,
    DGPCommPaths = 11,
    DGPDoorControllerMacroLogic = 12,
    DGPScheduledAction = 13,
    DGPRegionConfiguration = 14,
    DGPLifts = 15,
    DGPLiftsControlLevel = 16,
    DGPFloorOutputs = 17,
    DGPFloorInputs = 18
}

/// <summary>
/// Comparison of a value with a limit (or a range) in the range checks of an edit request.
/// </summary>
internal enum CompareOperator
{
    Equal,
    NotEqual,
    Greater,
    GreaterEqual,
    Less,
    LessEqual,
    BetweenGE,
    BetweenES,
    NumericRange,
    DateRange
}

internal static partial class FunctionKindMap
{
    /// <summary>
    /// Function types that share a category count as one kind.
    /// </summary>
    public enum FunctionCategory
    {
        NoImplement,
        AlarmOutPut,
        OrAndMask,
        IPLinkAlarm,
        ViewerAlarm,
        InnerError,
        InnerError2,
        Door,
        SoftwareDevice,
        Callpoint,
        Keys,
        Detector,
        Zone,
        Input,
        Relay,
        UserGroup,
        DoorGroupsControl,
        DoorGroupsDisable,
        ACPowerFailure,
        EarthLeakage,
        ExternalOutput,
        FireFightingRecovery,
        LinkageOutput,
        MatingOrganization
    }
}

/// <summary>
/// The device-specific hooks the configuration service calls around editing, deleting and adding
/// items (EvteTix's IConfigServiceExtra under the names AtsDeviceConfigurator gives them).
/// </summary>
internal interface IDeviceConfigurator
{
    TypeEditorClass Initialize(IDbCommand dbCmd, TypeMaker typeMaker, int panelId, XmlPropertyParser propertyParser, XmlLocationParser locationParser);
    bool ValidatePropertyChange(PropertySpecDescriptor descriptor, object oldValue, ref object newValue, IList<long> ids, string devType, EditOrigin origin);
    void AddExtraPropertyPages(string devType, AddPropertyEditorDelegate addEditor, int id);
    List<ExtraReportDelegate> GetExtraReports();
    DeviceDeleteResult DeleteDependentDevices(ICollection<int> ids, TTreeDeviceData device, ATS1000DeviceTreeDef treeDef, params ATSDevices[] deletedTypes);
    Dictionary<string, DeviceLocation> GetDeviceLocations(TTreeDeviceData device, int panelId, bool showAll, ATS1000DeviceTreeDef treeDef, out GetNewItemNameDelegate getNewItemName);
    bool CanDeleteItems(string devType, IEnumerable<DeviceItemData> items);
    void AfterPropertyChanged(PropertySpec spec, object value, IList<long> ids);
    IUdCustomReportsProvider CreateCustomReportsProvider(IUdContext context);
    string GetValidationError();
    void AfterDevicesAdded(TTreeDeviceData device, List<int> ids, int areaValue, int limit);
}
