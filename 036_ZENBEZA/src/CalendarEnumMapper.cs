/*
 * Translates between the program's function and device enums and the external calendar's
 * CalendarFunctionType and CalendarFunctionObject enums through two fixed lookup tables. Forward
 * conversions look up the key directly, while reverse conversions scan the table for entries whose
 * value matches and accept exactly one. A value missing from a table raises InvalidCastException
 * rather than falling back to a default, so adding a member to either enum needs a matching table
 * entry. A missing device is carried as CalendarFunctionObject.NotSet in one direction and as null
 * in the other.
 */
using ZENBEZA.ConfigurationControl.ExternalCalendar.Enums;
using ZENBEZA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds no state besides the two tables, which are only read after static initialization, so the
/// methods can be called in any order.
/// </summary>
internal static class CalendarEnumMapper
{
    /// <summary>
    /// zmiana z enuma na tesktowy CalendarFunctionType
    /// </summary>
    private static Dictionary<ZENBEZA.Utilities.FunctionType, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType> FunctionType_CalendarFunctionType = new Dictionary<ZENBEZA.Utilities.FunctionType, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType>
        {
            { FunctionType.None, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.None },
            { FunctionType.Set, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.Set },
            { FunctionType.Unset, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.Unset },
            { FunctionType.Chime, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.Chime },
            { FunctionType.SetFirstPart, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.FirstPartset },
            { FunctionType.SetSecondPart, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.SecondPartset},
            { FunctionType.ProhibitUnset, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.ProhibitUnset},
            { FunctionType.Shunt, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.Shunt },
            { FunctionType.KeypadControl, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.KeypadControl },
            { FunctionType.Trigger, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.Trigger},
            { FunctionType.UsergroupControl, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.UserGroupControlAction},
            { FunctionType.UserGroupAreaAccess, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.UserGroupAreaAccess},
            { FunctionType.DoorRTE, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.DoorRTE },
            { FunctionType.DoorLowSecurity, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.DoorLowSecurity },
            { FunctionType.DoorUnlocked, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.DoorUnlocked},
            { FunctionType.DoorGrooupAccess, ZENBEZA.ConfigurationControl.ExternalCalendar.Enums.CalendarFunctionType.DoorGroupAccess},
        };
    /// <summary>
    /// zmiana z enuma na tekstowy CalendarFunctionObject
    /// </summary>
    private static Dictionary<ZENBEZADevices, CalendarFunctionObject> ZENBEZADevices_CalendarFunctionObject = new Dictionary<ZENBEZADevices, CalendarFunctionObject>
        {
            { ZENBEZADevices.Area, CalendarFunctionObject.Area },
            { ZENBEZADevices.Keypad, CalendarFunctionObject.Keypad },
            { ZENBEZADevices.Usergroup, CalendarFunctionObject.UserGroup },
            { ZENBEZADevices.Output, CalendarFunctionObject.Trigger },
            { ZENBEZADevices.DoorGroup, CalendarFunctionObject.DoorGroup},
            { ZENBEZADevices.Door, CalendarFunctionObject.Door}
        };

    /// <summary>
    /// zmiana z enuma na tekstowy CalendarFunctionObject
    /// </summary>
    public static CalendarFunctionObject ToCalendarFunctionObject(ZENBEZADevices? ZENBEZADevices)
    {
        // A null device is not an error: it maps to NotSet, which ToDevice turns back into null.
        if (ZENBEZADevices.HasValue)
        {
            // The initial value is only a placeholder that TryGetValue overwrites.
            CalendarFunctionObject _returned = new CalendarFunctionObject();
            if (ZENBEZADevices_CalendarFunctionObject.TryGetValue(ZENBEZADevices.Value, out _returned))
            {
                return _returned;
            }
            // Devices outside the six table entries end here; note that Output maps to Trigger,
            // not to an object of its own name.
            throw new InvalidCastException();
        }
        else
        {
            return CalendarFunctionObject.NotSet;
        }

    }
    /// <summary>
    /// zmiana z tekstowy CalendarFunctionObject na enuma
    /// </summary>
    public static ZENBEZADevices? ToDevice(CalendarFunctionObject CalendarFunctionObject)
    {
        if (CalendarFunctionObject == CalendarFunctionObject.NotSet)
        {
            return null;
        }
        // Reverse lookup is a linear scan over the six pairs; for example, Trigger matches only
        // Output, so Output is returned.
        var _filtered = ZENBEZADevices_CalendarFunctionObject.Where(x => x.Value == CalendarFunctionObject);
        // Zero matches, or more than one if two devices shared an object, both fall through to the
        // exception below.
        if (_filtered.Count() == 1)
        {
            return _filtered.Select(x => x.Key).Single();
        }
        throw new InvalidCastException();
    }
    /// <summary>
    /// zmiana z enuma na tekstowy CalendarFunctionType
    /// </summary>
    public static CalendarFunctionType ToCalendarFunctionType(FunctionType FunctionType)
    {
        // The initial value is only a placeholder that TryGetValue overwrites.
        CalendarFunctionType _returned = new CalendarFunctionType();
        if (FunctionType_CalendarFunctionType.TryGetValue(FunctionType, out _returned))
        {
            return _returned;
        }
        // FunctionType members without an entry in the sixteen-row table throw here.
        throw new InvalidCastException();
    }
    /// <summary>
    /// zmiana z tekstowy CalendarFunctionType na enuma
    /// </summary>
    public static FunctionType ToFunctionType(CalendarFunctionType FunctionType)
    {
        // Reverse scan over all sixteen pairs. Names differ between the enums, so they cannot be
        // matched by name; for example, FirstPartset finds only SetFirstPart.
        var _filtered = FunctionType_CalendarFunctionType.Where(x => x.Value == FunctionType);
        if (_filtered.Count() == 1)
        {
            return _filtered.Select(x => x.Key).Single();
        }
        // Thrown when no pair, or more than one, carries the requested calendar type.
        throw new InvalidCastException();
    }

}
