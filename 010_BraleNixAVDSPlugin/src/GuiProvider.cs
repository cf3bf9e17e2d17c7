/*
 * Serves the host's configuration UI for devices that are PanelPlugin instances and advertises
 * only the Edit view. GetView returns the plugin's host control for Edit, throws
 * InvalidOperationException for View and ArgumentOutOfRangeException for any other value. A null
 * device, or one of another type, is rejected. CloseView has the plugin dispose its views.
 */
using System;
internal sealed class GuiProvider : global::UdPluginApi.Plugin.IUdGuiProvider {
    public GuiProvider() { }

    global::System.Collections.Generic.IEnumerable<global::UdPluginApi.Data.UdGuiType> global::UdPluginApi.Plugin.IUdGuiProvider.GetSupportedGuiTypes() {
        // Edit is the only type yielded, matching the one case where GetView returns a control.
        yield return global::UdPluginApi.Data.UdGuiType.Edit;
    }

    object global::UdPluginApi.Plugin.IUdGuiProvider.GetView(global::UdPluginApi.Plugin.IUdDevice device, global::UdPluginApi.Data.UdGuiType guiType) {
        if (((object)device) == null) throw new System.ArgumentNullException();
        PanelPlugin plugin = device as PanelPlugin;
        if (plugin == null) throw new System.ArgumentException();
        switch (guiType) {
            case global::UdPluginApi.Data.UdGuiType.View: throw new global::System.InvalidOperationException();
            case global::UdPluginApi.Data.UdGuiType.Edit: return plugin.GetHostControl();
        }

        throw new System.ArgumentOutOfRangeException(nameof(guiType));
    }

    void global::UdPluginApi.Plugin.IUdGuiProvider.CloseView(global::UdPluginApi.Plugin.IUdDevice device) {
        if (((object)device) == null) throw new System.ArgumentNullException();
        PanelPlugin plugin = device as PanelPlugin;
        if (!(device is PanelPlugin)) throw new System.ArgumentException();
        plugin.DisposeViews();
    }
}
