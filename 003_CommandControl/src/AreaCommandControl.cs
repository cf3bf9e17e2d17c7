/*
 * Runs an area unset command through the base control states and keeps a set of pending alarm ids
 * that a background broadcast loop and a deactivation poll share. Entering Activated retries a
 * reset until it is accepted. Entering Deactivating reports Stopping, entering Deactivated ends
 * alarms with a failure report, and entering Invalid tears the command down through EndCommand.
 * threadRunningState holds a RunMode as an int and is touched only through Interlocked/Volatile
 * calls; BroadcastInit starts a worker only when that value is 1. The activation flag lets one
 * alarm poll run at a time and makes the broadcast loop wait while it runs. Every access to
 * pendingAlarms is made under a lock on that set, and loops work on copies of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

using BraleNix.CommandControl;
using BraleNix.Utilities;
using BraleNix.Config;

internal sealed partial class AreaCommandControl : ControlViewBase<IControlUnsetArea, AreaCommand, RunMode, ControlPhase>
{
    #region -- Kernel --

    /// <summary>
    /// RunMode value shared across threads; BroadcastProc keeps looping only while it equals the
    /// mode it was started with.
    /// </summary>
    private int threadRunningState;

    /// <summary>
    /// Target of RaiseConfirmed; EndCommand and activation clear it, so a Confirm after that
    /// reaches no one until it is assigned again.
    /// </summary>
    private EventHandler handler;

    /// <summary>
    /// Alarm ids that have been notified but not yet released.
    /// </summary>
    private readonly HashSet<short> pendingAlarms = new HashSet<short>();

    /// <summary>
    /// Set while an alarm poll runs; CompareAndSet(false, true) admits one poller at a time.
    /// </summary>
    private readonly AtomicBool activation = new AtomicBool(false);

    /// <summary>
    /// Once set, InvalidateView requests Invalidate no more, so the view is invalidated at most
    /// once per instance.
    /// </summary>
    private readonly AtomicBool invalidation = new AtomicBool(false);

    internal AreaCommandControl(
        IUdFailureLog failureLog,
        IActiveSystemControl activeSystem,
        int deviceIdentifier,
        int[] inputIndexes,
        EventHandler<EventUdDeviceLog> deviceLog,
        EventHandler<EventUdDeviceControlViewChangedParameters> viewChanged,
        EventHandler<EventUdDeviceControlProgressChangedParameters> progressChanged
        )
        : base(failureLog, activeSystem, deviceIdentifier, AreaCommand.Unset, inputIndexes, viewChanged, deviceLog, progressChanged, ControlFlags.ControlUnsetArea)
    {
        deviceType = ATSDevices.ControlUnsetArea;
    }

    public void RaiseConfirmed(object sender, EventArgs e)
    {
        // Copying the field first means a concurrent EndCommand that nulls it cannot cause a call
        // on null between the check and the invoke.
        EventHandler safeHandler = this.handler;
        if (safeHandler != null)
        {
            safeHandler(sender, e);
        }
    }

    /// <summary>
    /// Only Confirm is acted on; any other service action is ignored.
    /// </summary>
    protected internal override void ExecuteServiceAction(ServiceActions action, params object[] args)
    {
        switch (action)
        {
            case ServiceActions.Confirm:
                RaiseConfirmed(this, EventArgs.Empty);
                break;
        }
    }

    protected internal override void OnControlStateEnter(ControlState newViewState)
    {
        switch (newViewState)
        {
            case ControlState.Activated:
                OnControlActivated();
                break;
            case ControlState.Deactivating:
                OnControlDeactivating();
                break;
            case ControlState.Deactivated:
                TerminateAlarms(false);
                ReportResult(100, ConfigValues.GetFailureText(), UdLogSeverity.Failure);
                break;
            case ControlState.Invalid:
                EndCommand();
                ReportResult(100, string.Empty, UdLogSeverity.None);
                break;
            default:
                break;
        }
    }

    protected internal override void OnControlStateExit(ControlState newDeviceState)
    {
        switch (newDeviceState)
        {
            case ControlState.Deactivated:
                // Pairs with the TerminateAlarms(false) call made on entering Deactivated.
                TerminateAlarms(true);
                break;
        }
    }

    protected void NotifyAlarm(short alarmId, ControlAreaAlarm.Kind info)
    {
        if (ConvertEvents != null)
        {
            // Alarm payload order: id, event type, class id, object number.
            RaiseRefresh(new object[] { alarmId, (int)info.EventType, (int)info.ClassId, info.ObjectNumber });
        }
    }

    protected void ReleaseId(short eventId)
    {
        RaiseSelectionChanged(eventId);
    }
    #endregion

    #region -- Operations --

    /// <summary>
    /// Works through a snapshot of alarm ids while threadRunningState still equals expectState,
    /// running action on each one through AttemptAlarmControlOperation; a false return or any
    /// exception ends the loop. When action returns true, the id is released only if it was still
    /// in pendingAlarms, so an id another path already removed is not released twice. Completion is
    /// attempted however the loop ends.
    /// </summary>
    private void BroadcastProc(IEnumerator<short> iter, RunMode expectState, Func<short, bool> action)
    {
        bool remove = false;
        Action step = () =>
        {
            remove = action(iter.Current);
        };

        while (Thread.VolatileRead(ref threadRunningState) == (int)expectState)
        {
            if (activation.Value)
            {
                // Wait while the alarm processing is in progress.
                Thread.Sleep(0);
                continue;
            }
            if (!iter.MoveNext())
            {
                break;
            }

            try
            {
                if (!AttemptAlarmControlOperation(step))
                {
                    break;
                }
            }
            catch (Exception)
            {
                break;
            }

            if (remove)
            {
                bool succ = false;
                lock (this.pendingAlarms)
                {
                    succ = this.pendingAlarms.Remove(iter.Current);
                }
                if (succ)
                {
                    ReleaseId(iter.Current);
                }
            }
        }

        AttemptCommandCompletion();
    }

    private void OnControlActivated(object sender, EventArgs e)
    {
        // Has an effect only when threadRunningState is 1 (see BroadcastInit).
        BroadcastInit(RunMode.Broadcasting, new WaitCallback(BroadcastCallback));
    }

    private void SetRunMode(bool running)
    {
        if (!running)
        {
            RaiseCountChanged(RunMode.Stopped);
            return;
        }
        RaiseCountChanged(RunMode.Running);
    }

    /// <summary>
    /// The handler is dropped first so no Confirm arrives during teardown; then come Completing,
    /// view invalidation, stop, end of operation, Final and closing the view.
    /// </summary>
    private void EndCommand()
    {
        handler = null;
        RaiseStateChanged(ControlPhase.Completing);
        InvalidateView();
        SetRunMode(false);
        EndOperation();
        RaiseStateChanged(ControlPhase.Final);
        RequestViewAction(ControlViewAction.Close);
    }

    private void OnControlActivated()
    {
        ResetState state = new ResetState();
        state.owner = this;
        RaiseStateChanged(ControlPhase.Starting);
        handler = null;
        state.completed = false;
        // Repeats until AttemptAlarmControlOperation returns true; if completed is still false
        // afterwards, activation fails with the connection-failed text.
        do
        {
        } while (!AttemptAlarmControlOperation(state.Run));
        if (!state.completed)
        {
            throw new Exception(ConfigValues.GetConnectionFailedText());
        }
    }

    /// <summary>
    /// Polls ctrlCommand, passing true only on the first call, until it returns null. A new EventId
    /// is added to pendingAlarms and notified; one already pending is not notified again. Ids from
    /// the starting snapshot that no poll returned are then released and removed. Example: snapshot
    /// {3, 5}, polls return 5, then 8, then null: 5 stays silent, 8 is added and notified, 3 is
    /// released. Returns false if the run state leaves 1 or a poll throws, and true otherwise.
    /// </summary>
    private bool OnControlDeactivating(Func<bool, ControlAreaAlarm> ctrlCommand)
    {
        HashSet<short> alarms = null;
        lock (this.pendingAlarms)
        {
            alarms = new HashSet<short>(this.pendingAlarms);
        }

        bool firstIteration = true;
        while (true)
        {
            ControlAreaAlarm result = null;

            if (Thread.VolatileRead(ref this.threadRunningState) != 1)
                return false;

            try
            {
                if (!AttemptAlarmControlOperation(
                    delegate
                    {
                        ControlAreaAlarm res = ctrlCommand(firstIteration);

                        result = res;
                    }))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            if (result == null) break;

            firstIteration = false;

            short alarmId = result.Value.EventId;

            // Check and remove the current alarmId if it's in the alarms-we-know about 
            // Then check to see if we have already reported this alarm or not
            bool alert = false;

            lock (this.pendingAlarms)
            {
                alarms.Remove(alarmId);

                if (!this.pendingAlarms.Contains(alarmId))
                {
                    this.pendingAlarms.Add(alarmId);
                    alert = true;
                }
            }
            if (alert)
            {
                NotifyAlarm(alarmId, result.Key);
            }
        }

        foreach (short remainder in alarms)
        {
            ReleaseId(remainder);
            lock (this.pendingAlarms)
            {
                this.pendingAlarms.Remove(remainder);
            }
        }


        return true;
    }

    /// <summary>
    /// When this is not the first invocation, it resets the run state to 1, stops, raises
    /// successState, closes the view and clears pendingAlarms before polling. After a successful
    /// poll it marks the run as running again, but only if the state is still 1.
    /// </summary>
    void OnControlDeactivating(
        bool firstInvocation,
        Func<bool, ControlAreaAlarm> terminationAction,
        ControlPhase successState)
    {
        if (!firstInvocation)
        {
            Thread.VolatileWrite(ref this.threadRunningState, 1);
            SetRunMode(false);
            RaiseStateChanged(successState);
            RequestViewAction(ControlViewAction.Close);
            lock (pendingAlarms)
            {
                pendingAlarms.Clear();
            }
        }

        if (this.activation.CompareAndSet(false, true))
        {
            try
            {
                if (!OnControlDeactivating(terminationAction))
                {
                    return;
                }
            }
            finally
            {
                // Reset in finally so an exception cannot leave BroadcastProc waiting forever.
                this.activation.CompareAndSet(true, false);
            }
        }
        if (!firstInvocation)
        {
            if (Thread.VolatileRead(ref this.threadRunningState) == 1)
            {
                SetRunMode(true);
            }
        }
    }

    void BroadcastInit(RunMode expectState, WaitCallback broadcastProc)
    {
        // The atomic switch from 1 to expectState lets only one caller start a worker; the id
        // snapshot is taken under the lock so the worker never iterates the live set.
        if (Interlocked.CompareExchange(ref this.threadRunningState, (int)expectState, 1) == 1)
        {
            IEnumerator<short> iter;
            lock (this.pendingAlarms)
            {
                iter = new List<short>(this.pendingAlarms).GetEnumerator();
            }

            ZalvaRel.Utilities.FireAndForget(
                GetDeviceContext(), 
                ResourceStrings.GetString(366773465),
                broadcastProc, 
                iter);
            
            SetRunMode(true);
        }
    }

    private void InvalidateView()
    {
        if (invalidation.CompareAndSet(false, true))
            RequestViewAction(ControlViewAction.Invalidate);
    }

    /// <summary>
    /// Stopping path used on entering the Deactivating state.
    /// </summary>
    private void OnControlDeactivating()
    {
        RaiseStateChanged(ControlPhase.Stopping);
        SetRunMode(false);
    }
    #endregion

    private sealed partial class ResetState
    {
        /// <summary>
        /// Starts false in OnControlActivated and is checked after the retry loop.
        /// </summary>
        public bool completed;

        public AreaCommandControl owner;
    }
}
