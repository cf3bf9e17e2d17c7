/*
 * Enums for external-calendar actions: the view type, the object a calendar function targets, and
 * the function applied. Each enum has zero as its unset member, so a fresh field reads
 * DefaultView, NotSet or None.
 */
namespace ZENBEZA.ConfigurationControl.ExternalCalendar.Enums
{
    public enum ActionViewType
    {
        DefaultView = 0,
        ModeView = 1,
        MatrixView = 2
    }

    public enum CalendarFunctionObject
    {
        NotSet = 0,
        Area = 1,
        Keypad = 2,
        UserGroup = 3,
        Trigger = 4,
        DoorGroup = 5,
        Door = 6
    }

    public enum CalendarFunctionType
    {
        None = 0,
        Set = 1,
        Unset = 2,
        Chime = 3,
        FirstPartset = 4,
        SecondPartset = 5,
        ProhibitUnset = 6,
        Shunt = 7,
        KeypadControl = 8,
        Trigger = 9,
        UserGroupControlAction = 10,
        UserGroupAreaAccess = 11,
        DoorRTE = 12,
        DoorLowSecurity = 13,
        DoorUnlocked = 14,
        DoorGroupAccess = 15,
    }
}
