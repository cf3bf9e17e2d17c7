/*
 * Relays panel connection callbacks to an ICommunicationClient, turning each one into a call on
 * the client that returns a Task. The plain void callbacks queue that client call on a thread pool
 * thread and return at once, and failures are only logged. The Begin/End pairs expose the same
 * client calls through the IAsyncResult pattern: Begin wraps the client's task with
 * ContractMappers.ToAsyncResult, and End casts the result back to Task and blocks on it. Device
 * info is mapped to the contract type before it is forwarded. The only state is the client
 * reference given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using ServicesManager.CommunicationService;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using ZalvaRel;

using ServiceDeviceInfo = ServicesManager.CommunicationService.ServiceDeviceInfo;

internal sealed class PanelCallbackRelay : IPanelConnectionCallback
{
	/// <summary>
	/// Target of every forwarded call. It is set once and never checked for null, so a null client
	/// shows up only when a callback runs.
	/// </summary>
	private readonly ICommunicationClient _communicationClient;

	internal PanelCallbackRelay(ICommunicationClient communicationClient)
	{
		_communicationClient = communicationClient;
	}

	#region Utility methods

	/// <summary>
	/// Takes an Action; async lambdas bind to the Func&lt;Task&gt; overload below instead.
	/// </summary>
	private void CallAsync(Action action)
	{
		// QueueUserWorkItem returns at once, so the caller neither waits for action nor sees
		// anything it throws.
		System.Threading.ThreadPool.QueueUserWorkItem(_ => action());
	}

	/// <summary>
	/// Runs the task-returning callback on a pool thread. A failed client task is logged rather
	/// than rethrown.
	/// </summary>
	private void CallAsync(Func<Task> action)
	{
		// The task returned by action() gets a continuation that runs only when the task faults,
		// and it logs t.Exception, the AggregateException holding every inner failure. A task that
		// completes normally is not logged. Work items run concurrently, so two callbacks queued
		// back to back can reach the client in either order.
		System.Threading.ThreadPool.QueueUserWorkItem(_ => action().ContinueWith(t => { new Dbg(String.Format("Relayed callback failed. {0}", t.Exception), "PanelCallbackRelay.CallAsync"); }, TaskContinuationOptions.OnlyOnFaulted));
	}

	#endregion

	#region IPanelConnectionCallback

	/// <summary>
	/// Each void callback returns as soon as its work is queued. The panel side gets no result and
	/// no exception from the client.
	/// </summary>
	void IPanelConnectionCallback.DeviceStateChanged(int panelId, UdDeviceState state, int reason)
	{
		// The lambda captures panelId, state and reason. For example, DeviceStateChanged(3, s, 0)
		// returns at once, and a pool thread later awaits client.DeviceStateChanged(3, s, 0).
		CallAsync(async () => await _communicationClient.DeviceStateChanged(panelId, state, reason));
	}

	void IPanelConnectionCallback.DeviceProgressChanged(int panelId, bool panelMode, string logMessage, int permanentError, string uid, UdProgressError errorCode, int progressType, int connectProgress, bool fullSynchronization)
	{
		CallAsync(async () => await _communicationClient.DeviceProgressChanged(panelId, panelMode, logMessage, permanentError, uid, errorCode, progressType, connectProgress, fullSynchronization));
	}

	void IPanelConnectionCallback.DeviceFlagsChanged(int panelId, int nbOfflineEvents, int nbOutdatedPluginFiles, Dictionary<string, bool> flags)
	{
		// The flags dictionary reference is captured as it is. Changes the caller makes after this
		// returns can be seen by the queued client call.
		CallAsync(async () => await _communicationClient.DeviceFlagsChanged(panelId, nbOfflineEvents, nbOutdatedPluginFiles, flags));
	}

	void IPanelConnectionCallback.DeviceTimeChanged(int panelId, TimeSpan time, int slot, int slotNumber, int slotPriority, int cardReaderTimeOut, int doorOpenTimeOut)
	{
		CallAsync(async () => await _communicationClient.DeviceTimeChanged(panelId, time, slot, slotNumber, slotPriority, cardReaderTimeOut, doorOpenTimeOut));
	}

	void IPanelConnectionCallback.DeviceLiveLogChanged(int panelId, DateTime deviceDateTime, int logType, int logSubtype, int intValue1, int intValue2, int intValue3, string stringValue, int? commErrorId, long? logID)
	{
		CallAsync(async () => await _communicationClient.DeviceLiveLogChanged(panelId, deviceDateTime, logType, logSubtype, intValue1, intValue2, intValue3, stringValue, commErrorId, logID));
	}

	void IPanelConnectionCallback.FileInfo(int code, byte[] data, ContentType contentType, DocumentType documentType)
	{
		// data is captured by reference, like flags, and is read only when the queued call runs.
		CallAsync(async () => await _communicationClient.FileInfo(code, data, contentType, documentType));
	}

	void IPanelConnectionCallback.TestCall()
	{
		CallAsync(async () => await _communicationClient.TestCall());
	}

	void IPanelConnectionCallback.DeviceArrived(ServiceDeviceInfo deviceInfo)
	{
		// The log entry is written on the calling thread before queuing, so it exists even if the
		// forward fails later.
		new Dbg(String.Format("Received DeviceArrived Call. {0}", deviceInfo), "ICommunicationTaskCallback.DeviceArrived");
		// The mapping runs inside the lambda on the pool thread. If ToContractDeviceInfo throws,
		// the task faults and CallAsync logs it instead of throwing to the caller.
		CallAsync(async () => await _communicationClient.DeviceArrived(ContractMappers.ToContractDeviceInfo(deviceInfo)));
	}

	void IPanelConnectionCallback.DeviceControlProgressChanged(int deviceControlId, int progressStep, string message, UdLogSeverity severity)
	{
		CallAsync(async () => await _communicationClient.DeviceControlProgressChanged(deviceControlId, progressStep, message, severity));
	}

	void IPanelConnectionCallback.DeviceControlViewChanged(int deviceControlId, int processStatus, int currentProgressStep, int totalProgressSteps, int progressBarType, object[] argument, int imageWidth, byte[] imageData)
	{
		// argument and imageData are passed through unchanged, just as the Begin variant passes
		// them.
		CallAsync(async () => await _communicationClient.DeviceControlViewChanged(deviceControlId, processStatus, currentProgressStep, totalProgressSteps, progressBarType, argument, imageWidth, imageData));
	}

	void IPanelConnectionCallback.PhysicalDeviceInfo(ServiceDeviceInfo deviceInfo)
	{
		// Same as DeviceArrived but without the log line. Mapping failures are caught by
		// CallAsync's fault logging.
		CallAsync(async () => await _communicationClient.PhysicalDeviceInfo(ContractMappers.ToContractDeviceInfo(deviceInfo)));
	}

	/// <summary>
	/// Unlike the void callbacks, each Begin method calls the client on the caller's thread. The
	/// client call has already started when Begin returns its wrapped task.
	/// </summary>
	IAsyncResult IPanelConnectionCallback.BeginDeviceStateChanged(int panelId, UdDeviceState state, int reason, AsyncCallback callback, object asyncState)
	{
		// callback and asyncState are handed to ToAsyncResult unchanged. Whatever it returns must
		// still be castable to Task for EndDeviceStateChanged.
		return ContractMappers.ToAsyncResult(_communicationClient.DeviceStateChanged(panelId, state, reason), callback, asyncState);
	}

	IAsyncResult IPanelConnectionCallback.BeginDeviceProgressChanged(int panelId, bool panelMode, string logMessage, int permanentError, string uid, UdProgressError errorCode, int progressType, int connectProgress, bool fullSynchronization, AsyncCallback callback, object asyncState)
	{
		return ContractMappers.ToAsyncResult(_communicationClient.DeviceProgressChanged(panelId, panelMode, logMessage, permanentError, uid, errorCode, progressType, connectProgress, fullSynchronization), callback, asyncState);
	}

	IAsyncResult IPanelConnectionCallback.BeginDeviceFlagsChanged(int panelId, int nbOfflineEvents, int nbOutdatedPluginFiles, Dictionary<string, bool> flags, AsyncCallback callback, object asyncState)
	{
		return ContractMappers.ToAsyncResult(_communicationClient.DeviceFlagsChanged(panelId, nbOfflineEvents, nbOutdatedPluginFiles, flags), callback, asyncState);
	}

	IAsyncResult IPanelConnectionCallback.BeginDeviceTimeChanged(int panelId, TimeSpan time, int slot, int slotNumber, int slotPriority, int cardReaderTimeOut, int doorOpenTimeOut, AsyncCallback callback, object asyncState)
	{
		return ContractMappers.ToAsyncResult(_communicationClient.DeviceTimeChanged(panelId, time, slot, slotNumber, slotPriority, cardReaderTimeOut, doorOpenTimeOut), callback, asyncState);
	}

	IAsyncResult IPanelConnectionCallback.BeginDeviceLiveLogChanged(int panelId, DateTime deviceDateTime, int logType, int logSubtype, int intValue1, int intValue2, int intValue3, string stringValue, int? commErrorId, long? logID, AsyncCallback callback, object asyncState)
	{
		return ContractMappers.ToAsyncResult(_communicationClient.DeviceLiveLogChanged(panelId, deviceDateTime, logType, logSubtype, intValue1, intValue2, intValue3, stringValue, commErrorId, logID), callback, asyncState);
	}

	IAsyncResult IPanelConnectionCallback.BeginFileInfo(int code, byte[] data, ContentType contentType, DocumentType documentType, AsyncCallback callback, object asyncState)
	{
		return ContractMappers.ToAsyncResult(_communicationClient.FileInfo(code, data, contentType, documentType), callback, asyncState);
	}

	IAsyncResult IPanelConnectionCallback.BeginTestCall(AsyncCallback callback, object asyncState)
	{
		// TestCall takes no arguments, so the wrapped client task is the only payload.
		return ContractMappers.ToAsyncResult(_communicationClient.TestCall(), callback, asyncState);
	}

	IAsyncResult IPanelConnectionCallback.BeginDeviceArrived(ServiceDeviceInfo deviceInfo, AsyncCallback callback, object asyncState)
	{
		new Dbg(String.Format("Received DeviceArrived Call. {0}", deviceInfo), "ICommunicationTaskCallback.BeginDeviceArrived");
		// Here the mapping runs synchronously before the client is called. A mapping exception
		// therefore propagates out of BeginDeviceArrived instead of being logged as a faulted
		// task.
		return ContractMappers.ToAsyncResult(_communicationClient.DeviceArrived(ContractMappers.ToContractDeviceInfo(deviceInfo)), callback, asyncState);
	}

	IAsyncResult IPanelConnectionCallback.BeginDeviceControlProgressChanged(int deviceControlId, int progressStep, string message, UdLogSeverity severity, AsyncCallback callback, object asyncState)
	{
		return ContractMappers.ToAsyncResult(_communicationClient.DeviceControlProgressChanged(deviceControlId, progressStep, message, severity), callback, asyncState);
	}

	IAsyncResult IPanelConnectionCallback.BeginDeviceControlViewChanged(int deviceControlId, int processStatus, int currentProgressStep, int totalProgressSteps, int progressBarType, object[] argument, int imageWidth, byte[] imageData, AsyncCallback callback, object asyncState)
	{
		return ContractMappers.ToAsyncResult(_communicationClient.DeviceControlViewChanged(deviceControlId, processStatus, currentProgressStep, totalProgressSteps, progressBarType, argument, imageWidth, imageData), callback, asyncState);
	}

	IAsyncResult IPanelConnectionCallback.BeginPhysicalDeviceInfo(ServiceDeviceInfo deviceInfo, AsyncCallback callback, object asyncState)
	{
		// The device info is mapped on the caller's thread, as in BeginDeviceArrived.
		return ContractMappers.ToAsyncResult(_communicationClient.PhysicalDeviceInfo(ContractMappers.ToContractDeviceInfo(deviceInfo)), callback, asyncState);
	}


	/// <summary>
	/// The cast requires the IAsyncResult from the matching Begin call. Any other implementation
	/// throws InvalidCastException. Wait blocks until the client task ends and rethrows its failure
	/// as an AggregateException.
	/// </summary>
	void IPanelConnectionCallback.EndDeviceStateChanged(IAsyncResult result)
	{
		((Task)result).Wait();
	}

	void IPanelConnectionCallback.EndDeviceProgressChanged(IAsyncResult result)
	{
		((Task)result).Wait();
	}

	void IPanelConnectionCallback.EndDeviceFlagsChanged(IAsyncResult result)
	{
		((Task)result).Wait();
	}

	void IPanelConnectionCallback.EndDeviceTimeChanged(IAsyncResult result)
	{
		((Task)result).Wait();
	}

	void IPanelConnectionCallback.EndDeviceLiveLogChanged(IAsyncResult result)
	{
		((Task)result).Wait();
	}

	/// <summary>
	/// Waits on the task of the FileInfo forward. A fault in the client call surfaces here, not in
	/// BeginFileInfo.
	/// </summary>
	void IPanelConnectionCallback.EndFileInfo(IAsyncResult result)
	{
		((Task)result).Wait();
	}

	void IPanelConnectionCallback.EndTestCall(IAsyncResult result)
	{
		((Task)result).Wait();
	}

	/// <summary>
	/// Because DeviceArrived is logged in Begin, a failure raised here has no matching failure log
	/// from this class.
	/// </summary>
	void IPanelConnectionCallback.EndDeviceArrived(IAsyncResult result)
	{
		((Task)result).Wait();
	}

	void IPanelConnectionCallback.EndDeviceControlProgressChanged(IAsyncResult result)
	{
		((Task)result).Wait();
	}

	void IPanelConnectionCallback.EndDeviceControlViewChanged(IAsyncResult result)
	{
		((Task)result).Wait();
	}

	/// <summary>
	/// Same pattern as every End method: blocking cast-and-wait, with no timeout. A client task
	/// that never completes keeps the calling thread waiting.
	/// </summary>
	void IPanelConnectionCallback.EndPhysicalDeviceInfo(IAsyncResult result)
	{
		((Task)result).Wait();
	}


	#endregion
}
