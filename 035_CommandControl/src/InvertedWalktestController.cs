/*
 * Drives an inverted input walktest for one input through IndexedProgressControl, which starts in
 * the inverted-walktest mode and start state. Only the inverted-walktest idle state is handled: it
 * logs 50 percent, resets the control, logs 100 percent, sends command-complete and switches the
 * view to idle. Failures, descriptions, arguments and action binding add nothing.
 */
using System;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZENBEZA.Utilities;
using UdPluginApi.Data;
using ZENBEZA.Utilities.common;

/// <summary>
/// Perform inverted walktest operation
/// </summary>
internal sealed class InvertedWalktestController : IndexedProgressControl<IControlInvertedWalktest, DeviceTestKind2>
{
    private int mState = 0;

    /// <summary>
    /// An empty trigger array is passed, so no triggers are pending for this input.
    /// </summary>
    internal InvertedWalktestController(IUdFailureLog aLog, IActiveSystemControl aActiveSystemControlDelegate, int aInputNo, DeviceTestKind2 aWalktestCommand, EventHandler<EventUdDeviceControlProgressChangedParameters> aControlProgressChangedEvent, EventHandler<EventUdDeviceLog> aDeviceLogEvent) : base(aLog, aActiveSystemControlDelegate, aInputNo, aWalktestCommand, new int[] { }, aControlProgressChangedEvent,
    aDeviceLogEvent, ControlMode.eInvertedInputWalktest, ControlState.eInvertedWalktestStart)
    {

    }

    protected internal override void OnControlState(ControlState aNewState)
    {
        switch (aNewState)
        {
            case ControlState.eInvertedWalktestIdle:
                LogProgress(50);
                // The reset falls between the two progress logs, so 100 percent is logged only
                // after it returns.
                GetControl().Reset();
                LogProgress(100);
                SendCommandCompleteEvent();
                ReportViewChange(ControlViewAction.eIdleAction);
                break;
        }
    }

    protected internal override void OnControlStateFailed(ControlState aState)
    {
    }

    protected internal override string GetDescription(DeviceTestKind2 aCommand)
    {
        return String.Empty;
    }

    protected internal override string[] GetArguments(DeviceTestKind2 aCommand)
    {
        // Returns null rather than an empty array.
        return null;
    }

    protected internal override void BindActions(DeviceTestKind2 aCommand)
    {
    }
}
