/*
 * Service control for output testing. The first state entry shows the Ready mode, and service
 * actions activate, deactivate or close. The private Activate moves reseting from 1 to a busy
 * phase and runs an ActivationContext's loop in the background while the mode shows Working. A
 * second call is ignored until reseting returns to 1.
 */
using System;
using System.Threading;
using IXRIREL.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed partial class StartupDeviceControl : TypedControl<IControlOutputTest, ControlMode, ActivationState, OperationContext>
{
    /// <summary>
    /// 0 before the first state entry, 1 when ready, and otherwise the ActivationState value of the
    /// running phase.
    /// </summary>
    private int reseting;

    /// <summary>
    /// Passes an empty channel list instead of _items and fixes the command to ControlMode.Start.
    /// </summary>
    internal StartupDeviceControl(IUdFailureLog _failureLog, IActiveSystemControl device, int _cookie, int[] _items, EventHandler<EventUdDeviceLog> _deviceLog, EventHandler<EventUdDeviceControlViewChangedParameters> _viewChanged) : base(_failureLog, device, _cookie, ControlMode.Start, new int[0], _viewChanged, _deviceLog, null, ControlMode2.Service)
    {
        ATSDevice = ATSDevices.OutputDev;
    }

    protected internal override string[] GetStatusKeys(ControlMode serviceCommand)
    {
        return new string[1]
        {
            ManifestStringTable.ResolveString(-1378811426)
        };
    }

    /// <summary>
    /// Activate and Deactivate unbox argument[0] as short, so the caller must pass a boxed short;
    /// any other type throws InvalidCastException.
    /// </summary>
    protected internal override void HandleServiceAction(IXRIREL.CommandControl.ServiceActions action, params object[] argument)
    {
        switch (action)
        {
            case IXRIREL.CommandControl.ServiceActions.Activate:
                Activate((short)argument[0]);
                break;
            case IXRIREL.CommandControl.ServiceActions.Deactivate:
                Deactivate((short)argument[0]);
                break;
            case IXRIREL.CommandControl.ServiceActions.Close:
                UnsafeClose();
                break;
        }
    }

    /// <summary>
    /// Only the first entry moves reseting from 0 to 1 and shows Ready; later entries change
    /// nothing.
    /// </summary>
    protected internal override void OnStateEntered(ControlState controlState)
    {
        if (Interlocked.CompareExchange(ref reseting, 1, 0) == 0)
        {
            SendModeView(ActivationState.Ready);
        }
    }

    protected internal override void OnStateConfirmed(ControlState controlState)
    {
    }

    /// <summary>
    /// Captures its arguments in a context whose Run method serves as the background callback. The
    /// work starts only if reseting moves from 1 to the phase value; otherwise the call returns
    /// without effect.
    /// </summary>
    private void Activate(ActivationState busyState, short mask, Predicate<short> condition, string logString)
    {
        ActivationContext context = new ActivationContext();
        context.Owner = this;
        context.Predicate = condition;
        context.DeviceId = mask;
        context.Label = logString;
        context.Phase = busyState;
        WaitCallback activateLoop = context.Run;
        if (Interlocked.CompareExchange(ref reseting, (int)context.Phase, 1) == 1)
        {
            SendModeView(ActivationState.Working);
            ZalvaRel.Utilities.FireAndForget(GetFailureLog(), ManifestStringTable.ResolveString(-1378811448), activateLoop, null);
        }
    }

    private sealed partial class ActivationContext
    {
        public StartupDeviceControl Owner;
        public Predicate<short> Predicate;
        public short DeviceId;
        public string Label;
        public ActivationState Phase;
    }

    private sealed class CompletionState
    {
        public bool IsCompleted;
        public ActivationContext Context;
    }
}
