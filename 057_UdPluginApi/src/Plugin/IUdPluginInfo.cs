/*
 * Supplies a plugin's display name through a single method.
 */
namespace UdPluginApi.Plugin
{
    public interface IUdPluginInfo
    {
        string GetDisplayName();
    }
}
