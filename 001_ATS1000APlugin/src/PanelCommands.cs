using System;
using System.Collections.Generic;
using System.Linq;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;

/// <summary>
/// The plug-in's command catalogue: each command runs one of the device's ILogSink handlers and is
/// enabled in the device states that handler accepts. (Written from the calls in PluginActivator and
/// PanelDevicePlugin; the class was not in the tree. Which handler each identifier runs is chosen
/// from the identifiers the code uses: 0 is the editor (the host's double-click), 3 the full upload, 11 the
/// panel-code change (on the connection string AdjustPanelCode passes), the scheduler's 3-7, 14 and 16-20; 4
/// and 6 have a form without users (id | 0x10000, AdjustCommandIdentifier), 6's panel-master
/// synchronisation reading no other; their names are hidden strings.)
/// </summary>
internal sealed class PanelCommands : IUdCommandInfo
{
    private readonly int identifier;
    private readonly Func<string> text;
    private readonly Action<ILogSink, object[]> execute;
    private readonly bool needsConnection;
    private readonly bool schedulerEnabled;
    private readonly UdPermissionType permission;
    private bool successful;

    private PanelCommands(int identifier, Func<string> text, Action<ILogSink, object[]> execute, bool needsConnection, bool schedulerEnabled, UdPermissionType permission)
    {
        this.identifier = identifier;
        this.text = text;
        this.execute = execute;
        this.needsConnection = needsConnection;
        this.schedulerEnabled = schedulerEnabled;
        this.permission = permission;
    }

    private static PanelCommands[] Create()
    {
        return new[]
        {
            new PanelCommands(0, ResourceStrings.GetResourceText46, (sink, p) => sink.Append(), false, false, UdPermissionType.BrowsePanelDataAccess),
            new PanelCommands(2, ResourceStrings.GetResourceText49, (sink, p) => sink.Insert(), false, false, UdPermissionType.UploadingEventLogAccess),
            new PanelCommands(3, ResourceStrings.GetResourceText55, (sink, p) => sink.Send(), true, true, UdPermissionType.ReadFromPanelAccess),
            new PanelCommands(4, ResourceStrings.GetResourceText47, (sink, p) => sink.Append(true), true, true, UdPermissionType.ReadAndWriteToPanelAccess),
            new PanelCommands(4 | 0x10000, ResourceStrings.GetResourceText47, (sink, p) => sink.Append(false), true, true, UdPermissionType.ReadAndWriteToPanelAccess),
            new PanelCommands(5, ResourceStrings.GetResourceText47, (sink, p) => sink.Append(false), true, true, UdPermissionType.ReadAndWriteToPanelAccess),
            new PanelCommands(6, ResourceStrings.GetResourceText53, (sink, p) => sink.Update(), true, true, UdPermissionType.ReadAndWriteToPanelAccess),
            new PanelCommands(6 | 0x10000, ResourceStrings.GetResourceText53, (sink, p) => sink.Update(), true, true, UdPermissionType.ReadAndWriteToPanelAccess),
            new PanelCommands(7, ResourceStrings.GetResourceText56, (sink, p) => sink.Submit(), true, true, UdPermissionType.UploadingEventLogAccess),
            new PanelCommands(8, ResourceStrings.GetResourceText52, (sink, p) => sink.Insert(true), true, false, UdPermissionType.ReadAndWriteToPanelAccess),
            new PanelCommands(9, ResourceStrings.GetResourceText52, (sink, p) => sink.Insert(false), true, false, UdPermissionType.ReadAndWriteToPanelAccess),
            new PanelCommands(10, ResourceStrings.GetResourceText51, (sink, p) => sink.Start2(), true, false, UdPermissionType.DiagnosticsAccess),
            new PanelCommands(11, ResourceStrings.GetResourceText69, (sink, p) => sink.Append(p != null && p.Length != 0 ? p[0] as string : null), true, false, UdPermissionType.SecureAccess),
            new PanelCommands(12, ResourceStrings.GetResourceText69, (sink, p) => sink.Flush(), false, false, UdPermissionType.SecureAccess),
            new PanelCommands(13, ResourceStrings.GetResourceText69, (sink, p) => sink.Reset(), true, false, UdPermissionType.SecureAccess),
            new PanelCommands(14, ResourceStrings.GetResourceText51, (sink, p) => sink.Commit2(), true, true, UdPermissionType.ReadFromPanelAccess),
            new PanelCommands(15, ResourceStrings.GetResourceText51, (sink, p) => sink.Remove(), true, false, UdPermissionType.ReadFromPanelAccess),
            new PanelCommands(16, ResourceStrings.GetResourceText64, (sink, p) => sink.Insert(p), false, true, UdPermissionType.CommandAndControlActionsAccess),
            new PanelCommands(17, ResourceStrings.GetResourceText64, (sink, p) => sink.Remove(p), false, true, UdPermissionType.CommandAndControlActionsAccess),
            new PanelCommands(18, ResourceStrings.GetResourceText65, (sink, p) => sink.Send(p), false, true, UdPermissionType.CommandAndControlActionsAccess),
            new PanelCommands(19, ResourceStrings.GetResourceText60, (sink, p) => sink.Append(p), false, true, UdPermissionType.DiagnosticsAccess),
            new PanelCommands(20, ResourceStrings.GetResourceText60, (sink, p) => sink.Print(), false, true, UdPermissionType.EditUsersInPanelAccess),
            new PanelCommands(21, ResourceStrings.GetResourceText60, (sink, p) => sink.Update(p), false, false, UdPermissionType.RestorePointRemoveAccess),
            new PanelCommands(22, ResourceStrings.GetResourceText60, (sink, p) => sink.Submit(p), false, false, UdPermissionType.RestorePointRemoveAccess),
        };
    }

