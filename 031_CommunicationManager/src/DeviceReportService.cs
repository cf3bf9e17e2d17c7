/*
 * Builds, on request, a report of which stored connection addresses of a device really reach that
 * device, and sends it to the requesting client as a zipped XML file. CreateReport only logs the
 * request and queues CreateArchive on the thread pool. CreateArchive asks GetConnectionDataAsync
 * for one result per stored address. Each result comes from CheckAvailabilityAsync, which gives
 * TestConnection up to 120 seconds; TestConnection prepares a device handle, then
 * TestConnectionAsync connects, discovers the system identifier and compares a GUID derived from
 * it with the one in the database. GenerateServiceReport writes the results as XML, and failures
 * along the way are logged rather than thrown to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

/// <summary>Формирование отчёта о проверке подключений устройства.</summary>
internal sealed partial class DeviceReportService : IReportSender
{
	/// <summary>Application log.</summary>
	private readonly ActivityLog activityLog;

	/// <summary>Failure logging.</summary>
	private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;

	/// <summary>Application logging.</summary>
	private readonly RalroLin.Api.ILog log;

	/// <summary>Реестр устройств.</summary>
	private readonly DeviceHandleRegistry deviceRegistry;

	/// <summary>Реестр клиентов.</summary>
	private readonly ClientRegistry clientRegistry;

	/// <summary>Connection factory.</summary>
	private readonly Func<System.Data.IDbConnection> connectionFactory;

	/// <summary>Запущенные плагины.</summary>
	private readonly RalroLin.Api.IRunningPlugins runningPlugins;

	/// <summary>Парамерты авторизации устройств.</summary>
	private readonly UdPluginApi.Framework.IUdAuthorizationParametersHelper authorizationParameters;

	/// <summary>Factory of IUdContext.</summary>
	private readonly RalroLin.Api.IContextFactory contextFactory;

	/// <summary>Поиск подключений к устройствам.</summary>
	private readonly DeviceFinder deviceFinder;

	/// <summary>Диспетчер событий устройств.</summary>
	private readonly DeviceEventDispatcher eventDispatcher;

	/// <summary>Освобождение подключений.</summary>
	private readonly ConnectionReleaser connectionReleaser;

	/// <summary>Фабрика устройств.</summary>
	private readonly DeviceFactory deviceFactory;

	/// <summary>Initializes a new instance of the <see cref="DeviceReportService" /> class.</summary>
	/// <param name="activityLog">Application log.</param>
	/// <param name="failureLog">Failure logging.</param>
	/// <param name="log">Application logging.</param>
	/// <param name="deviceRegistry">Реестр устройств.</param>
	/// <param name="clientRegistry">Реестр клиентов.</param>
	/// <param name="connectionFactory">Connection factory.</param>
	/// <param name="runningPlugins">Запущенные плагины.</param>
	/// <param name="authorizationParameters">Парамерты авторизации устройств.</param>
	/// <param name="contextFactory">Фабрика контекстов изделий.</param>
	/// <param name="deviceFinder">Поиск подключений к устройствам.</param>
	/// <param name="eventDispatcher">Диспетчер событий устройств.</param>
	/// <param name="connectionReleaser">Освобождение подключений.</param>
	/// <param name="deviceFactory">Фабрика устройств.</param>
	internal DeviceReportService(ActivityLog activityLog, UdPluginApi.Utilities.IUdFailureLog failureLog, RalroLin.Api.ILog log, DeviceHandleRegistry deviceRegistry, ClientRegistry clientRegistry, UdPluginApi.Framework.IUdDbConnectionFactory connectionFactory, RalroLin.Api.IRunningPlugins runningPlugins, UdPluginApi.Framework.IUdAuthorizationParametersHelper authorizationParameters, RalroLin.Api.IContextFactory contextFactory, DeviceFinder deviceFinder, DeviceEventDispatcher eventDispatcher, ConnectionReleaser connectionReleaser, DeviceFactory deviceFactory)
	{
		this.activityLog = activityLog;
		this.failureLog = failureLog;
		this.log = log;
		this.deviceRegistry = deviceRegistry;
		this.clientRegistry = clientRegistry;
		// Stores the factory's method as a delegate, so each connectionFactory() call asks for a
		// fresh connection, which every caller here disposes through its using block.
		this.connectionFactory = connectionFactory.CreateConnection;
		this.runningPlugins = runningPlugins;
		this.authorizationParameters = authorizationParameters;
		this.contextFactory = contextFactory;
		this.deviceFinder = deviceFinder;
		this.eventDispatcher = eventDispatcher;
		this.connectionReleaser = connectionReleaser;
		this.deviceFactory = deviceFactory;
	}

	/// <summary>Create report for device.</summary>
	/// <param name="clientId">Идентификатор клиента.</param>
	/// <param name="deviceId">Идентификатор устройства.</param>
	void IReportSender.CreateReport(int clientId, int deviceId)
	{
		// The try covers only the logging and the queueing; errors inside the queued work are
		// caught by CreateArchive itself.
		try
		{
			activityLog.LogEvent(LogCategory.Request, StringLookup.GetString(282924104), new object[] { clientId, deviceId });
			// The work item's state argument is ignored, and CreateReport returns before any check
			// has run, so the client learns of the result only through the later Notify callback.
			System.Threading.ThreadPool.QueueUserWorkItem(w => CreateArchive(clientId, deviceId));
		}
		catch (Exception ex)
		{
			if (failureLog.LogOn)
			{
				failureLog.Write(string.Format(StringLookup.GetString(282924418), clientId, deviceId, ex));
			}

			// Besides the optional failure log, a failed request always goes to the activity log,
			// with the resource message and the exception message joined by a looked-up separator.
			activityLog.LogException(ex, CommunicationManager.Properties.Resources.FailedRequestDeviceReport + StringLookup.GetString(282950750) + ex.Message);
		}
	}

	/// <summary>Поучение списка конфигурационных данных, для которых у службы выполняется проверка доступности.</summary>
	/// <param name="clientId">Идентификатор клиента.</param>
	/// <param name="deviceId">Идентификатор устройства.</param>
	private async System.Threading.Tasks.Task<ICollection<ConnectionEntry>> GetConnectionDataAsync(int clientId, int deviceId)
	{
		// One task per row. Each task starts as soon as it is added, so the synchronous part of
		// each check (device preparation and the start of connecting) runs inside the read loop
		// while the reader is still open.
		var connectionDataList = new List<System.Threading.Tasks.Task<ConnectionEntry>>();

		using (var cn = connectionFactory())
		using (var cm = cn.CreateCommand())
		{
			cm.CommandText = StringLookup.GetString(282924916);
			// The device id is the only parameter; the same parameter name is reused by the
			// identity query in TestConnectionAsync.
			cm.AddParameter(StringLookup.GetString(282948572), DbType.Int32).Value = deviceId;

			using (var dr = cm.ExecuteReader())
			{
				while (dr.Read())
				{
					// Columns are read by position: 0 is the address, 1 the description, 2 the
					// default flag. A string that is not a valid URI throws here, which ends the
					// whole report and is logged by CreateArchive.
					var uri = new Uri(dr.GetString(0));
					var description = dr.GetString(1);
					var isDefault = dr.GetBoolean(2);
					connectionDataList.Add(CheckAvailabilityAsync(uri, description, isDefault, clientId, deviceId));
				}
			}
		}

		var data = new List<ConnectionEntry>();

		// With no rows, an empty list is returned and the report holds only its header rows.
		if (ZalvaRel.Extensions.CollectionExtensions.HasAny(connectionDataList))
		{
			// After WhenAll has finished, reading Result no longer blocks. The results keep the
			// order of the database rows, whichever check finishes first.
			await System.Threading.Tasks.Task.WhenAll(connectionDataList);
			foreach (var item in connectionDataList)
			{
				data.Add(item.Result);
			}
		}

		return data;
	}

	/// <summary>Проверка доступности конфигурационных данных.</summary>
	/// <param name="connectionUri">Конфигурационные данные.</param>
	/// <param name="description">Описание.</param>
	/// <param name="isDefault">Конфигурационные данные по умолчанию.</param>
	/// <param name="clientId">Идентификатор клиента.</param>
	/// <param name="deviceId">Идентификатор устройства.</param>
	private async System.Threading.Tasks.Task<ConnectionEntry> CheckAvailabilityAsync(System.Uri connectionUri, string description, bool isDefault, int clientId, int deviceId)
	{
		// TestConnection may hand back an already completed false task when device preparation
		// fails, so the wait below ends at once.
		var check = TestConnection(clientId, deviceId, connectionUri);

		// The delay does not cancel the check: if 120 seconds pass first, the check keeps running
		// in the background and its eventual outcome is ignored.
		await System.Threading.Tasks.Task.WhenAny(System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(120)), check).ConfigureAwait(false);
		// A check still running when the delay wins counts as failed. For example, a check that
		// would succeed after 130 seconds is reported as failed at 120.
		var completed = check.IsCompleted && check.Result;

		return new ConnectionEntry(connectionUri, description, isDefault, completed);
	}

	/// <summary>Подготавливает устройство и проверяет подключение к нему.</summary>
	/// <param name="clientId">Идентификатор клиента.</param>
	/// <param name="deviceId">Идентификатор устройства.</param>
	/// <param name="connectionUri">Конфигурационные данные подключения.</param>
	private System.Threading.Tasks.Task<bool> TestConnection(int clientId, int deviceId, System.Uri connectionUri)
	{
		// A device missing from the registry gets a new handle from the factory, which is
		// initialized and pointed at the tested address.
		if (!deviceRegistry.TryGetDevice(deviceId, out ConnectionHandle device))
		{
			device = deviceFactory.CreateDevice(deviceId);
			try
			{
				deviceFactory.InitializeDevice(device);
			}
			catch (Exception ex)
			{
				// Only a TimeoutException during initialization is logged, with the encryption-key
				// error message. Any other exception makes the check fail without a log entry.
				if (ex is TimeoutException)
				{
					LogExtensions.LogErrorFormat(log, 12125972, CommunicationManager.Properties.Resources.ErrorEncryptionKey, Array.Empty<object>());
				}
				return System.Threading.Tasks.Task.FromResult(false);
			}
			device.SetAddress(connectionUri);
		}
		else if (device.Events() == null)
		{
			// This branch covers a registered device whose events are still null. It is
			// initialized, given the tested address and has its events bound to the dispatcher. A
			// registered device that already has events keeps its address and goes straight to the
			// test.
			try
			{
				deviceFactory.InitializeDevice(device);
			}
			catch (Exception ex)
			{
				if (ex is TimeoutException)
				{
					LogExtensions.LogErrorFormat(log, 12125972, CommunicationManager.Properties.Resources.ErrorEncryptionKey, Array.Empty<object>());
				}
				return System.Threading.Tasks.Task.FromResult(false);
			}
			device.SetAddress(connectionUri);
			eventDispatcher.BindEvents(device.Events());
		}
		// Every path in which preparation did not fail ends here.
		return TestConnectionAsync(clientId, deviceId, connectionUri);
	}

	/// <summary>Проверяет, что по подключению отвечает то же устройство, что записано в базе данных.</summary>
	/// <param name="clientId">Идентификатор клиента.</param>
	/// <param name="deviceId">Идентификатор устройства.</param>
	/// <param name="connectionUri">Конфигурационные данные подключения.</param>
	private async System.Threading.Tasks.Task<bool> TestConnectionAsync(int clientId, int deviceId, System.Uri connectionUri)
	{
		// Declared outside the try so the catch block can dispose whatever connection was opened.
		DeviceConnection connection = null;
		try
		{
			// A null connection means the address gave nothing to talk to. This is the one failure
			// path that returns without calling ReportProgress.
			connection = await deviceFinder.ConnectAsync(connectionUri).ConfigureAwait(false);
			if (connection == null)
			{
				return false;
			}

			// A separate device object from the factory, used only to reach its plugin. It is
			// unrelated to the handle prepared in TestConnection.
			var device = deviceFactory.CreateDevice(deviceId);
			if (device == null)
			{
				((IDisposable)connection).Dispose();
				connectionReleaser.ReportProgress(deviceId);
				return false;
			}

			// The plugin must offer a probe, because the probe converts the stored authorization
			// connection string into the plugin's own format.
			if (!device.Plugin().TryResolve<UdPluginApi.Plugin.IUdProbe>(out var probe) || probe == null)
			{
				((IDisposable)connection).Dispose();
				connectionReleaser.ReportProgress(deviceId);
				return false;
			}

			var paramsData = authorizationParameters.Read(deviceId);
			var plgConnString = probe.ConvertActivatorConfiguration(paramsData.ConnectionString);
			var infoSource = new DeviceInfoSource(runningPlugins, device.Plugin(), connection, plgConnString);
			var details = await infoSource.DiscoverAsync(false).ConfigureAwait(false);
			// The expected id is derived from the plugin type and the system identifier the device
			// reports, and is compared with the GUID stored for this device.
			var expectedId = ZalvaRel.UdHash.CreateGuidFromName(device.Plugin().PluginType, details.SystemIdentifier);

			((IDisposable)connection).Dispose();
			// Each path that had a non-null connection disposes it and then calls ReportProgress
			// for the device, as at the two early returns above and in the catch block.
			connectionReleaser.ReportProgress(deviceId);

			using (var cn = connectionFactory())
			using (var cm = cn.CreateCommand())
			{
				cm.CommandText = StringLookup.GetString(282947847);
				cm.AddParameter(StringLookup.GetString(282948572), DbType.Int32).Value = deviceId;

				using (var dr = cm.ExecuteReader())
				{
					// Only the first row is compared. No row counts as a mismatch.
					if (dr.Read())
					{
						return dr.GetGuid(0) == expectedId;
					}
					return false;
				}
			}
		}
		catch (Exception ex)
		{
			// AggregateException is flattened and its first inner exception is used, falling back
			// to the original exception, so the logs name the real cause.
			var error = ex;
			if (ex is AggregateException aggregate)
			{
				var flat = aggregate.Flatten();
				error = flat.InnerException ?? flat.InnerExceptions.FirstOrDefault() ?? ex;
			}

			if (failureLog.LogOn)
			{
				failureLog.Write(string.Format(StringLookup.GetString(282924267), clientId, deviceId, connectionUri, error));
			}

			// The per-device context log is written only when a context exists for the device. A
			// WarningException is logged with Warning severity and anything else with Error
			// severity.
			var ctx = contextFactory.Find(deviceId);
			if (ctx != null)
			{
				var ctxLog = ctx.Resolve<UdPluginApi.Framework.Context.IUdContextLog>();
				if (error is WarningException warning)
				{
					ctxLog.Log(UdPluginApi.UdLogSeverity.Warning, 12651008, warning.Message);
				}
				else
				{
					ctxLog.Log(UdPluginApi.UdLogSeverity.Error, 11798016, error.Message);
				}
			}

			((IDisposable)connection)?.Dispose();
			// Called even when the exception came before a connection existed, for example from
			// ConnectAsync; the null-conditional Dispose above skips the dispose in that case.
			connectionReleaser.ReportProgress(deviceId);
		}

		// Reached only through the catch block, so any exception turns into a failed check.
		return false;
	}

	/// <summary>
	/// Creates the archive and sends it to the client.
	/// </summary>
	/// <param name="clientId">Идентификатор клиента.</param>
	/// <param name="deviceId">Идентификатор устройства.</param>
	private async void CreateArchive(int clientId, int deviceId)
	{
		// This method is async void and runs on a thread pool thread, so this try is the only
		// place its exceptions are handled.
		try
		{
			var connectionDataList = await GetConnectionDataAsync(clientId, deviceId).ConfigureAwait(false);
			// If the client has gone by the time all checks finish, the report is dropped without
			// a log entry.
			if (clientRegistry.TryGetClient(clientId, out IClientSession client))
			{
				byte[] arr;
				using (var ms = new MemoryStream())
				{
					// The device name comes from the registry. An unregistered device passes null,
					// which leaves the name rows out of the report.
					GenerateServiceReport(ms, deviceRegistry.TryGetDevice(deviceId, out ConnectionHandle device) ? device.Name() : null, connectionDataList);
					arr = ms.ToArray();
				}
				// The XML bytes are zipped and sent to this one client as a file event marked as
				// XML content and as a connections test report.
				client.GetCallbacks().Notify(new UdPluginApi.Events.EventUdFileParameters(client.ClientId(), deviceId, ZalvaRel.UdFiles.ZipByteArray(failureLog, arr), UdPluginApi.ContentType.XML, UdPluginApi.DocumentType.ConnectionsTestReport));
			}
		}
		catch (Exception ex)
		{
			if (failureLog.LogOn)
			{
				failureLog.Write(string.Format(StringLookup.GetString(282924831), clientId, deviceId, ex));
			}
		}
	}

	/// <summary>
	/// Creates the body of the report.
	/// </summary>
	/// <param name="ms">The stream the report is written to.</param>
	/// <param name="deviceName">Device name, or null.</param>
	/// <param name="testConnectionStatus">Connection check results.</param>
	private void GenerateServiceReport(Stream ms, string deviceName, ICollection<ConnectionEntry> testConnectionStatus)
	{
		// The writer is disposed when this method returns, so all output is flushed before
		// CreateArchive copies the stream with ToArray.
		using (var xmlTextWriter = XmlWriter.Create(ms, new XmlWriterSettings()
		{
			OmitXmlDeclaration = true,
			ConformanceLevel = ConformanceLevel.Document,
			Encoding = System.Text.Encoding.UTF8,
			Indent = true
		}))
		{
			// The document type uses the same name key as the root element written next, so the
			// declared type matches the root.
			xmlTextWriter.WriteDocType(StringLookup.GetString(282924488), StringLookup.GetString(282924541), StringLookup.GetString(282924288), null);

			// The first child holds the title and an element that contains only a comment.
			xmlTextWriter.WriteStartElement(StringLookup.GetString(282924488));//root level element
			xmlTextWriter.WriteStartElement(StringLookup.GetString(282924358));
			xmlTextWriter.WriteElementString(StringLookup.GetString(282924363), CommunicationManager.Properties.Resources.repCapName);
			xmlTextWriter.WriteStartElement(StringLookup.GetString(282924415));
			xmlTextWriter.WriteComment(StringLookup.GetString(282924387));
			xmlTextWriter.WriteEndElement();
			xmlTextWriter.WriteEndElement();

			// This section stays open until the end and holds the title, the optional name rows,
			// the date rows and the result table.
			xmlTextWriter.WriteStartElement(StringLookup.GetString(282923884));
			xmlTextWriter.WriteElementString(StringLookup.GetString(282923153), CommunicationManager.Properties.Resources.repCapName);

			// Label and value cells use the same attribute name with two different looked-up
			// values, one for labels and one for values, here and in the date rows below.
			if (deviceName != null)
			{
				xmlTextWriter.WriteStartElement(StringLookup.GetString(282923160));
				xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923185));
				xmlTextWriter.WriteString(CommunicationManager.Properties.Resources.repCapPanelName);
				xmlTextWriter.WriteEndElement();
				xmlTextWriter.WriteStartElement(StringLookup.GetString(282923160));
				xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923192));
				xmlTextWriter.WriteString(deviceName);
				xmlTextWriter.WriteEndElement();
			}

			xmlTextWriter.WriteStartElement(StringLookup.GetString(282923160));
			xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923185));
			xmlTextWriter.WriteString(CommunicationManager.Properties.Resources.repCapDate);
			xmlTextWriter.WriteEndElement();
			xmlTextWriter.WriteStartElement(StringLookup.GetString(282923160));
			xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923192));
			// Local time, formatted with a looked-up format string.
			xmlTextWriter.WriteString(DateTime.Now.ToString(StringLookup.GetString(282923171)));
			xmlTextWriter.WriteEndElement();

			// The table element opened here is closed after the loop. Its first child is the
			// header row of four column titles.
			xmlTextWriter.WriteStartElement(StringLookup.GetString(282923179));
			xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923229));

			xmlTextWriter.WriteStartElement(StringLookup.GetString(282923179));
			xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923213));
			xmlTextWriter.WriteStartElement(StringLookup.GetString(282923179));
			xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923238));
			xmlTextWriter.WriteString(CommunicationManager.Properties.Resources.repConnDescription);
			xmlTextWriter.WriteEndElement();
			xmlTextWriter.WriteStartElement(StringLookup.GetString(282923179));
			xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923242));
			xmlTextWriter.WriteString(CommunicationManager.Properties.Resources.repConnUri);
			xmlTextWriter.WriteEndElement();
			xmlTextWriter.WriteStartElement(StringLookup.GetString(282923179));
			xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923038));
			xmlTextWriter.WriteString(CommunicationManager.Properties.Resources.repConnDefault);
			xmlTextWriter.WriteEndElement();
			xmlTextWriter.WriteStartElement(StringLookup.GetString(282923179));
			xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923010));
			xmlTextWriter.WriteString(CommunicationManager.Properties.Resources.repConnStatus);
			xmlTextWriter.WriteEndElement();
			xmlTextWriter.WriteEndElement();

			// One row per checked address, with four cells in the same order as the header.
			foreach (var attribute in testConnectionStatus)
			{
				xmlTextWriter.WriteStartElement(StringLookup.GetString(282923179));
				xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923062));

				xmlTextWriter.WriteStartElement(StringLookup.GetString(282923179));
				xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923053));
				// An empty description is replaced by a placeholder; the same placeholder is used
				// for an empty address and for a non-default connection.
				xmlTextWriter.WriteString(string.IsNullOrEmpty(attribute.Description()) ? StringLookup.GetString(282949708) : attribute.Description());
				xmlTextWriter.WriteEndElement();
				xmlTextWriter.WriteStartElement(StringLookup.GetString(282923179));
				xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923094));
				xmlTextWriter.WriteString(string.IsNullOrEmpty(attribute.ConnectionUri().ToString()) ? StringLookup.GetString(282949708) : attribute.ConnectionUri().ToString());
				xmlTextWriter.WriteEndElement();
				xmlTextWriter.WriteStartElement(StringLookup.GetString(282923179));
				xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923099));
				xmlTextWriter.WriteString(attribute.IsDefault() ? CommunicationManager.Properties.Resources.repConnDefaultYes : StringLookup.GetString(282949708));
				xmlTextWriter.WriteEndElement();
				xmlTextWriter.WriteStartElement(StringLookup.GetString(282923179));
				// On failure a suffix is appended to the status cell's attribute value, so failed
				// rows differ in their attribute as well as in their text.
				xmlTextWriter.WriteAttributeString(StringLookup.GetString(282923149), StringLookup.GetString(282923084) + (attribute.IsSuccessful() ? string.Empty : StringLookup.GetString(282923121)));
				xmlTextWriter.WriteString(attribute.IsSuccessful() ? CommunicationManager.Properties.Resources.repConnTestSuccess : CommunicationManager.Properties.Resources.repConnTestFailed);
				xmlTextWriter.WriteEndElement();
				xmlTextWriter.WriteEndElement();
			}

			xmlTextWriter.WriteEndElement();

			xmlTextWriter.WriteEndElement();
			xmlTextWriter.WriteEndElement();

			// Closes the document; WriteEndDocument would also close any elements still left open.
			xmlTextWriter.WriteEndDocument();
		}
	}

	/// <summary>Результат проверки подключения.</summary>
	private sealed partial class ConnectionEntry
	{
		/// <summary>Конфигурационные данные подключения.</summary>
		private readonly System.Uri uri;

		/// <summary>Описание.</summary>
		private readonly string description;

		/// <summary>Подключение по умолчанию.</summary>
		private readonly bool isDefault;

		/// <summary>Проверка прошла успешно.</summary>
		private readonly bool isSuccessful;

		/// <summary>Initializes the connection.</summary>
		internal ConnectionEntry(System.Uri uri, string description, bool isDefault, bool isSuccessful)
		{
			// The values are fixed at construction; each entry is built once by
			// CheckAvailabilityAsync and never changed.
			this.uri = uri;
			this.description = description;
			this.isDefault = isDefault;
			this.isSuccessful = isSuccessful;
		}
	}
}
