using System;
using System.Collections.Generic;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

/// <summary>
/// The device views for the host, in the form of the other families' GuiProvider: only the
/// plug-in's own devices have views. Its device class (DatabaseQueries, made by
/// PluginActivator.CreateInstance) is not in the tree, so no device passed here is one of them.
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
        throw new ArgumentException();
    }

    void IUdGuiProvider.CloseView(IUdDevice device)
    {
        if (device == null)
            throw new ArgumentNullException(nameof(device));
        throw new ArgumentException();
    }
}
