/*
 * Wraps a control of type T0 that a factory opens from control ids or names, and tracks its
 * lifecycle in an integer run state that only atomic compare-exchange transitions change. Callers
 * run work on the control through TryRun, which moves the state from idle to busy and pauses the
 * poll timer while the work runs. Between actions, a one-shot 500 ms timer reads the control's
 * status and passes it to ProcessState, which calls the abstract active or inactive handler, or
 * closes on None or Closed. Exceptions from either path are kept in failure, which
 * IFailureCarrier.GetException returns.
 */
using System;
using System.Threading;

using IXRIREL.Utilities;

using UdPluginApi.Utilities;

internal abstract partial class ManagedControlBase<T0, T1> : IFailureCarrier
    where T0 : IControlGeneric
    where T1 : IEventSource
{
    /// <summary>
    /// Values held in runState; no TryTransition call here starts from StateFaulted, so the wrapper
    /// never leaves that state once it enters it.
    /// </summary>
    private const int StateInitial = 0;
    private const int StateClosed = 1;
    private const int StateIdle = 3;
    private const int StateBusy = 4;
    private const int StateFaulted = 5;

    private readonly IActiveSystemControl activeSystem;
    private readonly T1 eventSource;
    private readonly Func<T0> controlFactory;
    /// <summary>
    /// A null control counts as disposed: GetControl throws ObjectDisposedException, and the poll's
    /// read through control! faults the wrapper.
    /// </summary>
    private T0 control;
    private int runState;
    private ControlState controlState;
    /// <summary>
    /// TryRun and the poll's status read overwrite this field, while an error from a handler in
    /// OnPollTimer fills it only when it is empty.
    /// </summary>
    private Exception? failure;
    /// <summary>
    /// Holds the armed one-shot timer, or null while an action runs or after a tick has claimed it;
    /// Interlocked keeps at most one installed.
    /// </summary>
    private Timer? pollTimer;
    private readonly IUdFailureLog failureLog;

    protected internal ManagedControlBase(IUdFailureLog log, IActiveSystemControl system, T1 source, int[] controlIds)
        : this(log, system, source)
    {
        // Cloning means later changes to the caller's array cannot alter the ids that BeginControl
        // receives when controlFactory runs.
        var ids = (int[])controlIds.Clone();
        controlFactory = () => activeSystem.BeginControl<T0>(ids);
    }

    protected internal ManagedControlBase(IUdFailureLog log, IActiveSystemControl system, T1 source, string[] controlNames)
        : this(log, system, source)
    {
        var names = (string[])controlNames.Clone();
        controlFactory = () => activeSystem.BeginControl<T0>(names);
    }

    private ManagedControlBase(IUdFailureLog log, IActiveSystemControl system, T1 source)
    {
        failureLog = log;
        activeSystem = system;
        eventSource = source;
    }

    protected IUdFailureLog GetFailureLog() => failureLog;

    protected internal T1 GetControlOwner() => eventSource;

    protected internal T0 GetControl()
    {
        // Reading the field once makes the null check and the returned value refer to the same
        // instance, even if another thread clears control.
        var current = control;
        if (current == null)
        {
            throw new ObjectDisposedException(ManifestStringTable.ResolveString(-1378802401));
        }

        return current;
    }

    /// <summary>
    /// Moves Initial to Closed if still Initial, starts the event source, hands asg to
    /// FireAndForget and stops the source. An ObjectDisposedException is logged and swallowed; any
    /// other exception is logged and rethrown. The finally block hands OnClose to FireAndForget in
    /// both cases, and the method returns whatever failure holds, possibly null.
    /// </summary>
    Exception? IFailureCarrier.GetException()
    {
        TryTransition(StateInitial, StateClosed);

        try
        {
            if (eventSource is not null)
            {
                eventSource.Start();
            }

            ZalvaRel.Utilities.FireAndForget(GetFailureLog(), ManifestStringTable.ResolveString(-1378803447), asg, null);

            if (eventSource is not null)
            {
                eventSource.Stop();
            }
        }
        catch (ObjectDisposedException disposedException)
        {
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(string.Format(ManifestStringTable.ResolveString(-1378803207), disposedException));
            }
        }
        catch (Exception exception)
        {
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(string.Format(ManifestStringTable.ResolveString(-1378803315), exception));
            }

            throw;
        }
        finally
        {
            ZalvaRel.Utilities.FireAndForget(GetFailureLog(), ManifestStringTable.ResolveString(-1378803149), OnClose, null);
        }

        return failure;
    }

    /// <summary>
    /// Left empty, so a recorded failure stays after this call.
    /// </summary>
    void IFailureCarrier.ClearException()
    {
        // ignore
    }

    /// <summary>
    /// Example: with runState at Idle (3), the first transition sets Busy (4), the action runs, and
    /// Busy to Idle returns true. A caller that finds Busy, Closed or Initial gets false and the
    /// action does not run, so actions never overlap each other or a poll tick.
    /// </summary>
    protected internal bool TryRun(Action action)
    {
        if (Thread.VolatileRead(ref runState) == StateFaulted)
        {
            throw new OperationCanceledException();
        }

        if (!TryTransition(StateIdle, StateBusy))
        {
            return false;
        }

        try
        {
            StopPollTimer();
            action();
            StartPollTimer();

            return TryTransition(StateBusy, StateIdle);
        }
        catch (ControlStatusChangedException statusChanged)
        {
            // A status change reported by the action is not a failure: the new status is stored,
            // polling resumes, and ScheduleRefresh processes it as changed.
            controlState = statusChanged.Status;
            StartPollTimer();
            TryTransition(StateBusy, StateIdle);
            ScheduleRefresh();

            return false;
        }
        catch (Exception exception)
        {
            // The timer stopped above is not restarted here, so no status polls run after a fault.
            TryTransition(StateBusy, StateFaulted);
            failure = exception;

            if (eventSource is not null)
            {
                eventSource.Refresh();
            }

            return false;
        }
    }

    /// <summary>
    /// OnRefresh passes changed = true, so a status other than None or Closed reaches
    /// HandleActiveState.
    /// </summary>
    protected internal void ScheduleRefresh()
    {
        ZalvaRel.Utilities.FireAndForget(GetFailureLog(), ManifestStringTable.ResolveString(-1378803000), OnRefresh, null);
    }

    protected virtual void OnControlOpened(T0 openedControl)
    {
        // Default no-op
    }

    protected virtual void OnControlClosed(T0 closedControl)
    {
        // Default no-op
    }

    protected abstract void HandleActiveState(ControlState state);

    protected abstract void HandleInactiveState(ControlState state);

    private bool TryTransition(int from, int to)
    {
        return Interlocked.CompareExchange(ref runState, to, from) == from;
    }

    private void OnStateChanged(object? sender, EventArgs e)
    {
        ZalvaRel.Utilities.FireAndForget(GetFailureLog(), ManifestStringTable.ResolveString(-1378803016), OnClose, null);
    }

    private void StartPollTimer()
    {
        if (pollTimer is not null)
        {
            return;
        }

        // The single-argument Timer constructor passes the timer itself as callback state, and
        // OnPollTimer relies on this; the Infinite period means each tick fires once and must be
        // re-armed.
        var timer = new Timer(OnPollTimer);
        timer.Change(500, Timeout.Infinite);

        // If another thread installed a timer first, this one is disposed and the installed one
        // stays.
        if (Interlocked.CompareExchange(ref pollTimer, timer, null) != null)
        {
            timer.Dispose();
        }
    }

    private void StopPollTimer()
    {
        // Exchange lets only one caller obtain and dispose a given timer; a callback for it
        // already running finds pollTimer changed and returns.
        var timer = Interlocked.Exchange(ref pollTimer, null);
        if (timer is not null)
        {
            timer.Dispose();
        }
    }

    private void OnPollTimer(object? state)
    {
        var timer = (Timer)state!;
        // Clearing pollTimer only while it still holds this timer makes stale or stopped timers
        // exit, and it claims the tick so that StartPollTimer can arm a new timer.
        if (Interlocked.CompareExchange(ref pollTimer, null, timer) != timer)
        {
            return;
        }

        // A tick that meets Busy is dropped; TryRun re-arms the timer when its action finishes.
        if (!TryTransition(StateIdle, StateBusy))
        {
            return;
        }

        bool changed;
        ControlState previous;
        try
        {
            previous = controlState;
            controlState = control!.Status();
            changed = !controlState.Equals(previous);

            if (!TryTransition(StateBusy, StateIdle))
            {
                return;
            }

            // The timer is re-armed only after the return to Idle, so a failed transition or
            // status read ends polling.
            StartPollTimer();
        }
        catch (Exception exception)
        {
            TryTransition(StateBusy, StateFaulted);
            failure = exception;

            if (eventSource is not null)
            {
                eventSource.Refresh();
            }

            return;
        }

        // Handlers run after the state is back to Idle, so a TryRun they issue is not refused as
        // busy; their errors are logged and kept only if no failure exists, and they do not fault
        // the wrapper.
        try
        {
            ProcessState(changed);
        }
        catch (Exception exception)
        {
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(String.Format(ManifestStringTable.ResolveString(-1378802803), state, exception));
            }

            Interlocked.CompareExchange(ref failure, exception, null);

            if (eventSource is not null)
            {
                eventSource.Refresh();
            }
        }
    }

    private void ProcessState(bool changed)
    {
        switch (controlState)
        {
            // None or Closed counts as closure: unless the wrapper is already faulted or holds a
            // failure, a failure built from the resource text is stored before closing and
            // refreshing the source.
            case ControlState.None:
            case ControlState.Closed:
                if (Thread.VolatileRead(ref runState) != StateFaulted && failure is null)
                {
                    failure = new Exception(UiResources.ResourceText09());
                }

                OnClose(null);

                if (eventSource is not null)
                {
                    eventSource.Refresh();
                }

                break;

            default:
                // A status that differs from the previous poll goes to HandleActiveState and an
                // unchanged one to HandleInactiveState, so each tick calls exactly one of them.
                if (changed)
                {
                    HandleActiveState(controlState);

                    break;
                }

                HandleInactiveState(controlState);

                break;
        }
    }

    private void OnClose(object? state)
    {
        asb();
    }

    private void OnRefresh(object? state)
    {
        ProcessState(true);
    }
}
