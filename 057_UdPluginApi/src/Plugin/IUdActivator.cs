/*
 * Describes a plug-in's entry point. The Configure overloads produce connection parameters from a
 * description, an existing set, or a string. Two of them take a ValidateConfigurationParameters
 * validator, and the discovery overload also reports cancellation through an out bool. Beyond
 * configuring, it lists command info, says whether a command is enabled in a given device state,
 * and creates a device instance for a context.
 */
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;

namespace UdPluginApi.Plugin
{
    public interface IUdActivator
    {
        IUdConfigurationParameters Configure(string description, IUdConfigurationParameters configuration, ValidateConfigurationParameters validator);
        IUdConfigurationParameters Configure(string description, IUdConfigurationParameters configuration, ValidateConfigurationParameters validator, bool discovery, out bool canceled);
        IUdConfigurationParameters Configure(IUdConfigurationParameters configuration);
        IUdConfigurationParameters Configure(string configuration);
        IUdCommandInfo[] GetCommandsInfo();
        bool IsCommandEnabled(int commandId, UdDeviceState deviceState);
        IUdDeviceEvents CreateInstance(IUdContext context);
    }
}
