/*
 * Turns connection events from three background workers into device bookkeeping. The constructor
 * subscribes each worker's status-changed event to the arrival handler and its progress-changed
 * event to the removal handler, so all three are handled alike. On arrival a device GUID is
 * derived, the plugin id is looked up in the database, the account is verified, the device is
 * registered and a DeviceArrived event is dispatched; any failure disposes the connection. On
 * removal a registered device is either reported to the connection releaser or only logged.
 */
using System;
using System.Data;
using System.Windows.Forms;
using CommunicationManager.Properties;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;

internal sealed class DeviceArrivalRouter : DeviceCache
{
	internal DeviceArrivalRouter(IUdFailureLog failureLog, ILog log, IUdEnvironmentInfo environmentInfo, IUdDbConnectionFactory connectionFactory, DeviceRegistry deviceRegistry, DeviceActivationTracker activationTracker, ConnectionReleaser connectionReleaser, EventPublisher eventPublisher, IBackgroundWorker primaryWorker, IBackgroundWorker secondaryWorker, IBackgroundWorker additionalWorker)
	{
		this.failureLog = failureLog;
		this.log = log;
		this.environmentInfo = environmentInfo;
		// Stored as a delegate, the form the plugin repository lookup takes.
		this.connectionFactory = new Func<IDbConnection>(connectionFactory.CreateConnection);
		this.deviceRegistry = deviceRegistry;
		this.activationTracker = activationTracker;
		this.connectionReleaser = connectionReleaser;
		this.eventPublisher = eventPublisher;
		this.primaryWorker = primaryWorker;
		this.secondaryWorker = secondaryWorker;
		this.additionalWorker = additionalWorker;
		this.primaryWorker.AddStatusChanged(new EventHandler<ConnectionEventArgs>(this.OnPrimaryArrived));
		this.primaryWorker.AddProgressChanged(new EventHandler<ConnectionEventArgs>(this.OnPrimaryRemoved));
		this.secondaryWorker.AddStatusChanged(new EventHandler<ConnectionEventArgs>(this.OnSecondaryArrived));
		this.secondaryWorker.AddProgressChanged(new EventHandler<ConnectionEventArgs>(this.OnSecondaryRemoved));
		additionalWorker.AddStatusChanged(new EventHandler<ConnectionEventArgs>(this.OnAdditionalArrived));
		additionalWorker.AddProgressChanged(new EventHandler<ConnectionEventArgs>(this.OnAdditionalRemoved));
	}

	void DeviceCache.StartAdditionalWatcher()
	{
		this.additionalWorker.ClearStatusHandlers();
	}

	void DeviceCache.StartPrimaryWatchers()
	{
		this.primaryWorker.ClearStatusHandlers();
		this.secondaryWorker.ClearStatusHandlers();
	}

	void DeviceCache.Start()
	{
		// Application.Exit returns, so the progress handlers below are still cleared in standalone
		// mode.
		if (this.environmentInfo.IsStandalone)
		{
			Application.Exit();
		}
		this.secondaryWorker.ClearProgressHandlers();
		this.primaryWorker.ClearProgressHandlers();
	}

