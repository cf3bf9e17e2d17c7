/*
 * Carries a device's named boolean flags, together with the device identifier, type and index.
 */
using System;
using System.Collections.Generic;

namespace UdPluginApi.Events
{
    public class EventUdDeviceFlagsChangedParameters : EventArgs
    {
        public readonly int DeviceIdentifier;
        public readonly int DeviceType;
        public readonly int DeviceIndex;
        /// <summary>
        /// The constructor stores the caller's dictionary itself, not a copy; the readonly field
        /// stops reassignment but not edits to its entries.
        /// </summary>
        public readonly IDictionary<string, bool> DeviceFlags;
        public EventUdDeviceFlagsChangedParameters(int deviceIdentifier, int deviceType, int deviceIndex, IDictionary<string,bool> flags)
        {
            DeviceIdentifier = deviceIdentifier;
            DeviceType = deviceType;
            DeviceIndex = deviceIndex;
            DeviceFlags = flags;
        }
        /// <summary>
        /// The flags are not printed. Example: device 2, type 5, index 0 prints "device id: 2,
        /// device type: 5, device index: 0".
        /// </summary>
        public override string ToString()
        {
            return string.Format("device id: {0}, device type: {1}, device index: {2}", DeviceIdentifier, DeviceType, DeviceIndex);
        }
    }
}
