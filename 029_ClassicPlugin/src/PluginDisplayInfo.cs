/// <summary>
/// Returns the plugin's display name from a constant key on each call.
/// </summary>
internal sealed class PluginDisplayInfo : UdPluginApi.Plugin.IUdPluginInfo
{
    public PluginDisplayInfo()
    {
    }

    public string GetDisplayName()
    {
        return StringLookup.kt(2076192092);
    }
}
