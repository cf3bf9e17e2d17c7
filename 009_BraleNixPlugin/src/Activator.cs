// The plug-in's activator (IUdActivator), which the plug-in class registers as "Activator" and no
// file of the part holds: joined from EvteTix's (010 ATSPluginInterface.cs PluginActivator). Its
// connection-parameter dialog is the key editor the device class uses (password, PIN, account code).
using System;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

internal sealed class Activator : IUdActivator
{
    IUdConfigurationParameters IUdActivator.Configure(string description, IUdConfigurationParameters configuration, ValidateConfigurationParameters validator)
    {
        return Configure(description, configuration, validator, out _);
    }

    IUdConfigurationParameters IUdActivator.Configure(string description, IUdConfigurationParameters configuration, ValidateConfigurationParameters validator, bool discovery, out bool canceled)
    {
        return Configure(description, configuration, validator, out canceled);
    }

    IUdConfigurationParameters IUdActivator.Configure(IUdConfigurationParameters configuration)
    {
        return new ConfigurationParameters(configuration);
    }

    IUdConfigurationParameters IUdActivator.Configure(string configuration)
    {
        return new ConfigurationParameters(configuration);
    }

    IUdCommandInfo[] IUdActivator.GetCommandsInfo()
    {
        return System.Linq.Enumerable.ToArray<IUdCommandInfo>(DeviceEntry.GetEntries(null));
    }

    bool IUdActivator.IsCommandEnabled(int commandId, UdDeviceState deviceState)
    {
        // An unknown identifier is reported as disabled rather than throwing.
        DeviceEntry entry = DeviceEntry.GetEntry(null, commandId);
        return entry != null && entry.IsAvailable(deviceState);
    }

    IUdDeviceEvents IUdActivator.CreateInstance(IUdContext context)
    {
        DevicePlugin device = new DevicePlugin(context, null, null);
        // The command states are refreshed before the device is handed out.
        device.UpdateCommandStates();
        return device;
    }

    /// <summary>
    /// Opens the key editor on the parameters; null when it is cancelled or the host's check refuses
    /// the result.
    /// </summary>
    private static IUdConfigurationParameters Configure(string description, IUdConfigurationParameters configuration, ValidateConfigurationParameters validator, out bool canceled)
    {
        ConfigurationParameters parameters = configuration == null ? new ConfigurationParameters(string.Empty) : new ConfigurationParameters(configuration);
        string[] keys = BraleNixAPlugin.MasterEncryptionKeyEditor.Edit(description, parameters.ToString());
        canceled = keys == null;
        if (canceled)
        {
            return null;
        }
        parameters.SetPassword(keys[0]);
        parameters.SetPin(keys[1]);
        parameters.SetAccountCode(keys[2]);
        return validator == null || validator(parameters) ? parameters : null;
    }
}
