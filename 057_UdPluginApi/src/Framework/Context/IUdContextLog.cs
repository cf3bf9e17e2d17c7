/*
 * Writes a log line with severity, numeric code and message.
 */
namespace UdPluginApi.Framework.Context
{
    public interface IUdContextLog
    {
        void Log(UdLogSeverity severity, int code, string message);
    }
}
