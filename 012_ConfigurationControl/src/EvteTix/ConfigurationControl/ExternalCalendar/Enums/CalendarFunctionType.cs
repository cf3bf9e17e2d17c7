/*
 * Lists calendar function kinds; None is 0, so a default-initialised field reads as None, and the
 * rest count up implicitly to DoorGroupAccess at 15.
 */
namespace EvteTix.ConfigurationControl.ExternalCalendar.Enums
{
    public enum CalendarFunctionType
    {
        None,
        Set,
        Unset,
        Chime,
        FirstPartset,
        SecondPartset,
        ProhibitUnset,
        Shunt,
        KeypadControl,
        Trigger,
        UserGroupControlAction,
        UserGroupAreaAccess,
        DoorRTE,
        DoorLowSecurity,
        DoorUnlocked,
        DoorGroupAccess
    }
}
