/*
 * Serves as the plugin's entry point for the host. It stores the environment info, system
 * configuration and message-factory delegate given at construction, and reuses them for every
 * device and configuration it builds. Command metadata and enablement come from CommandBase's
 * registry. Configuration is either interactive through ConfigurationForm or direct, building a
 * DeviceConfiguration from a parameters object or a string.
 */
using System;
using Ace;
using SYTELOR.Utilities;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel;

namespace CDC4Plugin;

internal sealed class PluginActivator : IUdActivator
{
	private readonly IUdEnvironmentInfo environmentInfo;

	private readonly IUdSysConfig sysConfig;

	private readonly Func<IMessageFactory> messageFactory;

	internal PluginActivator(IUdEnvironmentInfo environmentInfo, IUdSysConfig deviceDriverConfigInfo, Func<IMessageFactory> messageFactory)
	{
		this.environmentInfo = environmentInfo;
		sysConfig = deviceDriverConfigInfo;
		this.messageFactory = messageFactory;
	}

	/// <summary>
	/// Array.Copy into the interface array needs every CommandBase element to be assignable to
	/// IUdCommandInfo.
	/// </summary>
	IUdCommandInfo[] IUdActivator.GetCommandsInfo()
	{
		CommandBase[] commands = CommandBase.GetAllCommands();
		IUdCommandInfo[] commandInfos = new IUdCommandInfo[commands.Length];
		Array.Copy(commands, commandInfos, commands.Length);
		return commandInfos;
	}

	/// <summary>
	/// The factory delegate is invoked once per device, so each PanelDevice gets the result of its
	/// own call. StartUp runs before the device is returned to the host.
	/// </summary>
	IUdDeviceEvents IUdActivator.CreateInstance(IUdContext eventContext)
	{
		PanelDevice device = new PanelDevice(eventContext, messageFactory());
		device.StartUp();
		return device;
	}

	/// <summary>
	/// Unknown command codes report disabled rather than throwing.
	/// </summary>
	bool IUdActivator.IsCommandEnabled(int commandCode, UdDeviceState udDeviceState)
	{
        CommandBase command = CommandBase.FindCommand(commandCode);
		if (command == null)
		{
            return false;
		}
		return command.CanExecute(udDeviceState);
	}

	/// <summary>
	/// This overload passes false for ifModeProdCarbon and discards the cancellation flag. A
	/// cancelled dialog is therefore indistinguishable from an accepted one, except through the
	/// returned object.
	/// </summary>
	IUdConfigurationParameters IUdActivator.Configure(string title, IUdConfigurationParameters parameters, UdPluginApi.Framework.ValidateConfigurationParameters validateConfigurationParameters)
	{
		bool cancelledBool;
		return ConfigurationForm.ShowConfigurationDialog(environmentInfo, sysConfig, title, parameters, validateConfigurationParameters, false, out cancelledBool);
	}

	IUdConfigurationParameters IUdActivator.Configure(string title, IUdConfigurationParameters parameters, UdPluginApi.Framework.ValidateConfigurationParameters validateConfigurationParameters, bool ifModeProdCarbon, out bool cancelledBool)
	{
		return ConfigurationForm.ShowConfigurationDialog(environmentInfo, sysConfig, title, parameters, validateConfigurationParameters, ifModeProdCarbon, out cancelledBool);
	}

	/// <summary>
	/// Builds a configuration without showing any UI.
	/// </summary>
	IUdConfigurationParameters IUdActivator.Configure(IUdConfigurationParameters parameters)
	{
		return new DeviceConfiguration(environmentInfo, sysConfig, parameters);
	}

	IUdConfigurationParameters IUdActivator.Configure(string parametersAsString)
	{
		return new DeviceConfiguration(environmentInfo, sysConfig, parametersAsString);
	}
}
