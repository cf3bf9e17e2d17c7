using System;
using System.Collections.Generic;
using System.Data;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

/// <summary>
/// The plug-in's device (PluginActivator.CreateInstance), written from its callers: the host's
/// device over one context, running the registry's commands (CommandBase.Execute) on itself, and
/// the probe's lookup of the devices a panel is stored under (FindPIDs). The commands' jobs talk
/// to the panel through 038's panel session, whose host half (IPanelConnectionEvents) is in no part: they stop there.
/// </summary>
internal sealed class DatabaseQueries : CommandContext, IUdDeviceEvents
{
    private const string NoPanelSession = "The ZENBEZA panel session (038 PanelConnection) has no host half here: its IPanelConnectionEvents and the plug-in class's container are not built.";

    private readonly IUdContext context;
    private readonly IUdConnection connection;
    private readonly IUdDeviceInfo info;
    private UdDeviceState deviceState = UdDeviceState.Offline;

    internal DatabaseQueries(IUdContext context, IUdConnection connection, IUdDeviceInfo info)
    {
        this.context = context;
        this.connection = connection;
        this.info = info;
    }

    /// <summary>
    /// Takes the device's identifier and name from the context; must run before the host gets
    /// the device.
    /// </summary>
    internal void Initialize()
    {
        var contextInfo = context.Resolve<IUdContextInfo>();
        DeviceIdentifier = contextInfo.DeviceIdentifier;
        Name = contextInfo.GetDeviceDescription(false);
    }

