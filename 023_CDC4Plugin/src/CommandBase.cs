/*
 * Defines the plugin's command set. Each nested class pairs its IUdCommandInfo metadata
 * (identifier, texts, permission, and the scheduler, process and deactivation flags) with an
 * Execute that forwards to one ICommandSink method and a CanExecute test on device state.
 * GetAllCommands builds the twelve listed commands once and caches them. FindCommand builds, also
 * once, a lookup by identifier over those same instances plus two lookup-only commands. Both
 * caches are published with Interlocked.CompareExchange, so first calls that run at the same time
 * may each build a copy, but every caller ends up using the stored one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal abstract partial class CommandBase
{
    /// <summary>
    /// Null until the first GetAllCommands call and never reset afterwards.
    /// </summary>
    private static CommandBase[] commads;
    /// <summary>
    /// Built by the first FindCommand call; it holds 14 entries: the 12 cached commands plus
    /// ConfigurationViewCommand and SelectConfigurationDeviceCommand.
    /// </summary>
    private static IDictionary<ResourceImageKind, CommandBase> commadsMap;

    // The following methods are not composed in the Command class because otherwise the compiler would create 
    // closures thus creating multiple classes.
    internal abstract void Execute(ICommandSink sink, object[] parameters);
    internal abstract bool CanExecute(UdDeviceState state);

    /// <summary>
    /// Casts this to IUdCommandInfo, so every subclass must implement that interface or this throws
    /// InvalidCastException. The int Identifier is reinterpreted as a ResourceImageKind, e.g. 10
    /// for DownloadConfigurationCommand.
    /// </summary>
    internal ResourceImageKind GetIdentifier()
    {
        return (ResourceImageKind)((IUdCommandInfo)this).Identifier;
    }

    internal static CommandBase[] GetAllCommands()
    {
        // Threads that race here may each call CreateCommands, but CompareExchange stores only the
        // first array; the other arrays are discarded.
        if (commads == null)
            Interlocked.CompareExchange(ref commads, CreateCommands(), null);
        // Reads the field again rather than a local result, so every caller returns the array that
        // was actually stored.
        return commads;
    }

    internal static CommandBase FindCommand(int cmd)
    {
        // Read once into a local, so the lookup below uses one consistent map even if another
        // thread publishes a map in the meantime.
        IDictionary<ResourceImageKind, CommandBase> map = commadsMap;
        if (map == null)
        {
            List<CommandBase> commandss = new List<CommandBase>();
            // Reuses the cached instances, so FindCommand and GetAllCommands return the same
            // objects for the 12 shared identifiers.
            commandss.AddRange(GetAllCommands());
            // These two are reachable only through FindCommand; GetAllCommands never returns them.
            commandss.Add(new ConfigurationViewCommand());
            commandss.Add(new SelectConfigurationDeviceCommand());
            // ToDictionary throws ArgumentException if two commands share an identifier, so
            // identifiers must be unique across all 14. CompareExchange returns null when this map
            // was the one stored, and the ?? then reads the field, which now holds it. Otherwise
            // it returns the map that another thread stored first.
            map = Interlocked.CompareExchange(ref commadsMap, commandss.ToDictionary(command => command.GetIdentifier()), null) ?? commadsMap;
        }

        CommandBase retVal;
        // The int is cast with no range check. An id that matches no command yields null rather
        // than an exception; FindCommand(3141), for example, returns ConfigurationViewCommand.
        if (!(map.TryGetValue((ResourceImageKind)cmd, out retVal)))
            return null;
        return retVal;
    }

    private static CommandBase[] CreateCommands()
    {
        // Builds a new array on every call; only the first array published in GetAllCommands is
        // kept, and this order is the order GetAllCommands returns.
        return new CommandBase[]
        {
            new NewConfigurationViewCommand(),
            new ShowLogCommand(),
            new CommandAndControlCommand(),
            new UploadConfigurationCommand(),
            new DisarmAllCommand(),
            new UploadLogCommand(),
            new DownloadConfigurationCommand(),
            new AskPanelIdChangeCommand(),
            new ChangePanelIdCommand(),
            new UpgradeFirmwareCommand(),
            new ArmAllCommand(),
            new SelectFirmwareFileCommand(),
        };
    }

    /// <summary>
    /// Active and Operating pass and every other state fails; ArmAllCommand uses this test.
    /// </summary>
    private static bool IsActiveState(UdDeviceState state)
    {
        return state == UdDeviceState.Active || state == UdDeviceState.Operating;
    }

    private sealed class ArmAllCommand : CommandBase, IUdCommandInfo
    {
        int IUdCommandInfo.Identifier => 6;

        bool IUdCommandInfo.IsSync => false;

        string IUdCommandInfo.Text => LocalizedResources.GetTextResource53();

        string IUdCommandInfo.Hint => LocalizedResources.GetTextResource52();

        bool IUdCommandInfo.Process => true;

        bool IUdCommandInfo.IconEnabled => false;

        bool IUdCommandInfo.SchedulerEnabled => true;

        bool IUdCommandInfo.DeactivationRequired => true;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.None;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        internal override string DisplayText => LocalizedResources.GetTextResource53();

        /// <summary>
        /// Passes the caller's parameters through unchanged. The other commands with bodies here
        /// ignore their parameters, except SelectConfigurationDeviceCommand.
        /// </summary>
        internal override void Execute(ICommandSink sink, object[] parameters) => sink.RunArmAll(parameters);

        /// <summary>
        /// Unlike UploadLogCommand and UploadConfigurationCommand, which require Active alone.
        /// </summary>
        internal override bool CanExecute(UdDeviceState state) => IsActiveState(state);

        internal override bool IsEnabled => true;
    }

    private sealed class ShowLogCommand : CommandBase, IUdCommandInfo
    {
        int IUdCommandInfo.Identifier => 1;

        bool IUdCommandInfo.IsSync => false;

        string IUdCommandInfo.Text => LocalizedResources.GetTextResource70();

        string IUdCommandInfo.Hint => LocalizedResources.GetTextResource68();

        bool IUdCommandInfo.Process => false;

        bool IUdCommandInfo.IconEnabled => true;

        bool IUdCommandInfo.SchedulerEnabled => false;

        bool IUdCommandInfo.DeactivationRequired => true;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.None;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        internal override string DisplayText => LocalizedResources.GetTextResource70();

        internal override void Execute(ICommandSink sink, object[] parameters) => sink.ShowLog();

        /// <summary>
        /// Runs in every device state, unlike the upload and download commands, which require
        /// Active.
        /// </summary>
        internal override bool CanExecute(UdDeviceState state) => true;

        internal override bool IsEnabled => true;
    }

    private sealed partial class CommandAndControlCommand : CommandBase, IUdCommandInfo
    {
    }

    /// <summary>
    /// Identifier 3142; lookup-only command with no text, not enabled, forwarding parameters to
    /// SelectConfigurationDevice.
    /// </summary>
    private sealed class SelectConfigurationDeviceCommand : CommandBase, IUdCommandInfo
    {
        int IUdCommandInfo.Identifier => 3142;

        bool IUdCommandInfo.IsSync => false;

        /// <summary>
        /// Text and Hint are auto-properties set once to empty strings and DisplayText is null, so
        /// this command supplies no caption of its own.
        /// </summary>
        string IUdCommandInfo.Text { get; } = string.Empty;

        string IUdCommandInfo.Hint { get; } = string.Empty;

        bool IUdCommandInfo.IconEnabled { get; } = true;

        bool IUdCommandInfo.Process { get; } = false;

        bool IUdCommandInfo.SchedulerEnabled => false;

        bool IUdCommandInfo.DeactivationRequired => false;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.None;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        internal override string DisplayText => null;

        internal override void Execute(ICommandSink sink, object[] parameters) => sink.SelectConfigurationDevice(parameters);

        internal override bool CanExecute(UdDeviceState state) => true;

        internal override bool IsEnabled => false;
    }

    private sealed partial class DisarmAllCommand : CommandBase, IUdCommandInfo
    {
    }

    /// <summary>
    /// Identifier 3141; lookup-only command with no text that runs ShowConfigurationView in any state.
    /// </summary>
    private sealed class ConfigurationViewCommand : CommandBase, IUdCommandInfo
    {
        /// <summary>
        /// Same settings as SelectConfigurationDeviceCommand, except that IsEnabled is true and
        /// Execute passes no parameters.
        /// </summary>
        int IUdCommandInfo.Identifier => 3141;

        bool IUdCommandInfo.IsSync => false;

        string IUdCommandInfo.Text { get; } = string.Empty;

        string IUdCommandInfo.Hint { get; } = string.Empty;

        bool IUdCommandInfo.IconEnabled { get; } = true;

        bool IUdCommandInfo.Process { get; } = false;

        bool IUdCommandInfo.SchedulerEnabled => false;

        bool IUdCommandInfo.DeactivationRequired => false;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.None;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        internal override string DisplayText => null;

        internal override void Execute(ICommandSink sink, object[] parameters) => sink.ShowConfigurationView();

        internal override bool CanExecute(UdDeviceState state) => true;

        internal override bool IsEnabled => true;
    }

    private sealed partial class SelectFirmwareFileCommand : CommandBase, IUdCommandInfo
    {
    }

    /// <summary>
    /// Identifier 3. It needs PluginPermission3 and runs only in Active; IsSync is false, unlike
    /// UploadConfigurationCommand.
    /// </summary>
    private sealed class UploadLogCommand : CommandBase, IUdCommandInfo
    {
        int IUdCommandInfo.Identifier => 3;

        bool IUdCommandInfo.IsSync => false;

        string IUdCommandInfo.Text => LocalizedResources.GetTextResource63();

        string IUdCommandInfo.Hint => LocalizedResources.GetTextResource61();

        bool IUdCommandInfo.IconEnabled => true;

        bool IUdCommandInfo.Process => true;

        bool IUdCommandInfo.SchedulerEnabled => true;

        bool IUdCommandInfo.DeactivationRequired => true;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.PluginPermission3;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        /// <summary>
        /// Shows the same resource text as ShowLogCommand, not its own Text resource.
        /// </summary>
        internal override string DisplayText => LocalizedResources.GetTextResource70();

        internal override void Execute(ICommandSink sink, object[] parameters) => sink.UploadLog();

        /// <summary>
        /// Strict equality: Operating fails here, so a state that ArmAllCommand accepts can still
        /// be refused for an upload.
        /// </summary>
        internal override bool CanExecute(UdDeviceState state) => state == UdDeviceState.Active;

        internal override bool IsEnabled => true;
    }

    private sealed partial class AskPanelIdChangeCommand : CommandBase, IUdCommandInfo
    {
    }

    /// <summary>
    /// Identifier 4 with PluginPermission4; IsSync is true here, unlike UploadLogCommand.
    /// </summary>
    private sealed class UploadConfigurationCommand : CommandBase, IUdCommandInfo
    {
        int IUdCommandInfo.Identifier => 4;

        bool IUdCommandInfo.IsSync => true;

        string IUdCommandInfo.Text => LocalizedResources.GetTextResource66();

        string IUdCommandInfo.Hint => LocalizedResources.GetTextResource64();

        bool IUdCommandInfo.IconEnabled => true;

        bool IUdCommandInfo.Process => true;

        bool IUdCommandInfo.SchedulerEnabled => true;

        bool IUdCommandInfo.DeactivationRequired => true;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.PluginPermission4;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        /// <summary>
        /// DisplayText reads GetTextResource65 while Text reads GetTextResource66, so the two
        /// captions can differ.
        /// </summary>
        internal override string DisplayText => LocalizedResources.GetTextResource65();

        internal override void Execute(ICommandSink sink, object[] parameters) => sink.UploadConfiguration();

        internal override bool CanExecute(UdDeviceState state) => state == UdDeviceState.Active;

        internal override bool IsEnabled => true;
    }

    private sealed partial class UpgradeFirmwareCommand : CommandBase, IUdCommandInfo
    {
    }

    /// <summary>
    /// Identifier 0; runs ShowNewConfigurationView in any state without a permission.
    /// </summary>
    private sealed class NewConfigurationViewCommand : CommandBase, IUdCommandInfo
    {
        int IUdCommandInfo.Identifier => 0;

        bool IUdCommandInfo.IsSync => false;

        string IUdCommandInfo.Text => LocalizedResources.GetTextResource55();

        string IUdCommandInfo.Hint => LocalizedResources.GetTextResource54();

        bool IUdCommandInfo.IconEnabled => true;

        bool IUdCommandInfo.Process => false;

        bool IUdCommandInfo.SchedulerEnabled => false;

        bool IUdCommandInfo.DeactivationRequired => true;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.None;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        internal override string DisplayText => LocalizedResources.GetTextResource55();

        internal override void Execute(ICommandSink sink, object[] parameters) => sink.ShowNewConfigurationView();

        /// <summary>
        /// Accepts every state, as ShowLogCommand does.
        /// </summary>
        internal override bool CanExecute(UdDeviceState state) => true;

        internal override bool IsEnabled => true;
    }

    private sealed partial class ChangePanelIdCommand : CommandBase, IUdCommandInfo
    {
    }

    /// <summary>
    /// Identifier 10 with PluginPermission5. SchedulerEnabled, DeactivationRequired and Process are
    /// all false, and DisplayText is null even though Text and Hint come from resources.
    /// </summary>
    private sealed class DownloadConfigurationCommand : CommandBase, IUdCommandInfo
    {
        int IUdCommandInfo.Identifier => 10;

        bool IUdCommandInfo.IsSync => false;

        string IUdCommandInfo.Text => LocalizedResources.GetTextResource30();

        string IUdCommandInfo.Hint => LocalizedResources.GetTextResource29();

        bool IUdCommandInfo.IconEnabled => true;

        bool IUdCommandInfo.SchedulerEnabled => false;

        bool IUdCommandInfo.DeactivationRequired => false;

        bool IUdCommandInfo.Process => false;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.PluginPermission5;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        internal override string DisplayText => null;

        internal override void Execute(ICommandSink sink, object[] parameters) => sink.DownloadConfiguration();

        /// <summary>
        /// Requires exactly Active, like the two upload commands.
        /// </summary>
        internal override bool CanExecute(UdDeviceState state) => state == UdDeviceState.Active;

        internal override bool IsEnabled => true;
    }
}
