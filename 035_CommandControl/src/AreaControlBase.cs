/*
 * Runs area commands (confirm, forced set and others) as a small state machine kept in one
 * integer, together with the set of alarm event ids currently shown. Service actions call the
 * *Activate handlers, which go through Activate: it moves the state with compare-and-swap, copies
 * the alarm set and starts the matching Perform callback on a fire-and-forget worker. The Perform
 * loops retry the guarded device call and stop as soon as the state no longer matches their own.
 * CheckArea polls the device for alarms, reports new ones and resolves any that have disappeared.
 * Both the alarm set and operationInProgress are shared with these background loops.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;

abstract partial class AreaControlBase<T> : GenericControlBase<T, AreaCommand, AreaState, AreaAction>
    where T : IControlSetArea
{
    /// <summary>
    /// When any bit under this mask is set in state, CheckArea and CheckAreaSucceed stop before
    /// polling.
    /// </summary>
    private const int ActiveStatesMask = 0x0F00;

    /// <summary>
    /// Event ids already reported to the view. Callers lock on this set and copy it before
    /// iterating, because the worker callbacks change it too.
    /// </summary>
    private readonly HashSet<short> alarms = new HashSet<short>();
    /// <summary>
    /// Lets only one CheckArea run at a time; SetAlarm spins while it is set, so it never removes
    /// alarms during a poll.
    /// </summary>
    private readonly AtomicBool operationInProgress = new AtomicBool(false);

    /// <summary>
    /// Holds the current AreaState as an int. Writes use Interlocked and most reads use
    /// VolatileRead, so the worker threads see the changes.
    /// </summary>
    private int state;
    /// <summary>
    /// Handler run by the Inhibit service action; SetAreasBlocking and Reset set it to null, so a
    /// later Inhibit does nothing.
    /// </summary>
    private EventHandler confirmEvent;

    #region Protected

    /// <summary>
    /// Forwards every argument to the base with ControlMode.Area and fixes the device type for this
    /// control.
    /// </summary>
    internal AreaControlBase(IUdFailureLog failureLog, IActiveSystemControl enginesModel, int index, AreaCommand command
        , int[] area, EventHandler<EventUdDeviceLog> deviceLog, EventHandler<EventUdDeviceControlViewChangedParameters> viewChanged
        , EventHandler<EventUdDeviceControlProgressChangedParameters> progress)
        : base(failureLog, enginesModel, index, command, area, viewChanged, deviceLog, progress, ControlMode.Area)
    {
        Device = ZENBEZADevices.ASIK55;
    }

    /// <exception cref="Exception"/>
    protected internal void SetAreasBlocking()
    {
        // Clears the pending inhibit handler before the blocking call.
        confirmEvent = null;

        bool result = false;
        // Busy-spins with no delay and no state check until RunGuarded reports that the call ran,
        // so the caller is blocked until then; exceptions from RunGuarded reach the caller.
        while (!RunGuarded(() =>
            {
                result = GetControl().SetAreas();
            }))
        {
        }

        // SetAreas ran but returned false, which this method reports as an exception.
        if (!result)
            throw new Exception(LocalizedStrings.GetResourceText098()); //failure
    }

    /// <summary>
    /// Actions other than these three are ignored, and args is not used.
    /// </summary>
    protected internal override void HandleServiceAction(ServiceActions action, params object[] args)
    {
        switch (action)
        {
            case ServiceActions.Inhibit: PerformActivate(this, EventArgs.Empty); break;
            case ServiceActions.Forced: ForcedSetActivate(this, EventArgs.Empty); break;
            case ServiceActions.Confirm: ConfirmActivate(this, EventArgs.Empty); break;
        }
    }

    /// <summary>
    /// Sets the state to None, so any running Perform or SetAlarm loop exits at its next state
    /// check. It then publishes that state, ends the operation and resets the view to cleared and
    /// enabled.
    /// </summary>
    protected internal void Reset()
    {
        confirmEvent = null;
        SendViewCode(AreaAction.AbortProcess);
        Interlocked.Exchange(ref state, (int)AreaState.None);
        SendState();
        CompleteOperation();
        SendViewCode(AreaAction.Finished);
        ReportViewChange(ControlViewAction.Clear);
        ReportViewChange(ControlViewAction.Enabled);
    }

    /// <summary>
    /// The payload order is event id, event type, class id, object number; nothing is sent when no
    /// view handler is attached.
    /// </summary>
    protected void ReportAlarm(short eventId, ControlAreaAlarm.Kind kind)
    {
        if (ViewChangedHandler != null)
            SendViewUpdate(new object[] { eventId, (int)kind.EventType, (int)kind.ClassId, kind.ObjectNumber });
    }

    /// <summary>
    /// Sends only the id, which tells the view to drop that alarm row.
    /// </summary>
    protected void ResolveEvent(short eventId)
    {
        SendViewShort(eventId);
    }

    #endregion Protected

    #region Private

    /// <summary>
    /// Runs only when the current state contains every bit of ConfirmEventsWaitFor; it then
    /// switches to ConfirmEvents and runs PerformConfirm on a worker.
    /// </summary>
    private void ConfirmActivate(object sender, EventArgs e)
    {
        Activate(AreaState.ConfirmEventsWaitFor, AreaState.ConfirmEvents, PerformConfirm);
    }

    /// <summary>
    /// The parameter is the alarm snapshot from Activate and is not used here. The loop retries
    /// until RunGuarded reports that SetAreas ran. It returns silently if the state leaves
    /// ConfirmEvents or the guarded call throws, and a false result is logged before the async work
    /// restarts.
    /// </summary>
    private void PerformConfirm(object parameter)
    {
        bool result = false;
        Action action = () =>
        {
            result = GetControl().SetAreas();
        };
        while (true)
        {
            if (state != (int)AreaState.ConfirmEvents)
                return;
            try
            {
                if (RunGuarded(action))
                    break; //ok
            }
            catch (Exception)
            {
                return;
            }
            // Yields the time slice between retries instead of sleeping for a fixed time.
            Thread.Sleep(0);
        }
        if (!result)
        {
            LogMessage(LocalizedStrings.GetResourceText098());
            StartAsyncWork();
        }
    }

    /// <summary>
    /// Reads the state with a volatile read and publishes it to the view as an action code.
    /// </summary>
    private void SendState()
    {
        AreaState state = (AreaState)Thread.VolatileRead(ref this.state);
        SendViewAction(state);
    }

    /// <summary>
    /// Does the same as SendState; CheckAreaSucceed calls it at the end of a successful check.
    /// </summary>
    private void CompleteActivation()
    {
        AreaState state = (AreaState)Thread.VolatileRead(ref this.state);
        SendViewAction(state);
    }

    /// <summary>
    /// Same gate as ConfirmActivate, but it needs ForcedSetWaitFor, moves to ForcedSet and runs
    /// PerformForcedSet.
    /// </summary>
    private void ForcedSetActivate(object sender, EventArgs e)
    {
        Activate(AreaState.ForcedSetWaitFor, AreaState.ForcedSet, PerformForcedSet);
    }

    /// <summary>
    /// Works like PerformConfirm, but calls ForcedSetAreas and logs its own failure text.
    /// </summary>
    private void PerformForcedSet(object parameter)
    {
        bool result = false;
        Action action = () =>
        {
            result = GetControl().ForcedSetAreas();
        };
        while (true)
        {
            if (state != (int)AreaState.ForcedSet)
                return;
            try
            {
                if (RunGuarded(action))
                    break; //ok
            }
            catch (Exception)
            {
                return;
            }
            Thread.Sleep(0);
        }
        if (!result)
        {
            LogMessage(LocalizedStrings.GetResourceText097());
            StartAsyncWork();
        }
    }

    /// <summary>
    /// Walks the snapshot of alarm ids and calls action on each one. While a CheckArea is running
    /// it waits without advancing. Unlike the Perform loops, a false RunGuarded ends the walk
    /// instead of retrying. The walk also ends when the state changes, the ids run out or the call
    /// throws. Async work always restarts afterwards.
    /// </summary>
    private void SetAlarm(IEnumerator<short> alarms, AreaState state, Func<short, bool> action)
    {
        bool result = false;
        Action function = () =>
        {
            result = action(alarms.Current);
        };
        do
        {
            if (Thread.VolatileRead(ref this.state) != (int)state)
                break;
            if (operationInProgress.Value)
            {
                Thread.Sleep(0);
                continue;
            }

            if (!alarms.MoveNext())
                break; //ok

            try
            {
                if (!RunGuarded(function))
                    break;
            }
            catch (Exception)
            {
                break;
            }
            if (result)
            {
                bool flag;
                lock (this.alarms)
                    flag = this.alarms.Remove(alarms.Current);
                // The id is resolved only if it was still in the shared set, so an alarm already
                // removed elsewhere is not reported twice.
                if (flag)
                    ResolveEvent(alarms.Current);
            }
        } while (true);
        StartAsyncWork();
    }

    /// <summary>
    /// Copies the handler to a local first, so a concurrent reset to null cannot cause a null call.
    /// </summary>
    private void PerformActivate(object sender, EventArgs e)
    {
        var handler = confirmEvent;
        if (handler != null)
            handler(sender, e);
    }

    /// <summary>
    /// Switches from PreparationWaitFor to Preparation and runs CheckAreaPreparation on a worker.
    /// </summary>
    private void PerformActivateWithCheckArea(object sender, EventArgs e)
    {
        Activate(AreaState.PreparationWaitFor, AreaState.Preparation, CheckAreaPreparation);
    }

    /// <summary>
    /// Switches from ClearWaitFor to Clear and runs Clear on a worker.
    /// </summary>
    private void PerformDeactivate(object sender, EventArgs e)
    {
        Activate(AreaState.ClearWaitFor, AreaState.Clear, Clear);
    }

    /// <summary>
    /// Copies the known ids, then polls eventAreasAlarms until it returns null. It passes true only
    /// on the first call. Each id returned is removed from the copy, and ids not yet known are
    /// added, reported and logged at progress 50. Ids left in the copy were not returned and are
    /// resolved. For example, known {3,7} and polls returning 7, 9, null: 9 is added and reported,
    /// 7 is skipped and 3 is resolved, leaving {7,9}. It returns false on an active state or an
    /// exception; a false RunGuarded returns true without resolving.
    /// </summary>
    private bool CheckArea(Func<bool, ControlAreaAlarm> eventAreasAlarms)
    {
        HashSet<short> fuchAlarms = null;
        lock (alarms)
            fuchAlarms = new HashSet<short>(alarms);

        bool tutch = true;
        do
        {
            ControlAreaAlarm areasAlarms = null;
            // Checked before every poll, so a command taking over the state stops the scan at
            // once.
            if ((Thread.VolatileRead(ref state) & ActiveStatesMask) != 0) return false;
            try
            {
                if (!RunGuarded(() => areasAlarms = eventAreasAlarms(tutch)))
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
            if (areasAlarms == null)
                break; //ok
            tutch = false;
            short eventId = areasAlarms.Value.EventId;

            bool addSuccess = false;
            lock (alarms)
            {
                // The copy ends up holding only the ids that did not come back in this scan.
                fuchAlarms.Remove(eventId); // wait when alarm disappears
                if (!alarms.Contains(eventId))
                {
                    alarms.Add(eventId);
                    addSuccess = true;
                }
            }
            // An id that is already known is neither reported nor logged again.
            if (!addSuccess)
                continue;

            ReportAlarm(eventId, areasAlarms.Key);
            String message = String.Format(LocalizedStrings.GetResourceText072(), areasAlarms.Value.Areas.ToDelimitedString(), areasAlarms.Key.ToString());
            ReportProgress(50, message, UdLogSeverity.Warning);
        } while (true);
        foreach (var fuchAlarm in fuchAlarms)
        {
            ResolveEvent(fuchAlarm);
            lock (alarms)
                alarms.Remove(fuchAlarm);
        }

        return true;
    }

    /// <summary>
    /// Compare-and-swap loop: the state changes only if it already contains every bit of stateNext;
    /// otherwise nothing happens. If another thread changes the state first, the loop retries with
    /// the new value. On success it copies the alarm ids, so the callback does not share the live
    /// set, starts the callback with that enumerator and then publishes the new state.
    /// </summary>
    private void Activate(AreaState stateNext, AreaState stateCurrent, WaitCallback callback)
    {
        int expected = (int)stateNext;
        int comparand = this.state;
        while (true)
        {
            if ((comparand & expected) != expected)
                break;
            int original = Interlocked.CompareExchange(ref this.state, (int)stateCurrent, comparand);
            if (original == comparand)
            {
                IEnumerator<short> alarms;
                lock (this.alarms)
                    alarms = new List<short>(this.alarms).GetEnumerator(); //copy
                ZalvaRel.Utilities.FireAndForget(GetFailureLog(), ResourceDecoder.GetString(1698626849), callback, alarms);
                SendState();
                break;
            }
            else
                comparand = original;
        }
    }

    /// <summary>
    /// When there is no error, it switches to stateSucceed and clears both the view and the alarm
    /// set. It stops if an active state is set. CheckArea runs only if no other check is in
    /// progress; if another one is running, the scan is skipped but activation still completes. A
    /// false result from CheckArea returns before CompleteActivation.
    /// </summary>
    private void CheckAreaSucceed(bool error, Func<bool, ControlAreaAlarm> eventAreasAlarms
        , AreaAction statusSucceed, AreaState stateSucceed)
    {
        if (!error)
        {
            Interlocked.Exchange(ref state, (int)stateSucceed);
            SendState();
            SendViewCode(statusSucceed);
            ReportViewChange(ControlViewAction.Clear);
            lock (alarms)
            {
                alarms.Clear();
            }
        }

        if ((Thread.VolatileRead(ref state) & ActiveStatesMask) != 0)
            return;

        if (operationInProgress.CompareAndSet(false, true))
        {
            try
            {
                if (!CheckArea(eventAreasAlarms))
                    return;
            }
            finally
            {
                // Runs in finally, so an exception in CheckArea still frees the flag for SetAlarm
                // and later checks.
                operationInProgress.CompareAndSet(true, false);
            }
        }

        if (!error)
            CompleteActivation();
    }

    #endregion Private
}
