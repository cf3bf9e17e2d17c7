/*
 * Gives the host the plugin's display name from localized resources.
 */
using UdPluginApi.Plugin;

internal sealed class PluginInfo : IUdPluginInfo
{
    public PluginInfo()
    {
    }

    string IUdPluginInfo.GetDisplayName()
        => ResourceStrings.LocalizedText15();
}
