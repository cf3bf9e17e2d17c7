// The rest of AreaCommandControl (the unset of areas), which no part holds: written from its own
// calls. Deactivated lists the events to confirm (GetEvent, the fresh list on entering, the changes
// when polled again); Confirm confirms the listed events on a worker (ConfirmEvent); the unset
// itself is the control's UnsetAreas.
using System;
using System.Collections.Generic;
using BraleNix.CommandControl;

internal sealed partial class AreaCommandControl
{
    private void TerminateAlarms(bool resume)
    {
        handler = OnControlActivated;
        OnControlDeactivating(resume, GetController().GetEvent, ControlPhase.Confirming);
    }

    private void BroadcastCallback(object state)
    {
        BroadcastProc((IEnumerator<short>)state, RunMode.Broadcasting, GetController().ConfirmEvent);
    }

    private sealed partial class ResetState
    {
        internal void Run()
        {
            completed = owner.GetController().UnsetAreas();
        }
    }
}
