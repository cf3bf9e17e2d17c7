/*
 * Carries a device state change: the device's universal identifier, an optional numeric
 * identifier, the new state and the comm service id, all fixed at construction.
 */
using System;
using UdPluginApi;

namespace RalroLin.Api
{
    public class PhysicalDeviceChangeEventArgs : EventArgs
    {
        private readonly int commServiceId;
        /// <summary>
        /// Nullable, so a change can be reported for a device that has no numeric identifier.
        /// </summary>
        private readonly int? deviceIdentifier;
        private readonly UdDeviceState deviceState;
        private readonly Guid universalIdentifier;

        public PhysicalDeviceChangeEventArgs(Guid universalIdentifier, int? deviceIdentifier, UdDeviceState deviceState, int commServiceId)
        {
            this.universalIdentifier = universalIdentifier;
            this.deviceIdentifier = deviceIdentifier;
            this.deviceState = deviceState;
            this.commServiceId = commServiceId;
        }

        public int CommServiceId => commServiceId;
        public int? DeviceIdentifier => deviceIdentifier;
        public UdDeviceState DeviceState => deviceState;
        public Guid UniversalIdentifier => universalIdentifier;
    }
}
