/*
 * Runs door commands through an IControlCDCDoor session at the first authorisation level,
 * reporting under the CDC door operation state. GetDescription and GetArguments give each command
 * its text and session key; the key is the same one the CDC controller uses for door, lift and
 * floor sessions. BindActions puts the matching handler into alarmIdSink, and each handler
 * forwards the short device number d to GetControl().
 */
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;
using System;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class CdcDoorControl : IndexedProgressControl<IControlCDCDoor, CDCDoorCommand>
{
    /// <summary>
    /// Extra values from the caller; only TimeOpen reads them.
    /// </summary>
    private readonly object[] _arguments;
    private int[] Index;

    internal CdcDoorControl( IUdFailureLog? failureLog, IActiveSystemControl? activeSystemControl, int deviceNumber, CDCDoorCommand action, int[]? primaryDeviceKeys, EventHandler<EventUdDeviceControlProgressChangedParameters>? updateProgress, EventHandler<EventUdDeviceLog>? eventUdDeviceLog, object[] arguments )
        : base( failureLog, activeSystemControl, deviceNumber, action, primaryDeviceKeys, updateProgress, eventUdDeviceLog, ControlMode.AuthLvl1, ControlState.CdcDoorOperation )
    {
        _arguments = arguments;
    }

    /// <inheritdoc />
    protected internal override string? GetDescription( CDCDoorCommand action )
    {
        // Six commands have text; any other value returns null.
        switch( action )
        {
            case CDCDoorCommand.Open:
                return LocalizedStrings.GetResourceText062();
            case CDCDoorCommand.TimeOpen:
                return LocalizedStrings.GetResourceText063();
            case CDCDoorCommand.Lock:
                return LocalizedStrings.GetResourceText061();
            case CDCDoorCommand.Unlock:
                return LocalizedStrings.GetResourceText064();
            case CDCDoorCommand.Disable:
                return LocalizedStrings.GetResourceText059();
            case CDCDoorCommand.Enable:
                return LocalizedStrings.GetResourceText060();
            default:
                return null;
        }
    }

    /// <inheritdoc />
    protected internal override string[]? GetArguments( CDCDoorCommand action ) => action is CDCDoorCommand.Open or CDCDoorCommand.TimeOpen or CDCDoorCommand.Lock or CDCDoorCommand.Unlock or CDCDoorCommand.Disable or CDCDoorCommand.Enable ? new[] { ResourceDecoder.GetString( 1698622584 ) } : null;

    /// <inheritdoc />
    protected internal override void BindActions( CDCDoorCommand action )
    {
        // A command with no case leaves alarmIdSink as it was.
        switch( action )
        {
            case CDCDoorCommand.Open:
                alarmIdSink = Open;
                break;

            case CDCDoorCommand.TimeOpen:
                alarmIdSink = TimeOpen;
                break;

            case CDCDoorCommand.Lock:
                alarmIdSink = Lock;
                break;

            case CDCDoorCommand.Unlock:
                alarmIdSink = Unlock;
                break;

            case CDCDoorCommand.Disable:
                alarmIdSink = Disable;
                break;

            case CDCDoorCommand.Enable:
                alarmIdSink = Enable;
                break;
        }
    }

    private void Open( short d )
    {
        GetControl().Open( d );
    }

    private void TimeOpen( short d )
    {
        // _arguments must be non-empty and its first element must be a boxed byte, since unboxing
        // to byte throws InvalidCastException for any other boxed type, such as an int.
        GetControl().TimeOpen( d, (byte)_arguments[0] );
    }

    private void Lock( short d )
    {
        GetControl().Lock( d );
    }

    private void Unlock( short d )
    {
        GetControl().Unlock( d );
    }

    private void Disable( short d )
    {
        GetControl().Disable( d );
    }

    private void Enable( short d )
    {
        GetControl().Enable( d );
    }
}
