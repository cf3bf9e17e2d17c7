/*
 * Answers the host's activator calls. Configuration requests go to ConfigurationValidator or
 * ConfigurationParameters. Command queries go to PanelCommands using the three injected services.
 * CreateInstance builds a PanelDevicePlugin for a context. The class holds only those services and
 * keeps no per-call state.
 */
using System;
using IXRIREL.CommandControl;
using IXRIREL.Panel.Connection;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using IXRIREL.Config;
using ZalvaRel.IoC;

internal sealed class PluginActivator : IUdActivator
{
    #region Private Fields

    private readonly IUdFailureLog _failureLog;
    private readonly IUdEnvironmentInfo _environmentInfo;
    private readonly IUdDbConnectionFactory _dbConnectionFactory;

    #endregion Private Fields

    #region Internal Constructors

    internal PluginActivator(IUdFailureLog failureLog, IUdEnvironmentInfo environmentInfo, IUdDbConnectionFactory dbConnectionFactory)
    {
        _failureLog = failureLog;
        _environmentInfo = environmentInfo;
        _dbConnectionFactory = dbConnectionFactory;
    }

    #endregion Internal Constructors

    #region IUdActivator Members

    IUdConfigurationParameters IUdActivator.Configure(string configuration, IUdConfigurationParameters defaultValues, ValidateConfigurationParameters validateCallback)
    {
        // This shorter overload never shows the test dialog and discards the cancel flag.
        return ConfigurationValidator.Configure(configuration, defaultValues, validateCallback, false, out _);
    }

    IUdConfigurationParameters IUdActivator.Configure(string configuration, IUdConfigurationParameters defaultValues, ValidateConfigurationParameters validateCallback, bool showTestDialog, out bool canceled)
    {
        return ConfigurationValidator.Configure(configuration, defaultValues, validateCallback, showTestDialog, out canceled);
    }

    IUdConfigurationParameters IUdActivator.Configure(IUdConfigurationParameters parameters)
    {
        return new ConfigurationParameters(parameters);
    }

    IUdConfigurationParameters IUdActivator.Configure(string xml)
    {
        return new ConfigurationParameters(xml);
    }

    IUdCommandInfo[] IUdActivator.GetCommandsInfo()
    {
        var commands = PanelCommands.GetAllCommands(_environmentInfo, _dbConnectionFactory, _failureLog);
        // The commands are copied into a new IUdCommandInfo array, so the array handed out is
        // separate from the one PanelCommands returned.
        var list = new IUdCommandInfo[commands.Length];
        Array.Copy(commands, list, commands.Length);
        return list;
    }

    bool IUdActivator.IsCommandEnabled(int mgrId, UdDeviceState state)
    {
        // An unknown manager id yields no command, and it is reported as disabled.
        return PanelCommands.GetCommand(_environmentInfo, _dbConnectionFactory, _failureLog, mgrId)?.Enabled(state) ?? false;
    }

    IUdDeviceEvents IUdActivator.CreateInstance(IUdContext context)
    {
        // The two extra constructor arguments are passed as null. Plugin states are loaded before
        // the device is handed to the host.
        var device = new PanelDevicePlugin(context, null, null);
        device.LoadPluginStates();
        return device;
    }

    #endregion IUdActivator Members
}
