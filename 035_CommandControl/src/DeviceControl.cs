/*
 * Runs general device commands, such as isolation, battery tests, forced states, sensor resets and
 * a CDC data request, through an IControlDevice session. The session uses the first authorisation
 * level and reports under the device operation state. The device type given at construction goes
 * with every control call except the CDC data request, which passes only d. GetDescription
 * supplies each command's text. GetArguments returns the same single session key for every
 * command. BindActions stores the matching handler in alarmIdSink.
 */
using ZENBEZA.Utilities;
using System;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class DeviceControl : IndexedProgressControl<IControlDevice, DeviceCommand>
{
    /// <summary>
    /// Passed as the first argument of every control call except GetDoorCDCData.
    /// </summary>
    private readonly short _deviceType;
    /// <summary>
    /// Extra values from the caller; only BatteryTestStart reads them.
    /// </summary>
    private readonly object[] _arguments;

    internal DeviceControl( IUdFailureLog? failureLog, IActiveSystemControl? activeSystemControl, int deviceNumber, DeviceCommand action, short deviceType, int[]? primaryDeviceKeys, EventHandler<EventUdDeviceControlProgressChangedParameters>? updateProgress, EventHandler<EventUdDeviceLog>? eventUdDeviceLog, object[] arguments )
        : base( failureLog, activeSystemControl, deviceNumber, action, primaryDeviceKeys, updateProgress, eventUdDeviceLog, ControlMode.AuthLvl1, ControlState.DeviceOperation )
    {
        _deviceType = deviceType;
        _arguments = arguments;
    }

    /// <inheritdoc />
    protected internal override string? GetDescription( DeviceCommand action )
    {
        // Commands without a case get null text.
        switch( action )
        {
            case DeviceCommand.Isolate:
                return LocalizedStrings.GetResourceText025();
            case DeviceCommand.Unisolate:
                return LocalizedStrings.GetResourceText027();
            case DeviceCommand.BatteryTestStart:
                return LocalizedStrings.GetResourceText026();
            case DeviceCommand.BatteryTestCancel:
                return LocalizedStrings.GetResourceText021();
            case DeviceCommand.ForceActivate:
                return LocalizedStrings.GetResourceText022();
            case DeviceCommand.ForceDeactivate:
                return LocalizedStrings.GetResourceText024();
            case DeviceCommand.ForceCancel:
                return LocalizedStrings.GetResourceText023();
            case DeviceCommand.SensorReset:
                return LocalizedStrings.GetResourceText112();
            case DeviceCommand.GetCdcData:
                return LocalizedStrings.GetResourceText101();
            default:
                return null;
        }
    }

    /// <inheritdoc />
    protected internal override string[] GetArguments( DeviceCommand action ) => [ResourceDecoder.GetString( 1698622548 )];

    /// <inheritdoc />
    protected internal override void BindActions( DeviceCommand action )
    {
        // A command with no case leaves alarmIdSink unchanged.
        switch( action )
        {
            case DeviceCommand.Isolate:
                alarmIdSink = Isolate;
                break;

            case DeviceCommand.Unisolate:
                alarmIdSink = UnIsolate;
                break;

            case DeviceCommand.BatteryTestStart:
                alarmIdSink = BatteryTestStart;
                break;

            case DeviceCommand.BatteryTestCancel:
                alarmIdSink = BatteryTestCancel;
                break;

            case DeviceCommand.ForceActivate:
                alarmIdSink = ForceActivate;
                break;

            case DeviceCommand.ForceDeactivate:
                alarmIdSink = ForceInactivate;
                break;

            case DeviceCommand.ForceCancel:
                alarmIdSink = ForceCancel;
                break;

            case DeviceCommand.SensorReset:
                alarmIdSink = ResetSckey;
                break;

            case DeviceCommand.GetCdcData:
                alarmIdSink = GetDoorCdcData;
                break;
        }
    }

    private void Isolate( short d )
    {
        GetControl().Isolate( _deviceType, d );
    }

    private void UnIsolate( short d )
    {
        GetControl().UnIsolate( _deviceType, d );
    }

    private void BatteryTestStart( short d )
    {
        // _arguments[0] must hold a boxed short, since unboxing to short fails for any other boxed
        // type, including an int.
        GetControl().StartBatteryTest( _deviceType, d, (short)_arguments[0] );
    }

    private void BatteryTestCancel( short d )
    {
        GetControl().CancelBatteryTest( _deviceType, d );
    }

    private void ForceActivate( short d )
    {
        GetControl().ForceActivate( _deviceType, d );
    }

    private void ForceInactivate( short d )
    {
        GetControl().ForceInactivate( _deviceType, d );
    }

    private void ForceCancel( short d )
    {
        GetControl().ForceCancel( _deviceType, d );
    }

    private void ResetSckey( short d )
    {
        GetControl().ResetSCKey( _deviceType, d );
    }

    private void GetDoorCdcData( short d )
    {
        // The only call here without _deviceType: the CDC data request is addressed by d alone.
        GetControl().GetDoorCDCData( d );
    }
}
