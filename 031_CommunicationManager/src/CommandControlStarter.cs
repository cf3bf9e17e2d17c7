/*
 * Handles a start-command-and-control request: it logs the request, requires the client to be
 * registered, looks up the device handle and hands the actual start to a thread-pool work item.
 * The call returns before that work runs, and any failure up to queuing is logged instead of
 * thrown to the caller.
 */
using System;
using System.Threading;
using CommunicationManager.Properties;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Utilities;

internal sealed partial class CommandControlStarter : ICommandControlStarter
{
	internal CommandControlStarter(ActivityLog activityLog, IUdFailureLog failureLog, ILog log, ClientRegistry clientRegistry, DeviceHandleRegistry devices)
	{
		this.activityLog = activityLog;
		this.failureLog = failureLog;
		this.log = log;
		this.clientRegistry = clientRegistry;
		this.devices = devices;
	}

	void ICommandControlStarter.StartCommandAndControl(int clientId, int deviceId)
	{
		CommandControlStarter.StartState state = new CommandControlStarter.StartState();
		state.owner = this;
		try
		{
			this.activityLog.LogEvent(LogCategory.Request, Resources.ExecuteStartCreatingCommandControl, new object[]
			{
				clientId,
				deviceId
			});
			if (!this.clientRegistry.IsRegistered(clientId))
			{
				// Thrown only to reach the catch below, so an unregistered client ends as a logged
				// failure.
				throw new Exception(Resources.ExceptionClientIsNotRegistered);
			}
			// An unknown device id queues nothing and logs nothing beyond the request.
			if (this.devices.TryGetDevice(deviceId, out state.handle))
			{
				ThreadPool.QueueUserWorkItem(new WaitCallback(state.Start), null);
			}
		}
		catch (Exception ex)
		{
			if (this.failureLog.LogOn)
			{
				this.failureLog.Write(string.Format("Failed to start the command control {0},{1} because of {2}", clientId, deviceId, ex));
			}
			this.activityLog.LogException(ex, Resources.FailedStartCommandControl + Resources.Colon + ex.Message);
		}
	}

	private readonly ActivityLog activityLog;

	private readonly IUdFailureLog failureLog;

	private readonly ILog log;

	private readonly ClientRegistry clientRegistry;

	private readonly DeviceHandleRegistry devices;

	private sealed partial class StartState
	{
		/// <summary>
		/// Carries the owner and the looked-up handle to the pool thread; TryGetDevice fills the
		/// handle through its out parameter before queuing.
		/// </summary>
		public CommandControlStarter owner;

		public ConnectionHandle handle;
	}
}
