/*
 * Translates values between the ServicesManager.CommunicationService types and the
 * RalroLin.Contract.CommunicationManager types, and adapts a Task to the IAsyncResult and callback
 * style. Enums are converted by casting, and classes by copying each property into a new object,
 * with null mapped to null. Device info is mapped in both directions, while the other classes and
 * enums go one way only. ToAsyncResult gives its callback and a completion source to
 * AsyncContinuationState, whose continuation settles the returned task once the source task ends.
 */
using System;
using System.Threading.Tasks;

internal static partial class ContractMappers {
	/// <summary>
	/// The returned Task serves as the IAsyncResult. Because the completion source is built with
	/// state, its AsyncState is that same object. It completes only after the source task has ended
	/// and the continuation has run.
	/// </summary>
	internal static IAsyncResult ToAsyncResult(this Task self, AsyncCallback callback, object state) {
		var tcs = new AsyncContinuationState();
		tcs.Callback = callback;
		tcs.CompletionSource = new TaskCompletionSource<DBNull>(state);
		// The continuation is queued on the default thread pool scheduler, so settling the result
		// and invoking the callback do not run on a captured context.
		self
			.ContinueWith(tcs.OnTaskCompleted, TaskScheduler.Default)
			.ConfigureAwait(false);
		return tcs.CompletionSource.Task;
	}

	/// <summary>
	/// This casts by underlying numeric value, not by member name, as do the other enum mappers
	/// here. A member maps correctly only when both enums give it the same number, and an unmatched
	/// value passes through as an unnamed enum value.
	/// </summary>
	internal static ServicesManager.CommunicationService.ServiceControlAction ToServiceControlAction(this RalroLin.Contract.CommunicationManager.ServiceControlAction self) {
		return (ServicesManager.CommunicationService.ServiceControlAction)self;
	}

	internal static ServicesManager.CommunicationService.AccessType ToAccessType(this RalroLin.Contract.CommunicationManager.AccessType self) {
		return (ServicesManager.CommunicationService.AccessType)self;
	}

	internal static ServicesManager.CommunicationService.ClientType ToClientType(this RalroLin.Contract.CommunicationManager.ClientType self) {
		return (ServicesManager.CommunicationService.ClientType)self;
	}

	/// <summary>
	/// This copies each listed property into a new service-side object. A property added to either
	/// type but not listed here keeps its default value.
	/// </summary>
	internal static ServicesManager.CommunicationService.ServiceDeviceInfo ToContractDeviceInfo(this RalroLin.Contract.CommunicationManager.ServiceDeviceInfo self) {
		if (self == null)
			return null;
		return new ServicesManager.CommunicationService.ServiceDeviceInfo {
			DeviceIdentifier = self.DeviceIdentifier,
			CustomIdentifier = self.CustomIdentifier,
			SystemIdentifier = self.SystemIdentifier,
			DisplayIdentifier = self.DisplayIdentifier,
			Model = self.Model,
			Version = self.Version,
			PluginType = self.PluginType,
			DeviceSystemIdentifier = self.DeviceSystemIdentifier,
			ConnectionString = self.ConnectionString,
			NewDeviceArrived = self.NewDeviceArrived,
			RequestingClientIdentifier = self.RequestingClientIdentifier,
			Discovered = self.Discovered,
			PanelCodeStatus = self.PanelCodeStatus,
			ServiceIdentifier = self.ServiceIdentifier,
			DeviceState = self.DeviceState,
			PanelType = self.PanelType,
			ChannelType = self.ChannelType,
			ModemState = self.ModemState
		};
	}

	internal static RalroLin.Contract.CommunicationManager.ImportDeviceStatus ToContractImportDeviceStatus(this ServicesManager.CommunicationService.ImportDeviceStatus self) {
		return (RalroLin.Contract.CommunicationManager.ImportDeviceStatus)self;
	}

