using System;
using System.Collections.Generic;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

/// <summary>
/// The device views for the host, in the form of the other families' GuiProvider: only the
/// plug-in's own devices (DatabaseQueries, made by PluginActivator.CreateInstance) have views,
/// their configuration editor.
/// </summary>
internal sealed class GuiProvider : IUdGuiProvider
{
    IEnumerable<UdGuiType> IUdGuiProvider.GetSupportedGuiTypes()
    {
        yield return UdGuiType.WinForms;
    }

    object IUdGuiProvider.GetView(IUdDevice device, UdGuiType guiType)
    {
        if (device == null)
            throw new ArgumentNullException(nameof(device));
        var panel = device as DatabaseQueries;
        if (panel == null)
            throw new ArgumentException();
        return panel.GetHostControl();
    }

    void IUdGuiProvider.CloseView(IUdDevice device)
    {
        if (device == null)
            throw new ArgumentNullException(nameof(device));
        var panel = device as DatabaseQueries;
        if (panel == null)
            throw new ArgumentException();
        panel.DisposeViews();
    }
}
