/*
 * Switches SMS control and SD reporting for a device through an IControlUser session at the second
 * authorisation level, reporting under the SMS control state. BindActions picks a handler by
 * DeviceKind. The two SMS kinds send a flag to SetSmsControl, and the three reporting kinds send a
 * numeric code to SetSmsReporting. GetArguments returns null for every kind, so no session key is
 * supplied.
 */
using System;
using ZENBEZA.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class UserAccessControl : IndexedProgressControl<IControlUser, DeviceKind>
{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="failureLog"> Log of failures. </param>
    /// <param name="activeSystemControl"> Active system control. </param>
    /// <param name="deviceNumber"> Device number. </param>
    /// <param name="controlAction"> Control action. </param>
    /// <param name="primaryDeviceKeys"> Primary device keys. Can be null. </param>
    /// <param name="eventUdDeviceLog"> Device log event. Can be null. </param>
    /// <param name="updateProgress"> Update progress event. Can be null. </param>
    internal UserAccessControl( IUdFailureLog? failureLog, IActiveSystemControl? activeSystemControl, int deviceNumber, DeviceKind controlAction, int[]? primaryDeviceKeys, EventHandler<EventUdDeviceControlProgressChangedParameters>? updateProgress, EventHandler<EventUdDeviceLog>? eventUdDeviceLog )
        : base( failureLog, activeSystemControl, deviceNumber, controlAction, primaryDeviceKeys, updateProgress, eventUdDeviceLog, ControlMode.AuthLvl2, ControlState.SmsControl )
    {
    }

    /// <inheritdoc />
    protected internal override string? GetDescription( DeviceKind action )
    {
        // Each handled kind has its own text; any other kind gives null.
        switch( action )
        {
            case DeviceKind.SmsDisable:
                return LocalizedStrings.GetResourceText127();
            case DeviceKind.SmsEnable:
                return LocalizedStrings.GetResourceText128();
            case DeviceKind.SdReportingDisable:
                return LocalizedStrings.GetResourceText130();
            case DeviceKind.SdReportingOn:
                return LocalizedStrings.GetResourceText131();
            case DeviceKind.SdReportingOff:
                return LocalizedStrings.GetResourceText129();
            default:
                return null;
        }
    }

    /// <inheritdoc />
    protected internal override string[]? GetArguments( DeviceKind action ) => null;

    /// <inheritdoc />
    protected internal override void BindActions( DeviceKind action )
    {
        // Kinds without a case leave alarmIdSink unchanged.
        switch( action )
        {
            case DeviceKind.SmsDisable:
                alarmIdSink = SmsDisable;
                break;
            case DeviceKind.SmsEnable:
                alarmIdSink = SmsEnable;
                break;
            case DeviceKind.SdReportingDisable:
                alarmIdSink = SdReportingDisable;
                break;
            case DeviceKind.SdReportingOn:
                alarmIdSink = SdReportingOn;
                break;
            case DeviceKind.SdReportingOff:
                alarmIdSink = SdReportingOff;
                break;
        }
    }

    /// <summary>
    /// SMS control takes a bool: false here, true in SmsEnable.
    /// </summary>
    private void SmsDisable( short d )
    {
        GetControl().SetSmsControl( d, false );
    }

    /// <summary>
    /// Reporting codes as the handlers send them: SdReportingOff sends 0, SdReportingOn sends 1 and
    /// SdReportingDisable sends 2.
    /// </summary>
    private void SdReportingOff( short d )
    {
        GetControl().SetSmsReporting( d, 0 );
    }

    private void SdReportingDisable( short d )
    {
        GetControl().SetSmsReporting( d, 2 );
    }

    private void SmsEnable( short d )
    {
        GetControl().SetSmsControl( d, true );
    }

    private void SdReportingOn( short d )
    {
        GetControl().SetSmsReporting( d, 1 );
    }
}
