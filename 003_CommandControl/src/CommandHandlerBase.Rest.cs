// The rest of CommandHandlerBase (its file holds the assessment and the operator's actions), which
// no part holds: written from its callers (PartSetController's state handlers) and its own members,
// after ZENBEZA's part-set control (035 PartSetAreaControl over AreaControlBase), which passes the
// same part-set steps to the same kind of handlers. Entering a state assesses its list afresh, a
// state polled again reports only the changes.
using System;
using System.Collections.Generic;
using BraleNix.CommandControl;
using BraleNix.Utilities;

internal abstract partial class CommandHandlerBase<T>
{
    /// <summary>
    /// A part-set state the control entered.
    /// </summary>
    protected internal abstract void ApplyPartSetState(ControlState state);

    /// <summary>
    /// A part-set state polled again.
    /// </summary>
    protected internal abstract void ApplyPartSetChange(ControlState state);

    protected internal override void OnControlStateEnter(ControlState state)
    {
        ApplyPartSetState(state);
    }

    protected internal override void OnControlStateExit(ControlState state)
    {
        ApplyPartSetChange(state);
    }

    /// <summary>
    /// The areas are set: the control resets and ends.
    /// </summary>
    protected void OnClosed()
    {
        ResetState();
    }

    /// <summary>
    /// The areas' faults: Inhibit inhibits the listed faults.
    /// </summary>
    protected void OnAreasClosed(bool resume)
    {
        _confirmationRequestedHandler = OnSetAreasCancelled;
        Assess(resume, GetController().GetFault, SetAreasPhase.Faults, SetAreasStatus.CanCancel | SetAreasStatus.CanConfirm | SetAreasStatus.CanForce);
    }

    /// <summary>
    /// The areas' active zones: Inhibit inhibits the listed zones.
    /// </summary>
    protected void OnAreasEntryDelayStarted(bool resume)
    {
        _confirmationRequestedHandler = OnSetAreasRetry;
        Assess(resume, GetController().GetActive, SetAreasPhase.ActiveStates, SetAreasStatus.CanRetry | SetAreasStatus.CanConfirm | SetAreasStatus.CanForce);
    }

    /// <summary>
    /// The areas' inhibited zones, listed for confirmation.
    /// </summary>
    protected void OnAreasOpen(bool resume)
    {
        _confirmationRequestedHandler = null;
        Assess(resume, GetController().GetInhibited, SetAreasPhase.Inhibited, SetAreasStatus.CanConfirm | SetAreasStatus.CanForce);
    }

    /// <summary>
    /// The areas are setting: the control sets them.
    /// </summary>
    protected void OnAreasExitDelayStarted()
    {
        RaiseStateChanged(SetAreasPhase.Setting);
        SetAreasBlocking();
    }

    /// <summary>
    /// Inhibits the listed faults (the snapshot of event ids Enter passes).
    /// </summary>
    private void CallbackCancel(object reports)
    {
        OnReports((IEnumerator<short>)reports, SetAreasStatus.Cancelling, GetController().InhibitFault);
    }

    /// <summary>
    /// Inhibits the listed active zones.
    /// </summary>
    private void CallbackRetry(object reports)
    {
        OnReports((IEnumerator<short>)reports, SetAreasStatus.Retrying, GetController().InhibitActive);
    }
}
