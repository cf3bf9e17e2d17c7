/*
 * Severity levels for service log entries, with None as the zero default.
 */
namespace CommunicationManager
{
    public enum ServiceLogSeverity
    {
        None = 0,
        Exception = 1,
        Request = 2,
        Callback = 3,
    }
}
