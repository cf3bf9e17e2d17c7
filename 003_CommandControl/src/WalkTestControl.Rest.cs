// The rest of WalkTestControl (its state classes' steps), which no part holds: written from the
// control's calls over the walk test control's lists (GetWalkList: the zones to walk, GetWalkEvent:
// the zones walked so far, GetWalkResult: the zones still active at the end) and AddZone for each
// area the user controls.
internal sealed partial class WalkTestControl
{
    private sealed partial class AreaIndexState
    {
        internal void StartArea()
        {
            owner.GetController().AddZone(areaIndex);
        }
    }

    private sealed partial class AlarmLoopState
    {
        internal void ReadNext()
        {
            currentAlarm = owner.GetController().GetWalkList(firstPass);
        }
    }

    private sealed partial class ClearAlarmState
    {
        internal void ReadNext()
        {
            currentAlarm = owner.GetController().GetWalkResult(firstPass);
        }
    }

    private sealed partial class ActivateAlarmState
    {
        internal void ReadNext()
        {
            currentAlarm = owner.GetController().GetWalkEvent(firstPass);
        }
    }
}
