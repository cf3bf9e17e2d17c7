/*
 * Calendar target objects, with NotSet as the zero default.
 */
namespace EvteTix.ConfigurationControl.ExternalCalendar.Enums
{
    public enum CalendarFunctionObject
    {
        NotSet,
        Area,
        Keypad,
        UserGroup,
        Trigger,
        DoorGroup,
        Door
    }
}
