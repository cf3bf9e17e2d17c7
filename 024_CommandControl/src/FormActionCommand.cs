using System;
using Classic.CommandControl;
using UdPluginApi.Events;

/// <summary>
/// Holds the device, type and command ids plus the handler that the host raises for an operation.
/// </summary>
internal sealed class FormActionCommand : IAsyncControlFormAction
{
    private int _commandIdentifier;
    private int _deviceIdentifier;
    private int _deviceType;
    private EventHandler<EventUdDevicePerformOperationParameters> _action;


    public FormActionCommand(int deviceIdentifier, int deviceType, int commandIdentifier,
        EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        this._deviceIdentifier = deviceIdentifier;
        this._deviceType = deviceType;
        this._commandIdentifier = commandIdentifier;
        this.Action = action;
    }

    /// <summary>
    /// The setter appends with +=, so each assignment adds a subscriber instead of replacing the
    /// existing ones.
    /// </summary>
    public EventHandler<EventUdDevicePerformOperationParameters> Action
    {
        get => this._action;
        set => this._action += value;
    }

    public int CommandIdentifier
    {
        get => this._commandIdentifier;
        set => this._commandIdentifier = value;
    }

    public int DeviceIdentifier
    {
        get => this._deviceIdentifier;
        set => this._deviceIdentifier = value;
    }

    public int DeviceType
    {
        get => this._deviceType;
        set => this._deviceType = value;
    }
}
