/*
 * Iterated control that applies one SmsAction per device address. BindHandler stores a delegate in
 * ChannelAction, and each delegate takes a short address, widens it to int and makes one device
 * call. Enable and disable call SetSmsControl with true or false. The other three actions call
 * SetSmsReporting with a numeric code. GetLabel maps the same five actions to localized text from
 * UiResources.
 */
using IXRIREL.Utilities;
using System;

using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class SmsControl : IteratedControl<IControlUser, SmsAction> {
    internal SmsControl( IUdFailureLog workerLog, IActiveSystemControl activeControl,
        int deviceControlHandle, SmsAction parameterSet,
        int[] deviceIndexList,
        EventHandler<EventUdDeviceControlProgressChangedParameters> progress,
        EventHandler<EventUdDeviceLog> useLog ) : base( 
            workerLog, activeControl,
            deviceControlHandle, parameterSet, 
            deviceIndexList, progress, useLog, 
            ControlMode2.Initiation, ControlState.ProgramStep) {
    }
    /// <summary>
    /// Any SmsAction not listed returns null, so it gets no label.
    /// </summary>
    protected internal override string GetLabel(SmsAction deviceSupport) {
        switch (deviceSupport) {
            case SmsAction.AreaToAlarm:
                return UiResources.ResourceText86();
            case SmsAction.DisableAlarmControl:
                return UiResources.ResourceText83();
            case SmsAction.EnableAlarmControl:
                return UiResources.ResourceText84();
            case SmsAction.MuteProhibited:
                return UiResources.ResourceText85();
            case SmsAction.UserLogout:
                return UiResources.ResourceText87();
        }
        return null;
    }

    protected internal override string[] GetStatusKeys(SmsAction deviceSupport) {
       
        return (null);
    }

    /// <summary>
    /// An action not listed leaves ChannelAction as it was, because no default case assigns it.
    /// </summary>
    protected internal override void BindHandler(SmsAction deviceSupport) {
        switch (deviceSupport) {
            case SmsAction.EnableAlarmControl:
                ChannelAction = SetSmsControlEnabled;
                break;
            case SmsAction.UserLogout:
                ChannelAction = SetSmsControlLogout;
                break;
            case SmsAction.DisableAlarmControl:
                ChannelAction = SetSmsControlDisabled;
                break;
            case SmsAction.MuteProhibited:
                ChannelAction = SetSmsControlMuteProhibited;
                break;
            case SmsAction.AreaToAlarm:
                ChannelAction = SetSmsControlReportingAreaAlarm;
                break;
        }
    }
    /// <summary>
    /// The three reporting setters differ only in the code they pass: UserLogout uses 1,
    /// MuteProhibited uses 0 and AreaToAlarm uses 2.
    /// </summary>
    private void SetSmsControlLogout( short address) {
        GetDevice().SetSmsReporting((int)address, 1);
    }

    private void SetSmsControlMuteProhibited( short address ) {
        GetDevice().SetSmsReporting((int)address, 0);
    }
    private void SetSmsControlReportingAreaAlarm(short address) {
        GetDevice().SetSmsReporting((int)address, 2);
    }

    /// <summary>
    /// Enable and disable share SetSmsControl and differ only in the boolean.
    /// </summary>
    private void SetSmsControlEnabled(short address) {
        GetDevice().SetSmsControl((int)address, true);
    }

    private void SetSmsControlDisabled(short address) {
        GetDevice().SetSmsControl((int)address, false);
    }


}
