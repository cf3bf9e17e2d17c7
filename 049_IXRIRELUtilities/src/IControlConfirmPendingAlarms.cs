/*
 * Reads pending alarms with a getFirst flag and confirms each by a short event id.
 */
namespace IXRIREL.Utilities
{
    public interface IControlConfirmPendingAlarms : IControlGeneric
    {
        bool StartConfirm();
        ControlAreaAlarm GetAlarm(bool getFirst);
        bool ConfirmAlarm(short eventId);
    }


}
