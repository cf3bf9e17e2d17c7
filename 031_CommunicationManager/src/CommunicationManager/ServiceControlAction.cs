/*
 * Control actions that can be requested for the service; None is zero and the default.
 */
namespace CommunicationManager
{
    public enum ServiceControlAction
    {
        None = 0,
        RestartService = 1,
        RestartModems = 2,
        SuspendModem = 3,
        ResumeModem = 4,
    }
}
