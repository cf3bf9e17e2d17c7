using System.Collections.Generic;
using System.Linq;
using EvteTix.ConfigurationControl.ExternalCalendar.Enums;
using EvteTix.Utilities;

/// <summary>
/// Maps the panel's function and device types to the calendar's action ids and back (ZENBEZA's
/// CalendarEnumMapper in this family's names). A type the calendar does not name keeps its number.
/// </summary>
internal static class ActionIdConverter
{
    private static readonly Dictionary<FunctionType, CalendarFunctionType> functions = new Dictionary<FunctionType, CalendarFunctionType>
    {
        { FunctionType.None, CalendarFunctionType.None },
        { FunctionType.Set, CalendarFunctionType.Set },
        { FunctionType.Unset, CalendarFunctionType.Unset },
        { FunctionType.Partset, CalendarFunctionType.FirstPartset },
        { FunctionType.SecondPartset, CalendarFunctionType.SecondPartset },
        { FunctionType.ProhibitUnset, CalendarFunctionType.ProhibitUnset },
        { FunctionType.Shunt, CalendarFunctionType.Shunt },
        { FunctionType.Trigger, CalendarFunctionType.Trigger },
        { FunctionType.UserGroupControl, CalendarFunctionType.UserGroupControlAction },
        { FunctionType.UGAreaAccess, CalendarFunctionType.UserGroupAreaAccess },
        { FunctionType.DoorRTE, CalendarFunctionType.DoorRTE },
        { FunctionType.DoorLS, CalendarFunctionType.DoorLowSecurity },
        { FunctionType.DoorUnlocked, CalendarFunctionType.DoorUnlocked },
        { FunctionType.OpenDoorGroup, CalendarFunctionType.DoorGroupAccess }
    };

    private static readonly Dictionary<ATSDevices, CalendarFunctionObject> devices = new Dictionary<ATSDevices, CalendarFunctionObject>
    {
        { ATSDevices.AreasDev, CalendarFunctionObject.Area },
        { ATSDevices.UserGrpDev, CalendarFunctionObject.UserGroup },
        { ATSDevices.OutputDev, CalendarFunctionObject.Trigger },
        { ATSDevices.DoorGroupDev, CalendarFunctionObject.DoorGroup },
        { ATSDevices.DoorDev, CalendarFunctionObject.Door }
    };

    public static CalendarFunctionType Convert(FunctionType type)
    {
        CalendarFunctionType ret;
        return functions.TryGetValue(type, out ret) ? ret : (CalendarFunctionType)(int)type;
    }

    public static FunctionType Convert(CalendarFunctionType type)
    {
        var found = functions.Where(f => f.Value == type).Select(f => (FunctionType?)f.Key).FirstOrDefault();
        return found ?? (FunctionType)(int)type;
    }

    public static CalendarFunctionType ToActionId(FunctionType type)
    {
        return Convert(type);
    }

    /// <summary>
    /// A null device is NotSet.
    /// </summary>
    public static CalendarFunctionObject ToActionId(ATSDevices? device)
    {
        CalendarFunctionObject ret;
        if (!device.HasValue) return CalendarFunctionObject.NotSet;
        return devices.TryGetValue(device.Value, out ret) ? ret : (CalendarFunctionObject)(int)device.Value;
    }
}
