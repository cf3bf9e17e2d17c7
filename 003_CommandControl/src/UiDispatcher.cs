// Joined from IXRIREL's command and control (044 UiDispatcher.cs): the PIR camera dialogs' UI-thread calls.
using System;
using System.Windows.Forms;
using UdPluginApi.Utilities;

/// <summary>
/// Runs the command dialogs' and the view's updates on the thread that owns the control, writing
/// a failure to the failure log instead of throwing into the caller. (Written from its callers;
/// the class was not in the tree. Joined from EvteTix's UiThreadHelper, 011, with the log.)
/// </summary>
internal static class UiDispatcher
{
    internal static void Invoke(Control control, IUdFailureLog failureLog, Action action)
    {
        try
        {
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }
        catch (Exception exception)
        {
            if (failureLog != null && failureLog.LogOn)
            {
                failureLog.Write(string.Format("{0} {1}", control.Name, exception));
            }
        }
    }

    internal static void SafeCall(Control control, IUdFailureLog failureLog, Action action) => Invoke(control, failureLog, action);

    /// <summary>
    /// Closes the form on its own thread.
    /// </summary>
    internal static void CloseForm(Form form, IUdFailureLog failureLog) => Invoke(form, failureLog, form.Close);

    /// <summary>
    /// Puts the form in the middle of its owner (or of the screen when it has none).
    /// </summary>
    internal static void CenterOnParent(Form form, IUdFailureLog failureLog)
    {
        Invoke(form, failureLog, () =>
        {
            Form owner = form.Owner;
            var area = owner != null ? owner.Bounds : Screen.FromControl(form).WorkingArea;
            form.Location = new System.Drawing.Point(area.Left + (area.Width - form.Width) / 2, area.Top + (area.Height - form.Height) / 2);
        });
    }
}
