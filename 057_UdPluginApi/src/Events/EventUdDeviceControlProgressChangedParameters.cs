/*
 * Carries one progress report from a device control operation: a progress number, a message and
 * its UdLogSeverity. Nothing here checks the progress range.
 */
using System;

namespace UdPluginApi.Events
{
    public class EventUdDeviceControlProgressChangedParameters : EventArgs
    {
        public readonly int DeviceIdentifier;
        public readonly int Progress;
        public readonly string Message;
        public readonly UdLogSeverity Severity;
        public EventUdDeviceControlProgressChangedParameters(int deviceIdentifier, int progress, string message, UdLogSeverity severity)
        {
            DeviceIdentifier = deviceIdentifier;
            Progress = progress;
            Message = message;
            Severity = severity;
        }
    }
}
