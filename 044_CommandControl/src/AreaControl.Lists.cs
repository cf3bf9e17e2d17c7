// The other half of AreaControl, which no part holds: written from its callers (its states, its
// Confirm and Skip actions and the nested state holders): the panel's alarms are fetched into the
// view, Confirm confirms the shown alarms (while the panel confirms alarms) or faults (while it
// confirms faults), Skip moves the panel past the current step.
using System;
using System.Collections.Generic;
using System.Threading;

internal sealed partial class AreaControl
{
    private void BeginImpulseAlarmWaiting(bool refresh)
    {
        // Confirming while the alarms are shown confirms them, through the handler the Confirm
        // action raises.
        closing = BeginAlarmWaiting;
        ExecuteUpdate(refresh, first => GetDevice().GetAlarm(first), AreaEvent.Alarms);
    }

    private void RefreshAlarmLists(object enumerator)
    {
        UpdateDependencyList((IEnumerator<short>)enumerator, AreaTransition.AlarmWaiting, eventId => GetDevice().ConfirmAlarm(eventId));
    }

    private void RefreshImpulseLists(object enumerator)
    {
        UpdateDependencyList((IEnumerator<short>)enumerator, AreaTransition.ImpulseWaiting, eventId => GetDevice().ConfirmFault(eventId));
    }

    private void RefreshLists(object enumerator)
    {
        try
        {
            TryExecute(GetDevice().Skip);
        }
        catch (Exception)
        {
        }

        UnregisterAll();
    }

    /// <summary>
    /// A background pass is over: the loop goes back to collecting, and the panel's present state
    /// is handled again, which fetches its list anew.
    /// </summary>
    private void UnregisterAll()
    {
        Thread.VolatileWrite(ref areUnsetting, (int)AreaTransition.Active);
        StartAsyncWork();
    }

    private sealed partial class AlarmLoopState
    {
        internal void Evaluate()
        {
            ShouldRemove = Predicate(Enumerator.Current);
        }
    }

    private sealed partial class ConfirmState
    {
        internal void Confirm()
        {
            Succeeded = Owner.GetDevice().UnsetAreas();
        }
    }

    private sealed partial class AlarmItem
    {
        internal void Fetch()
        {
            Current = Source.Factory(Source.IsFirstPass);
        }
    }
}