    /// <summary>
    /// The devices whose panel has the serial number of the identifier (model#serial[@mac], as
    /// DeviceInfoAdapter writes it; a bare serial number is taken as it is).
    /// </summary>
    internal static int[] FindPIDs(IDbConnection connection, string systemIdentifier)
    {
        if (connection == null)
            throw new ArgumentNullException("connection");
        if (systemIdentifier == null)
            throw new ArgumentNullException("systemIdentifier");

        string serial = systemIdentifier;
        int hash = serial.IndexOf('#');
        if (hash >= 0)
            serial = serial.Substring(hash + 1);
        int at = serial.IndexOf('@');
        if (at >= 0)
            serial = serial.Substring(0, at);

        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = "SELECT [panelId] FROM [Panel] WHERE [panelSerialNumber] = @serial";
            command.AddParameter("@serial", DbType.String).Value = serial;
            var result = new List<int>();
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                    result.Add(reader.GetInt32(0));
            }
            return result.ToArray();
        }
    }

    #region IUdDevice

    public bool ReadOnly { get; set; }

    public IUdDeviceInfo Info => info;

    public UdDeviceState DeviceState => deviceState;

    public void ConnectionStateChanged()
    {
        IUdConnection current;
        deviceState = context.TryResolve(out current) && current.Mode != UdConnectionMode.Offline ? UdDeviceState.Online : UdDeviceState.Offline;
        NotifyDeviceState();
    }

    public object[] PrepareCommandParams(int identifier) => null;

    /// <summary>
    /// Runs the registry's command on this device; an unknown identifier returns false.
    /// </summary>
    public bool ExecuteCommand(int identifier, params object[] args)
    {
        CommandBase command = context.Resolve<CommandRegistry>().GetCommandById(identifier);
        if (command == null)
            return false;
        command.Execute(this, args);
        return true;
    }

    public void ExecuteFullUpload() => Write();

    public void AdjustPanelCode() => Associate();

    public int AdjustCommandIdentifier(int identifier) => identifier;

    public void Dispose()
    {
    }

    #endregion

    #region IUdProcess, IUdProgressData

    public void Cancel()
    {
        Canceled = true;
        State = ProgressState.Canceled;
    }

    public bool Active => State == ProgressState.Active;

    public bool Canceled { get; private set; }

    public bool Exceptions { get; set; }

    public string Name { get; set; }

    public int Progress { get; set; }

    public string Message { get; set; }

    public int DeviceIdentifier { get; private set; }

    public UdProgressError ErrorState { get; set; }

    public int CompleteCommandIdentifier { get; set; }

    public ProgressState State { get; set; }

    #endregion

    #region IUdDeviceEvents

    public RequestDeviceResetCodeDelegate RequestResetCode { get; set; }

    public event EventHandler<EventUdProgressParameters> OnProgress;
    public event EventHandler<EventUdConfigurationParametersChangedParameters> OnConnectionStringChanged;
    public event EventHandler<EventUdConnectionStateChangedParameters> OnConnectionStateChanged;
    public event EventHandler<EventUdFileParameters> OnFile;
    public event EventHandler<EventUdDeviceFlagsChangedParameters> OnDeviceFlagsChanged;
    public event EventHandler<EventUdDeviceTimeChangedParameters> OnDeviceTimeChanged;
    public event EventHandler<EventUdDeviceAlarmsChangedParameters> OnDeviceAlarmsChanged;
    public event EventHandler<EventUdDeviceLiveLogChangedParameters> OnDeviceLiveLogChanged;
    public event EventHandler<EventUdDeviceFlagsChangedParameters> OnSelectedDeviceFlagsChanged;
    public event EventHandler<EventUdDevicePerformOperationParameters> OnDevicePerformOperation;
    public event EventHandler<EventUdReconnectCommandParameters> OnDeviceReconnectControl;
    public event EventHandler<EventUdDeviceControlProgressChangedParameters> OnDeviceControlProgressChanged;
    public event EventHandler<EventUdDeviceControlViewChangedParameters> OnDeviceControlViewChanged;
    public event EventHandler<EventUdDeviceReportParameters> OnDevicePerformReport;
    public event EventHandler<EventUdExecuteCommand> OnExecuteCommand;
    public event EventHandler<EventUdConfigurationChanged> OnConfigurationChanged;

    public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters args) => OnDeviceFlagsChanged?.Invoke(null, args);

    public void UpdateDeviceTime(object sender, EventUdDeviceTimeChangedParameters args) => OnDeviceTimeChanged?.Invoke(null, args);

    public void UpdateDeviceAlarms(object sender, EventUdDeviceAlarmsChangedParameters args) => OnDeviceAlarmsChanged?.Invoke(null, args);

    public void UpdateDeviceLiveLog(object sender, EventUdDeviceLiveLogChangedParameters args) => OnDeviceLiveLogChanged?.Invoke(null, args);

    public void UpdateDeviceViewState(object sender, EventUdDeviceControlViewChangedParameters args) => OnDeviceControlViewChanged?.Invoke(null, args);

    public void NotifyDeviceState() =>
        OnConnectionStateChanged?.Invoke(this, new EventUdConnectionStateChangedParameters(DeviceIdentifier, deviceState));

    #endregion

    #region CommandContext (the commands' jobs, over the panel session)

    internal override void ProcessEvaluation(params object[] args) => throw new NotSupportedException(NoPanelSession);

    internal override void ProcessStandardEvaluation() => throw new NotSupportedException(NoPanelSession);

    internal override void ProcessScheduledEvaluation(params object[] args) => throw new NotSupportedException(NoPanelSession);

    internal override void GetInfo() => throw new NotSupportedException(NoPanelSession);

    internal override void Download() => throw new NotSupportedException(NoPanelSession);

    internal override void Write(params object[] args) => throw new NotSupportedException(NoPanelSession);

    internal override void ReadAndVerify(params object[] args) => throw new NotSupportedException(NoPanelSession);

    internal override void GenerateC4Users(params object[] args) => throw new NotSupportedException(NoPanelSession);

    internal override void ExecuteCommand(params object[] args) => throw new NotSupportedException(NoPanelSession);

    internal override void Associate(params object[] args) => throw new NotSupportedException(NoPanelSession);

    internal override void ReceiveEventData() => throw new NotSupportedException(NoPanelSession);

    internal override void __n6d4cfab0e0eb17776866eec4() => throw new NotSupportedException(NoPanelSession);

    internal override void __n5ef121ab259d35be04124944() => throw new NotSupportedException(NoPanelSession);

    internal override void __n9dba3171684f5e96d8057773() => throw new NotSupportedException(NoPanelSession);

    internal override void __n3d189637fd694a20bb46f54b(params object[] args) => throw new NotSupportedException(NoPanelSession);

    #endregion
}
