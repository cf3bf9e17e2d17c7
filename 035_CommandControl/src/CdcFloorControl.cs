/*
 * Runs the floor Access and Secure commands for a floor number that is supplied to alarmIdSink.
 * BindActions picks which of the two methods becomes alarmIdSink. Both pass the first constructor
 * parameter, unboxed as a short, together with the floor.
 */
using System;
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class CdcFloorControl : 
    IndexedProgressControl<IControlCDCFloor, CDCFloorCommand>
{
    private readonly object[] _parameters;
    private int[] _floorsIds;

    internal CdcFloorControl(
        IUdFailureLog logger, 
        IActiveSystemControl activeSystem,
        int deviceId, 
        CDCFloorCommand command,
        int[] features, 
        EventHandler<EventUdDeviceControlProgressChangedParameters> progress,
        EventHandler<EventUdDeviceLog> log,
        object[] parameters)
        : base(logger, activeSystem, deviceId, command, features, progress, log, ControlMode.ControlledByAs, ControlState.Busy)
    {
        this._parameters = parameters;
    }

    /// <summary>
    /// Localized text for the two supported commands. Any other command has no description and gets
    /// null.
    /// </summary>
    protected internal override string GetDescription(CDCFloorCommand command)
    {
        switch (command)
        {
            case CDCFloorCommand.Access: return LocalizedStrings.GetResourceText082();
            case CDCFloorCommand.Secure: return LocalizedStrings.GetResourceText083();
            default: return null;
        }
    }

    /// <summary>
    /// One argument for either supported command, null otherwise. It does not read _parameters, so
    /// it gives the same result even if called before the constructor body has run.
    /// </summary>
    protected internal override string[] GetArguments(CDCFloorCommand command)
    {
        if (command == CDCFloorCommand.Access || command == CDCFloorCommand.Secure)
        {
            return new[] { ResourceDecoder.GetString(1698622584) };
        }

        return null;
    }

    protected internal override void BindActions(CDCFloorCommand command)
    {
        // Other commands leave alarmIdSink unchanged.
        switch (command)
        {
            case CDCFloorCommand.Access: this.alarmIdSink = this.AccessCdcFloor; return;
            case CDCFloorCommand.Secure: this.alarmIdSink = this.SecureCdcFloor; return;
        }
    }

    /// <summary>
    /// _parameters must be non-empty and hold a boxed short first, or the unboxing cast throws.
    /// </summary>
    private void SecureCdcFloor(short floor)
    {
        GetControl().Secure((short)this._parameters[0], floor);
    }

    private void AccessCdcFloor(short floor)
    {
        GetControl().Access((short)this._parameters[0], floor);
    }
}
