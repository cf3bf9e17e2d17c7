/*
 * Adapts one panel connection to the host's device plugin interfaces. The class keeps a lazily
 * built panel connection, a device state that it publishes to subscribers, and a progress record
 * that long operations update. Upload, download, firmware and identifier-change requests first
 * leave command-and-control and check for Connected. They then start progress, set Busy and queue
 * a thread pool item that runs one panel-connection step through DoWork, which ends by restoring
 * Connected and finishing progress. Command-and-control moves Connected to Control, builds a
 * controller wired to this object's event delegates, and returns to Connected on stop.
 * Configuration, log and command-control views are shown one at a time inside a single parent
 * control.
 */
using Ace;
using SYTELOR.CommandControl;
using SYTELOR.ConfigurationControl.GUI;
using SYTELOR.Log;
using SYTELOR.Panel.Connection;
using SYTELOR.Utilities;
using SYTELOR.Utilities.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

internal sealed partial class PanelDevice : IUdDevice, IDisposable, IUdProcess, IUdProgressData, IUdDeviceEvents, IPanelConnectionEvents, ICommandSink, IUdCommandAndControl, IUdProgressIndicator
{
	/// <summary>
	/// Single host for whichever view ShowControl placed last; GetContentControl hands this same
	/// instance to the host, so swapping views never replaces the control the host holds.
	/// </summary>
	private UserControl m_renderParentControl;
	private IMessageFactory m_messageFactory;
	/// <summary>
	/// Built on demand by EnsureConnection and set to null when the host disconnects or when
	/// UploadLog, UploadConfiguration, DownloadConfiguration or ChangePanelAccount bail out.
	/// SetConnectionState treats a null connection, or one without Info, as Disconnected.
	/// </summary>
	private CDC4Connection m_panelConnection;
	private CDCCommandControlView m_commandControlView;
	private ConfigurationControl m_configurationControl;
	private ConfigPresenter m_presenter;
	private CommandControlController m_commandControlController;
	private LogControl m_logControl;
	/// <summary>
	/// Device state reported to the host; the only assignment is in SetConnectionState, so every
	/// change is also published through NotifyDeviceState.
	/// </summary>
	private UdDeviceState m_panelConnectionState;
	private bool m_readOnly;
	private IUdContext m_context;
	/// <summary>
	/// Resolved once in the constructor and used as the device identifier in every event, query and
	/// view this class raises or builds.
	/// </summary>
	private int m_panelIdentifier;
	private IUdContextLog m_failureLog;

	/// <summary>
	/// Private delegates behind the explicit IUdDeviceEvents accessors; some are raised here
	/// directly, others are copied into the command-control controller or replaced by
	/// CreateCommandControlView.
	/// </summary>
	private EventHandler<EventUdProgressParameters> OnProgress;
	private EventHandler<EventUdConnectionStateChangedParameters> OnConnectionStateChanged;
	private EventHandler<EventUdConfigurationParametersChangedParameters> OnConnectionStringChanged;
	private EventHandler<EventUdFileParameters> OnArchiveFile;
	private EventHandler<EventUdDeviceFlagsChangedParameters> OnDeviceFlagsChanged;
	private EventHandler<EventUdDeviceTimeChangedParameters> OnDeviceTimeChanged;
	private EventHandler<EventUdDeviceAlarmsChangedParameters> OnDeviceAlarmsChanged;
	private EventHandler<EventUdDeviceLiveLogChangedParameters> OnDeviceLiveLogChanged;
	private EventHandler<EventUdDeviceFlagsChangedParameters> OnSelectedDeviceFlagsChanged;
	private EventHandler<EventUdDevicePerformOperationParameters> OnDevicePerformOperation;
	private EventHandler<EventUdReconnectCommandParameters> OnDeviceReconnectControl;
	private EventHandler<EventUdDeviceControlProgressChangedParameters> OnDeviceControlProgressChanged;
	private EventHandler<EventUdDeviceControlViewChangedParameters> OnDeviceControlViewChanged;
	private EventHandler<EventUdDeviceReportParameters> OnDevicePerformReport;
	private EventHandler<EventUdExecuteCommand> OnExecuteCommand;
	private EventHandler<EventUdConfigurationChanged> OnConfigurationChanged;
	private RequestDeviceResetCodeDelegate m_requestResetCode;

	/// <summary>
	/// Last message sent by NotifyProgress; compared against the current message to filter out
	/// repeated reports.
	/// </summary>
	private string m_lastProgressMessage;
	/// <summary>
	/// Starts at -1 so that the first report of progress 0 still differs from the last value and
	/// gets through the NotifyProgress filter.
	/// </summary>
	private int m_lastProgressValue;
	private int m_completeCommandIdentifier;
	/// <summary>
	/// Backing fields for the IUdProgressData members; Start, Progress, Warn, Finish and Cancel
	/// write them and NotifyProgress packs them into an event.
	/// </summary>
	private UdProgressError m_errorState;
	private bool m_exceptions;
	private string m_message;
	private string m_name;
	private int m_progress;
	private ProgressState m_state;

	/// <summary>
	/// Both maps are created once here and passed to every ConfigurationControl this class builds,
	/// so successive configuration views receive the same dictionary instances.
	/// </summary>
	private Dictionary<TabDeviceIdentifier, string> m_configNameValueMap;
	private Dictionary<TabDeviceIdentifier, string> m_configDisplayTextValueMap;

	/// <summary>
	/// Context info and the context log are resolved eagerly, so the context must already provide
	/// IUdContextInfo and IUdContextLog when the device is constructed.
	/// </summary>
	internal PanelDevice(IUdContext context, IMessageFactory messageFactory)
	{
		m_renderParentControl = new UserControl();
		m_lastProgressMessage = string.Empty;
		m_lastProgressValue = -1;
		m_configNameValueMap = new Dictionary<TabDeviceIdentifier, string>();
		m_configDisplayTextValueMap = new Dictionary<TabDeviceIdentifier, string>();

		m_messageFactory = messageFactory;
		m_context = context;
		m_panelIdentifier = m_context.Resolve<IUdContextInfo>().DeviceIdentifier;
		m_failureLog = m_context.Resolve<IUdContextLog>();
	}

	internal void StartUp()
	{
	}

	/// <summary>
	/// Reuses an existing connection and builds one only when the field is null. The connect
	/// attempt itself runs through init.Connect, started via FromTask, with OnError routed to
	/// init.ReportError. Callers read Info right after this returns, so the state they set reflects
	/// whatever Info the connection holds at that moment.
	/// </summary>
	private void EnsureConnection()
	{
		var init = new ConnectionInit { Owner = this };
		if (m_panelConnection == null)
		{
			m_panelConnection = new CDC4Connection(GetContext().Resolve<IUdFailureLog>(), m_messageFactory, this.GetPanelIdentifier(), (IPanelConnectionEvents)this, GetContext().Resolve<IHexBytesConverter>(), GetContext().Resolve<IAscii2BytesEncoder>());
		}
		init.OnError = new Action<string>(init.ReportError);
		ZalvaRel.Utilities.FromTask(new Func<Task>(init.Connect), null);
	}

	/// <summary>
	/// Acts only when the panel reports a non-blank version. That also guarantees IUdDevice.Info is
	/// non-null below, because a non-whitespace Version is non-empty. The panel version is logged
	/// only when displayConnection is true; the NetworkConnection activity is recorded under the
	/// display identifier in both cases.
	/// </summary>
	private void AuthorizeActiveSystem(bool displayConnection)
	{
		if (!string.IsNullOrWhiteSpace(m_panelConnection.Info?.Version))
		{
			if (displayConnection)
			{
				var panelInfo = string.Format(CultureInfo.CurrentCulture, LocalizedResources.GetTextResource39(), ResourceStrings.GetString(-549366534), m_panelConnection.Info.PanelVersion);
				GetFailureLog().Log(UdLogSeverity.Info, 11871232, panelInfo);
			}
			GetContext().Resolve<IUdContextActivity>().LockedDeviceActivity((this as IUdDevice).Info.DisplayIdentifier, ActivityType.NetworkConnection);
		}
	}

