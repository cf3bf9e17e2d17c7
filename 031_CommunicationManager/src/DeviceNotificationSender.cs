using System;
using System.Linq;

/// <summary>Передаёт клиентам сведения об устройстве.</summary>
internal sealed partial class DeviceNotificationSender : DeviceInfoSender
{
	/// <summary>Логи службы.</summary>
	private readonly ActivityLog activityLog;

	/// <summary>Ведение логов ошибок.</summary>
	private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;

	/// <summary>Источник сведений об устройствах.</summary>
	private readonly IDeviceInfoStore deviceInfoProvider;

	/// <summary>Реестр клиентов.</summary>
	private readonly ClientRegistry clientRegistry;

	/// <summary>Initializes a new instance of the <see cref="DeviceNotificationSender" /> class.</summary>
	/// <param name="activityLog">Логи службы.</param>
	/// <param name="failureLog">Ведение логов ошибок.</param>
	/// <param name="deviceInfoProvider">Источник сведений об устройствах.</param>
	/// <param name="clientRegistry">Реестр клиентов.</param>
	internal DeviceNotificationSender(ActivityLog activityLog, UdPluginApi.Utilities.IUdFailureLog failureLog, IDeviceInfoStore deviceInfoProvider, ClientRegistry clientRegistry)
	{
		this.activityLog = activityLog;
		this.failureLog = failureLog;
		this.deviceInfoProvider = deviceInfoProvider;
		this.clientRegistry = clientRegistry;
	}

	/// <summary>Передаёт сведения об устройстве отобранным клиентам.</summary>
	/// <param name="deviceId">Device id.</param>
	void DeviceInfoSender.SendDeviceInfo(int deviceId)
	{
		// The filter delegate is created once and kept in a static field, so later calls reuse it;
		// the client list is copied before the loop, so changes to the registry during
		// notification do not affect it.
		foreach (var client in clientRegistry.GetClients().Where(FilterCache.cachedFilter ?? (FilterCache.cachedFilter = new Func<IClientSession, bool>(FilterCache.Instance.Matches))).ToList())
		{
			// Device info is looked up again for every client; if it is null, that client is
			// skipped and no event is logged for it.
			var deviceInfo = this.deviceInfoProvider.GetDeviceInfo(deviceId);
			if (deviceInfo == null)
			{
				continue;
			}
			this.activityLog.LogEvent(LogCategory.Callback, StringLookup.GetString(282922628), new object[] { client.ClientId(), deviceId });
			try
			{
				// A failed notification is logged and does not stop delivery to the other clients.
				client.GetCallbacks().Notify(deviceInfo);
			}
			catch (Exception ex)
			{
				if (failureLog.LogOn)
				{
					failureLog.Write(string.Format(StringLookup.GetString(282922690), deviceId, ex));
				}
			}
		}
	}

	/// <summary>Отбор клиентов для уведомления.</summary>
	[Serializable]
	private sealed partial class FilterCache
	{
		public static Func<IClientSession, bool> cachedFilter;

		public static readonly FilterCache Instance = new FilterCache();
	}
}
