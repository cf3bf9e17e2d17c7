/*
 * Replaces a device's connection parameters, returning the resulting set, and changes its system
 * identifier from device info.
 */
using UdPluginApi.Data;
using UdPluginApi.Plugin;

namespace UdPluginApi.Framework.Context
{
    public interface IUdContextUpdate
    {
        IUdConfigurationParameters ChangeConnectionParameters(IUdConfigurationParameters parameters);
        bool ChangeSystemIdentifier(IUdDeviceInfo info);
    }
}
