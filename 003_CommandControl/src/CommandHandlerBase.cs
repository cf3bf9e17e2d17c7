/*
 * Drives the set-areas flow for an area command. A numeric status in _state decides which service
 * action may run, and the controller's alarm event ids are tracked in a shared cache that feeds
 * the view. Assess takes a snapshot of the controller's alarms through AssessAlarms: it raises a
 * row for each newly seen id and removes ids that no longer appear. Confirm and Forced go through
 * Enter, which switches _state with a compare-and-swap and then hands the matching callback to
 * FireAndForget with a copy of the cached ids. Every controller call goes through
 * InvokeController, and callers either retry or stop when it returns false or throws.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BraleNix.CommandControl;
using BraleNix.Utilities;
using BraleNix.Config;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

internal abstract partial class CommandHandlerBase<T> : ControlViewBase<T, AreaCommand, SetAreasStatus, SetAreasPhase>
    where T : IControlSetArea
{
    /// <summary>
    /// Mask 0xF00 (bits 8 to 11) of _state. While any of these bits is set, Assess and AssessAlarms
    /// stop early.
    /// </summary>
    private const int BusyMask = 3840;

    /// <summary>
    /// Holds a SetAreasStatus as an int so that Interlocked can swap it. ResetState puts it back to
    /// 0.
    /// </summary>
    private int _state;

    /// <summary>
    /// Invoked by the Inhibit service action when set. SetAreasBlocking and ResetState set it to
    /// null.
    /// </summary>
    private EventHandler _confirmationRequestedHandler;

    /// <summary>
    /// Event ids currently shown as alarms. Enter, OnReports and AssessAlarms all read or change
    /// it, so every access takes a lock on this set.
    /// </summary>
    private readonly HashSet<short> _containsCache = new HashSet<short>();

    /// <summary>
    /// True while an assess pass runs. Assess claims it with CompareAndSet so only one pass runs at
    /// a time, and OnReports yields while it is set.
    /// </summary>
    private readonly AtomicBool _fileCacheFillApprovedToCopy = new AtomicBool(false);

    internal CommandHandlerBase(IUdFailureLog failureLog, IActiveSystemControl activeSystem, int theCommandIndex,
        AreaCommand isCommand, int[] isUpRelatedSystems, EventHandler<EventUdDeviceLog> deviceLogDelegate, EventHandler<EventUdDeviceControlViewChangedParameters> viewDataDelegate, EventHandler<EventUdDeviceControlProgressChangedParameters> deviceControlProgressDelegate)
        : base(failureLog, activeSystem, theCommandIndex, isCommand, isUpRelatedSystems, viewDataDelegate, deviceLogDelegate, deviceControlProgressDelegate, ControlFlags.Area | ControlFlags.System)
    {
        UpNotify = ATSDevices.PANEL;
    }

    protected internal void SetAreasBlocking()
    {
        var task = new SetAreasTaskState();
        task.owner = this;
        _confirmationRequestedHandler = null;
        task.result = false;

        // The loop body is empty, so this spins without pause until InvokeController accepts the
        // call.
        while (!InvokeController(task.Run))
        {
        }

        // A false result from the controller's SetAreas is turned into an exception that carries
        // the failure text.
        if (!task.result)
        {
            throw new Exception(ConfigValues.SetAreasFailed());
        }
    }

    /// <summary>
    /// Other service actions, including Start, are ignored here.
    /// </summary>
    protected internal override void ExecuteServiceAction(ServiceActions serviceAction, params object[] args)
    {
        switch (serviceAction)
        {
            case ServiceActions.Inhibit:
                OnSetAreasInhibited(this, EventArgs.Empty);
                break;
            case ServiceActions.Forced:
                OnSetAreasForced(this, EventArgs.Empty);
                break;

            case ServiceActions.Confirm:
                OnSetAreasConfirmed(this, EventArgs.Empty);
                break;
        }
    }

    protected internal void ResetState()
    {
        _confirmationRequestedHandler = null;
        RaiseStateChanged(SetAreasPhase.Closing);
        // The state is cleared between the Closing and Closed notifications, so PublishState
        // reports status 0 before Complete runs.
        Interlocked.Exchange(ref _state, 0);
        PublishState();
        Complete();
        RaiseStateChanged(SetAreasPhase.Closed);
        NotifyView(ControlViewAction.Reset);
        NotifyView(ControlViewAction.Closed);
    }

    protected void RaiseAlarm(short eventId, ControlAreaAlarm.Kind alarm)
    {
        // No row is raised while LogDocument is null. The row carries the event id, event type,
        // class id and object number, the last three as ints.
        if (LogDocument != null)
        {
            RaiseRefresh(new object[] { eventId, (int)alarm.EventType, (int)alarm.ClassId, alarm.ObjectNumber });
        }
    }

    protected void RemoveAlarm(short eventId)
    {
        RaiseSelectionChanged(eventId);
    }

    #region Private Methods

    private void OnSetAreasConfirmed(object sender, EventArgs e)
    {
        Enter(SetAreasStatus.CanConfirm, SetAreasStatus.Confirming, CallbackConfirm);
    }

    /// <summary>
    /// Runs as the callback that Enter starts. obj, the enumerator of cached ids, is not read here.
    /// </summary>
    private void CallbackConfirm(object obj)
    {
        var task = new SetAreasState();
        task.owner = this;
        task.result = false;
        Action action = task.Run;

        while (true)
        {
            // Stops silently once another transition, such as ResetState, moves _state off
            // Confirming.
            if (_state != (int)SetAreasStatus.Confirming)
            {
                return;
            }

            try
            {
                if (InvokeController(action))
                {
                    break;
                }
            }
            catch (Exception)
            {
                // An exception ends the attempt with no message and without EndOperation.
                return;
            }

            // Yields the time slice before retrying a call that InvokeController declined.
            Thread.Sleep(0);
        }

        // Only a completed call whose SetAreas returned false reports the failure and ends the
        // operation.
        if (!task.result)
        {
            RaiseMessage(ConfigValues.SetAreasFailed());
            EndOperation();
        }
    }

    private void PublishState()
    {
        var state = (SetAreasStatus)Thread.VolatileRead(ref _state);
        RaiseCountChanged(state);
    }

    private void PublishStateAfterAssess()
    {
        var state = (SetAreasStatus)Thread.VolatileRead(ref _state);
        RaiseCountChanged(state);
    }

    private void OnSetAreasForced(object sender, EventArgs e)
    {
        Enter(SetAreasStatus.CanForce, SetAreasStatus.Forcing, CallbackForced);
    }

    /// <summary>
    /// Same loop as CallbackConfirm, but tied to the Forcing status and the controller's
    /// ForcedSetAreas.
    /// </summary>
    private void CallbackForced(object obj)
    {
        var task = new ForcedSetAreasState();
        task.owner = this;
        task.result = false;
        Action action = task.Run;

        while (true)
        {
            if (_state != (int)SetAreasStatus.Forcing)
            {
                return;
            }

            try
            {
                if (InvokeController(action))
                {
                    break;
                }
            }
            catch (Exception)
            {
                return;
            }

            Thread.Sleep(0);
        }

        if (!task.result)
        {
            RaiseMessage(ConfigValues.ForcedSetAreasFailed());
            EndOperation();
        }
    }

    /// <summary>
    /// Walks the given ids while _state stays equal to state, running fu on each id through the
    /// controller. An id for which fu returns true is dropped from the cache and its alarm row is
    /// removed. Every way out of the loop ends the operation.
    /// </summary>
    private void OnReports(IEnumerator<short> reports, SetAreasStatus state, Func<short, bool> fu)
    {
        var step = new AreaEnumerationState();
        step.check = fu;
        step.reports = reports;
        step.result = false;
        Action action = step.Run;

        while (true)
        {
            if (Thread.VolatileRead(ref _state) != (int)state)
            {
                break;
            }

            // Waits without advancing the enumerator while an assess pass holds the flag.
            if (_fileCacheFillApprovedToCopy.Value)
            {
                Thread.Sleep(0);
                continue;
            }

            // MoveNext runs before InvokeController so that step.Run sees the new Current.
            if (!step.reports.MoveNext())
            {
                break;
            }

            try
            {
                if (!InvokeController(action))
                {
                    break;
                }
            }
            catch (Exception)
            {
                break;
            }

            if (step.result)
            {
                bool contains;
                lock (_containsCache)
                {
                    contains = _containsCache.Remove(step.reports.Current);
                }

                if (contains)
                {
                    RemoveAlarm(step.reports.Current);
                }
            }
        }

        EndOperation();
    }

    /// <summary>
    /// Forwards the action to whatever handler is stored. Nothing happens when it is null.
    /// </summary>
    private void OnSetAreasInhibited(object sender, EventArgs e)
    {
        var handler = _confirmationRequestedHandler;
        handler?.Invoke(sender, e);
    }

    private void OnSetAreasCancelled(object sender, EventArgs e)
    {
        Enter(SetAreasStatus.CanCancel, SetAreasStatus.Cancelling, CallbackCancel);
    }

    private void OnSetAreasRetry(object sender, EventArgs e)
    {
        Enter(SetAreasStatus.CanRetry, SetAreasStatus.Retrying, CallbackRetry);
    }

    /// <summary>
    /// Pulls alarms one at a time through fetch, passing true only on the first call, until fetch
    /// returns null. Each id seen is kept in the cache; a new id is also raised and logged as a
    /// warning. Cached ids not seen in this pass are removed at the end. Example: with cache {4, 7}
    /// and fetched alarms 7 and 9, id 9 is raised, 7 is kept and 4 is removed. Returns false on a
    /// busy bit or an exception, otherwise true.
    /// </summary>
    private bool AssessAlarms(Func<bool, ControlAreaAlarm> fetch)
    {
        var source = new AlarmSourceState();
        source.fetch = fetch;

        HashSet<short> eventIdInactiveAlarmCache;
        lock (_containsCache)
        {
            // This copy is taken before the loop. Whatever is left in it afterwards is the set of
            // ids that went inactive.
            eventIdInactiveAlarmCache = new HashSet<short>(_containsCache);
        }

        source.firstPass = true;

        while (true)
        {
            var step = new AlarmStepState();
            step.source = source;
            step.alarm = null;

            // Checked before each fetch, so a status change during the pass stops it and the stale
            // ids stay cached.
            if ((Thread.VolatileRead(ref _state) & BusyMask) != 0)
            {
                return false;
            }

            try
            {
                if (!InvokeController(step.Run))
                {
                    // A declined step ends the pass with true but skips the removal of inactive
                    // ids.
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            if (step.alarm is null)
            {
                break;
            }

            step.source.firstPass = false;
            var eid = step.alarm.Value.EventId;
            var discordant = false;

            lock (_containsCache)
            {
                eventIdInactiveAlarmCache.Remove(eid);
                if (!_containsCache.Contains(eid))
                {
                    _containsCache.Add(eid);
                    discordant = true;
                }
            }

            if (discordant)
            {
                RaiseAlarm(eid, step.alarm.Key);

                var text = string.Format(ConfigValues.AlarmAreasFormat(), step.alarm.Value.Areas.ToDelimitedString(), step.alarm.Key.ToString());

                // The warning uses code 50 and lists the alarm's areas and kind.
                WriteOperationLog(50, text, UdLogSeverity.Warning);
            }
        }

        foreach (var eventId in eventIdInactiveAlarmCache)
        {
            bool contains;
            lock (_containsCache)
            {
                contains = _containsCache.Remove(eventId);
            }

            if (contains)
            {
                RemoveAlarm(eventId);
            }
        }

        return true;
    }

    /// <summary>
    /// A fresh call (resume false) sets the status, publishes it, resets the view and clears the
    /// cache, so every current alarm is raised again. A resumed call keeps the cache, so only
    /// changes are raised.
    /// </summary>
    private void Assess(bool resume, Func<bool, ControlAreaAlarm> fetch, SetAreasPhase phase, SetAreasStatus status)
    {
        if (!resume)
        {
            Interlocked.Exchange(ref _state, (int)status);
            PublishState();
            RaiseStateChanged(phase);
            NotifyView(ControlViewAction.Reset);

            lock (_containsCache)
            {
                _containsCache.Clear();
            }
        }

        // No assessing happens while a busy bit is set, even straight after the status was set
        // above.
        if ((Thread.VolatileRead(ref _state) & BusyMask) != 0)
        {
            return;
        }

        // If another pass already holds the flag, this call skips assessing and goes straight on.
        if (_fileCacheFillApprovedToCopy.CompareAndSet(false, true))
        {
            try
            {
                if (!AssessAlarms(fetch))
                {
                    return;
                }
            }
            finally
            {
                // Cleared in finally, so an exception or early return cannot leave OnReports
                // waiting for ever.
                _fileCacheFillApprovedToCopy.CompareAndSet(true, false);
            }
        }

        // When AssessAlarms returns false, the early return skips this second publish.
        if (!resume)
        {
            PublishStateAfterAssess();
        }
    }

    /// <summary>
    /// Moves _state from its current value to next, but only if the current value contains every
    /// bit of required. On success it copies the cached ids, starts callback with them and
    /// publishes the new state.
    /// </summary>
    private void Enter(SetAreasStatus required, SetAreasStatus next, WaitCallback callback)
    {
        // The first read is plain. A stale value only makes CompareExchange fail, and the loop
        // then retries with the value it found.
        var current = (SetAreasStatus)_state;

        while (true)
        {
            // Example: with required CanConfirm, any status whose bits include CanConfirm passes,
            // and any other status leaves _state unchanged.
            if ((current & required) != required)
            {
                return;
            }

            var found = (SetAreasStatus)Interlocked.CompareExchange(ref _state, (int)next, (int)current);
            if (found == current)
            {
                IEnumerator<short> reports;
                lock (_containsCache)
                {
                    // The callback gets a copy, so later cache changes do not affect what it
                    // enumerates.
                    reports = new List<short>(_containsCache).GetEnumerator();
                }

                ZalvaRel.Utilities.FireAndForget(GetLog(), ResourceStrings.Get(366773497), callback, reports);
                PublishState();
                return;
            }

            current = found;
        }
    }

    #endregion

    /// <summary>
    /// Carries the result of a single controller call so that InvokeController can run a
    /// parameterless Action. The caller reads result afterwards.
    /// </summary>
    private sealed class SetAreasState
    {
        public bool result;
        public CommandHandlerBase<T> owner;

        internal void Run()
        {
            result = owner.GetController().SetAreas();
        }
    }

    private sealed class ForcedSetAreasState
    {
        public bool result;
        public CommandHandlerBase<T> owner;

        internal void Run()
        {
            result = owner.GetController().ForcedSetAreas();
        }
    }

    /// <summary>
    /// check is applied to the enumerator's Current, which OnReports has already advanced.
    /// </summary>
    private sealed class AreaEnumerationState
    {
        public bool result;
        public Func<short, bool> check;
        public IEnumerator<short> reports;

        internal void Run()
        {
            result = check(reports.Current);
        }
    }

    /// <summary>
    /// Fetches one alarm. firstPass lives in the shared source so that every step sees the flag
    /// once AssessAlarms clears it.
    /// </summary>
    private sealed class AlarmStepState
    {
        public ControlAreaAlarm alarm;
        public AlarmSourceState source;

        internal void Run()
        {
            alarm = source.fetch(source.firstPass);
        }
    }

    private sealed class AlarmSourceState
    {
        public Func<bool, ControlAreaAlarm> fetch;
        public bool firstPass;
    }

    private sealed class SetAreasTaskState
    {
        public bool result;
        public CommandHandlerBase<T> owner;

        internal void Run()
        {
            result = owner.GetController().SetAreas();
        }
    }
}
