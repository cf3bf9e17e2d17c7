/*
 * Carries one device log line: severity, numeric code and message text.
 */
using System;

namespace UdPluginApi.Events
{
    public class EventUdDeviceLog : EventArgs
    {
        public readonly int DeviceIdentifier;
        public readonly UdLogSeverity Severity;
        public readonly int Code;
        public readonly string Message;
        public EventUdDeviceLog(int deviceIdentifier, UdLogSeverity severity, int code, string message)
        {
            DeviceIdentifier = deviceIdentifier;
            Severity = severity;
            Code = code;
            Message = message;
        }
    }
}
