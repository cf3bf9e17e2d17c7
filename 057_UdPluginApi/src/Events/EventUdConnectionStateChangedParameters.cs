/*
 * Carries a device's new connection state for listeners, keyed by device identifier.
 */
using System;

namespace UdPluginApi.Events
{
    public class EventUdConnectionStateChangedParameters : EventArgs
    {
        public readonly UdModemState ModemState;
        public readonly int DeviceIdentifier;
        public readonly UdDeviceState DeviceState;
        public EventUdConnectionStateChangedParameters(int deviceId, UdDeviceState deviceState)
        {
            DeviceIdentifier = deviceId;
            DeviceState = deviceState;
        }
        /// <summary>
        /// Example: device 4 going Online prints "device id: 4, state: …". UdDeviceState has
        /// aliases (Connected, Active), and Enum.ToString may print any of them.
        /// </summary>
        public override string ToString()
        {
            return string.Format("device id: {0}, state: {1}", DeviceIdentifier, DeviceState.ToString());
        }
    }
}
