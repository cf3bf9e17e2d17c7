// The rest of AreaResetController, written from its callers: its alarm list is the reset control's
// events (first pass first), a confirmed id is reset by confirming its event, and a started reset
// withdraws the listed alarms from the view.
using System;
using System.Collections.Generic;
using ZENBEZA.Utilities;

internal sealed partial class AreaResetController
{
    private ControlAreaAlarm ReadCollectedAlarm(bool first)
    {
        return GetControl().GetEvent(first);
    }

    private void ResetControl(short controlId, Action<bool> cleared)
    {
        cleared(GetControl().ConfirmEvent(controlId));
    }

    /// <summary>
    /// The panel runs the reset: the alarms listed so far are cleared from the view.
    /// </summary>
    private void StopArea()
    {
        List<short> listed;
        lock (resetAlarms)
        {
            listed = new List<short>(resetAlarms);
            resetAlarms.Clear();
        }

        foreach (short controlId in listed)
        {
            ClearAlarm(controlId);
        }
    }
}
