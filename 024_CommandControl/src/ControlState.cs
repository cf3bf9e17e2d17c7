// ControlState, which no part of this family declares (the other families' ControlState are panel states):
// written from ControlViewPanelBase, its one user.

/// <summary>
/// States of a view task's state machine (ControlViewPanelBase).
/// </summary>
internal enum ControlState
{
    Idle,
    Loading
}
