/*
 * Holds one control form action: the device identifier, device type and command identifier plus
 * the operation handler to invoke. The constructor fills all four, and each stays settable
 * afterwards through the interface.
 */
using System;

using UdPluginApi.Events;

namespace SYTELOR.CommandControl
{
    public class AsyncControlFormAction : IAsyncControlFormAction
    {
        public AsyncControlFormAction(Int32 deviceIdentifier, Int32 deviceType, Int32 commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action)
        {
            DeviceIdentifier = deviceIdentifier;
            DeviceType = deviceType;
            CommandIdentifier = commandIdentifier;
            Action = action;
        }

        public EventHandler<EventUdDevicePerformOperationParameters> Action { get; set; }
        public Int32 CommandIdentifier { get; set; }
        public Int32 DeviceIdentifier { get; set; }
        public Int32 DeviceType { get; set; }
    }
}
