// The plug-in's commands (IUdCommandInfo), which the activator lists and DevicePlugin runs: no file
// of the tree holds them, so they are written from their callers, as EvteTix's (010 DeviceRecord).
// Each command runs one of the device's entry points (ICommandSink). Which entry point each id runs
// is chosen from DevicePlugin: 3 is the full upload (ExecuteFullUpload), 11 the panel-code change
// (AdjustPanelCode, one string argument), 4 and 6 have a form without users (id | 0x10000,
// AdjustCommandIdentifier), 22 is the firmware upgrade the image editor raises (its arguments come flat,
// Rewind reads them as one array), and each dialog
// command (even id from 5000) raises the odd id after it with the dialog's result. The captions are
// not in the tree: the jobs' names stand in.
using System;
using System.Collections.Generic;
using System.Linq;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class DeviceEntry : IUdCommandInfo
{
    private static DeviceEntry[] entries;

    private readonly int identifier;
    private readonly string text;
    private readonly UdPermissionType permission;
    private readonly bool needsLink;
    private readonly bool isSync;
    private readonly Action<ICommandSink, object[]> action;
    private bool executed;

    private DeviceEntry(int identifier, string text, UdPermissionType permission, bool needsLink, bool isSync, Action<ICommandSink, object[]> action)
    {
        this.identifier = identifier;
        this.text = text;
        this.permission = permission;
        this.needsLink = needsLink;
        this.isSync = isSync;
        this.action = action;
    }

    private static DeviceEntry[] CreateEntries()
    {
        return new[]
        {
            new DeviceEntry(0, "Configuration", UdPermissionType.BrowsePanelDataAccess, false, true, (sink, args) => sink.ShowConfiguration()),
            new DeviceEntry(1, "Event log", UdPermissionType.BrowsePanelDataAccess, false, true, (sink, args) => sink.Pause()),
            new DeviceEntry(2, "Read configuration", UdPermissionType.ReadFromPanelAccess, true, false, (sink, args) => sink.Connect()),
            new DeviceEntry(3, "Write configuration", UdPermissionType.ReadAndWriteToPanelAccess, true, false, (sink, args) => sink.Disconnect3()),
            new DeviceEntry(4, "Download", UdPermissionType.ReadFromPanelAccess, true, false, (sink, args) => sink.Stop3(true)),
            new DeviceEntry(4 | 0x10000, "Download", UdPermissionType.ReadFromPanelAccess, true, false, (sink, args) => sink.Stop3(false)),
            new DeviceEntry(5, "Synchronize panel master", UdPermissionType.ReadAndWriteToPanelAccess, true, false, (sink, args) => sink.Rewind()),
            new DeviceEntry(6, "Synchronize", UdPermissionType.ReadAndWriteToPanelAccess, true, false, (sink, args) => sink.SynchronizeConfiguration(true)),
            new DeviceEntry(6 | 0x10000, "Synchronize", UdPermissionType.ReadAndWriteToPanelAccess, true, false, (sink, args) => sink.SynchronizeConfiguration(false)),
            new DeviceEntry(7, "Upload log", UdPermissionType.UploadingEventLogAccess, true, false, (sink, args) => sink.Initialize()),
            new DeviceEntry(8, "Synchronization report", UdPermissionType.ReadFromPanelAccess, true, false, (sink, args) => sink.Verify()),
            new DeviceEntry(9, "Panel information", UdPermissionType.ReadFromPanelAccess, true, false, (sink, args) => sink.Wait()),
            new DeviceEntry(10, "Diagnostics", UdPermissionType.DiagnosticsAccess, true, false, (sink, args) => sink.Compare()),
            new DeviceEntry(11, "Change panel code", UdPermissionType.EditPanelConfigurationDataAccess, true, false, (sink, args) => sink.ChangeCredentials(args != null && args.Length > 0 ? Convert.ToString(args[0]) : null)),
            new DeviceEntry(12, "Change master encryption key", UdPermissionType.SecureAccess, true, false, (sink, args) => sink.Shutdown()),
            new DeviceEntry(13, "Create restore point", UdPermissionType.EditPanelConfigurationDataAccess, false, true, (sink, args) => sink.Connect(args)),
            new DeviceEntry(14, "Compare restore point", UdPermissionType.BrowsePanelDataAccess, false, true, (sink, args) => sink.Disconnect2(args)),
            new DeviceEntry(15, "Diagnostics report", UdPermissionType.DiagnosticsAccess, true, false, (sink, args) => sink.Load(args)),
            new DeviceEntry(16, "Change account code", UdPermissionType.SecureAccess, false, true, (sink, args) => sink.Clear()),
            new DeviceEntry(17, "Save panel file", UdPermissionType.ReadFromPanelAccess, true, false, (sink, args) => sink.Erase()),
            new DeviceEntry(18, "Command and control", UdPermissionType.CommandAndControlViewAccess, true, false, (sink, args) => sink.Save(args)),
            new DeviceEntry(19, "Command and control", UdPermissionType.CommandAndControlActionsAccess, true, false, (sink, args) => sink.Open(args)),
            new DeviceEntry(20, "Command and control", UdPermissionType.CommandAndControlFlagsSetupAccess, true, false, (sink, args) => sink.Close(args)),
            new DeviceEntry(21, "Controller file", UdPermissionType.ReadAndWriteToPanelAccess, true, false, (sink, args) => sink.Ping()),
            new DeviceEntry(22, "Firmware upgrade", UdPermissionType.ReadAndWriteToPanelAccess, true, false, (sink, args) => sink.Rewind(new object[] { args })),
            new DeviceEntry(23, "Firmware image", UdPermissionType.EditPanelConfigurationDataAccess, false, true, (sink, args) => sink.Close()),
            new DeviceEntry(24, "Offline configuration", UdPermissionType.BrowsePanelDataAccess, false, true, (sink, args) => sink.Stop4()),
            new DeviceEntry(25, "Select devices", UdPermissionType.BrowsePanelDataAccess, false, true, (sink, args) => sink.SelectDevices(args)),
            new DeviceEntry(26, "Close diagnostics", UdPermissionType.DiagnosticsAccess, false, true, (sink, args) => sink.CloseDiagnostics()),
            new DeviceEntry(5000, "Read devices", UdPermissionType.ReadFromPanelAccess, true, true, (sink, args) => sink.ResetState()),
            new DeviceEntry(5001, "Read devices", UdPermissionType.ReadFromPanelAccess, true, false, (sink, args) => sink.Stop2(args)),
            new DeviceEntry(5002, "Write devices", UdPermissionType.ReadAndWriteToPanelAccess, true, true, (sink, args) => sink.Transfer()),
            new DeviceEntry(5003, "Write devices", UdPermissionType.ReadAndWriteToPanelAccess, true, false, (sink, args) => sink.Pause(args)),
            new DeviceEntry(5004, "Export devices", UdPermissionType.ReadAndWriteToPanelAccess, true, true, (sink, args) => sink.Abort()),
            new DeviceEntry(5005, "Export devices", UdPermissionType.ReadAndWriteToPanelAccess, true, false, (sink, args) => sink.TransferConfiguration(args)),
            new DeviceEntry(5006, "Update devices", UdPermissionType.ReadAndWriteToPanelAccess, true, true, (sink, args) => sink.Load()),
            new DeviceEntry(5007, "Update devices", UdPermissionType.ReadAndWriteToPanelAccess, true, false, (sink, args) => sink.ResetState(args)),
            new DeviceEntry(5008, "Read controllers", UdPermissionType.ReadFromPanelAccess, true, true, (sink, args) => sink.Save()),
            new DeviceEntry(5009, "Read controllers", UdPermissionType.ReadFromPanelAccess, true, false, (sink, args) => sink.Transfer(args)),
            new DeviceEntry(5010, "Write controllers", UdPermissionType.ReadAndWriteToPanelAccess, true, true, (sink, args) => sink.Open()),
            new DeviceEntry(5011, "Write controllers", UdPermissionType.ReadAndWriteToPanelAccess, true, false, (sink, args) => sink.Abort(args)),
        };
    }

    internal static IEnumerable<DeviceEntry> GetEntries(IServiceProvider provider)
    {
        if (entries == null)
        {
            System.Threading.Interlocked.CompareExchange(ref entries, CreateEntries(), null);
        }

        return entries;
    }

    internal static DeviceEntry GetEntry(IServiceProvider provider, int identifier)
    {
        return GetEntries(provider).FirstOrDefault(entry => entry.identifier == identifier);
    }

    /// <summary>
    /// Panel-link commands run on a connected panel with no transfer running; the views, reports and
    /// restore points in every state but a running transfer or operation.
    /// </summary>
    internal bool IsAvailable(UdDeviceState state)
    {
        if (needsLink)
        {
            return state == UdDeviceState.Connected;
        }

        return state != UdDeviceState.ProcessingLargeData && state != UdDeviceState.ExecutingOperation;
    }

    /// <summary>
    /// The panel-link commands are logged when they start; the views and reports are not.
    /// </summary>
    internal string GetStartMessage()
    {
        return needsLink ? text : null;
    }

    internal void Execute(ICommandSink sink, object[] args)
    {
        executed = false;
        action(sink, args);
        executed = true;
    }

    internal bool Succeeded()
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
