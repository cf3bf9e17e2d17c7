/*
 * Names a device by identifier alone.
 */
using System;

namespace UdPluginApi.Events
{
    public class EventUdDeviceIdParameters : EventArgs
    {
        public readonly int DeviceIdentifier;
        public EventUdDeviceIdParameters(int deviceIdentifier)
        {
            DeviceIdentifier = deviceIdentifier;
        }
    }
}
