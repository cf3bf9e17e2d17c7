/*
 * Turns a discovery notification into a registered device. Discover logs the request, resolves the
 * discovering plugin by its type GUID and queues DiscoverAndPersistDevice on the thread pool, so
 * the notifier returns at once. The worker connects to the URI, asks the plugin's probe for device
 * details and derives the device GUID. It rejects devices locked against this discoverer or
 * reported incompatible, then subscribes to state changes, tracks, registers and announces the
 * device. DiscoveryState carries the connection and GUID so each failure path can close the
 * connection.
 */
using CommunicationManager.Properties;
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.IoC;

internal sealed partial class DeviceDiscoveryHandler : DiscoveryListenerBase
{
	private readonly ActivityLog _activityLog;
	private readonly IUdFailureLog _failureLog;
	private readonly ILog _log;
	private readonly IRunningPlugins _plugins;
	private readonly IDeviceLocker _deviceLocker;
	private readonly Func<IDbConnection> _connectionFactory;
	private readonly DeviceFinder _deviceFinder;
	private readonly DeviceRegistry _deviceRegistry;
	private readonly DeviceActivationTracker _activationTracker;
	private readonly ConnectionReleaser _connectionReleaser;
	private readonly EventPublisher _eventPublisher;
	private readonly DeviceFactory _deviceFactory;

	internal DeviceDiscoveryHandler(ActivityLog activityLog, IUdFailureLog failureLog, ILog log, IRunningPlugins plugins, IDeviceLocker deviceLocker, IUdDbConnectionFactory connectionFactory, DeviceFinder deviceFinder, DeviceRegistry deviceRegistry, DeviceActivationTracker activationTracker, ConnectionReleaser connectionReleaser, EventPublisher eventPublisher, DeviceFactory deviceFactory)
	{
		_activityLog = activityLog;
		_failureLog = failureLog;
		_log = log;
		_plugins = plugins;
		_deviceLocker = deviceLocker;
		// Only the factory's CreateConnection method is kept; it is handed to each repository
		// lookup below.
		_connectionFactory = connectionFactory.CreateConnection;
		_deviceFinder = deviceFinder;
		_deviceRegistry = deviceRegistry;
		_activationTracker = activationTracker;
		_connectionReleaser = connectionReleaser;
		_eventPublisher = eventPublisher;
		_deviceFactory = deviceFactory;
	}

	void DiscoveryListenerBase.Discover(int discovererId, Uri discoveryUri, Guid discovererTypeGuid)
	{
		new Dbg(string.Format(StringLookup.GetString(282934909), discovererId, discoveryUri, discovererTypeGuid));

		try
		{
			_activityLog.LogEvent(LogCategory.Request, StringLookup.GetString(282934403), new object[] { discovererId, discoveryUri, discovererTypeGuid });

			// A null URI, or a plugin that isn't PluginData, ends the request after logging, with
			// no error.
			if (discoveryUri != null && _plugins.GetPlugin(discovererTypeGuid) is PluginData discoveryPlugin)
			{
				try
				{
					// Nothing awaits the queued lambda, so this catch only sees failures to queue
					// it, not errors during discovery.
					ThreadPool.QueueUserWorkItem(async x => await DiscoverAndPersistDevice(discovererId, discoveryPlugin, discoveryUri).ConfigureAwait(false));
				}
				catch (Exception e)
				{
					LogExtensions.LogException(_log, 11927808, e);
				}
			}
		}
		catch (Exception e)
		{
			if (_failureLog.LogOn)
			{
				_failureLog.Write(string.Format(StringLookup.GetString(282934515), new object[] { discovererId, discoveryUri, discovererTypeGuid, e }));
			}

			_activityLog.LogException(e, Resources.CommServiceReturnDiscovery + StringLookup.GetString(282950750) + e.Message);
		}
	}