	private void OnConnectionArrived(object sender, ConnectionEventArgs e)
	{
		IUdDefaultParameters udDefaultParameters = e.Connection as IUdDefaultParameters;
		// The play mode code is read only from connections that expose default parameters; it
		// reaches the arrival event as a string, or null otherwise.
		object playModeCode = ((udDefaultParameters != null) ? udDefaultParameters[Resources.POST_PlayModeCode] : null);
		// Arrival and removal both compute the GUID from plugin type and system identifier, so the
		// two handlers refer to the same device.
		Guid deviceGuid = UdHash.CreateGuidFromName(e.PluginData.PluginType, e.DeviceInfo.SystemIdentifier);
		string message = string.Empty;
		if (e.DeviceInfo is IUdCustomDeviceInfo && !string.IsNullOrEmpty((e.DeviceInfo as IUdCustomDeviceInfo).CustomIdentifier))
		{
			message = Resources.Space + Resources.PanelId + Resources.Colon + (e.DeviceInfo as IUdCustomDeviceInfo).CustomIdentifier;
		}
		int pluginId = 0;
		bool registrationFailed = false;
		bool succeeded = false;
		try
		{
			message = Resources.ConnectionArrived;
			// An unknown GUID only changes the logged message; processing continues for new
			// devices.
			bool isKnown = PluginRepositoryExtensions.TryGetPluginIdByGuid(this.connectionFactory, deviceGuid, out pluginId);
			if (!isKnown)
			{
				message = Resources.NewConnectionArrived;
			}
			string panelSuffix = string.Empty;
			if (e.DeviceInfo is IUdCustomDeviceInfo && !string.IsNullOrEmpty((e.DeviceInfo as IUdCustomDeviceInfo).CustomIdentifier))
			{
				panelSuffix = string.Format("-{0}:{1}", Resources.PanelId, (e.DeviceInfo as IUdCustomDeviceInfo).CustomIdentifier);
			}
			LogExtensions.LogInfoFormat(this.log, 11929601, "{0} {1} {2} {3} {4}", new object[]
			{
				message,
				e.DeviceInfo.SystemIdentifier,
				e.DeviceInfo.DisplayIdentifier,
				e.DeviceInfo.Version,
				panelSuffix
			});
			this.deviceRegistry.SetConnectionState(pluginId, deviceGuid, false);
			string verificationMessage = string.Empty;
			UdAccVerificationStatus udAccVerificationStatus = new AccountValidatorHelper(this.failureLog, this.log, e.PluginData).VerifyInPhysicalConnection2(deviceGuid, e.DeviceInfo, out verificationMessage);
			// Activation is tracked before the compatibility check, so even an incompatible device
			// is tracked.
			this.activationTracker.Track(deviceGuid);
			// An incompatible device becomes an ArgumentException, which the general catch logs
			// and the finally answers by disposing the connection and reporting the plugin id.
			if (udAccVerificationStatus == UdAccVerificationStatus.IncompatibleDevice)
			{
				throw new ArgumentException(string.Format(Resources.ErrorConnectedToIncompatibleDevice, string.IsNullOrEmpty(verificationMessage) ? string.Empty : (Resources.Colon + verificationMessage + Resources.Dot)));
			}
			try
			{
				((ConnectionService)this.deviceRegistry).RegisterDevice(deviceGuid, e.Connection, e.PluginData, e.DeviceInfo, udAccVerificationStatus == UdAccVerificationStatus.OK || udAccVerificationStatus == UdAccVerificationStatus.OK);
			}
			catch (InvalidOperationException ex)
			{
				// A registration failure is logged here, flagged so the finally skips the releaser
				// report, and rethrown to the general catch, which logs it a second time.
				if (this.failureLog.LogOn)
				{
					this.failureLog.Write(string.Format(Resources.FailedCallOnConnection, new object[]
					{
						sender,
						e,
						ex
					}));
				}
				registrationFailed = true;
				throw;
			}
			// Reached only after registration succeeded; the event also flags whether the
			// connection implements IIsUsb.
			this.eventPublisher.Dispatch(null, new DeviceChangedEventArgs(e.DeviceInfo, deviceGuid, e.PluginData.PluginType, null, 0, DeviceEventKind.DeviceArrived, udAccVerificationStatus, e.Connection is IIsUsb, playModeCode as string));
			succeeded = true;
		}
		catch (TimeoutException ex2)
		{
			if (this.failureLog.LogOn)
			{
				this.failureLog.Write(string.Format(Resources.FailedCallOnConnection, new object[]
				{
					sender,
					e,
					ex2
				}));
			}
			// Timeouts are logged with the ErrorEncryptionKey resource text rather than the
			// exception message.
			LogExtensions.LogErrorFormat(this.log, 12125972, Resources.ErrorEncryptionKey, new object[0]);
		}
		catch (Exception ex3)
		{
			if (this.failureLog.LogOn)
			{
				this.failureLog.Write(string.Format(Resources.FailedCallOnConnection, new object[]
				{
					sender,
					e,
					ex3
				}));
			}
			LogExtensions.LogErrorFormat(this.log, 11806208, ex3.Message, new object[0]);
		}
		finally
		{
			if (!succeeded)
			{
				// A failed arrival disposes the connection itself or, if it is not disposable, its
				// channel.
				IDisposable disposable = e.Connection as IDisposable;
				if (disposable == null)
				{
					disposable = (e.Connection.Channel as IDisposable);
				}
				if (disposable != null)
				{
					disposable.Dispose();
				}
				if (!registrationFailed)
				{
					// pluginId is still 0 here when the failure came before the lookup.
					this.connectionReleaser.ReportProgress(pluginId);
				}
			}
		}
	}