	public IUdContext GetContext()
	{
		return m_context;
	}

	private int GetPanelIdentifier()
	{
		return m_panelIdentifier;
	}

	private IUdContextLog GetFailureLog()
	{
		return m_failureLog;
	}

	object[] IUdDevice.PrepareCommandParams(int commandIdentifier)
	{
		return null;
	}

	/// <summary>
	/// Returns null until a connection exists and reports a non-empty Version; otherwise wraps the
	/// discovery data in a new DeviceInfo on each read.
	/// </summary>
	IUdDeviceInfo IUdDevice.Info
	{
		get
		{
			DeviceDiscoveryData info = m_panelConnection?.Info;
			if (string.IsNullOrEmpty(info?.Version))
			{
				return null;
			}
			return new DeviceInfo(info);
		}
	}

	bool IUdDevice.ReadOnly
	{
		get
		{
			return m_readOnly;
		}
		set
		{
			m_readOnly = value;
		}
	}

	public MenuStrip GetMenuStrip()
	{
		return null;
	}

	public ToolStrip[] GetToolStrips()
	{
		return null;
	}

	public void Dispose()
	{
	}

	public bool SupportsDeviceChanges()
	{
		return false;
	}

	public string GetDeviceDescription()
	{
		return string.Empty;
	}

	public int GetDefaultPort()
	{
		return 0;
	}

	/// <summary>
	/// Forwards the host's cancel to the progress indicator, which marks the state Canceled; the
	/// running script sees it on its next Progress call, which throws OperationCanceledException.
	/// </summary>
	void IUdProcess.Cancel()
	{
		(this as IUdProgressIndicator).Cancel();
	}

	UdDeviceState IUdDevice.DeviceState => m_panelConnectionState;

	/// <summary>
	/// Errors from the account change are logged through setPanelCodeError rather than shown to the
	/// user.
	/// </summary>
	void IUdDevice.AdjustPanelCode()
	{
		this.ChangePanelAccount(new Action<string>(this.setPanelCodeError));
	}

	/// <summary>
	/// An unknown identifier returns false without logging. Otherwise the command's own log text,
	/// if any, is written as info, the command runs against this device, and its Success result is
	/// returned. An exception writes a detailed trace only when LogOn is set, logs the message as
	/// an error, and returns false.
	/// </summary>
	bool IUdDevice.ExecuteCommand(int commandIdentifier, object[] commandParameters)
	{
		CommandBase command = CommandBase.FindCommand(commandIdentifier);
		if (command == null)
		{
			return false;
		}
		string cmdlog = command.Log();
		if (cmdlog != null)
		{
			m_failureLog.Log(UdLogSeverity.Info, 11797760, cmdlog);
		}
		try
		{
			command.Execute(this, commandParameters);
			return command.Success();
		}
		catch (Exception exception)
		{
			var log = m_context.Resolve<IUdFailureLog>();
			if (log.LogOn)
			{
				log.Write(string.Format(ResourceStrings.GetString(-549366559), command, commandParameters, exception));
			}
			m_failureLog.Log(UdLogSeverity.Error, 12322560, exception.Message);
			return false;
		}
	}

	/// <summary>
	/// On host Disconnected, any open connection is closed through FromTask and the reference
	/// dropped, so the next connect builds a fresh connection. Otherwise the connection is ensured
	/// and the state becomes Connected only if Info is present.
	/// </summary>
	void IUdDevice.ConnectionStateChanged()
	{
		if (this.GetContext().Resolve<IUdConnection>().Mode == UdConnectionMode.Disconnected)
		{
			if (m_panelConnection != null)
			{
				ZalvaRel.Utilities.FromTask(new Func<Task>(CloseConnectionAsync), null);
				m_panelConnection = null;
			}
			this.SetConnectionState(UdDeviceState.Disconnected);
			return;
		}
		EnsureConnection();
		this.SetConnectionState(m_panelConnection.Info != null ? UdDeviceState.Connected : UdDeviceState.Disconnected);
		// Passing false records the activity without writing the panel version to the log.
		this.AuthorizeActiveSystem(false);
	}

	/// <summary>
	/// A full upload from the host goes through the same state checks and background path as
	/// UploadConfiguration.
	/// </summary>
	void IUdDevice.ExecuteFullUpload()
	{
		UploadConfiguration();
	}

	int IUdDevice.AdjustCommandIdentifier(int commandIdentifier)
	{
		return commandIdentifier;
	}

	/// <summary>
	/// Method <c>ShowControl</c> adds a Windows Form controll to the rendering parent of this plugin.
	/// </summary>
	/// <param name="control">The Windows Forms control that is to be rendered.</param>
	protected void ShowControl(System.Windows.Forms.Control control)
	{
		// Clear runs before Add so the parent holds exactly one view. A control that is already
		// present is left alone, so repeated calls with the same view do nothing. Cleared views
		// are not disposed here; their fields keep them for reuse.
		if (!m_renderParentControl.Controls.Contains(control))
		{
			m_renderParentControl.Controls.Clear();
			m_renderParentControl.Controls.Add(control);
		}
	}

	/// <summary>
	/// Method <c>DoWork</c> runs a <c>script</c> on a new database connection and reports the outcome.
	/// </summary>
	/// <param name="script">The work to be done.</param>
	private async Task DoWork(Func<IDbConnection, IUdProgressIndicator, Task> script, string initialMessage, ActivityType activityType)
	{
		IDbConnection connection = null;
		try
		{
			connection = m_context.Resolve<IUdDbConnectionFactory>().CreateConnection();
			// The script receives this object as its progress indicator, so its Progress calls
			// reach NotifyProgress and can throw on cancel. The initial message is logged only
			// after the script completes without throwing.
			await script(connection, this);
			if (!string.IsNullOrEmpty(initialMessage))
			{
				GetFailureLog().Log(UdLogSeverity.Info, 11804929, initialMessage);
			}
			// Activity is recorded only on the success path, after the script and the info log.
			m_context.Resolve<IUdContextActivity>().LockedDeviceActivity((this as IUdDevice).Info.DisplayIdentifier, activityType);
		}
		catch (Exception exception)
		{
			var log = m_context.Resolve<IUdFailureLog>();
			if (log.LogOn)
			{
				// The script's method name goes into the trace, which tells which background step
				// failed.
				log.Write(string.Format(ResourceStrings.GetString(-549366783), script.Method.Name, initialMessage, activityType, exception));
			}
			GetFailureLog().Log(UdLogSeverity.Error, 11207680, exception.Message);
		}
		finally
		{
			// The finally block runs on success and failure alike, so the device leaves Busy and
			// progress reaches Finished either way. SetConnectionState still forces Disconnected
			// if the connection lost its Info meanwhile.
			connection?.Dispose();
			SetConnectionState(UdDeviceState.Connected);
			(this as IUdProgressIndicator).Finish();
		}
	}

	private void SetConnectionState(UdDeviceState state)
	{
		// Any requested state is overridden when there is no panel info. For example, asking for
		// Busy after the connection was dropped publishes Disconnected instead.
		if (m_panelConnection?.Info == null)
		{
			state = UdDeviceState.Disconnected;
		}
		m_panelConnectionState = state;
		NotifyDeviceState();
	}

