using System;
using System.Windows.Forms;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using ZalvaRel.IoC;

/// <summary>
/// Marshals the host's calls onto the thread that owns a control, and reads the device a host
/// context belongs to.
/// </summary>
internal static class UiThreadHelper
{
    internal static void Invoke(Control control, Action action)
    {
        if (control.InvokeRequired)
            control.Invoke(action);
        else
            action();
    }

    internal static void RunOnUiThread(Control control, Action action)
    {
        Invoke(control, action);
    }

    /// <summary>
    /// The device identifier of the host's context, which the control's operations are sent for.
    /// </summary>
    internal static int GetContext(IUdContext context)
    {
        return context.Resolve<IUdContextInfo>().DeviceIdentifier;
    }

    internal static int GetIdentifier(IUdContext context)
    {
        return GetContext(context);
    }
}