    internal static IEnumerable<PanelCommands> Load(IUdEnvironmentInfo environmentInfo, IUdDbConnectionFactory connectionFactory, IUdFailureLog failureLog)
    {
        return Create();
    }

    internal static PanelCommands Load(IUdEnvironmentInfo environmentInfo, IUdDbConnectionFactory connectionFactory, IUdFailureLog failureLog, int commandIdentifier)
    {
        return Create().FirstOrDefault(command => command.identifier == commandIdentifier);
    }

    internal static PanelCommands[] GetAllCommands(IUdEnvironmentInfo environmentInfo, IUdDbConnectionFactory connectionFactory, IUdFailureLog failureLog)
    {
        return Create();
    }

    internal static PanelCommands GetCommand(IUdEnvironmentInfo environmentInfo, IUdDbConnectionFactory connectionFactory, IUdFailureLog failureLog, int commandIdentifier)
    {
        return Load(environmentInfo, connectionFactory, failureLog, commandIdentifier);
    }

    internal int Identifier
    {
        get { return identifier; }
    }

    /// <summary>
    /// Panel-link commands run only on a connected panel; the others in any state but a running
    /// configuration activity.
    /// </summary>
    internal bool IsEnabled(UdDeviceState state)
    {
        if (needsConnection)
            return state == UdDeviceState.Connected;
        return state != UdDeviceState.ConfigurationActivity;
    }

    internal bool Enabled(UdDeviceState state)
    {
        return IsEnabled(state);
    }

    internal string DescriptionForLogActivities()
    {
        return text();
    }

    internal void Execute(ILogSink sink, object[] parameters)
    {
        successful = false;
        execute(sink, parameters);
        successful = true;
    }

    internal bool Successful()
    {
        return successful;
    }

    public override string ToString()
    {
        return identifier.ToString();
    }

    int IUdCommandInfo.Identifier => identifier;

    bool IUdCommandInfo.IsSync => false;

    string IUdCommandInfo.Text => text();

    string IUdCommandInfo.Hint => text();

    bool IUdCommandInfo.Process => needsConnection;

    bool IUdCommandInfo.IconEnabled => true;

    bool IUdCommandInfo.SchedulerEnabled => schedulerEnabled;

    bool IUdCommandInfo.DeactivationRequired => needsConnection;

    UdPermissionType IUdCommandInfo.Permission => permission;

    UdComplexPermission IUdCommandInfo.ComplexPermissions => UdComplexPermission.Default;
}
