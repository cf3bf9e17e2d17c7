/// <summary>
/// Reports the plugin's display name, read from the resources.
/// </summary>
internal sealed class PluginInfo : UdPluginApi.Plugin.IUdPluginInfo
{
    string UdPluginApi.Plugin.IUdPluginInfo.GetDisplayName()
    {
        return Resources.GetPluginName();
    }
}