	private async Task DiscoverAndPersistDevice(int discovererId, PluginData discoverer, Uri connectionUri)
	{
		var state = new DiscoveryState();
		state.Owner = this;
		new Dbg(string.Format(StringLookup.GetString(282934909), discovererId, discoverer.GetDisplayName(), connectionUri));
		LogExtensions.LogInfoFormat(_log, 11929601, StringLookup.GetString(282919442), new object[] { Resources.StartingDiscovery, connectionUri.GetLeftPart(UriPartial.Path) });
		state.Connection = null;

		try
		{
			var connection = await _deviceFinder.ConnectAsync(connectionUri);
			state.Connection = connection;
			if (connection != null)
			{
				// Plugins without a probe end discovery here, with the new connection closed.
				if (discoverer.TryResolve(out IUdProbe probe) && probe != null)
				{
					// Configure is called with all-null arguments and only its connection string
					// is used, converted by the probe into DeviceInfoSource's settings.
					var configuration = discoverer.Resolve<IUdActivator>().Configure(null, null, null);
					var activatorConfig = probe.ConvertActivatorConfiguration(configuration.ConnectionString);
					var deviceSource = new DeviceInfoSource(_plugins, discoverer, connection, activatorConfig);
					// Stays Empty until it is computed, so a failure before that point makes the
					// catch blocks look up Empty.
					state.DeviceGuid = Guid.Empty;
					try
					{
						var deviceInfo = await deviceSource.DiscoverAsync(true);
						connection.SetProbeInfo(deviceInfo);
						if (deviceInfo == null)
						{
							((IDisposable)connection).Dispose();
							return;
						}

						// The device GUID comes from the discoverer plugin's type and the device's
						// system identifier; every lookup, registration and event below keys on
						// it.
						state.DeviceGuid = UdHash.CreateGuidFromName(deviceSource.GetDiscovererPlugin().PluginType, deviceInfo.SystemIdentifier);

						// A GUID that already has a stored id, where the locker reports that id
						// unavailable to this discoverer, stops here: a warning names the device
						// and the new connection is closed.
						if (PluginRepositoryExtensions.TryGetPluginIdByGuid(_connectionFactory, state.DeviceGuid, out int currentCommId) && !_deviceLocker.IsDeviceAvailable(currentCommId, discovererId))
						{
							ConnectionHandle ioDevice = _deviceFactory.GetIoDevice(currentCommId);
							LogExtensions.LogWarningFormat(_log, 0, string.Format(Resources.PanelLocked, ioDevice.Name()), Array.Empty<object>());
							((IDisposable)connection).Dispose();
							return;
						}

						// Of the statuses, only IncompatibleDevice stops registration, with a
						// non-empty errorMessage wrapped into the text. Every other status
						// proceeds, and the comparison with OK becomes the last registration
						// argument.
						string errorMessage = string.Empty;
						var verificationResult = new AccountValidatorHelper(_failureLog, _log, deviceSource.GetDiscovererPlugin()).VerifyInPhysicalConnection2(state.DeviceGuid, deviceInfo, out errorMessage);
						if (verificationResult == UdAccVerificationStatus.IncompatibleDevice)
						{
							// Caught by the generic handler below, which closes the connection and
							// logs the message.
							throw new ArgumentException(string.Format(Resources.ErrorConnectedToIncompatibleDevice, string.IsNullOrEmpty(errorMessage) ? string.Empty : StringLookup.GetString(282920680) + errorMessage + StringLookup.GetString(282920467)));
						}

						connection.SubscribeStateChanged(state.OnConnectionClosed);
						_activationTracker.Track(state.DeviceGuid);
						((ConnectionService)_deviceRegistry).RegisterDevice(state.DeviceGuid, connection, deviceSource.GetDiscovererPlugin(), deviceInfo, verificationResult == UdAccVerificationStatus.OK || verificationResult == UdAccVerificationStatus.OK);
						_eventPublisher.Dispatch(null, new DeviceChangedEventArgs(deviceInfo, state.DeviceGuid, deviceSource.GetDiscovererPlugin().PluginType, connectionUri, discovererId, DeviceEventKind.DeviceDiscovered, verificationResult));
					}
					catch (InvalidOperationException exception)
					{
						((IDisposable)state.Connection)?.Dispose();
						// Unlike the generic handler, this path logs against the stored id for the
						// GUID and skips both the failure log and ReportProgress.
						PluginRepositoryExtensions.TryGetPluginIdByGuid(_connectionFactory, state.DeviceGuid, out int currentCommId);
						LogExtensions.LogErrorObjectFormat(_log, currentCommId, 11929603, exception.Message, Array.Empty<object>());
					}
					catch (Exception e)
					{
						if (_failureLog.LogOn)
						{
							_failureLog.Write(string.Format(StringLookup.GetString(282935088), connectionUri, e));
						}

						((IDisposable)state.Connection)?.Dispose();
						if (PluginRepositoryExtensions.TryGetPluginIdByGuid(_connectionFactory, state.DeviceGuid, out int currentCommId))
						{
							_connectionReleaser.ReportProgress(currentCommId);
						}
						LogExtensions.LogErrorFormat(_log, 11929603, e.Message, Array.Empty<object>());
					}
				}
				else
				{
					((IDisposable)connection).Dispose();
				}
			}
		}
		catch (Exception e)
		{
			// Reached by failures outside the inner try, such as in ConnectAsync; the connection
			// is still null if ConnectAsync itself threw.
			if (state.Connection != null)
			{
				((IDisposable)state.Connection).Dispose();
			}
			LogExtensions.LogException(_log, 11929603, e);
		}
	}

	private sealed partial class DiscoveryState
	{
		/// <summary>
		/// Its OnConnectionClosed handler is subscribed to the connection; the failure paths read
		/// Connection and DeviceGuid.
		/// </summary>
		public DeviceDiscoveryHandler Owner;
		public DeviceConnection Connection;
		public Guid DeviceGuid;
	}
}
