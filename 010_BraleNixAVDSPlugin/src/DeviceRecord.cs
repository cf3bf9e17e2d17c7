// The plug-in's commands (IUdCommandInfo), which the activator lists and PanelPlugin runs: no file
// of the tree holds them, so they are written from their callers. Each command runs one of the
// panel's entry points (IStatusSink); commands 4 and 6 have a form without users (id | 0x10000,
// PanelPlugin.AdjustCommandIdentifier). Their captions are not in the tree: the entry points'
// names stand in.
using System;
using System.Collections.Generic;
using System.Linq;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Framework;

internal sealed class DeviceRecord : IUdCommandInfo
{
    private static DeviceRecord[] commands;

    private readonly int identifier;
    private readonly string text;
    private readonly UdPermissionType permission;
    private readonly bool needsLink;
    private readonly bool isSync;
    private readonly Action<IStatusSink, object[]> action;
    private bool executed;

    private DeviceRecord(int identifier, string text, UdPermissionType permission, bool needsLink, bool isSync, Action<IStatusSink, object[]> action)
    {
        this.identifier = identifier;
        this.text = text;
        this.permission = permission;
        this.needsLink = needsLink;
        this.isSync = isSync;
        this.action = action;
    }

    private static DeviceRecord[] CreateCommands()
    {
        return new[]
        {
            new DeviceRecord(0, "Configuration", UdPermissionType.BrowsePanelDataAccess, false, true, (sink, args) => sink.Write5()),
            new DeviceRecord(1, "Event log", UdPermissionType.BrowsePanelDataAccess, false, true, (sink, args) => sink.Log4()),
            new DeviceRecord(2, "Refresh", UdPermissionType.ReadFromPanelAccess, true, false, (sink, args) => sink.Pause()),
            new DeviceRecord(3, "Upload", UdPermissionType.ReadAndWriteToPanelAccess, true, false, (sink, args) => sink.Start2()),
            new DeviceRecord(4, "Download", UdPermissionType.ReadFromPanelAccess, true, false, (sink, args) => sink.Write4(true)),
            new DeviceRecord(4 | 0x10000, "Download", UdPermissionType.ReadFromPanelAccess, true, false, (sink, args) => sink.Write4(false)),
            new DeviceRecord(5, "Download users", UdPermissionType.EditUsersInPanelAccess, true, false, (sink, args) => sink.Stop2()),
            new DeviceRecord(6, "Synchronize", UdPermissionType.ReadAndWriteToPanelAccess, true, false, (sink, args) => sink.Log3(true)),
            new DeviceRecord(6 | 0x10000, "Synchronize", UdPermissionType.ReadAndWriteToPanelAccess, true, false, (sink, args) => sink.Log3(false)),
            new DeviceRecord(7, "Request log", UdPermissionType.UploadingEventLogAccess, true, false, (sink, args) => sink.Resume()),
            new DeviceRecord(8, "Synchronization report", UdPermissionType.ReadFromPanelAccess, true, false, (sink, args) => sink.Reset()),
            new DeviceRecord(9, "Save synchronization report", UdPermissionType.ReadFromPanelAccess, true, false, (sink, args) => sink.SaveReport()),
            new DeviceRecord(10, "Local report", UdPermissionType.BrowsePanelDataAccess, false, true, (sink, args) => sink.Close()),
            new DeviceRecord(11, "Diagnostics", UdPermissionType.DiagnosticsAccess, false, true, (sink, args) => sink.Cancel2()),
            new DeviceRecord(12, "Compatibility report", UdPermissionType.BrowsePanelDataAccess, false, true, (sink, args) => sink.Refresh()),
            new DeviceRecord(13, "Create restore point", UdPermissionType.EditPanelConfigurationDataAccess, false, true, (sink, args) => sink.Log2(args)),
            new DeviceRecord(14, "Compare restore point", UdPermissionType.BrowsePanelDataAccess, false, true, (sink, args) => sink.Notify(args)),
            new DeviceRecord(15, "Report", UdPermissionType.BrowsePanelDataAccess, false, false, (sink, args) => sink.Write3(args)),
        };
    }

    internal static DeviceRecord[] GetInstances(IUdFailureLog log, IUdDbConnectionFactory dbFactory)
    {
        if (commands == null)
        {
            System.Threading.Interlocked.CompareExchange(ref commands, CreateCommands(), null);
        }

        return commands;
    }

    internal static DeviceRecord GetInstance(IUdFailureLog log, IUdDbConnectionFactory dbFactory, int identifier)
    {
        return GetInstances(log, dbFactory).FirstOrDefault(command => command.identifier == identifier);
    }

    internal static IEnumerable<DeviceRecord> GetDevices(IUdFailureLog log, IUdDbConnectionFactory dbFactory)
    {
        return GetInstances(log, dbFactory);
    }

    internal static DeviceRecord GetDevice(IUdFailureLog log, IUdDbConnectionFactory dbFactory, int identifier)
    {
        return GetInstance(log, dbFactory, identifier);
    }

    /// <summary>
    /// Panel-link commands run on a connected, idle panel; the views and reports in every state
    /// but a running transfer.
    /// </summary>
    internal bool InvokeConditions(UdDeviceState state)
    {
        if (needsLink)
        {
            return state == UdDeviceState.Idle;
        }

        return state != UdDeviceState.Busy;
    }

    internal bool HasConnection(UdDeviceState state)
    {
        return InvokeConditions(state);
    }

    internal string GetActionMessage()
    {
        return needsLink ? text : null;
    }

    internal void Execute(IStatusSink sink, object[] args)
    {
        executed = false;
        action(sink, args);
        executed = true;
    }

    internal bool IsExecuted()
    {
        return executed;
    }

    public int Identifier => identifier;

    public bool IsSync => isSync;

    public string Text => text;

    public string Hint => text;

    public bool Process => needsLink;

    public bool IconEnabled => true;

    public bool SchedulerEnabled => needsLink;

    public bool DeactivationRequired => needsLink;

    public UdPermissionType Permission => permission;

    public UdComplexPermission ComplexPermissions => UdComplexPermission.Default;

    public override string ToString()
    {
        return identifier + " " + text;
    }
}
