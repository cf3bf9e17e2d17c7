/*
 * Keeps a view's list of pending alarms in step with the console, and confirms selected alarms on
 * a background thread. Each Panel status runs Complete, which reads the console's event list from
 * the start and sends view updates for alarms that are new or gone. A Confirm service action goes
 * through BeginConfirm, which hands ConfirmEvents to a worker. _complete keeps a poll and a
 * confirmation from overlapping, and _consoleRequestInProgress makes a confirmation wait for any
 * poll already under way. _activeAlarms is shared by both threads and is only touched under its
 * own lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel;

internal sealed class AlarmConfirmControl : 
    GenericControlBase<IControlConfirmPendingEvents, AreaCommand, ConfirmValue, ActionKind>
{
    /// <summary>
    /// Confirmation gate: 0 until the first Panel status, 1 when idle and a confirmation may start,
    /// 2 while ConfirmEvents runs. BeginConfirm moves it from 1 to 2, ConfirmEvents sets it back to
    /// 1, and Complete stops polling whenever it reads 2.
    /// </summary>
    private int _complete;
    /// <summary>
    /// Event ids the view has been told about through NotifyAlarm. Complete adds new ones and drops
    /// those the console no longer lists, and ConfirmEvents drops the confirmed ones.
    /// </summary>
    private readonly HashSet<short> _activeAlarms = new HashSet<short>();
    /// <summary>
    /// True while Complete is reading events from the console. Its CompareAndSet lets only one poll
    /// run at a time, and ConfirmEvents spins until it is false before sending any confirmation.
    /// </summary>
    private readonly AtomicBool _consoleRequestInProgress = new AtomicBool(false);

    internal AlarmConfirmControl(
        IUdFailureLog logger,
        IActiveSystemControl activeSystem,
        int deviceId,
        int[] features,
        EventHandler<EventUdDeviceLog> log, 
        EventHandler<EventUdDeviceControlViewChangedParameters> view)
        : base(logger, activeSystem, deviceId, AreaCommand.ConfirmAlarms, features, view, log, null, ControlMode.Silent)
    {
        Device = ZENBEZADevices.AloneArea;
    }

    /// <summary>
    /// Sends the flag to the view as a ConfirmValue: false while a confirmation is being sent, true
    /// once a round or a Panel refresh has finished.
    /// </summary>
    internal void SetConfirmFlag(bool confirmed)
    {
        SendViewAction(confirmed ? ConfirmValue.Confirmed : ConfirmValue.NotConfirmed);
    }

    /// <summary>
    /// Only ServiceActions.Confirm is handled, and its items are the event ids to confirm, passed
    /// on unchanged. Other actions are ignored.
    /// </summary>
    protected internal override void HandleServiceAction(ServiceActions action, params object[] items)
    {
        if (action == ServiceActions.Confirm)
        {
            BeginConfirm(items);
        }
    }

    protected internal override void OnControlState(ControlState status)
    {
        switch (status)
        {
            // Callima: asks the console to start its confirm sequence. No view update is sent
            // here.
            case ControlState.Callima:
                GetControl().StartConfirm();
                return;
            // Panel: refreshes the alarm list, then marks the control ready. The exchange only
            // moves 0 to 1, so a confirmation already running (2) is left alone, while the view is
            // still told that the flag is set and the step is completed.
            case ControlState.Panel:
                Complete();
                _ = Interlocked.CompareExchange(ref this._complete, 1, 0);
                SetConfirmFlag(true);
                SendViewCode(ActionKind.Completed);
                return;
            // Scan: a retry is started and the view is asked to show its dialog.
            case ControlState.Scan:
                StartRetry();
                ReportViewChange(ControlViewAction.ShowDialog);
                return;
        }
    }

    /// <summary>
    /// Only a Panel status is acted on here, by polling the alarm list again. Unlike
    /// OnControlState, it neither sets the confirm flag nor reports completion.
    /// </summary>
    protected internal override void OnControlStateFailed(ControlState status)
    {
        if (status == ControlState.Panel)
        {
            Complete();
        }
    }

    /// <summary>
    /// Sends the event id with its event type, class id and object number, the enum values cast to
    /// int, as one view update. Nothing is sent when no view handler is attached.
    /// </summary>
    protected void NotifyAlarm(short eventId, ControlAreaAlarm.Kind kind)
    {
        if (ViewChangedHandler != null)
        {
            SendViewUpdate(new object[] { eventId, (int)kind.EventType, (int)kind.ClassId, kind.ObjectNumber });
        }
    }

    protected void ClearAlarm(short eventId)
    {
        SendViewShort(eventId);
    }

    /// <summary>
    /// Runs on the worker started by BeginConfirm. Each item must be a boxed short, because the
    /// foreach unboxes it. Only ids the console reports as confirmed are cleared from the view and
    /// from _activeAlarms. A refused guarded call stops the loop and an exception ends it. Either
    /// way the finally block restores _complete to 1 and reports completion, so a new confirmation
    /// can start.
    /// </summary>
    private void ConfirmEvents(object[] eventIds)
    {
        try
        {
            // Waits for a poll that began before BeginConfirm set _complete to 2. That poll sees 2
            // on its next pass and returns, which releases the flag.
            while (_consoleRequestInProgress.Value)
            {
                Thread.Sleep(0);
            }

            foreach (short eventId in eventIds)
            {
                var localEventId = eventId;
                var performed = false;
                try
                {
                    // RunGuarded returns false when the control is not Ready, when the console
                    // status changed during the call, or when the call failed. In those cases the
                    // remaining ids stay unconfirmed.
                    if (!RunGuarded(() => performed = GetControl().ConfirmEvent(localEventId)))
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                    // Any exception, including the OperationCanceledException that RunGuarded can
                    // throw, ends the round without confirming the rest.
                    return;
                }

                if (performed)
                {
                    ClearAlarm(localEventId);
                    lock(this._activeAlarms)
                    {
                        _ = this._activeAlarms.Remove(localEventId);
                    }
                }
            }
        }
        finally
        {
            // A plain write is enough here, because this is the only path that leaves state 2.
            this._complete = 1;
            SetConfirmFlag(true);
            SendViewCode(ActionKind.Completed);
        }
    }

    /// <summary>
    /// Reads the whole console event list and reconciles it with _activeAlarms. For example, with
    /// {3, 5} known and the console returning 5, then 7, then null: 7 is notified, 3 is cleared,
    /// and the set ends as {5, 7}. A running confirmation (2) or a second concurrent poll makes the
    /// call do nothing.
    /// </summary>
    private void Complete()
    {
        if (this._complete != 2)
        {
            if (this._consoleRequestInProgress.CompareAndSet(false, true))
            {
                try
                {
                    HashSet<short> remains = null;
                    lock (this._activeAlarms)
                    {
                        // Snapshot of the ids known before this poll. Ids seen at the console are
                        // struck off, and whatever is left has disappeared at the console.
                        remains = new HashSet<short>(this._activeAlarms);
                    }

                    bool moreDataAvailableInConsole = true;
                    bool first = true;
                    while (moreDataAvailableInConsole)
                    {
                        ControlAreaAlarm localInformation = null;
                        {
                            // A confirmation started mid-poll ends the poll at once and leaves
                            // remains uncleared, so no alarm is dropped on a partial read.
                            if (this._complete == 2)
                            {
                                return;
                            }

                            try
                            {
                                // GetEvent(true) restarts the console's list and later calls with
                                // false continue it, and a null result marks the end. A refused or
                                // failing guarded call abandons the poll, again without clearing
                                // anything.
                                if (!RunGuarded(() => localInformation = GetControl().GetEvent(first)))
                                {
                                    return;
                                }
                            }
                            catch (Exception)
                            {
                                return;
                            }

                            moreDataAvailableInConsole = localInformation != null;
                            first = false;
                        }

                        if (localInformation != null)
                        {
                            var localEventId = localInformation.Value.EventId;
                            var sendView = false;
                            lock (this._activeAlarms)
                            {
                                _ = remains.Remove(localEventId);
                                if (!this._activeAlarms.Contains(localEventId))
                                {
                                    _ = this._activeAlarms.Add(localEventId);
                                    sendView = true;
                                }
                            }

                            if (sendView)
                            {
                                NotifyAlarm(localEventId, localInformation.Key);
                            }
                        }
                    }

                    foreach (var r in remains)
                    {
                        ClearAlarm(r);
                        lock (this._activeAlarms)
                        {
                            _ = this._activeAlarms.Remove(r);
                        }
                    }
                }
                finally
                {
                    // Released even on an early return, so ConfirmEvents is not left spinning.
                    this._consoleRequestInProgress.CompareAndSet(true, false);
                }
            }
        }
    }

    /// <summary>
    /// Starts a confirmation only from the idle state 1. Before the first Panel status (0), or
    /// while a confirmation runs (2), the request is dropped. The view is told that the flag is
    /// cleared and the step has started before the worker runs ConfirmEvents.
    /// </summary>
    private void BeginConfirm(object[] eventIds)
    {
        if (Interlocked.CompareExchange(ref this._complete, 2, 1) == 1)
        {
            SetConfirmFlag(false);
            SendViewCode(ActionKind.Started);
            ZalvaRel.Utilities.FireAndForget(GetFailureLog(), ResourceDecoder.GetString(1698626871), new WaitCallback(state => ConfirmEvents(eventIds)), null);
        }
    }
}
