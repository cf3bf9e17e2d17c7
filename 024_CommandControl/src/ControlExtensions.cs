/*
 * Runs an action on the control's UI thread, going through Invoke when it is called from another
 * thread, and skips controls that are already disposed.
 */
using System;
using System.Windows.Forms;

static class ControlExtensions
{
    internal static void InvokeSafe(this Control control, Action action)
    {
        if (control.IsDisposed)
            return;
        try
        {
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }
        catch (ObjectDisposedException)
        {
        }
    }
}