	/// <summary>
	/// Reads the record identifiers that match the given name.
	/// </summary>
	/// <param name="connection">The database connection.</param>
	/// <param name="driverName">The name to look up.</param>
	/// <returns>The matching identifiers.</returns>
	internal static int[] QueryRecordIds(IDbConnection connection, string driverName)
	{
		if (connection == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(-549365932));
		}
		if (driverName == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(-549365925));
		}

		using (var command = connection.CreateCommand())
		{
			command.CommandText = ResourceStrings.GetString(-549365938);
			// Only the part before the first '#' is bound, for example "ABC#2" binds "ABC"; a name
			// with no '#' is bound whole, as a string parameter of size 16.
			command.AddParameter(ResourceStrings.GetString(-549365963), System.Data.DbType.String, 16).Value = driverName.Split('#')[0];
			var panelIdentifiers = new List<int>();
			using (var reader = command.ExecuteReader())
			{
				// The first column of each row is read as Int32; an empty result set yields an
				// empty array rather than null.
				while (reader.Read())
				{
					panelIdentifiers.Add(reader.GetInt32(0));
				}
				return panelIdentifiers.ToArray();
			}
		}
	}

	internal Control GetContentControl()
	{
		return m_renderParentControl;
	}

	internal void ReleaseResources()
	{
		// Disposes the presenter before the control it presents; the fields keep their references
		// afterwards.
		m_presenter?.Dispose();
		m_configurationControl?.Dispose();
	}

	IUdConnection IPanelConnectionEvents.GetConnection()
	{
		// Returns null when the context has no connection registered, instead of throwing as
		// Resolve might.
		if (!GetContext().TryResolve<IUdConnection>(out var connection))
		{
			return null;
		}
		return connection;
	}

	byte[] IPanelConnectionEvents.GetMasterEncryptionKey()
	{
		// Each call builds a new DeviceConfiguration from the environment, system config and
		// current connection parameters, so the key reflects the parameters at the time of the
		// call; the password and address accessors below work the same way.
		return new DeviceConfiguration(
			GetContext().Resolve<IUdEnvironmentInfo>(),
			GetContext().Resolve<IUdSysConfig>(),
			GetContext().Resolve<IUdConnection>().Parameters).GetEncryptionKeyBytes();
	}

	string IPanelConnectionEvents.GetConnectionPassword()
	{
		return new DeviceConfiguration(
			GetContext().Resolve<IUdEnvironmentInfo>(),
			GetContext().Resolve<IUdSysConfig>(),
			GetContext().Resolve<IUdConnection>().Parameters).GetPassword();
	}

	int IPanelConnectionEvents.GetPanelAddress()
	{
		return new DeviceConfiguration(
			GetContext().Resolve<IUdEnvironmentInfo>(),
			GetContext().Resolve<IUdSysConfig>(),
			GetContext().Resolve<IUdConnection>().Parameters).ParseAddress();
	}

	/// <summary>
	/// An empty or null message skips the warning, but the host connection is disconnected in every
	/// case.
	/// </summary>
	void IPanelConnectionEvents.CommunicationTimeout(string message)
	{
		if (!string.IsNullOrEmpty(message))
		{
			GetFailureLog().Log(UdLogSeverity.Warning, 12650752, message);
		}
		GetContext().Resolve<IUdConnection>().Disconnect();
	}

	string IPanelConnectionEvents.GetFirmwareFromDb()
	{
		using (var connection = this.GetContext().Resolve<IUdDbConnectionFactory>().CreateConnection())
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = ResourceStrings.GetString(-549365978);
				command.AddParameter(ResourceStrings.GetString(-549365782), DbType.Int32).Value = this.GetPanelIdentifier();
				// ExecuteScalar gives null when no row matches, which is returned as null; a
				// database NULL comes back as DBNull, whose ToString is an empty string.
				object objectFirmware = command.ExecuteScalar();
				return objectFirmware?.ToString();
			}
		}
	}

	/// <summary>
	/// On OK, the dialog's name, host address, host port and firmware are raised as command 11
	/// through OnExecuteCommand in that order. Failures, including dialog errors, are only traced
	/// when LogOn is set and are not shown to the user.
	/// </summary>
	void ICommandSink.AskPanelIdChange()
	{
		try
		{
			using (ConfigurationDialog form = new ConfigurationDialog(GetContext()))
			{
				if (form.ShowDialog() == DialogResult.OK)
				{
					RequestOperation(11,
						new object[] { form.GetPanelName(),
						form.GetAddressHostPanel(),
						form.GetPortHostPanel(),
						form.GetPanelFirmware() });
				}
			}
		}
		catch (Exception exception)
		{
			var log = m_context.Resolve<IUdFailureLog>();
			if (log.LogOn)
			{
				log.Write(string.Format(ResourceStrings.GetString(-549365857), exception));
			}
		}
	}

	/// <summary>
	/// Expects menuPathAndName[0] to be an object array holding a path string, two ints and a name
	/// string in that order; a wrong shape throws a cast or index exception that is only traced.
	/// The locals are captured by the local functions below, so the background work reads the
	/// values parsed here.
	/// </summary>
	void ICommandSink.ChangePanelIdAndPathKey(object[] menuPathAndName)
	{
		string driverPath = null;
		int deviceIdentifier = 0;
		int devicePort = 0;
		string panelName = null;
		DeviceConfiguration destinationData = null;
		try
		{
			object[] menuParameters = (object[])menuPathAndName[0];
			driverPath = (string)menuParameters[0];
			deviceIdentifier = (int)menuParameters[1];
			devicePort = (int)menuParameters[2];
			panelName = (string)menuParameters[3];
			destinationData = new DeviceConfiguration(GetContext().Resolve<IUdEnvironmentInfo>(), GetContext().Resolve<IUdSysConfig>(), GetContext().Resolve<IUdConnection>().Parameters);
			PrepareForOperation();
			// Proceeds only if PrepareForOperation leaves the device Connected; in any other state
			// the request ends here without any message.
			if (m_panelConnectionState == UdDeviceState.Connected)
			{
				(this as IUdProgressIndicator).Start(LocalizedResources.GetTextResource30(), 0);
				SetConnectionState(UdDeviceState.Busy);
				// The new account code goes into destinationData before the work is queued, so the
				// later parameter commit stores the changed value.
				destinationData.SetAccountCode(driverPath);
				ThreadPool.QueueUserWorkItem(ChangePanelIdInBackground);
			}
		}
		catch (Exception exception)
		{
			var log = m_context.Resolve<IUdFailureLog>();
			if (log.LogOn)
			{
				log.Write(string.Format(ResourceStrings.GetString(-549366205), exception));
			}
		}

		// async void is needed to match the thread pool callback signature; DoWork catches and
		// logs its own exceptions, so none escape this method.
		async void ChangePanelIdInBackground(object sender)
		{
			await DoWork(SetPanelCode, ResourceStrings.GetString(-549366303), ActivityType.NetworkActivity);
		}

		async Task SetPanelCode(IDbConnection connection, IUdProgressIndicator progress)
		{
			// Progress is split in two sub-ranges, 0 to 50 for the identifier change and 50 to 100
			// for the encryption path key, so the host sees one continuous bar over both steps.
			var progressSubscript = new ProgressRangeIndicator(progress, 0, 50);
			var progressSubscript2 = new ProgressRangeIndicator(progress, 50, 100);
			await m_panelConnection.ChangePanelId(progressSubscript, driverPath,
				() =>
				{
					// Inside the identifier change callback, the first sub-range reports 90 and
					// the changed connection parameters are committed as one transaction before
					// the key change starts.
					progressSubscript.Progress(90, LocalizedResources.GetTextResource48());
					using (var parameters = this.GetContext().Resolve<IUdContextUpdate>().
						ChangeConnectionParameters(destinationData))
					{
						((IUdTransaction)parameters).Commit();
					}
				});
			await m_panelConnection.ChangeEncryptionPathKey(progressSubscript2,
				deviceIdentifier, devicePort, panelName);
		}
	}

	/// <summary>
	/// Starts command and control over the open panel connection.
	/// </summary>
	void IUdCommandAndControl.StartCommandAndControl()
	{
		// The two checks run in sequence, so a call from Connected switches to Control and
		// continues, and a call while already in Control continues too. Any other state does
		// nothing.
		if (m_panelConnectionState == UdDeviceState.Connected)
		{
			SetConnectionState(UdDeviceState.Control);
		}
		if (m_panelConnectionState == UdDeviceState.Control)
		{
			try
			{
				// The controller is built only when none exists. StopCommandAndControl clears it,
				// so each new session gets a fresh controller with its own database connection.
				if (m_commandControlController == null)
					m_commandControlController = new CommandControlController(m_context.Resolve<IUdFailureLog>(),
						m_panelConnection, GetPanelIdentifier(), GetContext().Resolve<IUdDbConnectionFactory>().CreateConnection());
				// Delegates are immutable, so the controller receives the handler lists current at
				// this moment; subscribers added later reach it only on the next start.
				m_commandControlController.UpdateFlagsCallback = OnDeviceFlagsChanged;
				m_commandControlController.UpdateTimeCallback = OnDeviceTimeChanged;
				// The refresh interval comes from the application settings and falls back to 1000
				// when the setting is absent.
				m_commandControlController.StatusRefreshDueTime = AppSettingsReader.GetSettingOrDefault(ResourceStrings.GetString(-549366222), 1000);
				m_commandControlController.DeviceLogCallback = new EventHandler<EventUdDeviceLog>(this.CommandControlLogCallback);
				m_commandControlController.DeviceControlProgressChangedCallback = OnDeviceControlProgressChanged;
				m_commandControlController.DeviceReportCallback = OnArchiveFile;
				m_commandControlController.DeviceControlViewActionCallback = OnDeviceControlViewChanged;
				((IActiveSystemControl)m_panelConnection).StartCommandAndControl(m_commandControlController);
				((ICommandController)m_commandControlController).Start();
			}
			catch (Exception exception)
			{
				(this as IUdCommandAndControl).StopCommandAndControl();
				SetConnectionState(UdDeviceState.Connected);
				var log = m_context.Resolve<IUdFailureLog>();
				if (log.LogOn)
				{
					log.Write(string.Format(ResourceStrings.GetString(-549366062), exception));
				}
				GetFailureLog().Log(UdLogSeverity.Error, 11743488, exception.Message);
			}
		}
	}

	void IUdCommandAndControl.StopCommandAndControl()
	{
		// Does nothing outside Control. The connection side stops before the controller, and the
		// state returns to Connected before the controller reference is cleared.
		if (m_panelConnectionState == UdDeviceState.Control)
		{
			GetFailureLog().Log(UdLogSeverity.Info, 0, LocalizedResources.GetTextResource57());
			((IActiveSystemControl)m_panelConnection).StopCommandAndControl();
			// A start that failed building the controller stops here with none.
			if (m_commandControlController != null)
			{
				((ICommandController)m_commandControlController).Stop();
			}
			SetConnectionState(UdDeviceState.Connected);
			m_commandControlController = null;
		}
	}

	/// <summary>
	/// Writes the controller's log entries to the device's context log with their own severity and
	/// code.
	/// </summary>
	void IUdCommandAndControl.LogCommandAndControl(UdLogSeverity severity, int code, string message)
	{
		GetFailureLog().Log(severity, code, message);
	}

	private void CommandControlLogCallback(object sender, EventUdDeviceLog parameters)
	{
		(this as IUdCommandAndControl).LogCommandAndControl(parameters.Severity, parameters.Code, parameters.Message);
	}

	/// <summary>
	/// Requests are forwarded only while a controller exists; outside a command-and-control session
	/// they are silently ignored.
	/// </summary>
	void IUdCommandAndControl.RequestDeviceFlags(int selectionFlags)
	{
		if (m_commandControlController != null)
		{
			m_commandControlController.RequestDeviceFlags(selectionFlags);
		}
	}

	void IUdCommandAndControl.PerformOperation(int commandIdentifier, int selectionFlags, int[] selectionFlagFlow, int criticalFlags, object[] commandParameters)
	{
		if (m_commandControlController != null)
		{
			m_commandControlController.PerformOperation(commandIdentifier, selectionFlags, selectionFlagFlow, criticalFlags, commandParameters);
		}
	}

	public void RunArmAll(object[] args)
	{
		// PerformArmAll and the remaining steps run even if StartCommandAndControl did not reach
		// Control, for example while the device is Busy.
		GetFailureLog().Log(UdLogSeverity.Info, 0, LocalizedResources.GetTextResource44());
		(this as IUdCommandAndControl).StartCommandAndControl();
		(this as IUdCommandAndControl).PerformArmAll();
		// Reports progress 100 for the panel identifier (the event's device identifier, then its
		// progress), then leaves Control once the arm request is issued.
		DeviceControlProgressChanged(GetPanelIdentifier(), 100);
		(this as IUdCommandAndControl).StopCommandAndControl();
	}

	public void RunDisarmAll(object[] args)
	{
		// Follows the same start, perform, report and stop sequence as RunArmAll, with the disarm
		// request in place of the arm request.
		GetFailureLog().Log(UdLogSeverity.Info, 0, LocalizedResources.GetTextResource45());
		(this as IUdCommandAndControl).StartCommandAndControl();
		(this as IUdCommandAndControl).PerformDisarmAll();
		DeviceControlProgressChanged(GetPanelIdentifier(), 100);
		(this as IUdCommandAndControl).StopCommandAndControl();
	}

	void IUdProgressIndicator.Progress(int progress, string message)
	{
		if (message != null)
		{
			// Carriage returns and line feeds become spaces so the message stays on one line; for
			// example "a\r\nb" becomes "a  b".
			message = message.Replace('\r', ' ').Replace('\n', ' ');
		}
		(this as IUdProgressData).Message = message;
		(this as IUdProgressData).Progress = progress;
		(this as IUdProgressData).ErrorState = UdProgressError.None;
		NotifyProgress();
		// The cancel check comes after the notification, so subscribers see the canceled report
		// before the exception unwinds the script into DoWork's catch.
		if ((this as IUdProgressData).Canceled)
		{
			throw new OperationCanceledException();
		}
	}

	void IUdProgressIndicator.Warn(string initialMessage, Exception exception)
	{
		// SetErrorMessage builds the text from a fixed localized prefix and the exception, and
		// sets Warning only if an operation has started; the Warning set below keeps that state
		// even when it has not.
		SetErrorMessage(LocalizedResources.GetTextResource50(), exception);
		(this as IUdProgressData).ErrorState = UdProgressError.Warning;
		NotifyProgress();
	}

	/// <summary>
	/// Finished state always passes the NotifyProgress change filter, so the final report is sent
	/// even if the message and value repeat.
	/// </summary>
	void IUdProgressIndicator.Finish()
	{
		(this as IUdProgressData).State = ProgressState.Finished;
		(this as IUdProgressData).Progress = 100;
		(this as IUdProgressData).Message = null;
		NotifyProgress();
	}

	/// <summary>
	/// Start does not notify; subscribers first hear about the operation on the next Progress,
	/// Warn, Finish or Cancel.
	/// </summary>
	void IUdProgressIndicator.Start(string message, int completeCommandIdentifier)
	{
		ResetProgress();
		(this as IUdProgressData).Name = message;
		(this as IUdProgressData).CompleteCommandIdentifier = completeCommandIdentifier;
		(this as IUdProgressData).State = ProgressState.Active;
	}

	void IUdProgressIndicator.Cancel()
	{
		(this as IUdProgressData).State = ProgressState.Canceled;
		NotifyProgress();
	}

	internal void SetErrorMessage(string initialMessage, Exception exception)
	{
		// Nothing is recorded when no operation has started; the state is None after ResetProgress
		// or before any Start.
		if ((this as IUdProgressData).State == ProgressState.None)
		{
			return;
		}
		StringBuilder message = new StringBuilder();
		message.AppendFormat(ResourceStrings.GetString(-549370801), initialMessage, exception.Message);
		// Each entry of the exception's Data dictionary is appended on its own line after the main
		// message.
		foreach (DictionaryEntry entry in exception.Data)
		{
			message.AppendLine().AppendFormat(ResourceStrings.GetString(-549366091), entry.Key, entry.Value);
		}
		(this as IUdProgressData).Message = message.ToString();
		(this as IUdProgressData).Exceptions = true;
		(this as IUdProgressData).ErrorState = UdProgressError.Warning;
	}

	/// <summary>
	/// A temporary control and presenter are built only to run the verification and are disposed on
	/// return; a null result means the configuration is valid, otherwise the details are logged as
	/// an error.
	/// </summary>
	private bool ValidateConfiguration(string passwordToVerify)
	{
		using (ConfigurationControl configurationControl = new ConfigurationControl(GetContext().Resolve<IUdDeviceExists>(),
			GetContext().Resolve<IUdEnvironmentInfo>().IsMultiuser))
		{
			using (ConfigPresenter configurationPresenter = new ConfigPresenter(GetContext(), configurationControl, m_readOnly))
			{
				string messageDetails = configurationPresenter.VerifyConfiguration(passwordToVerify);
				if (messageDetails == null)
				{
					return true;
				}
				GetFailureLog().Log(UdLogSeverity.Error, 45491200, messageDetails);
				return false;
			}
		}
	}

	public void DownloadConfiguration()
	{
		// Download checks the host connection mode, whereas UploadLog and UploadConfiguration check the device's
		// own state for None.
		if (GetContext().Resolve<IUdConnection>().Mode == UdConnectionMode.Disconnected)
		{
			m_panelConnection = null;
			return;
		}
		PrepareForOperation();
		if (m_panelConnectionState == UdDeviceState.Connected)
		{
			// Validation runs before progress starts, so a failing configuration leaves the device
			// Connected and reports nothing through progress.
			if (!ValidateConfiguration(null))
			{
				return;
			}
			(this as IUdProgressIndicator).Start(LocalizedResources.GetTextResource24(), 0);
			SetConnectionState(UdDeviceState.Busy);
			ThreadPool.QueueUserWorkItem(downloadFullForeground);
		}
	}

	public void SelectFirmwareFile()
	{
		try
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				byte[] fileData = null;
				// Loading inside FileOk lets a failed load set e.Cancel, which keeps the dialog
				// open with an error box so another file can be chosen; fileData then holds only
				// the accepted file's bytes.
				CancelEventHandler onFileOk = (sender, e) =>
				{
					try
					{
						fileData = GetContext().Resolve<IUdCdcCipher>().LoadFile(dialog.FileName);
						e.Cancel = false;
					}
					catch (Exception exception)
					{
						var log = m_context.Resolve<IUdFailureLog>();
						if (log.LogOn)
						{
							log.Write(string.Format(ResourceStrings.GetString(-549366341), exception));
						}
						e.Cancel = true;
						MessageBox.Show(exception.Message, LocalizedResources.GetTextResource43(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				};
				dialog.Multiselect = false;
				dialog.Filter = ResourceStrings.GetString(-549366107);
				dialog.FileOk += onFileOk;
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					// The wait cursor covers the blob save, and the finally block resets it on
					// every path.
					Cursor.Current = Cursors.WaitCursor;
					using (var connection = GetContext().Resolve<IUdDbConnectionFactory>().CreateConnection())
					{
						string fileName = dialog.FileName;
						// The file contents are staged in blob storage and only the blob id is
						// handed on through command 9, which UpgradeFirmware later reads and deletes.
						int blobIdentifier = BlobStorage.SaveBlob(connection, string.Concat(ResourceStrings.GetString(-549365438), fileName), fileData);
						// The third element is null; UpgradeFirmware reads it only to require that
						// the array has three elements.
						RequestOperation(9, new object[] { blobIdentifier, (int)ConnectionTarget.Firmware, null });
					}
				}
			}
		}
		catch (Exception exception)
		{
			var log = m_context.Resolve<IUdFailureLog>();
			if (log.LogOn)
			{
				log.Write(string.Format(ResourceStrings.GetString(-549365388), exception));
			}
		}
		finally
		{
			Cursor.Current = Cursors.Default;
		}
	}

	public void UpgradeFirmware(object[] parameters)
	{
		int blobIdentifier;
		ConnectionTarget target;
		try
		{
			// Any malformed request falls into the catch and just shows a new configuration view.
			// That covers a non-array, a short array, a cast failure or a target other than
			// Firmware.
			object[] values = parameters[0] as object[];
			blobIdentifier = (int)values[0];
			target = (ConnectionTarget)(int)values[1];
			_ = values[2];
			if (target != ConnectionTarget.Firmware)
			{
				throw new Exception(ResourceStrings.GetString(-549365447));
			}
		}
		catch (Exception)
		{
			ShowNewConfigurationView();
			return;
		}
		// currentTarget is Firmware whenever the connection has Info and None otherwise. For
		// example, with Info null a valid request deletes its blob and shows the configuration
		// view.
		DeviceDiscoveryData info = m_panelConnection?.Info;
		ConnectionTarget currentTarget = ConnectionTarget.None;
		if (info != null)
		{
			currentTarget = ConnectionTarget.Firmware;
		}
		if (currentTarget == ConnectionTarget.None || currentTarget != target)
		{
			using (var connection = GetContext().Resolve<IUdDbConnectionFactory>().CreateConnection())
			{
				BlobStorage.DeleteBlob(connection, blobIdentifier);
			}
			ShowNewConfigurationView();
			return;
		}
		(this as IUdCommandAndControl).StopCommandAndControl();
		Func<IDbConnection, IUdProgressIndicator, Task> script = null;
		if (target == ConnectionTarget.Firmware)
		{
			script = new Func<IDbConnection, IUdProgressIndicator, Task>(UpdateFirmware);
		}
		if (script != null)
		{
			(this as IUdProgressIndicator).Start(LocalizedResources.GetTextResource42(), 0);
			SetConnectionState(UdDeviceState.Busy);
			ThreadPool.QueueUserWorkItem(UpdateFirmwareInBackground);
		}

		async void UpdateFirmwareInBackground(object sender)
		{
			await DoWork(script, LocalizedResources.GetTextResource38(), ActivityType.NetworkActivity);
		}

		async Task UpdateFirmware(IDbConnection connection, IUdProgressIndicator progress)
		{
			// The first report is 1, so the bar moves before the blob is loaded.
			progress.Progress(1, ResourceStrings.GetString(-549366762));
			try
			{
				try
				{
					byte[] firmwareBytes = BlobStorage.LoadBlob(connection, blobIdentifier);
					string firmwarePCB = GetContext().Resolve<IUdCdcCipher>().GetPCB(firmwareBytes);
					await m_panelConnection.UpgradeFW(progress, firmwareBytes, firmwarePCB);
					GetFailureLog().Log(UdLogSeverity.Info, 35200261, LocalizedResources.GetTextResource37());
				}
				catch (Exception exception)
				{
					(this as IUdProgressIndicator).Warn(LocalizedResources.GetTextResource49(), exception);
					GetFailureLog().Log(UdLogSeverity.Error, 2694404, exception.Message);
				}
			}
			finally
			{
				// The staged blob is deleted on a separate connection, whether or not the upgrade
				// succeeded.
				using (var blobConnection = GetContext().Resolve<IUdDbConnectionFactory>().CreateConnection())
				{
					BlobStorage.DeleteBlob(blobConnection, blobIdentifier);
				}
			}
		}
	}

	public void ShowLog()
	{
		PrepareForOperation();
		// The log control is built once and reused; each call shows it again for this panel with
		// Dock set to fill.
		if (m_logControl == null)
		{
			m_logControl = new LogControl(GetContext().Resolve<IUdFailureLog>(), GetContext().Resolve<IUdDbConnectionFactory>());
		}
		m_logControl.Show(GetPanelIdentifier(), null).Dock = DockStyle.Fill;
		ShowControl(m_logControl);
	}

	public void UploadLog()
	{
		if (m_panelConnectionState == UdDeviceState.None)
		{
			m_panelConnection = null;
			return;
		}
		PrepareForOperation();
		if (m_panelConnectionState == UdDeviceState.Connected)
		{
			(this as IUdProgressIndicator).Start(LocalizedResources.GetTextResource63(), 1);
			SetConnectionState(UdDeviceState.Busy);
			ThreadPool.QueueUserWorkItem(uploadLogForeground);
		}
	}

	public void UploadConfiguration()
	{
		if (m_panelConnectionState == UdDeviceState.None)
		{
			m_panelConnection = null;
			return;
		}
		PrepareForOperation();
		if (m_panelConnectionState == UdDeviceState.Connected)
		{
			(this as IUdProgressIndicator).Start(LocalizedResources.GetTextResource66(), 0);
			SetConnectionState(UdDeviceState.Busy);
			ThreadPool.QueueUserWorkItem(uploadFullForeground);
		}
	}

	event EventHandler<EventUdConfigurationChanged> IUdDeviceEvents.OnConfigurationChanged
	{
		add
		{
			// The explicit accessors combine handlers onto the private delegates. A copy already
			// handed to the controller or to a view keeps the list it had at that time.
			OnConfigurationChanged += value;
		}
		remove
		{
			OnConfigurationChanged -= value;
		}
	}

	event EventHandler<EventUdConnectionStateChangedParameters> IUdDeviceEvents.OnConnectionStateChanged
	{
		add
		{
			OnConnectionStateChanged += value;
		}
		remove
		{
			OnConnectionStateChanged -= value;
		}
	}

	event EventHandler<EventUdConfigurationParametersChangedParameters> IUdDeviceEvents.OnConnectionStringChanged
	{
		add
		{
			OnConnectionStringChanged += value;
		}
		remove
		{
			OnConnectionStringChanged -= value;
		}
	}

	event EventHandler<EventUdProgressParameters> IUdDeviceEvents.OnProgress
	{
		add
		{
			OnProgress += value;
		}
		remove
		{
			OnProgress -= value;
		}
	}

	/// <summary>
	/// OnFile is backed by OnArchiveFile, which ReportTheDevice raises and which the controller
	/// uses as its report callback.
	/// </summary>
	event EventHandler<EventUdFileParameters> IUdDeviceEvents.OnFile
	{
		add
		{
			OnArchiveFile += value;
		}
		remove
		{
			OnArchiveFile -= value;
		}
	}

	event EventHandler<EventUdDeviceFlagsChangedParameters> IUdDeviceEvents.OnDeviceFlagsChanged
	{
		add
		{
			OnDeviceFlagsChanged += value;
		}
		remove
		{
			OnDeviceFlagsChanged -= value;
		}
	}

	event EventHandler<EventUdDeviceTimeChangedParameters> IUdDeviceEvents.OnDeviceTimeChanged
	{
		add
		{
			OnDeviceTimeChanged += value;
		}
		remove
		{
			OnDeviceTimeChanged -= value;
		}
	}

	/// <summary>
	/// The reset-code delegate is only stored and returned here.
	/// </summary>
	RequestDeviceResetCodeDelegate IUdDeviceEvents.RequestResetCode
	{
		get
		{
			return m_requestResetCode;
		}

		set
		{
			m_requestResetCode = value;
		}
	}

	event EventHandler<EventUdDeviceAlarmsChangedParameters> IUdDeviceEvents.OnDeviceAlarmsChanged
	{
		add
		{
			OnDeviceAlarmsChanged += value;
		}

		remove
		{
			OnDeviceAlarmsChanged -= value;
		}
	}

	event EventHandler<EventUdDeviceLiveLogChangedParameters> IUdDeviceEvents.OnDeviceLiveLogChanged
	{
		add
		{
			OnDeviceLiveLogChanged += value;
		}
		remove
		{
			OnDeviceLiveLogChanged -= value;
		}
	}

	event EventHandler<EventUdDeviceFlagsChangedParameters> IUdDeviceEvents.OnSelectedDeviceFlagsChanged
	{
		add
		{
			OnSelectedDeviceFlagsChanged += value;
		}
		remove
		{
			OnSelectedDeviceFlagsChanged -= value;
		}
	}

	event EventHandler<EventUdDevicePerformOperationParameters> IUdDeviceEvents.OnDevicePerformOperation
	{
		add
		{
			OnDevicePerformOperation += value;
		}
		remove
		{
			OnDevicePerformOperation -= value;
		}
	}

	event EventHandler<EventUdReconnectCommandParameters> IUdDeviceEvents.OnDeviceReconnectControl
	{
		add
		{
			OnDeviceReconnectControl += value;
		}
		remove
		{
			OnDeviceReconnectControl -= value;
		}
	}

	event EventHandler<EventUdDeviceControlProgressChangedParameters> IUdDeviceEvents.OnDeviceControlProgressChanged
	{
		add
		{
			OnDeviceControlProgressChanged += value;
		}
		remove
		{
			OnDeviceControlProgressChanged -= value;
		}
	}

	event EventHandler<EventUdDeviceControlViewChangedParameters> IUdDeviceEvents.OnDeviceControlViewChanged
	{
		add
		{
			OnDeviceControlViewChanged += value;
		}
		remove
		{
			OnDeviceControlViewChanged -= value;
		}
	}

	event EventHandler<EventUdDeviceReportParameters> IUdDeviceEvents.OnDevicePerformReport
	{
		add
		{
			OnDevicePerformReport += value;
		}
		remove
		{
			OnDevicePerformReport -= value;
		}
	}

	event EventHandler<EventUdExecuteCommand> IUdDeviceEvents.OnExecuteCommand
	{
		add { OnExecuteCommand += value; }
		remove { OnExecuteCommand -= value; }
	}

	/// <summary>
	/// Method <c>NotifyDeviceState</c> queues a thread pool work item that notifies all the event delegate handlers
	/// that are registered with <c>OnConnectionStateChanged</c>.
	/// </summary>
	public void NotifyDeviceState()
	{
		// The arguments are built before queueing, so the event carries the state at the time of
		// the call. Thread pool items may run in any order, so rapid changes can reach subscribers
		// out of sequence.
		EventUdConnectionStateChangedParameters args = new EventUdConnectionStateChangedParameters(GetPanelIdentifier(), m_panelConnectionState);
		ThreadPool.QueueUserWorkItem((o) => { OnConnectionStateChanged?.Invoke(null, args); });
	}

	/// <summary>
	/// Method <c>ReportTheDevice</c> queues a thread pool work item that notifies all the registered
	/// file event handlers.
	/// </summary>
	/// <param name="report">Content of the report.</param>
	/// <param name="contentType">Content type identifier of the report.</param>
	/// <param name="documentType">Document type of the report.</param>
	private void ReportTheDevice(byte[] report, ContentType contentType, DocumentType documentType)
	{
		EventUdFileParameters args = new EventUdFileParameters(0, GetPanelIdentifier(), report, contentType, documentType);
		ThreadPool.QueueUserWorkItem((o) =>
		{
			OnArchiveFile?.Invoke(null, args);
		});
	}

	/// <summary>
	/// Method <c>NotifyProgress</c> notifies all the registered progress event handlers, that there has been a progress.
	/// </summary>
	private void NotifyProgress()
	{
		// Copying the delegate to a local keeps a concurrent unsubscribe from leaving it null
		// between the check and the call. Unlike state changes, progress is raised synchronously
		// on the caller's thread.
		var progressDelegate = OnProgress;
		if (progressDelegate != null)
		{
			// A report goes out only when the message or value changed, or the state is Finished.
			// For example, two calls of Progress(40, "x") raise one event.
			if (m_lastProgressMessage != (this as IUdProgressData).Message ||
				(this as IUdProgressData).Progress != m_lastProgressValue ||
				(this as IUdProgressData).State == ProgressState.Finished)
			{
				EventUdProgressParameters args = new EventUdProgressParameters((this as IUdProgressData).Active, (this as IUdProgressData).Name,
					(this as IUdProgressData).Message, (this as IUdProgressData).Progress, (this as IUdProgressData).DeviceIdentifier, (this as IUdProgressData).ErrorState, (this as IUdProgressData).CompleteCommandIdentifier, (this as IUdProgressData).Canceled);
				progressDelegate(null, args);
				// The last values update only when an event is raised; with no subscriber, nothing
				// is recorded.
				m_lastProgressMessage = (this as IUdProgressData).Message;
				m_lastProgressValue = (this as IUdProgressData).Progress;
			}
		}
	}

	/// <summary>
	/// Notifies all registered event handlers for the device control progress changed with no message or severity.
	/// </summary>
	/// <param name="value">Progress for the devices control progress of the device.</param>
	/// <param name="criticalSection">Critical section value of the view.</param>
	private void DeviceControlProgressChanged(int value, int criticalSection)
	{
		// RunArmAll and RunDisarmAll reach this overload with the panel identifier as the first
		// argument and 100 as the second.
		DeviceControlProgressChanged(value, criticalSection, string.Empty, UdLogSeverity.None);
	}

	/// <summary>
	/// Notifies all registered event delegates for the device control progress changed with the message and the 
	/// severity code for the progress.
	/// </summary>
	/// <param name="value">Progress for the devices control progress of the device.</param>
	/// <param name="criticalSection">Critical section value of the view.</param>
	/// <param name="message">New log message for the device control progress bar.</param>
	/// <param name="severity">Severity of the control event.</param>
	private void DeviceControlProgressChanged(int value, int criticalSection, string message, UdLogSeverity severity)
	{
		EventHandler<EventUdDeviceControlProgressChangedParameters> eventHandler = OnDeviceControlProgressChanged;
		eventHandler?.Invoke(null, new EventUdDeviceControlProgressChangedParameters(value,
			criticalSection, message, severity));
	}

	/// <summary>
	/// Method <c>RequestOperation</c> will notify all the registered event handlers for the requested command.
	/// </summary>
	/// <param name="commandIdentifier">Requested command.</param>
	/// <param name="commandParameters">Array of objects giving some arbitrary context to the command.</param>
	private void RequestOperation(int commandIdentifier, object[] commandParameters)
	{
		// Raised synchronously; SelectFirmwareFile and AskPanelIdChange use it to queue commands 9
		// and 11 through the host.
		OnExecuteCommand?.Invoke(null, new EventUdExecuteCommand(GetPanelIdentifier(), commandIdentifier, commandParameters));
	}

	/// <summary>
	/// Method <c>PerformReport</c> notifies all registered event handlers with a request to perform the report
	/// action.
	/// </summary>
	/// <param name="documentType">Report document type requested.</param>
	/// <param name="reportParameters">Array of objects for context with requested operation.</param>
	private void PerformReport(DocumentType documentType, object[] reportParameters)
	{
		OnDevicePerformReport?.Invoke(null, new EventUdDeviceReportParameters(GetPanelIdentifier(), documentType, ContentType.PanelRecord, reportParameters));
	}

	/// <summary>
	/// Method <c>UpdateDeviceFlags</c> will update all registered event delegates with the devices current flags.
	/// </summary>
	/// <param name="sender">Object sender for the event.</param>
	/// <param name="parameters">Event parameters for the flags event.</param>
	public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters parameters)
	{
		OnDeviceFlagsChanged?.Invoke(null, parameters);
	}

	/// <summary>
	/// Method <c>UpdateDeviceTime</c> will update all registered event delegates with the devices current
	/// time information.
	/// </summary>
	/// <param name="sender">Object sender for the event.</param>
	/// <param name="parameters">Event parameters for the time event.</param>
	public void UpdateDeviceTime(object sender, EventUdDeviceTimeChangedParameters parameters)
	{
		OnDeviceTimeChanged?.Invoke(null, parameters);
	}

	/// <summary>
	/// Method <c>UpdateDeviceAlarms</c> will update all registered event delegates with any alarm changes
	/// or updates.
	/// </summary>
	/// <param name="sender">Object sender for the event.</param>
	/// <param name="parameters">Event parameters for the alarms event.</param>
	public void UpdateDeviceAlarms(object sender, EventUdDeviceAlarmsChangedParameters parameters)
	{
		OnDeviceAlarmsChanged?.Invoke(null, parameters);
	}

	/// <summary>
	/// Method <c>UpdateDeviceLiveLog</c> will update all registered event delegates with any live log updates.
	/// </summary>
	/// <param name="sender">Object sender for the event.</param>
	/// <param name="parameters">Event parameters for the live log event.</param>
	public void UpdateDeviceLiveLog(object sender, EventUdDeviceLiveLogChangedParameters parameters)
	{
		OnDeviceLiveLogChanged?.Invoke(null, parameters);
	}

	/// <summary>
	/// Method <c>UpdateDeviceViewState</c> will update all registered event handlers about a change or 
	/// update to the devices command control view.
	/// </summary>
	/// <param name="sender">Object sender for the event.</param>
	/// <param name="parameters">Event parameters for the command control view changed parameters.</param>
	public void UpdateDeviceViewState(object sender, EventUdDeviceControlViewChangedParameters parameters)
	{
		OnDeviceControlViewChanged?.Invoke(null, parameters);
	}

	#region IUdProgressData members
	#region read only members
	/// <summary>
	/// Active and Canceled are derived from State alone, so setting State is the only way to change
	/// them.
	/// </summary>
	bool IUdProgressData.Active => (this as IUdProgressData).State == ProgressState.Active;

	bool IUdProgressData.Canceled => (this as IUdProgressData).State == ProgressState.Canceled;

	int IUdProgressData.DeviceIdentifier => GetPanelIdentifier();
	#endregion

	#region write allowed members
	int IUdProgressData.CompleteCommandIdentifier
	{
		get { return m_completeCommandIdentifier; }
		set { m_completeCommandIdentifier = value; }
	}

	UdProgressError IUdProgressData.ErrorState
	{
		get { return m_errorState; }
		set { m_errorState = value; }
	}

	bool IUdProgressData.Exceptions
	{
		get { return m_exceptions; }
		set { m_exceptions = value; }
	}

	string IUdProgressData.Message
	{
		get { return m_message; }
		set { m_message = value; }
	}

	string IUdProgressData.Name
	{
		get { return m_name; }
		set { m_name = value; }
	}

	int IUdProgressData.Progress
	{
		get { return m_progress; }
		set { m_progress = value; }
	}

	ProgressState IUdProgressData.State
	{
		get { return m_state; }
		set { m_state = value; }
	}
	#endregion
	#endregion

	/// <summary>
	/// Method <c>ResetProgress</c> resets all progress data to its initial values.
	/// </summary>
	private void ResetProgress()
	{
		(this as IUdProgressData).State = ProgressState.None;
		(this as IUdProgressData).Exceptions = false;
		(this as IUdProgressData).CompleteCommandIdentifier = 0;
		(this as IUdProgressData).ErrorState = UdProgressError.None;
		(this as IUdProgressData).Name = string.Empty;
		(this as IUdProgressData).Message = string.Empty;
		(this as IUdProgressData).Progress = 0;
	}

	/// <summary>
	/// Shows a newly created configuration control view.
	/// </summary>
	public void ShowNewConfigurationView()
	{
		// Leaves command-and-control, then discards the old control and presenter before building
		// new ones. OnConfigChanged receives the handler list current at this call.
		PrepareForOperation();
		m_configurationControl?.Dispose();
		m_presenter?.Dispose();
		m_configurationControl = new ConfigurationControl(GetContext().Resolve<IUdDeviceExists>(),
			GetContext().Resolve<IUdEnvironmentInfo>().IsMultiuser, m_readOnly, SYTELOR.Utilities.Extensions.HelpFilePath, 0, m_configNameValueMap, m_configDisplayTextValueMap)
		{ OnConfigChanged = OnConfigurationChanged };
		m_presenter = new ConfigPresenter(GetContext(), m_configurationControl, m_readOnly);
		((IPluginControl)m_configurationControl).Show(GetPanelIdentifier(), null);
		m_configurationControl.Dock = DockStyle.Fill;
		ShowControl(m_configurationControl);
	}

	void ICommandSink.ShowConfigurationView()
	{
		// Only Disconnected or Connected show the configuration; Busy, Control and None leave the
		// current view in place.
		UdDeviceState panelConnectionState = m_panelConnectionState;
		if (panelConnectionState != UdDeviceState.Disconnected && panelConnectionState != UdDeviceState.Connected)
		{
			return;
		}
		// Reuses the existing configuration control and builds one only when none exists, unlike
		// ShowNewConfigurationView, which always rebuilds.
		if (m_configurationControl == null)
		{
			m_presenter?.Dispose();
			m_configurationControl = new ConfigurationControl(GetContext().Resolve<IUdDeviceExists>(),
				GetContext().Resolve<IUdEnvironmentInfo>().IsMultiuser, m_readOnly, SYTELOR.Utilities.Extensions.HelpFilePath, 0, m_configNameValueMap, m_configDisplayTextValueMap)
			{ OnConfigChanged = OnConfigurationChanged };
			m_presenter = new ConfigPresenter(GetContext(), m_configurationControl, m_readOnly);
			((IPluginControl)m_configurationControl).Show(GetPanelIdentifier(), null);
			m_configurationControl.Dock = DockStyle.Fill;
		}
		ShowControl(m_configurationControl);
	}

	void ICommandSink.SelectConfigurationDevice(object[] parameters)
	{
		// Ignored when no presenter has been built yet.
		m_presenter?.SelectDevice(parameters);
	}

	/// <summary>
	/// Every operation starts here, so the state checks that follow see Connected rather than
	/// Control.
	/// </summary>
	private void PrepareForOperation()
	{
		(this as IUdCommandAndControl).StopCommandAndControl();
	}

	public void ShowCommandAndControl()
	{
		// A new view is built on every call, and the previous one is disposed first.
		CreateCommandControlView(GetContext());
		IPluginControl control = m_commandControlView;
		m_commandControlView.Dock = DockStyle.Fill;
		ShowControl(control.Show(GetPanelIdentifier(), null));
	}

	private void CreateCommandControlView(IUdContext context)
	{
		if (m_commandControlView != null)
		{
			m_commandControlView.Dispose();
		}
		m_commandControlView = new CDCCommandControlView(context);
		// Assignment replaces, rather than adds to, the flag and time delegates, so handlers added
		// earlier through the event accessors no longer receive those events.
		OnDeviceFlagsChanged = new EventHandler<EventUdDeviceFlagsChangedParameters>(m_commandControlView.UpdateDeviceFlags);
		OnDeviceTimeChanged = new EventHandler<EventUdDeviceTimeChangedParameters>(m_commandControlView.UpdateTime);
		// The perform-operation handler is bound to the OnDevicePerformOperation instance present
		// at this call.
		m_commandControlView.PerformOperationHandler = new AsyncControlFormAction(GetPanelIdentifier(), 1001, 0, new EventHandler<EventUdDevicePerformOperationParameters>(OnDevicePerformOperation.Invoke));
	}

	/// <summary>
	/// Prepares and commits a restore point for the panel.
	/// </summary>
	public void SaveRestorePoint(object[] parameters)
	{
		GetFailureLog().Log(UdLogSeverity.Info, 0, LocalizedResources.GetTextResource46());
		try
		{
			// The restore point is prepared and committed for this panel, then progress is
			// finished; any failure is traced and logged as an error instead.
			IUdTransaction transaction = GetContext().Resolve<IUdAutomaticRestorePoint>().Prepare(GetPanelIdentifier(), null);
			transaction.Commit();
			(this as IUdProgressIndicator).Finish();
		}
		catch (Exception exception)
		{
			var log = m_context.Resolve<IUdFailureLog>();
			if (log.LogOn)
			{
				log.Write(string.Format(ResourceStrings.GetString(-549365286), exception));
			}
			GetFailureLog().Log(UdLogSeverity.Error, 11994624, exception.Message);
		}
	}

	public void CompareRestorePoint(object[] parameters)
	{
		try
		{
			// The comparison report bytes are published asynchronously as a device comparison
			// report through ReportTheDevice.
			byte[] compareReport = GetContext().Resolve<IUdComparisonReportHelper>().CompareOrDeleteRestorePoint(GetContext());
			ReportTheDevice(compareReport, ContentType.PanelRecord, DocumentType.DeviceComparisonReport);
			(this as IUdProgressIndicator).Finish();
		}
		catch (Exception exception)
		{
			var log = m_context.Resolve<IUdFailureLog>();
			if (log.LogOn)
			{
				log.Write(string.Format(ResourceStrings.GetString(-549365322), exception));
			}
			GetFailureLog().Log(UdLogSeverity.Error, 11994624, exception.Message);
		}
	}

	internal async void ChangePanelAccount(Action<string> onError)
	{
		// In state None the connection is dropped and nothing else happens; otherwise
		// command-and-control stops first, and only Connected continues.
		if (m_panelConnectionState == UdDeviceState.None)
		{
			m_panelConnection = null;
			return;
		}

		PrepareForOperation();
		if (m_panelConnectionState == UdDeviceState.Connected)
		{
			(this as IUdProgressIndicator).Start(LocalizedResources.GetTextResource24(), 0);
			SetConnectionState(UdDeviceState.Busy);
			try
			{
				string panelAccountCode = GetContext().Resolve<IUdAccountCodeHelper>().GetPanelAccountCode(GetPanelIdentifier());
				// The returned task is awaited, so the state goes back to Connected and
				// progress finishes only after the identifier change has ended.
				await m_panelConnection.ChangePanelId(this, panelAccountCode, null);
			}
			catch (Exception exception)
			{
				var log = m_context.Resolve<IUdFailureLog>();
				if (log.LogOn)
				{
					log.Write(string.Format(ResourceStrings.GetString(-549365661), exception));
				}
				// Errors, including a cancel raised through this object's Progress, are passed to
				// onError; AdjustPanelCode supplies a logger.
				onError(exception.Message);
			}
			// Placed after the catch, so the state returns to Connected and progress finishes
			// whether or not the change succeeded.
			SetConnectionState(UdDeviceState.Connected);
			(this as IUdProgressIndicator).Finish();
		}
	}

	private void setPanelCodeError(string message)
	{
		GetFailureLog().Log(UdLogSeverity.Error, 23200256, message);
	}

	private Task CloseConnectionAsync()
	{
		// Reads the connection field at the moment it is called.
		return m_panelConnection.CloseConnection();
	}

	private async void downloadFullForeground(object sender)
	{
		// The method group is bound when the work item runs, using the connection the field holds
		// at that time.
		await DoWork(m_panelConnection.DownloadFull, LocalizedResources.GetTextResource38(), ActivityType.NetworkActivity);
	}

	private async void uploadLogForeground(object sender)
	{
		await DoWork(m_panelConnection.UploadLog, LocalizedResources.GetTextResource40(), ActivityType.NetworkActivity);
	}

	private async void uploadFullForeground(object sender)
	{
		await DoWork(m_panelConnection.UploadFull, LocalizedResources.GetTextResource41(), ActivityType.NetworkActivity);
	}

	private sealed partial class ConnectionInit
	{
		internal PanelDevice Owner;
		internal Action<string> OnError;
	}
}
