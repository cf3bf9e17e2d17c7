/*
 * Handles a reconnect-command-and-control request: it logs the client id, device id and client
 * name, looks up the device handle and queues the reconnect on the thread pool. It returns before
 * the reconnect runs; failures up to queuing are logged, not thrown, and an unknown device queues
 * nothing.
 */
using System;
using System.Threading;
using CommunicationManager.Properties;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Utilities;

internal sealed partial class ReconnectHandler : IReconnectHandler
{
	internal ReconnectHandler(ActivityLog activityLog, IUdFailureLog failureLog, ILog log, DeviceHandleRegistry devices)
	{
		this.activityLog = activityLog;
		this.failureLog = failureLog;
		this.log = log;
		this.devices = devices;
	}

	void IReconnectHandler.ReconnectCommandAndControl(int clientId, int deviceId, string clientName)
	{
		ReconnectHandler.ReconnectState state = new ReconnectHandler.ReconnectState();
		state.clientName = clientName;
		state.owner = this;
		try
		{
			this.activityLog.LogEvent(LogCategory.Request, Resources.CommandRequest, new object[]
			{
				clientId,
				deviceId,
				state.clientName
			});
			if (this.devices.TryGetDevice(deviceId, out state.handle))
			{
				ThreadPool.QueueUserWorkItem(new WaitCallback(state.Reconnect), null);
			}
		}
		catch (Exception ex)
		{
			if (this.failureLog.LogOn)
			{
				this.failureLog.Write(string.Format("Failed to start the command control {0},{1}, {2} because of {3}", new object[]
				{
					clientId,
					deviceId,
					state.clientName,
					ex
				}));
			}
			this.activityLog.LogException(ex, Resources.FailedReconnectCC + Resources.Colon + ex.Message);
		}
	}

	private readonly ActivityLog activityLog;

	private readonly IUdFailureLog failureLog;

	private readonly ILog log;

	private readonly DeviceHandleRegistry devices;

	private sealed partial class ReconnectState
	{
		/// <summary>
		/// State handed to the pool thread; TryGetDevice fills the handle through its out parameter
		/// before queuing.
		/// </summary>
		public string clientName;

		public ReconnectHandler owner;

		public ConnectionHandle handle;
	}
}
