using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

// The rest of CommandBase: the members its commands override and the device calls (DisplayText, IsEnabled, Log,
// Success), and the halves of the six commands that CommandBase.cs holds empty. Their identifiers are the ones
// left free in 0-11 (PanelDevice requests 9 and 11 itself); which sink member each runs is chosen so that each
// member of ICommandSink is run by one command, with the permission and state of that job.
internal abstract partial class CommandBase
{
    internal abstract string DisplayText { get; }

    internal abstract bool IsEnabled { get; }

    /// <summary>
    /// The line the device logs before running the command; null logs nothing.
    /// </summary>
    internal string Log()
    {
        return DisplayText;
    }

    /// <summary>
    /// The result the device reports once Execute has returned without an exception.
    /// </summary>
    internal bool Success()
    {
        return true;
    }

    /// <summary>
    /// Identifier 2; opens the command and control view of an Active or Operating device.
    /// </summary>
    private sealed partial class CommandAndControlCommand
    {
        int IUdCommandInfo.Identifier => 2;

        bool IUdCommandInfo.IsSync => false;

        string IUdCommandInfo.Text => LocalizedResources.GetTextResource57();

        string IUdCommandInfo.Hint => LocalizedResources.GetTextResource57();

        bool IUdCommandInfo.Process => false;

        bool IUdCommandInfo.IconEnabled => true;

        bool IUdCommandInfo.SchedulerEnabled => false;

        bool IUdCommandInfo.DeactivationRequired => true;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.CommandAndControlViewAccess;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        internal override string DisplayText => LocalizedResources.GetTextResource57();

        internal override void Execute(ICommandSink sink, object[] parameters) => sink.ShowCommandAndControl();

        internal override bool CanExecute(UdDeviceState state) => IsActiveState(state);

        internal override bool IsEnabled => true;
    }

    /// <summary>
    /// Identifier 5; disarms all, passing the caller's parameters on (the partner of identifier 6; the scheduler names 3 to 7).
    /// </summary>
    private sealed partial class DisarmAllCommand
    {
        int IUdCommandInfo.Identifier => 5;

        bool IUdCommandInfo.IsSync => false;

        string IUdCommandInfo.Text => LocalizedResources.GetTextResource45();

        string IUdCommandInfo.Hint => LocalizedResources.GetTextResource45();

        bool IUdCommandInfo.Process => true;

        bool IUdCommandInfo.IconEnabled => true;

        bool IUdCommandInfo.SchedulerEnabled => true;

        bool IUdCommandInfo.DeactivationRequired => true;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.CommandAndControlActionsAccess;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        internal override string DisplayText => LocalizedResources.GetTextResource45();

        internal override void Execute(ICommandSink sink, object[] parameters) => sink.RunDisarmAll(parameters);

        internal override bool CanExecute(UdDeviceState state) => IsActiveState(state);

        internal override bool IsEnabled => true;
    }

    /// <summary>
    /// Identifier 7; picks a firmware file and hands it on as command 9.
    /// </summary>
    private sealed partial class SelectFirmwareFileCommand
    {
        int IUdCommandInfo.Identifier => 7;

        bool IUdCommandInfo.IsSync => false;

        string IUdCommandInfo.Text => LocalizedResources.GetTextResource43();

        string IUdCommandInfo.Hint => LocalizedResources.GetTextResource43();

        bool IUdCommandInfo.Process => false;

        bool IUdCommandInfo.IconEnabled => true;

        bool IUdCommandInfo.SchedulerEnabled => false;

        bool IUdCommandInfo.DeactivationRequired => true;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.ReadAndWriteToPanelAccess;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        internal override string DisplayText => LocalizedResources.GetTextResource43();

        internal override void Execute(ICommandSink sink, object[] parameters) => sink.SelectFirmwareFile();

        internal override bool CanExecute(UdDeviceState state) => state == UdDeviceState.Active;

        internal override bool IsEnabled => true;
    }

    /// <summary>
    /// Identifier 8; asks for the panel's new connection data and hands it on as command 11.
    /// </summary>
    private sealed partial class AskPanelIdChangeCommand
    {
        int IUdCommandInfo.Identifier => 8;

        bool IUdCommandInfo.IsSync => false;

        string IUdCommandInfo.Text => LocalizedResources.GetTextResource24();

        string IUdCommandInfo.Hint => LocalizedResources.GetTextResource24();

        bool IUdCommandInfo.Process => false;

        bool IUdCommandInfo.IconEnabled => true;

        bool IUdCommandInfo.SchedulerEnabled => false;

        bool IUdCommandInfo.DeactivationRequired => true;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.ReadAndWriteToPanelAccess;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        internal override string DisplayText => LocalizedResources.GetTextResource24();

        internal override void Execute(ICommandSink sink, object[] parameters) => sink.AskPanelIdChange();

        internal override bool CanExecute(UdDeviceState state) => state == UdDeviceState.Active;

        internal override bool IsEnabled => true;
    }

    /// <summary>
    /// Identifier 9; upgrades the firmware from the stored file whose blob id the parameters carry (PanelDevice.SelectFirmwareFile requests it).
    /// The device sends the parameters flat and UpgradeFirmware reads them as the first argument.
    /// </summary>
    private sealed partial class UpgradeFirmwareCommand
    {
        int IUdCommandInfo.Identifier => 9;

        bool IUdCommandInfo.IsSync => false;

        string IUdCommandInfo.Text => LocalizedResources.GetTextResource42();

        string IUdCommandInfo.Hint => LocalizedResources.GetTextResource42();

        bool IUdCommandInfo.Process => true;

        bool IUdCommandInfo.IconEnabled => true;

        bool IUdCommandInfo.SchedulerEnabled => false;

        bool IUdCommandInfo.DeactivationRequired => true;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.ReadAndWriteToPanelAccess;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        internal override string DisplayText => LocalizedResources.GetTextResource42();

        internal override void Execute(ICommandSink sink, object[] parameters) => sink.UpgradeFirmware(new object[] { parameters });

        internal override bool CanExecute(UdDeviceState state) => state == UdDeviceState.Active;

        internal override bool IsEnabled => true;
    }

    /// <summary>
    /// Identifier 11; changes the panel identifier and path key from the parameters (PanelDevice.AskPanelIdChange requests it).
    /// The device sends the parameters flat and ChangePanelIdAndPathKey reads them as the first argument.
    /// </summary>
    private sealed partial class ChangePanelIdCommand
    {
        int IUdCommandInfo.Identifier => 11;

        bool IUdCommandInfo.IsSync => false;

        string IUdCommandInfo.Text => LocalizedResources.GetTextResource30();

        string IUdCommandInfo.Hint => LocalizedResources.GetTextResource30();

        bool IUdCommandInfo.Process => true;

        bool IUdCommandInfo.IconEnabled => true;

        bool IUdCommandInfo.SchedulerEnabled => false;

        bool IUdCommandInfo.DeactivationRequired => true;

        UdPermissionType IUdCommandInfo.Permission => UdPermissionType.ReadAndWriteToPanelAccess;

        UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.None;

        internal override string DisplayText => LocalizedResources.GetTextResource30();

        internal override void Execute(ICommandSink sink, object[] parameters) => sink.ChangePanelIdAndPathKey(new object[] { parameters });

        internal override bool CanExecute(UdDeviceState state) => state == UdDeviceState.Active;

        internal override bool IsEnabled => true;
    }
}
