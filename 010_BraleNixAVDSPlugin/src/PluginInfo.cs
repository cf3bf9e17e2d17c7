using EvteTix.Config;
using UdPluginApi.Plugin;

/// <summary>
/// The plug-in's name as the host lists it.
/// </summary>
internal sealed class PluginInfo : IUdPluginInfo
{
    string IUdPluginInfo.GetDisplayName()
    {
        return CultureResources.GetString("PluginDisplayName");
    }
}
