/*
 * Reacts to state changes of a full-set command on one area, handing the area number, command,
 * pending triggers and event handlers to AreaControlBase. A forced idle only blocks the areas.
 * Rejected, timed out and busy each call a partset handler with false, report an error at 100
 * percent and complete the operation. Complete resets and reports 100 percent with an empty
 * message, and failed states are ignored.
 */
using System;
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;
using ZalvaRel;
using UdPluginApi;
using UdPluginApi.Utilities;
using UdPluginApi.Events;
using ZENBEZA.Utilities.common;

/// <summary>
/// Controls the full set of an area
/// </summary>
internal sealed class AreaSetController : AreaControlBase<IControlFullSetArea>
{
    private AtomicBool mAbortRequested = new AtomicBool(false);

    internal AreaSetController(IUdFailureLog aLog, IActiveSystemControl aActiveSystemControlDelegate, int aAreaNo, int[] aTriggersPendingByResolvedInput, EventHandler<EventUdDeviceLog> aDeviceLogEvent, EventHandler<EventUdDeviceControlViewChangedParameters> aDeviceControlViewChangedEvent, EventHandler<EventUdDeviceControlProgressChangedParameters> aDeviceControlProgressChangedEvent, AreaCommand aAreaCommand) : base(aLog, aActiveSystemControlDelegate, aAreaNo, aAreaCommand, aTriggersPendingByResolvedInput, aDeviceLogEvent, aDeviceControlViewChangedEvent, aDeviceControlProgressChangedEvent)
    {

    }

    /// <summary>
    /// Rejected, timed out and busy all report the same error text at 100 percent and end the
    /// command; each lists its step (faults, active states, inhibited) first.
    /// </summary>
    protected internal override void OnControlState(ControlState aNewState)
    {
        switch (aNewState)
        {
            // Forced idle neither reports progress nor completes the operation, so the command
            // stays open after blocking.
            case ControlState.eForcedIdle:
                SetAreasBlocking();
                break;
            case ControlState.eRejected:
                HandlePartsetGetting(false);
                ReportProgress(100, LocalizedStrings.GetResourceText073(), UdLogSeverity.Error);
                CompleteOperation();
                break;
            case ControlState.eTimedOut:
                HandlePartsetSetting(false);
                ReportProgress(100, LocalizedStrings.GetResourceText073(), UdLogSeverity.Error);
                CompleteOperation();
                break;
            case ControlState.eBusy:
                HandlePartsetSet(false);
                ReportProgress(100, LocalizedStrings.GetResourceText073(), UdLogSeverity.Error);
                CompleteOperation();
                break;
            case ControlState.eComplete:
                // Complete resets and reports but does not call CompleteOperation, unlike the
                // three error states.
                Reset();
                ReportProgress(100, String.Empty, UdLogSeverity.Information);
                break;
        }
    }

    protected internal override void OnControlStateFailed(ControlState aState)
    {
        // Every listed state falls through to break, and unlisted states match no case, so a
        // failed state never changes anything here.
        switch (aState)
        {
            case ControlState.eRejected:
            case ControlState.eTimedOut:
            case ControlState.eBusy:
            case ControlState.eComplete:
                break;
        }
    }

}
