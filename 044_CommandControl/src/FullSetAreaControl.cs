/*
 * Area control whose work happens in OnStateEntered. ExitMonitor, EnterMonitor and Reset each run
 * one device action, report 100% progress with ResourceText46 and complete the program step.
 * Initializing only resets the areas and clears the progress text, and it does not complete a
 * step. ReadAreaCapability hands off to WaitForSetAreas. OnStateConfirmed takes no action for any
 * state.
 */
using IXRIREL.CommandControl;
using IXRIREL.Utilities;
using System;

using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class FullSetAreaControl: ControlAreaBase<IControlFullSetArea> {
    private readonly AtomicBool m_selftest = new AtomicBool( false );
    internal FullSetAreaControl( IUdFailureLog workerLog, IActiveSystemControl activeControl, 
        int deviceControlHandle, int [] deviceIndexList, 
        EventHandler<EventUdDeviceLog> useLog, 
        EventHandler<EventUdDeviceControlViewChangedParameters> usePopUp, 
        EventHandler<EventUdDeviceControlProgressChangedParameters> progress, AreaCommand areaCommand ): base( workerLog, activeControl,
            deviceControlHandle, areaCommand, deviceIndexList, useLog, usePopUp,progress) {

    }

    /// <summary>
    /// States not listed fall through the switch and have no effect.
    /// </summary>
    protected internal override void OnStateEntered( ControlState state ) {
        switch( state ) {
            case ControlState.ReadAreaCapability:
                WaitForSetAreas();
                break;
            case ControlState.ExitMonitor:
                ExitMonitorMode( false );
                ReportProgress(100, UiResources.ResourceText46(), UdLogSeverity.Information );
                CompleteProgramStep();
                break;
            case ControlState.EnterMonitor:
                // Here the program step is completed before progress is reported, the reverse of
                // the order in the ExitMonitor and Reset cases.
                EnterMonitorMode( false );
                CompleteProgramStep();

                ReportProgress(100, UiResources.ResourceText46(), UdLogSeverity.Information);
                break;
            case ControlState.Reset:
                Reset( false );
                ReportProgress(100, UiResources.ResourceText46(), UdLogSeverity.Information);
                CompleteProgramStep();
                break;
            case ControlState.Initializing:
                ResetAreas();
                // This is the only report here with an empty message; it uses UdLogSeverity.Clear
                // instead of Information.
                ReportProgress(100, string.Empty, UdLogSeverity.Clear );

                break;
        }
    }

    protected internal override void OnStateConfirmed( ControlState newState ) {
        switch( newState ) {
            case ControlState.EnterMonitor:
                break;
            case ControlState.ExitMonitor:
                break;
            case ControlState.Reset:


                break;
            case ControlState.Initializing:
                break;
        }
    }
}
