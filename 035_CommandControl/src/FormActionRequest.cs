/*
 * Holds the device id, device type, command id and operation callback of one form action request
 * as settable properties.
 */
using System;
using ZENBEZA.CommandControl;
using UdPluginApi.Events;

internal sealed class FormActionRequest : IAsyncControlFormAction
{
    int _commandId;

    int _deviceId;

    int _deviceType;

    EventHandler<EventUdDevicePerformOperationParameters> _action;

    public FormActionRequest(int deviceId, int deviceType, int commandId, EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        DeviceIdentifier = deviceId;
        DeviceType = deviceType;
        CommandIdentifier = commandId;
        Action = action;
    }

    /// <summary>
    /// The setter adds the handler to the existing delegate instead of replacing it, so each
    /// assignment subscribes one more handler. Assigning null leaves the delegate as it was.
    /// </summary>
    public EventHandler<EventUdDevicePerformOperationParameters> Action
    {
        set
        {
            this._action += value;
        }

        get
        {
            return this._action;
        }
    }

    public int CommandIdentifier
    {
        set
        {
            this._commandId = value;
        }

        get
        {
            return this._commandId;
        }
    }

    public int DeviceIdentifier
    {
        set
        {
            this._deviceId = value;
        }

        get
        {
            return this._deviceId;
        }
    }

    public int DeviceType
    {
        set
        {
            this._deviceType = value;
        }

        get
        {
            return this._deviceType;
        }
    }
}
