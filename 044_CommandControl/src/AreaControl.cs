/*
 * Keeps the set of alarm event ids shown in the view in step with the alarms the device reports
 * for an area. ExecuteUpdate opens a pass by setting the shared areUnsetting field to 1.
 * ExecuteAction then fetches alarms one by one, reports ids that are new and withdraws ids no
 * longer reported. FireAndForget moves areUnsetting from 1 to a transition value and hands a
 * snapshot of the registered ids to a background callback. UpdateDependencyList walks such a
 * snapshot while the field keeps that value. State entries, confirmations and service actions from
 * the base control drive these steps and the view mode.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXRIREL.CommandControl;
using IXRIREL.Utilities;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed partial class AreaControl : TypedControl<IControlUnsetArea, AreaCommand, AreaTransition, AreaEvent>
{
    /// <summary>
    /// Holds either 1, set by a non-clearing ExecuteUpdate, or the AreaTransition value stored by
    /// FireAndForget. It starts at 0, so FireAndForget does nothing until such an update has run.
    /// It is read with VolatileRead and changed only by VolatileWrite or CompareExchange, because
    /// background callbacks read it concurrently.
    /// </summary>
    private int areUnsetting;

    /// <summary>
    /// Event ids currently reported to the view. Every access locks on the set itself, because
    /// update passes and background walks touch it from different threads.
    /// </summary>
    private readonly HashSet<short> registered = new HashSet<short>();

    /// <summary>
    /// True while an ExecuteAction pass runs. A second ExecuteUpdate skips its pass, and
    /// UpdateDependencyList yields instead of advancing, until the flag clears.
    /// </summary>
    private readonly AtomicBool atomicClear = new AtomicBool(false);

    /// <summary>
    /// Lets StartListening send UserFinished at most once; no shown code resets it.
    /// </summary>
    private readonly AtomicBool closeListener = new AtomicBool(false);

    /// <summary>
    /// Handler run by RaiseCompleted. BeginAlarmWaiting sets it and Accept and BreakWaitLoop clear
    /// it, so a Confirm action has an effect only while alarm waiting is armed.
    /// </summary>
    private EventHandler closing;

    /// <summary>
    /// Fixes the command to AreaCommand.Unset and the mode to Monitor, and marks the control as the
    /// areas device.
    /// </summary>
    internal AreaControl(IUdFailureLog _failureLog, IActiveSystemControl device, int _cookie, int[] _items, EventHandler<EventUdDeviceLog> _deviceLog, EventHandler<EventUdDeviceControlViewChangedParameters> _viewChanged, EventHandler<EventUdDeviceControlProgressChangedParameters> _controlProgressChanged) : base(_failureLog, device, _cookie, AreaCommand.Unset, _items, _viewChanged, _deviceLog, _controlProgressChanged, ControlMode2.Monitor)
    {
        ATSDevice = ATSDevices.AreasDev;
    }

    public void RaiseCompleted(object sender, EventArgs e)
    {
        // The field is copied before the null check, so a concurrent clear between the check and
        // the call cannot lead to invoking null.
        EventHandler eventHandler = closing;
        if (eventHandler != null)
        {
            eventHandler(sender, e);
        }
    }

    /// <summary>
    /// Starts the skipping transition with RefreshLists in the background, but only when
    /// areUnsetting holds 1.
    /// </summary>
    public void SkipArea(object sender, EventArgs e)
    {
        FireAndForget(AreaTransition.Skipping, RefreshLists);
    }

    /// <summary>
    /// Confirm runs whatever closing holds and Skip starts the skipping transition; any other
    /// action is ignored.
    /// </summary>
    protected internal override void HandleServiceAction(ServiceActions action, params object[] argument)
    {
        switch (action)
        {
            case ServiceActions.Confirm:
                RaiseCompleted(this, EventArgs.Empty);
                break;
            case ServiceActions.Skip:
                SkipArea(this, EventArgs.Empty);
                break;
        }
    }

    /// <summary>
    /// Dispatches on the raw state value and ignores values other than the five handled here. The
    /// two waiting cases also report 100 percent progress with resource text at error severity.
    /// Case 772 breaks the wait loop and clears the message.
    /// </summary>
    protected internal override void OnStateEntered(ControlState controlState)
    {
        switch ((int)controlState)
        {
            case 768:
                Accept();
                break;
            case 769:
                EndAlarmMdWaiting();
                break;
            case 770:
                BeginImpulseAlarmWaiting(false);
                ReportProgress(100, UiResources.ResourceText48(), UdLogSeverity.Error);
                break;
            case 771:
                BeginAlarmWaiting(false);
                ReportProgress(100, UiResources.ResourceText48(), UdLogSeverity.Error);
                break;
            case 772:
                BreakWaitLoop();
                ReportProgress(100, string.Empty, UdLogSeverity.Clear);
                break;
        }
    }

    /// <summary>
    /// Confirming 770 or 771 arms waiting again with true; other states are ignored.
    /// </summary>
    protected internal override void OnStateConfirmed(ControlState controlState)
    {
        switch ((int)controlState)
        {
            case 770:
                BeginImpulseAlarmWaiting(true);
                break;
            case 771:
                BeginAlarmWaiting(true);
                break;
        }
    }

    /// <summary>
    /// Publishes a newly seen alarm as a four-item array: the id, the event type and class id as
    /// ints, then the object number. Nothing is built when the view has no subscriber.
    /// </summary>
    protected void RaiseAlarmEvent(short index, ControlAreaAlarm.Kind kind)
    {
        if (ViewChanged != null)
        {
            SendView(new object[4]
            {
                index,
                (int)kind.EventType,
                (int)kind.ClassId,
                kind.ObjectNumber
            });
        }
    }

    protected void RaiseAlarmId(short index)
    {
        SendIdView(index);
    }

    /// <summary>
    /// Walks a snapshot of ids for as long as areUnsetting keeps the childProgress value, so a new
    /// update or transition ends the walk. Each step runs loop.Evaluate through TryExecute. A false
    /// result, an exception or the end of the snapshot stops the loop, and UnregisterAll runs once
    /// it ends.
    /// </summary>
    private void UpdateDependencyList(IEnumerator<short> collectrEnumerator, AreaTransition childProgress, Func<short, bool> functor)
    {
        // One state object and one bound delegate are reused for every step instead of being built
        // for each id.
        AlarmLoopState loop = new AlarmLoopState();
        loop.Predicate = functor;
        loop.Enumerator = collectrEnumerator;
        loop.ShouldRemove = false;
        Action action = loop.Evaluate;
        while (Thread.VolatileRead(ref areUnsetting) == (int)childProgress)
        {
            // While an update pass holds atomicClear, the walk yields its time slice and tests
            // again, so it does not advance while the pass rebuilds the set.
            if (atomicClear.Value)
            {
                Thread.Sleep(0);
                continue;
            }

            if (!loop.Enumerator.MoveNext())
            {
                break;
            }

            try
            {
                if (!TryExecute(action))
                {
                    break;
                }
            }
            catch (Exception)
            {
                break;
            }

            // Only ids for which ShouldRemove is true after the step are taken out.
            if (!loop.ShouldRemove)
            {
                continue;
            }

            // Removal happens under the lock, but the view is told outside it and only when the id
            // was still registered. An id an update pass already withdrew is therefore not
            // reported twice.
            bool removed = false;
            lock (registered)
            {
                removed = registered.Remove(loop.Enumerator.Current);
            }

            if (removed)
            {
                RaiseAlarmId(loop.Enumerator.Current);
            }
        }

        UnregisterAll();
    }

    /// <summary>
    /// Event-handler form. It starts the alarm waiting transition with RefreshAlarmLists when
    /// areUnsetting holds 1.
    /// </summary>
    private void BeginAlarmWaiting(object _, EventArgs __)
    {
        FireAndForget(AreaTransition.AlarmWaiting, RefreshAlarmLists);
    }

    /// <summary>
    /// Event-handler form stored in closing. It starts the impulse waiting transition with
    /// RefreshImpulseLists when areUnsetting holds 1.
    /// </summary>
    private void BeginImpulseAlarmWaiting(object _, EventArgs __)
    {
        FireAndForget(AreaTransition.ImpulseWaiting, RefreshImpulseLists);
    }

    /// <summary>
    /// Maps the flag to the Active mode message when true and to the Idle mode message when false.
    /// </summary>
    private void ShowWaiting(bool waiting)
    {
        if (!waiting)
        {
            SendModeView(AreaTransition.Idle);
            return;
        }

        SendModeView(AreaTransition.Active);
    }

    /// <summary>
    /// Arms closing so that a later Confirm starts the impulse waiting transition. It then sends
    /// UserFinished once and shows the Active mode.
    /// </summary>
    private void BeginAlarmWaiting(bool remove)
    {
        closing = BeginImpulseAlarmWaiting;
        StartListening();
        ShowWaiting(true);
    }

    /// <summary>
    /// Disarms closing first, so a Confirm during shutdown starts nothing. It then reports Closing,
    /// sends UserFinished if not yet sent, shows Idle, closes the control, and reports Closed
    /// before asking the view to refresh.
    /// </summary>
    private void BreakWaitLoop()
    {
        closing = null;
        SendResultView(AreaEvent.Closing);
        StartListening();
        ShowWaiting(false);
        UnsafeClose();
        SendResultView(AreaEvent.Closed);
        NotifyView(ControlViewAction.Update);
    }

    /// <summary>
    /// Reports Started, disarms closing, and retries confirm.Confirm until TryExecute accepts it.
    /// If Succeeded is still false afterwards, the failure surfaces as an exception carrying
    /// resource text.
    /// </summary>
    private void Accept()
    {
        ConfirmState confirm = new ConfirmState();
        confirm.Owner = this;
        SendResultView(AreaEvent.Started);
        closing = null;
        confirm.Succeeded = false;
        while (!TryExecute(confirm.Confirm))
        {
        }

        if (!confirm.Succeeded)
        {
            throw new Exception(UiResources.ResourceText66());
        }
    }

    /// <summary>
    /// Runs one alarm pass. It snapshots the registered ids into left, fetches until the fetched
    /// item is null, registers and reports each new id, and removes every fetched id from left. Ids
    /// still in left were not fetched, so they are withdrawn. Example: registered {3, 5} and
    /// fetched 5 then 7 gives 7 reported, 3 withdrawn and set {5, 7}. The pass returns false if
    /// areUnsetting leaves 1 or a fetch throws. A false TryExecute returns true. Both exits skip
    /// the withdrawal.
    /// </summary>
    private bool ExecuteAction(Func<bool, ControlAreaAlarm> evocator)
    {
        AlarmSource source = new AlarmSource();
        source.Factory = evocator;
        HashSet<short> left = null;
        bool lockTaken = false;
        try
        {
            // Monitor.Enter with a lockTaken flag is the explicit form of lock. The copy lets the
            // loop track leftovers without holding the lock during device calls.
            Monitor.Enter(registered, ref lockTaken);
            left = new HashSet<short>(registered);
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(registered);
            }
        }

        // IsFirstPass stays true only until the first alarm of the pass has been fetched.
        source.IsFirstPass = true;
        while (true)
        {
            AlarmItem alarm = new AlarmItem();
            alarm.Source = source;
            alarm.Current = null;
            // Checked before every fetch, so a transition started by FireAndForget stops the pass.
            if (Thread.VolatileRead(ref areUnsetting) != 1)
            {
                return false;
            }

            try
            {
                if (!TryExecute(alarm.Fetch))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            if (alarm.Current == null)
            {
                break;
            }

            alarm.Source.IsFirstPass = false;
            short eventId = alarm.Current.Value.EventId;
            bool added = false;
            // The check and the insert happen under one lock, which keeps them atomic against
            // removals by UpdateDependencyList. The event itself is raised outside the lock.
            lock (registered)
            {
                left.Remove(eventId);
                if (!registered.Contains(eventId))
                {
                    registered.Add(eventId);
                    added = true;
                }
            }

            if (added)
            {
                RaiseAlarmEvent(eventId, alarm.Current.Key);
            }
        }

        // Each leftover id is withdrawn from the view before it leaves the set.
        foreach (short item in left)
        {
            RaiseAlarmId(item);
            lock (registered)
            {
                registered.Remove(item);
            }
        }

        return true;
    }

    /// <summary>
    /// A non-clearing call opens a fresh pass. It sets areUnsetting to 1, shows Idle along with the
    /// myProgress result and an update, and empties the set, so every alarm fetched afterwards
    /// counts as new. A clearing call keeps the set and the mode and only runs the pass. The pass
    /// is skipped if another pass holds atomicClear.
    /// </summary>
    private void ExecuteUpdate(bool clear, Func<bool, ControlAreaAlarm> evocator, AreaEvent myProgress)
    {
        if (!clear)
        {
            Thread.VolatileWrite(ref areUnsetting, 1);
            ShowWaiting(false);
            SendResultView(myProgress);
            NotifyView(ControlViewAction.Update);
            lock (registered)
            {
                registered.Clear();
            }
        }

        // The flag is reset in finally, so a pass that throws does not block later passes.
        if (atomicClear.CompareAndSet(false, true))
        {
            try
            {
                if (!ExecuteAction(evocator))
                {
                    return;
                }
            }
            finally
            {
                atomicClear.CompareAndSet(true, false);
            }
        }

        // Active is shown again only if no transition replaced 1 during the pass. A pass that
        // returned false has already left this method.
        if (!clear && Thread.VolatileRead(ref areUnsetting) == 1)
        {
            ShowWaiting(true);
        }
    }

    /// <summary>
    /// Starts a background transition only if one CompareExchange moves areUnsetting from 1 to the
    /// mutation value, so of two racing calls only the first runs. The callback gets an enumerator
    /// over a copy of the registered ids taken under the lock, so later changes to the set do not
    /// reach it.
    /// </summary>
    private void FireAndForget(AreaTransition mutation, WaitCallback functor)
    {
        if (Interlocked.CompareExchange(ref areUnsetting, (int)mutation, 1) == 1)
        {
            IEnumerator<short> enumer;
            lock (registered)
            {
                enumer = new List<short>(registered).GetEnumerator();
            }

            ZalvaRel.Utilities.FireAndForget(GetFailureLog(), ManifestStringTable.ResolveString(-1378802599), functor, enumer);
            ShowWaiting(false);
        }
    }

    private void StartListening()
    {
        if (closeListener.CompareAndSet(false, true))
        {
            NotifyView(ControlViewAction.UserFinished);
        }
    }

    /// <summary>
    /// Reports Waiting and shows the Idle mode.
    /// </summary>
    private void EndAlarmMdWaiting()
    {
        SendResultView(AreaEvent.Waiting);
        ShowWaiting(false);
    }

    private sealed partial class AlarmLoopState
    {
        /// <summary>
        /// Read after each step to decide whether the current id leaves the registered set; it
        /// starts false.
        /// </summary>
        public bool ShouldRemove;

        public Func<short, bool> Predicate;

        public IEnumerator<short> Enumerator;
    }

    private sealed partial class ConfirmState
    {
        /// <summary>
        /// Set to false in Accept and read once the confirm loop ends.
        /// </summary>
        public bool Succeeded;

        public AreaControl Owner;
    }

    private sealed class AlarmSource
    {
        public Func<bool, ControlAreaAlarm> Factory;

        /// <summary>
        /// True until the first alarm of a pass has been fetched.
        /// </summary>
        public bool IsFirstPass;
    }

    private sealed partial class AlarmItem
    {
        /// <summary>
        /// A null value after a fetch marks the end of the pass.
        /// </summary>
        public ControlAreaAlarm Current;

        public AlarmSource Source;
    }
}
