/// <summary>
/// Plugin entry point that gives the framework its commands, device instances and configuration
/// editors. Command info and command availability come from MenuCommand, and each CreateInstance
/// call returns a new ClassicDevice for the context. The four Configure overloads route either to
/// the AuthorizationDialog editor or to AuthorizationConfigurationBuilder, using the environment
/// info stored at construction.
/// </summary>
internal sealed class PluginActivator : UdPluginApi.Plugin.IUdActivator
{
    private readonly UdPluginApi.Framework.IUdEnvironmentInfo environmentInfo;

    private readonly UdPluginApi.Framework.IUdSysConfig sysConfig;

    internal PluginActivator(UdPluginApi.Framework.IUdEnvironmentInfo environmentInfo, UdPluginApi.Framework.IUdSysConfig sysConfig)
    {
        this.environmentInfo = environmentInfo;
        this.sysConfig = sysConfig;
    }

    public UdPluginApi.Plugin.IUdCommandInfo[] GetCommandsInfo()
    {
        MenuCommand[] commands = MenuCommand.GetAllCommands();
        UdPluginApi.Plugin.IUdCommandInfo[] result = new UdPluginApi.Plugin.IUdCommandInfo[commands.Length];
        // Copies the commands into a new IUdCommandInfo array of the same length, so the returned
        // array is separate from the MenuCommand array.
        System.Array.Copy(commands, result, commands.Length);
        return result;
    }

    UdPluginApi.Plugin.IUdDeviceEvents UdPluginApi.Plugin.IUdActivator.CreateInstance(UdPluginApi.Framework.IUdContext context)
    {
        return new ClassicDevice(context, null);
    }

    bool UdPluginApi.Plugin.IUdActivator.IsCommandEnabled(int commandId, UdPluginApi.UdDeviceState state)
    {
        // A command id for which GetCommand yields null is reported as disabled.
        return MenuCommand.GetCommand(commandId)?.IsAvailable(state) ?? false;
    }

    UdPluginApi.Data.IUdConfigurationParameters UdPluginApi.Plugin.IUdActivator.Configure(string name, UdPluginApi.Data.IUdConfigurationParameters parameters, UdPluginApi.Framework.ValidateConfigurationParameters validate)
    {
        bool changed;
        // This overload always passes false as the flag and discards the changed result.
        return AuthorizationDialog.EditConfiguration(environmentInfo, sysConfig, name, parameters, validate, false, out changed);
    }

    UdPluginApi.Data.IUdConfigurationParameters UdPluginApi.Plugin.IUdActivator.Configure(string name, UdPluginApi.Data.IUdConfigurationParameters parameters, UdPluginApi.Framework.ValidateConfigurationParameters validate, bool flag, out bool changed)
    {
        return AuthorizationDialog.EditConfiguration(environmentInfo, sysConfig, name, parameters, validate, flag, out changed);
    }

    UdPluginApi.Data.IUdConfigurationParameters UdPluginApi.Plugin.IUdActivator.Configure(UdPluginApi.Data.IUdConfigurationParameters parameters)
    {
        return new ClassicPlugin.AuthorizationConfigurationBuilder(environmentInfo, sysConfig, parameters);
    }

    UdPluginApi.Data.IUdConfigurationParameters UdPluginApi.Plugin.IUdActivator.Configure(string name)
    {
        // This is the only overload that builds from a name alone, without sysConfig.
        return new ClassicPlugin.AuthorizationConfigurationBuilder(environmentInfo, name);
    }
}
