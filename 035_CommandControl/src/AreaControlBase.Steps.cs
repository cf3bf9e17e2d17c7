// The rest of AreaControlBase, written from its callers: the three listing steps its set controls run
// (the panel's faults, active states and inhibited objects; AreaSetController, PartSetAreaControl and
// SecondPartSetAreaControl call them under the part set's names) and the two inhibit jobs its confirm
// handler starts (ServiceActions.Inhibit: the faults or the active states listed).
using System.Collections.Generic;
using ZENBEZA.Utilities;

abstract partial class AreaControlBase<T>
{
    /// <summary>
    /// The faults step: the faults are listed; they can be inhibited, or the areas set by force.
    /// </summary>
    protected internal void HandlePartsetGetting(bool unchanged)
    {
        confirmEvent = PerformActivateWithCheckArea;
        CheckAreaSucceed(unchanged, first => GetControl().GetFault(first), AreaAction.Faults, AreaState.PreparationWaitFor | AreaState.ForcedSetWaitFor);
    }

    /// <summary>
    /// The active states step: the active objects are listed; they can be inhibited, or the areas
    /// set by force.
    /// </summary>
    protected internal void HandlePartsetSetting(bool unchanged)
    {
        confirmEvent = PerformDeactivate;
        CheckAreaSucceed(unchanged, first => GetControl().GetActive(first), AreaAction.ActiveStates, AreaState.ClearWaitFor | AreaState.ForcedSetWaitFor);
    }

    /// <summary>
    /// The inhibited step: the inhibited objects are listed for the user to confirm the set.
    /// </summary>
    protected internal void HandlePartsetSet(bool unchanged)
    {
        confirmEvent = null;
        CheckAreaSucceed(unchanged, first => GetControl().GetInhibited(first), AreaAction.Inhibited, AreaState.ConfirmEventsWaitFor);
    }

    /// <summary>
    /// Inhibits each fault listed (a worker, on a copy of the listed ids).
    /// </summary>
    private void CheckAreaPreparation(object alarms)
    {
        SetAlarm((IEnumerator<short>)alarms, AreaState.Preparation, id => GetControl().InhibitFault(id));
    }

    /// <summary>
    /// Inhibits each active object listed (a worker, on a copy of the listed ids).
    /// </summary>
    private void Clear(object alarms)
    {
        SetAlarm((IEnumerator<short>)alarms, AreaState.Clear, id => GetControl().InhibitActive(id));
    }
}