	/// <summary>
	/// This is the reverse of the contract-to-service mapping above and copies the same eighteen
	/// properties into a new contract object.
	/// </summary>
	internal static RalroLin.Contract.CommunicationManager.ServiceDeviceInfo ToContractDeviceInfo(this ServicesManager.CommunicationService.ServiceDeviceInfo self) {
		if (self == null)
			return null;
		return new RalroLin.Contract.CommunicationManager.ServiceDeviceInfo {
			DeviceIdentifier = self.DeviceIdentifier,
			CustomIdentifier = self.CustomIdentifier,
			SystemIdentifier = self.SystemIdentifier,
			DisplayIdentifier = self.DisplayIdentifier,
			Model = self.Model,
			Version = self.Version,
			PluginType = self.PluginType,
			DeviceSystemIdentifier = self.DeviceSystemIdentifier,
			ConnectionString = self.ConnectionString,
			NewDeviceArrived = self.NewDeviceArrived,
			RequestingClientIdentifier = self.RequestingClientIdentifier,
			Discovered = self.Discovered,
			PanelCodeStatus = self.PanelCodeStatus,
			ServiceIdentifier = self.ServiceIdentifier,
			DeviceState = self.DeviceState,
			PanelType = self.PanelType,
			ChannelType = self.ChannelType,
			ModemState = self.ModemState
		};
	}

	internal static RalroLin.Contract.CommunicationManager.OHRequestResult ToContractOhRequestResult(this ServicesManager.CommunicationService.OHRequestResult self) {
		if (self == null)
			return null;
		return new RalroLin.Contract.CommunicationManager.OHRequestResult {
			OHRequestState = self.OHRequestState,
			Message = self.Message
		};
	}

	internal static RalroLin.Contract.CommunicationManager.ModemStatus ToContractModemStatus(this ServicesManager.CommunicationService.ModemStatus self) {
		if (self == null)
			return null;
		return new RalroLin.Contract.CommunicationManager.ModemStatus {
			Identifier = self.Identifier,
			Description = self.Description,
			NetworkIdentifier = self.NetworkIdentifier,
			Status = self.Status,
			Suspended = self.Suspended,
			Ready = self.Ready
		};
	}

	internal static RalroLin.Contract.CommunicationManager.ServiceParams ToContractServiceParams(this ServicesManager.CommunicationService.ServiceParams self) {
		if (self == null)
			return null;
		return new RalroLin.Contract.CommunicationManager.ServiceParams {
			ClientsNumber = self.ClientsNumber,
			ServiceId = self.ServiceId,
			Registered = self.Registered,
			PSTNChannelsDefined = self.PSTNChannelsDefined,
			PSTNModemsReady = self.PSTNModemsReady,
			OHChannelsDefined = self.OHChannelsDefined,
			IsSchedulerAvailable = self.IsSchedulerAvailable,
			ConnectedPanels = self.ConnectedPanels,
			TDA75ChannelSupported = self.TDA75ChannelSupported
		};
	}

	internal static RalroLin.Contract.CommunicationManager.ErrorHandling ToContractErrorHandling(this ServicesManager.CommunicationService.ErrorHandling self) {
		if (self == null)
			return null;
		// Unlike the other classes, this one is built through its constructor. The code is cast by
		// number through ToContractErrorCode, while the reason and stack trace pass through
		// unchanged.
		return new RalroLin.Contract.CommunicationManager.ErrorHandling(
			ToContractErrorCode(self.Code),
			self.Reason,
			self.StackTrace
		);
	}

	internal static RalroLin.Contract.CommunicationManager.ErrorCode ToContractErrorCode(this ServicesManager.CommunicationService.ErrorCode self) {
		return (RalroLin.Contract.CommunicationManager.ErrorCode)self;
	}

	private sealed partial class AsyncContinuationState {
		public TaskCompletionSource<DBNull> CompletionSource;
		public AsyncCallback Callback;

		/// <summary>
		/// Settles the returned result the way the task ended, then calls the caller's callback
		/// with it.
		/// </summary>
		internal void OnTaskCompleted(Task task) {
			// A faulted task is checked first, and its inner exceptions are passed rather than the
			// AggregateException itself. Waiting on the returned task then exposes the original
			// errors instead of a nested aggregate.
			if (task.IsFaulted)
				CompletionSource.TrySetException(task.Exception.InnerExceptions);
			else if (task.IsCanceled)
				CompletionSource.TrySetCanceled();
			else
				CompletionSource.TrySetResult(DBNull.Value);
			// The callback runs only after the result is settled, so calling the matching end
			// method inside it finds a completed task. A null callback is skipped.
			Callback?.Invoke(CompletionSource.Task);
		}
	}
}
