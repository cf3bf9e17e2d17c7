/*
 * Runs a walk test in stages driven by control-state changes. On Started it starts the areas if
 * asked, reads the controller's current alarms into a cache keyed by alarm kind, and marks itself
 * ready. The Start service action then starts the walk once. On completion it reads the alarms
 * again: cached alarms still reported become Active, and the rest are reported as Tested. _active
 * moves from 0 (not ready) to 1 (ready) and then to 2 (walking).
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BraleNix.CommandControl;
using BraleNix.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed partial class WalkTestControl : ControlViewBase<IControlWalkTest, AreaCommand, WalkTestView, WalkTestPhase>
{
    private readonly WalktestParam _param;

    private readonly int[] _areas;

    private int _active;

    private readonly IDictionary<ControlAreaAlarm.Kind, NamedEvent> _notificationApplicationProcessingCache = new Dictionary<ControlAreaAlarm.Kind, NamedEvent>();

    /// <summary>
    /// With AllControlledAreas, the base gets an empty system list and the areas are kept in _areas
    /// instead. Otherwise _areas is null.
    /// </summary>
    internal WalkTestControl(IUdFailureLog failureLog, IActiveSystemControl activeSystem, int theCommandIndex, int[] isUpRelatedSystems,
        EventHandler<EventUdDeviceLog> deviceLogDelegate, EventHandler<EventUdDeviceControlViewChangedParameters> viewDataDelegate, WalktestParam param)
        : base(failureLog, activeSystem, theCommandIndex, AreaCommand.Walktest, (param & WalktestParam.AllControlledAreas) != 0 ? new int[0] : isUpRelatedSystems, viewDataDelegate, deviceLogDelegate, null, ControlFlags.Area | ControlFlags.System)
    {
        _param = param;
        // Cloned so that later changes to the caller's array do not reach StartAreas.
        _areas = (param & WalktestParam.AllControlledAreas) != 0 ? (int[])isUpRelatedSystems.Clone() : null;
        UpNotify = ATSDevices.PANEL;
    }

    protected internal override void ExecuteServiceAction(ServiceActions serviceAction, params object[] args)
    {
        // Other service actions are ignored.
        if (serviceAction == ServiceActions.Start)
        {
            OnWalktest(this, EventArgs.Empty);
        }
    }

    protected internal override void OnControlStateEnter(ControlState state)
    {
        switch (state)
        {
            case ControlState.WalkTestStarted:
                OnStarted();
                break;
            case ControlState.WalkTestRunning:
                WalkTestStart();
                break;
            case ControlState.WalkTestCompleted:
                WalkTestCompletion();
                break;
        }
    }

    protected internal override void OnControlStateExit(ControlState state)
    {
        // Leaving the running state runs the activation pass again, catching alarms that appeared
        // while walking.
        if (state == ControlState.WalkTestRunning)
        {
            OnWalktestStopped();
        }
    }

    #region Private Methods

    /// <summary>
    /// Sets the view to Inactive and enters Collecting. Then any cached alarm the controller now
    /// reports is marked Tested.
    /// </summary>
    private void WalkTestStart()
    {
        WalkTestStart(false);
        RaiseStateChanged(WalkTestPhase.Collecting);
        HandleIdentifiedAlarmsForActivation();
    }

    private void WalkTestStart(bool active)
    {
        RaiseCountChanged(active ? WalkTestView.Active : WalkTestView.Inactive);
    }

    /// <summary>
    /// The completion pass runs first, so subscriptions are final before the Active alarms are
    /// re-sent and the view is closed.
    /// </summary>
    private void WalkTestCompletion()
    {
        HandleIdentifiedAlarmsForCompletion();
        HandleIdentifiedAlarmsForProcessing();
        Complete();
        NotifyView(ControlViewAction.Closed);
    }

    /// <summary>
    /// Without AllControlledAreas, _areas is null and no area is started.
    /// </summary>
    private void StartAreas()
    {
        if ((_param & WalktestParam.AllControlledAreas) != 0)
        {
            foreach (int upRelatedSystem in _areas)
            {
                var state = new AreaIndexState();
                state.owner = this;
                state.areaIndex = upRelatedSystem;

                try
                {
                    InvokeController(state.StartArea);
                }
                catch (Exception)
                {
                    // An exception stops the remaining areas from being started.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Reads alarms one by one, flagging only the first call as the first pass, until none remain
    /// or the controller declines or throws. Each alarm is cached and sent to the view.
    /// </summary>
    private void CollectAlarms()
    {
        var state = new AlarmLoopState();
        state.owner = this;
        NotifyView(ControlViewAction.Reset);
        // Cleared together with the view reset, so each collection starts from an empty cache.
        _notificationApplicationProcessingCache.Clear();
        state.firstPass = true;
        state.currentAlarm = null;
        Action action = state.ReadNext;

        while (true)
        {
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

            if (state.currentAlarm is null)
            {
                break;
            }

            state.firstPass = false;

            var cacheKey = state.currentAlarm.Key;
            var cacheValue = new NamedEvent(cacheKey.ObjectNumber, cacheKey.EventType, cacheKey.ToString(GetController()));
            // A kind that is already cached makes Add throw ArgumentException, which this loop
            // does not catch.
            _notificationApplicationProcessingCache.Add(cacheKey, cacheValue);

            NotifyProcessing(cacheValue.eventCode, cacheKey.EventType, cacheValue);
        }
    }

    private void NotifyProcessing(short eventId, EventType eventType, NamedEvent namedEvent)
    {
        // Row layout: event id, event type as an int, display text, and subscription as an int.
        RaiseRefresh(new object[] { eventId, (int)eventType, namedEvent.ToString(), (int)namedEvent.GetSubscription() });
    }

    private void OnStarted()
    {
        StartAreas();
        CollectAlarms();

        // Moves only from 0 to 1. A control already at 1 or 2 keeps its value.
        Interlocked.CompareExchange(ref _active, 1, 0);
        WalkTestStart(true);

        RaiseStateChanged(WalkTestPhase.Ready);
    }

    private void OnWalktest(object sender, EventArgs e)
    {
        // Only a ready control (1) starts walking, and only once, because the swap leaves the
        // value at 2.
        if (Interlocked.CompareExchange(ref _active, 2, 1) == 1)
        {
            WalkTestStart(true);
            RaiseStateChanged(WalkTestPhase.Walking);

            try
            {
                InvokeController(StartWalk);
            }
            catch (Exception)
            {
            }
        }
    }

    private void OnWalktestStopped()
    {
        HandleIdentifiedAlarmsForActivation();
    }

    /// <summary>
    /// Re-sends only the alarms marked Active, using the key's object number as the event id.
    /// </summary>
    private void HandleIdentifiedAlarmsForProcessing()
    {
        foreach (var alarm in _notificationApplicationProcessingCache)
        {
            if (alarm.Value.GetSubscription() == EventSubscription.Active)
            {
                NotifyProcessing(alarm.Key.ObjectNumber, alarm.Key.EventType, alarm.Value);
            }
        }
    }

    /// <summary>
    /// Alarms the controller still reports become Active. Remaining None entries become Tested and
    /// are sent. Example: with A, B and C cached, B already Tested and only A reported, A becomes
    /// Active, B is left alone, and C becomes Tested and is sent. A declined or failed read returns
    /// before the second loop.
    /// </summary>
    private void HandleIdentifiedAlarmsForCompletion()
    {
        var state = new ClearAlarmState();
        state.owner = this;
        state.firstPass = true;
        state.currentAlarm = null;
        Action action = state.ReadNext;

        while (true)
        {
            try
            {
                if (!InvokeController(action))
                {
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }

            if (state.currentAlarm is null)
            {
                break;
            }

            NamedEvent done = null;
            state.firstPass = false;

            if (_notificationApplicationProcessingCache.TryGetValue(state.currentAlarm.Key, out done))
            {
                done.SetSubscription(EventSubscription.Active);
            }
        }

        foreach (var alarm in _notificationApplicationProcessingCache)
        {
            if (alarm.Value.GetSubscription() == EventSubscription.None)
            {
                alarm.Value.SetSubscription(EventSubscription.Tested);
                NotifyProcessing(alarm.Value.eventCode, alarm.Key.EventType, alarm.Value);
            }
        }
    }

    /// <summary>
    /// Marks cached alarms that the controller reports, and that are still None, as Tested and
    /// sends them. Reported alarms not in the cache are ignored.
    /// </summary>
    private void HandleIdentifiedAlarmsForActivation()
    {
        var state = new ActivateAlarmState();
        state.owner = this;
        state.firstPass = true;
        state.currentAlarm = null;
        Action action = state.ReadNext;

        while (true)
        {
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

            if (state.currentAlarm is null)
            {
                break;
            }

            NamedEvent found = null;
            state.firstPass = false;

            if (_notificationApplicationProcessingCache.TryGetValue(state.currentAlarm.Key, out found))
            {
                if (found.GetSubscription() == EventSubscription.None)
                {
                    found.SetSubscription(EventSubscription.Tested);
                    NotifyProcessing(found.eventCode, state.currentAlarm.Key.EventType, found);
                }
            }
        }
    }

    private void StartWalk()
    {
        // The Bypass flag in _param is passed as StartWalk's argument.
        GetController().StartWalk((_param & WalktestParam.Bypass) != 0);
    }

    #endregion

    private sealed partial class AreaIndexState
    {
        public int areaIndex;
        public WalkTestControl owner;
    }

    private sealed partial class AlarmLoopState
    {
        public ControlAreaAlarm currentAlarm;
        public WalkTestControl owner;
        public bool firstPass;
    }

    private sealed partial class ClearAlarmState
    {
        public ControlAreaAlarm currentAlarm;
        public WalkTestControl owner;
        public bool firstPass;
    }

    private sealed partial class ActivateAlarmState
    {
        public ControlAreaAlarm currentAlarm;
        public WalkTestControl owner;
        public bool firstPass;
    }
}
