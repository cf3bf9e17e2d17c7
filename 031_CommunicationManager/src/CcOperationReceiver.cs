/*
 * Receives a client's operation request and copies its arguments into a per-call context. It logs
 * the request and, when the device id is registered, queues the context's Execute on the thread
 * pool so the caller returns at once. Unknown device ids are dropped without an error. Failures
 * while logging, looking up or queuing go to the failure log when it is enabled and to the
 * activity log, and are not rethrown.
 */
using CommunicationManager.Properties;
using System;
using System.Threading;
using RalroLin.Api;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

internal sealed partial class CcOperationReceiver : ICcOperationReceiver
{
	private readonly ActivityLog _activityLog;
	private readonly IUdFailureLog _failureLog;
	private readonly ILog _log;
	private readonly DeviceHandleRegistry _devices;

	internal CcOperationReceiver(ActivityLog activityLog, IUdFailureLog failureLog, ILog log, DeviceHandleRegistry devices)
	{
		_activityLog = activityLog;
		_failureLog = failureLog;
		_log = log;
		_devices = devices;
	}

	void ICcOperationReceiver.PerformOperation(int clientId, int deviceId, int operation, int channel, int[] items, int flags, object[] payload)
	{
		var context = new CcOperationContext();
		context.Operation = operation;
		context.Channel = channel;
		context.Items = items;
		context.Flags = flags;
		context.Payload = payload;
		context.Owner = this;

		try
		{
			_activityLog.LogEvent(LogCategory.Request, StringLookup.GetString(282933224), new object[] { clientId, deviceId, context.Operation, context.Channel, context.Items.ToDelimitedString(), context.Flags, context.Payload.ToDelimitedString() });

			// TryGetDevice writes the handle straight into context.Result before the work item is
			// queued.
			if (_devices.TryGetDevice(deviceId, out context.Result))
			{
				ThreadPool.QueueUserWorkItem(context.Execute);
			}
		}
		catch (Exception e)
		{
			if (_failureLog.LogOn)
			{
				_failureLog.Write(string.Format(StringLookup.GetString(282932364), new object[] { clientId, deviceId, context.Operation, context.Channel, context.Items, context.Flags, context.Payload, e }));
			}

			_activityLog.LogException(e, Resources.FailedPerformCCOperation + StringLookup.GetString(282950750) + e.Message);
		}
	}

	private sealed partial class CcOperationContext
	{
		/// <summary>
		/// Per-request copy of the call's arguments plus the owning receiver and the resolved
		/// device handle.
		/// </summary>
		public int Operation;
		public int Channel;
		public int[] Items;
		public int Flags;
		public object[] Payload;
		public CcOperationReceiver Owner;
		public ConnectionHandle Result;
	}
}
