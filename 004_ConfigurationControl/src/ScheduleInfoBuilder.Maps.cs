// Written from ScheduleInfoBuilder's calls (after EvteTix 012's ScheduleBuilder2 maps: ActionIdConverter, DeviceFunctionMap,
// FunctionAreaMapper): the schedule actions' ids, the device each action belongs to, its pick lists and the view kinds.
// The six action devices are DeviceCatalog's six (ArResume_DevType_1..6), taken in the order ScheduleInfoBuilder lists the actions.
using System.Collections.Generic;
using System.Linq;
using BraleNix.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// How the schedule editor shows an action (ScheduleInfoBuilder): a plain action, a timer relay, or the camera's
/// door-group/door lists (012's view numbers 0, 1, 2).
/// </summary>
internal enum ScheduleActionViewType
{
    Action = 0,
    ActionTimerRelay = 1,
    Camera = 2
}

/// <summary>
/// The name of the panel's type definition that localizes the actions (ScheduleInfoBuilder reads it through TypeMaker);
/// its members come from the panel's definitions.
/// </summary>
internal enum ActionParameterLocalizationType
{
}

/// <summary>
/// The interval options of a synchronised expansion module relay; IntervalStart is the one a sync action can't pick
/// (012 removes option 1).
/// </summary>
internal enum ActExpModuleRelayIntervalParams
{
    IntervalStart = 1
}

/// <summary>
/// The schedule editor's ids of the actions and action devices. BraleNix has no calendar numbering of its own, so each
/// keeps its number (as the types 012's ActionIdConverter doesn't name); no device is 0.
/// </summary>
internal static class FunctionTypeMapper
{
    public static int ToValue(FunctionType type)
    {
        return (int)type;
    }

    public static int ToValue(ATSDevices? device)
    {
        return device.HasValue ? (int)device.Value : 0;
    }
}

/// <summary>
/// The device each schedule action belongs to, and the default action of each device (the first it lists).
/// </summary>
internal static class DeviceMapper
{
    private static readonly Dictionary<FunctionType, ATSDevices> devices = new Dictionary<FunctionType, ATSDevices>
    {
        { FunctionType.ActExpModuleRelayActionTimer, ATSDevices.DevA },
        { FunctionType.ActExpModuleRelayActivation, ATSDevices.DevA },
        { FunctionType.ActExpModuleRelayPowerOff, ATSDevices.DevA },
        { FunctionType.ActExpModuleRelaySyncClockwise, ATSDevices.DevX },
        { FunctionType.ActExpModuleRelaySyncAnticlockwise, ATSDevices.DevX },
        { FunctionType.ActExpModuleRelaySyncUltima, ATSDevices.DevX },
        { FunctionType.ActExpModuleRelaySyncPenultima, ATSDevices.DevX },
        { FunctionType.ActIntModuleRelayActionTimer, ATSDevices.DevB },
        { FunctionType.ActIntModuleRelayPowerOff, ATSDevices.DevB },
        { FunctionType.ActIntModuleRelayArmStatus, ATSDevices.DevB },
        { FunctionType.ActDoorGroupArmStatus, ATSDevices.DevAA_1 },
        { FunctionType.ActDoorGroupRelayActionTimer, ATSDevices.DevAA_2 },
        { FunctionType.ActDoorGroupRelayPowerOff, ATSDevices.DevAA_2 },
        { FunctionType.ActDoorGroupRelayArmStatus, ATSDevices.DevAA_2 },
        { FunctionType.ActCameraTakePicture, ATSDevices.DevAA_3 }
    };

    /// <summary>
    /// Null for a function that is no schedule action.
    /// </summary>
    public static ATSDevices? GetATSDevice(FunctionType type)
    {
        ATSDevices device;
        return devices.TryGetValue(type, out device) ? device : (ATSDevices?)null;
    }

    /// <summary>
    /// The device's first action; null for a null or unknown device.
    /// </summary>
    public static FunctionType? GetDefaultAction(ATSDevices? device)
    {
        return devices.Where(d => device.HasValue && d.Value == device.Value).Select(d => (FunctionType?)d.Key).FirstOrDefault();
    }

    /// <summary>
    /// The synchronised expansion module relay actions, whose interval and mode lists are swapped.
    /// </summary>
    public static bool IsSync(FunctionType type)
    {
        return type == FunctionType.ActExpModuleRelaySyncClockwise || type == FunctionType.ActExpModuleRelaySyncAnticlockwise
            || type == FunctionType.ActExpModuleRelaySyncUltima || type == FunctionType.ActExpModuleRelaySyncPenultima;
    }
}

/// <summary>
/// The list a schedule action's targets are picked from (012's FunctionAreaMapper): the arm-status actions pick the
/// panel's areas, any number of them; the others have no list in the panel's device list (null).
/// </summary>
internal static class ItemDataLookup
{
    public static List<ItemData> GetFunctionGroup(Dictionary<string, List<ItemData>> deviceList, FunctionType type, bool areasExist)
    {
        return IsMultiple(type) ? deviceList["Areas"] : null;
    }

    public static bool IsMultiple(FunctionType type)
    {
        return type == FunctionType.ActIntModuleRelayArmStatus || type == FunctionType.ActDoorGroupArmStatus
            || type == FunctionType.ActDoorGroupRelayArmStatus;
    }
}

/// <summary>
/// ScheduleInfoBuilder's queries on the panel's condition filters and named special days (051 Scripts/1.0.sql).
/// </summary>
internal static partial class Strings
{
    public const string GetFilters = "SELECT ID_INDEX, FLTA_NAME FROM CONDITION_FILTERS WHERE ID_PANEL = @IdPanel ORDER BY ID_INDEX";
    public const string GetSpecialDays = "SELECT ID_SPECIALDAY, ID_PANEL, ID_INDEX, SPECIALDAY_NAME FROM SCHE_SPECIALDAYS WHERE ID_PANEL = @IdPanel ORDER BY ID_INDEX";
    public const string RemoveSpecialDay = "DELETE FROM SCHE_SPECIALDAYS WHERE ID_INDEX = @IdIndex AND ID_PANEL = @IdPanel";
}
