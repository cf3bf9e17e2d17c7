/*
 * Names, by identifier alone, the device whose alarms changed.
 */
using System;

namespace UdPluginApi.Events
{
    public class EventUdDeviceAlarmsChangedParameters : EventArgs
    {
        public readonly int DeviceIdentifier;
        public EventUdDeviceAlarmsChangedParameters(int deviceIdentifier)
        {
            DeviceIdentifier = deviceIdentifier;
        }
    }
}
