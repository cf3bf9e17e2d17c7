/*
 * Unsets areas. It reads alarms and faults with a getFirst flag, confirms each by a short event
 * id, or skips.
 */
namespace IXRIREL.Utilities
{
    public interface IControlUnsetArea : IControlGeneric
    {
        bool UnsetAreas();
        ControlAreaAlarm GetAlarm(bool getFirst);
        bool ConfirmAlarm(short eventId);
        ControlAreaAlarm GetFault(bool getFirst);
        bool ConfirmFault(short eventId);
        void Skip();

    }


}
