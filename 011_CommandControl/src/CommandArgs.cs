using System;
using EvteTix.CommandControl;
using UdPluginApi.Events;

/// <summary>
/// The command context a device control window keeps: which device, device type and command its
/// operations are sent for, and the host's handler that sends them.
/// </summary>
internal sealed class CommandArgs : IAsyncControlFormAction
{
    internal CommandArgs(int deviceIdentifier, int deviceType, int commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        DeviceIdentifier = deviceIdentifier;
        DeviceType = deviceType;
        CommandIdentifier = commandIdentifier;
        Action = action;
    }

    public EventHandler<EventUdDevicePerformOperationParameters> Action { get; set; }
    public int CommandIdentifier { get; set; }
    public int DeviceIdentifier { get; set; }
    public int DeviceType { get; set; }
}
