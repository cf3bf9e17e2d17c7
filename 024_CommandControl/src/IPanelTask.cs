// IPanelTask, which no part declares: written from its implementation (ControlViewPanelBase) and its caller,
// the command and control controller that starts a view task (the walk test).
using System;

/// <summary>
/// A task of the command and control view that runs on a panel control: loaded when its view opens,
/// unloaded when it ends.
/// </summary>
internal interface IPanelTask
{
    /// <summary>
    /// Opens the view and the panel control; returns the failure that kept the control from opening, or null.
    /// </summary>
    Exception HandleLoad();

    /// <summary>
    /// Releases the panel control.
    /// </summary>
    void HandleUnload();
}
