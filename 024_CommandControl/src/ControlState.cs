// ControlState, which no part of this family declares (the other families' ControlState are panel states):
// written from ControlViewPanelBase, its one user, and kept inside it (other families' assemblies declare a
// ControlState of their own).

abstract partial class ControlViewPanelBase<T0, T1>
{
    /// <summary>
    /// States of a view task's state machine (ControlViewPanelBase).
    /// </summary>
    internal enum ControlState
    {
        Idle,
        Loading
    }
}
