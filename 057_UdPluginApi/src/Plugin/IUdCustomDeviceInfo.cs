/*
 * Exposes a device's custom identifier string.
 */
using UdPluginApi.Data;

namespace UdPluginApi.Plugin
{
    public interface IUdCustomDeviceInfo 
    {
        string CustomIdentifier { get; }
    }
}
