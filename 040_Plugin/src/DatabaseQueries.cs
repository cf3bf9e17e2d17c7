using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Ace;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Panel.Connection.Synchronization;
using ZENBEZA.Utilities;

/// <summary>
/// The plug-in's device (PluginActivator.CreateInstance), written from its callers: the host's
/// device over one context, running the registry's commands (CommandBase.Execute) on itself, and
/// the probe's lookup of the devices a panel is stored under (FindPIDs). The commands' jobs talk
/// to the panel through 038's panel session (PanelConnection), whose host half (IPanelConnectionEvents)
/// is joined from EvteTix 010's PanelPlugin and IXRIREL 001's PanelDevicePlugin.
/// </summary>
internal sealed partial class DatabaseQueries : CommandContext, IUdDeviceEvents, IPanelConnectionEvents
{
    private PanelConnection panel;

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

    // The service's pushes, as the client delivers them, go to the open command and control view (as
    // BraleNix 009's and EvteTix 010's devices pass them to theirs).
    public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters args) => commandControlView?.UpdateDeviceFlags(null, args);

    public void UpdateDeviceTime(object sender, EventUdDeviceTimeChangedParameters args) => commandControlView?.UpdateTime(null, args);

    public void UpdateDeviceAlarms(object sender, EventUdDeviceAlarmsChangedParameters args) => OnDeviceAlarmsChanged?.Invoke(null, args);

    public void UpdateDeviceLiveLog(object sender, EventUdDeviceLiveLogChangedParameters args) => commandControlView?.UpdateLiveLog(null, args);

    public void UpdateDeviceViewState(object sender, EventUdDeviceControlViewChangedParameters args) => commandControlView?.UpdateDeviceControlView(null, args);

    public void NotifyDeviceState() =>
        OnConnectionStateChanged?.Invoke(this, new EventUdConnectionStateChangedParameters(DeviceIdentifier, deviceState));

    #endregion

    #region IPanelConnectionEvents (joined from EvteTix 010's PanelPlugin)

    void IPanelConnectionEvents.CommunicationTimeout(string message)
    {
        // The connection is always dropped.
        if (!string.IsNullOrEmpty(message))
            ((IPanelConnectionEvents)this).AppLogInfo(message);
        context.Resolve<IUdConnection>().Disconnect();
    }

    /// <summary>
    /// The master key of an encrypted panel, from the keys the activator's Configure stored (token and
    /// PIN, as BraleNix 009's device makes it from its password and PIN); none for a plain link.
    /// </summary>
    byte[] IPanelConnectionEvents.GetMasterEncryptionKey(EncryptionMode mode)
    {
        var settings = new ConnectionSettings(context.Resolve<IUdConnection>().Parameters);
        return mode == EncryptionMode.Aes128 || mode == EncryptionMode.Aes256 ? Ace.Ats.AdvancedControlPanel.MakeEncryptionKey((int)mode, new[] { settings.GetToken(), settings.GetPin() }) : null;
    }

    KeyValuePair<string, string> IPanelConnectionEvents.GetLoginCredentials(Action<Exception> warn)
    {
        var settings = new ConnectionSettings(context.Resolve<IUdConnection>().Parameters);
        return new KeyValuePair<string, string>(settings.GetUsername(), settings.GetPassword());
    }

    void IPanelConnectionEvents.VerifyConfiguration(IDeviceDiscoveryData onlineInfo, Action<Exception> warn, bool upload, bool download) =>
        MatchPanel((DeviceDiscoveryData)onlineInfo, warn);

    /// <summary>
    /// The panel reached compared with the one the device stands for (its [panel] row), as EvteTix 010's
    /// FindPanelInstanceToMatch compares them: another model or serial number is a warning; a panel whose
    /// firmware protocol is older than the stored firmware's is another panel, refused.
    /// </summary>
    private void MatchPanel(DeviceDiscoveryData data, Action<Exception> warn)
    {
        using (IDbConnection databaseConnection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
        using (IDbCommand command = databaseConnection.CreateCommand())
        {
            command.CommandText = "SELECT [panelModel], [panelSerialNumber], [panelFwVersion] FROM [panel] WHERE [panelid] = @panelId";
            command.AddParameter("@panelId", DbType.Int32).Value = DeviceIdentifier;
            using (IDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read())
                    return;
                if (!reader.IsDBNull(0) && !StringComparer.OrdinalIgnoreCase.Equals(reader.GetString(0), data.Model))
                    warn(new WarningException(string.Format(CultureInfo.CurrentCulture, Resources.WarningConnectingDifferentModel, data.Model, reader.GetString(0))));
                if (!reader.IsDBNull(1) && !StringComparer.OrdinalIgnoreCase.Equals(reader.GetString(1), data.SerialNumber))
                    warn(new WarningException(string.Format(CultureInfo.CurrentCulture, Resources.WarningDifferentSerialNumber, data.SerialNumber, reader.GetString(1))));
                if (!reader.IsDBNull(2) && new PanelVersion(reader.GetString(2)).Protocol > data.PanelVersion.Protocol)
                    throw new IncorrectPanelException(data.Model, data.SerialNumber, data.Version, data.Language);
            }
        }
    }

    int IPanelConnectionEvents.ReadConfigurationSetting(string name, int defaultValue) => AppSettingReader.GetSettingOrDefault(name, defaultValue);

    void IPanelConnectionEvents.ChangeSystemIdentifier(DeviceDiscoveryData deviceInfo) =>
        context.Resolve<IUdContextUpdate>().ChangeSystemIdentifier(new DeviceInfoAdapter(deviceInfo));

    bool IPanelConnectionEvents.CommonUsers()
    {
        IUdCommonUsersSettings settings;
        return context.TryResolve(out settings);
    }

    string IPanelConnectionEvents.ReadConfigurationSetting(string name) => AppSettingReader.GetSetting(name);

    void IPanelConnectionEvents.AppLogInfo(string message)
    {
        IUdFailureLog log;
        if (context.TryResolve(out log) && log.LogOn)
            log.Write(message);
    }

    #endregion

    #region The device's view (GuiProvider)

    private ZalvaRel.Configuration.ConfigurationControl configurationView;
    private ZENBEZA.ConfigurationControl.ConfigPresenter configPresenter;

    /// <summary>
    /// The device's configuration editor (036's presenter and service on ZalvaRel's configuration view, as
    /// the other families' devices build theirs), made on first use.
    /// </summary>
    internal System.Windows.Forms.Control GetHostControl()
    {
        if (currentView != null)
            return currentView;
        if (configurationView == null)
        {
            configurationView = new ZalvaRel.Configuration.ConfigurationControl(context.Resolve<IUdDeviceExists>(), context.Resolve<IUdEnvironmentInfo>().IsMultiuser);
            configPresenter = new ZENBEZA.ConfigurationControl.ConfigPresenter(context, configurationView, ReadOnly, new Dictionary<string, List<int>>());
        }
        return configurationView;
    }

    internal void DisposeViews()
    {
        DisposeControlViews();
        ((IDisposable)configPresenter)?.Dispose();
        configPresenter = null;
        configurationView?.Dispose();
        configurationView = null;
    }

    #endregion

    #region CommandContext (the commands' jobs, over the panel session)

    /// <summary>
    /// The device's panel session, made on first use over the connection's channel (as 010 binds its panel).
    /// </summary>
    private PanelConnection Panel
    {
        get
        {
            if (panel == null)
            {
                panel = new PanelConnection(context, this);
                panel.BindConnection((ICommunicationChannel)context.Resolve<IUdConnection>().Channel);
            }
            return panel;
        }
    }

    /// <summary>
    /// Runs a panel job that reads or writes the device's tables, on one database connection.
    /// </summary>
    private void ExecuteDbCommand(Action<IDbConnection> job)
    {
        using (IDbConnection databaseConnection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
            job(databaseConnection);
    }

    // Evaluations refresh the device from the panel (010's RefreshConfiguration: the panel is master).
    internal override void ProcessEvaluation(params object[] args) =>
        ExecuteDbCommand(db => Panel.SynchronizationPanelMaster(db, null, true, true, false, false));

    internal override void ProcessStandardEvaluation() => ProcessEvaluation();

    internal override void ProcessScheduledEvaluation(params object[] args) => ProcessEvaluation(args);

    /// <summary>
    /// Connects to the panel (010's command-and-control connection): 20000 ms and no resend on a
    /// reliable link, 3000 ms and 3 resends otherwise.
    /// </summary>
    internal override void GetInfo()
    {
        bool reliable = context.Resolve<IUdConnection>().IsReliable;
        Panel.EndAcceptConnection(Panel.BeginAcceptConnection(reliable ? 20000 : 3000, reliable ? 0 : 3, PanelConnection.ConnectionFlags.None,
            data => MatchPanel(data, warning => context.Resolve<IUdContextLog>().Log(UdLogSeverity.Warning, 28575745, warning.Message)), null, null));
    }

    internal override void Download() =>
        ExecuteDbCommand(db => Panel.SelectedRead(db, null, true, true, false, false));

    internal override void Write(params object[] args) =>
        ExecuteDbCommand(db => Panel.SelectedWrite(db, null, true, true, false, false));

    // Reads the panel and compares it with the device: the synchronisation report goes to the host as its file.
    internal override void ReadAndVerify(params object[] args) =>
        ExecuteDbCommand(db => SendSynchronizationReport(Panel.SynchronizeReport(db, null)));

    /// <summary>
    /// The synchronisation report, as a file to the host (DocumentType.SynchronizationReport, as EvteTix 010's
    /// device sends its own): each group's records that differ between panel and device, and where.
    /// </summary>
    private void SendSynchronizationReport(IList<SynchronizeReport> reports)
    {
        var document = new XElement("synchronization", reports.Where(report => report.Count > 0).Select(report => new XElement("group",
            new XAttribute("index", report.RecordType),
            report.GetItems().Where(item => item.Status != RecordChangedStatus.Normal).Select(item => new XElement("record",
                new XAttribute("index", item.Index),
                new XAttribute("status", item.Status))))));
        OnFile?.Invoke(this, new EventUdFileParameters(0, DeviceIdentifier, Encoding.UTF8.GetBytes(document.ToString()), ContentType.Xml, DocumentType.SynchronizationReport));
    }

    // The panel's users (a users-only read).
    internal override void GenerateC4Users(params object[] args) =>
        ExecuteDbCommand(db => Panel.SelectedRead(db, null, false, true, false, false));

    // A panel command (the scheduler's, 17): the panel message its settings hold, as the family's message
    // factory stores it (the host passes the settings bytes); without settings there is none to send.
    internal override void ExecuteCommand(params object[] args)
    {
        byte[] stored = args == null || args.Length == 0 ? null : args[0] as byte[];
        if (stored != null && stored.Length > 0)
            Panel.ExecuteMessage(Panel.LoadMessage(stored));
    }

    // The device's account code, from its connection settings.
    internal override void Associate(params object[] args) =>
        Panel.ChangeAccountCode(null, null, new ConnectionSettings(context.Resolve<IUdConnection>().Parameters).GetAccountCode());

    internal override void ReceiveEventData() =>
        ExecuteDbCommand(db => Panel.UploadLog(db, null));

    // The icon command's job (IconCommand2, id 13: read and write rights, a connection): the command and
    // control view.
    internal override void ShowCommandAndControl() => ShowCommandControlView();

    // The view command's job (ViewCommand, id 1: the event log upload right): the event log.
    internal override void ShowEventLog() => ShowLogControl();

    // The scheduler's synchronous command (SyncCommand, id 100): the diagnostic report, of every report
    // section (the scheduler's report devices are chosen in its own diagnostics view).
    internal override void RunDiagnosticReport() => ((IUdCommandAndControl)this).PerformCommandReport(DocumentType.Report);

    // The pass-through command (id 3141): a command and control operation as the host passes it on
    // (device type, command, devices, action, then its arguments).
    internal override void PassThroughOperation(params object[] args) =>
        ((IUdCommandAndControl)this).PerformOperation((int)args[0], (int)args[1], (int[])args[2], (int)args[3], args.Skip(4).ToArray());

    #endregion
}
