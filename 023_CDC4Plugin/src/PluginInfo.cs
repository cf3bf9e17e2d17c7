/*
 * Gives the host the plugin's display name from localized resource text.
 */
using UdPluginApi.Plugin;

internal sealed class PluginInfo : IUdPluginInfo
{
    public PluginInfo()
    {
    }

    string IUdPluginInfo.GetDisplayName()
    {
        return LocalizedResources.GetTextResource47();
    }
}
