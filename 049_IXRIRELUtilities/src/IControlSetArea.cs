/*
 * Sets areas normally or forced. It reads faults, active items and inhibited items with a getFirst
 * flag, and inhibits faults or active items by a short event id.
 */
namespace IXRIREL.Utilities
{
    public interface IControlSetArea : IControlGeneric
    {
        bool SetAreas();
        ControlAreaAlarm GetFault(bool getFirst);
        ControlAreaAlarm GetActive(bool getFirst);
        ControlAreaAlarm GetInhibited(bool getFirst);
        bool InhibitFault(short eventId);
        bool InhibitActive(short eventId);
        bool ForcedSetAreas();
    }


}
