/*
 * Supplies the plugin's display name from the localized resource strings.
 */
using UdPluginApi.Plugin;

internal sealed class PluginInfo : IUdPluginInfo
{
    string IUdPluginInfo.GetDisplayName()
    {
        return ResourceStrings.GetPluginDisplayName();
    }
}