	private void OnConnectionRemoved(object sender, ConnectionEventArgs e)
	{
		if (e.DeviceInfo == null)
		{
			return;
		}
		Guid deviceGuid = UdHash.CreateGuidFromName(e.PluginData.PluginType, e.DeviceInfo.SystemIdentifier);
		// Removal is acted on only when the registry reports this GUID registered for this
		// connection.
		if (!((ConnectionService)this.deviceRegistry).IsDeviceRegistered(deviceGuid, e.Connection))
		{
			return;
		}
		int pluginId = 0;
		bool isKnown = PluginRepositoryExtensions.TryGetPluginIdByGuid(this.connectionFactory, deviceGuid, out pluginId);
		// Known plugins are handed to the releaser with their GUID and nothing is logged; only
		// unknown ones get the removal log line.
		if (isKnown)
		{
			this.connectionReleaser.ReportProgressFor(pluginId, deviceGuid);
			return;
		}
		string panelSuffix = string.Empty;
		if (e.DeviceInfo is IUdCustomDeviceInfo && !string.IsNullOrEmpty((e.DeviceInfo as IUdCustomDeviceInfo).CustomIdentifier))
		{
			panelSuffix = string.Format("-{0}:{1}", Resources.PanelId, (e.DeviceInfo as IUdCustomDeviceInfo).CustomIdentifier);
		}
		LogExtensions.LogInfoFormat(this.log, 11929601, "{0} {1} {2} {3} {4}", new object[]
		{
			Resources.ConnectionRemoved,
			e.DeviceInfo.SystemIdentifier,
			e.DeviceInfo.DisplayIdentifier,
			e.DeviceInfo.Version,
			panelSuffix
		});
	}

	/// <summary>
	/// The six handlers below only forward to the shared arrival and removal handlers.
	/// </summary>
	private void OnPrimaryArrived(object sender, ConnectionEventArgs e)
	{
		this.OnConnectionArrived(sender, e);
	}

	private void OnPrimaryRemoved(object sender, ConnectionEventArgs e)
	{
		this.OnConnectionRemoved(sender, e);
	}

	private void OnSecondaryArrived(object sender, ConnectionEventArgs e)
	{
		this.OnConnectionArrived(sender, e);
	}

	private void OnSecondaryRemoved(object sender, ConnectionEventArgs e)
	{
		this.OnConnectionRemoved(sender, e);
	}

	private void OnAdditionalArrived(object sender, ConnectionEventArgs e)
	{
		this.OnConnectionArrived(sender, e);
	}

	private void OnAdditionalRemoved(object sender, ConnectionEventArgs e)
	{
		this.OnConnectionRemoved(sender, e);
	}

	private readonly IUdFailureLog failureLog;

	private readonly ILog log;

	private readonly IUdEnvironmentInfo environmentInfo;

	private readonly Func<IDbConnection> connectionFactory;

	private readonly DeviceRegistry deviceRegistry;

	private readonly DeviceActivationTracker activationTracker;

	private readonly ConnectionReleaser connectionReleaser;

	private readonly EventPublisher eventPublisher;

	private readonly IBackgroundWorker primaryWorker;

	private readonly IBackgroundWorker secondaryWorker;

	private readonly IBackgroundWorker additionalWorker;
}
