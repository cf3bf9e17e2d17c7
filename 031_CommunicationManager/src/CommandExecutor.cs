/*
 * Runs a command on a thread-pool work item and makes the caller wait at most five seconds for its
 * boolean result. The id, both integers and the argument array travel in a state object whose
 * completion source the work item is expected to complete. A timeout, a faulted or cancelled task,
 * or any other exception all end as false, with the fault and other cases logged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunicationManager.Properties;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Utilities;

internal sealed partial class CommandExecutor : ICommandRunner
{
	internal CommandExecutor(ActivityLog activityLog, IUdFailureLog failureLog, ClientRegistry clientRegistry, DeviceHandleRegistry devices)
	{
		this.activityLog = activityLog;
		this.failureLog = failureLog;
		this.clientRegistry = clientRegistry;
		this.devices = devices;
	}

	bool ICommandRunner.ExecuteCommand(int commandId, int arg1, int arg2, object[] args)
	{
		CommandExecutor.WorkItemState state = new CommandExecutor.WorkItemState();
		state.owner = this;
		state.commandId = commandId;
		state.arg1 = arg1;
		state.arg2 = arg2;
		state.args = args;
		// Continuations of the completion source run asynchronously, so completing it does not run
		// waiting code inline on the pool thread.
		state.completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
		ThreadPool.QueueUserWorkItem(new WaitCallback(state.Run), null);
		bool result;
		try
		{
			Task<bool> task = state.completion.Task;
			if (!task.Wait(this.timeout))
			{
				// On timeout the task is marked cancelled; the queued work item is not stopped and
				// may still be running.
				state.completion.TrySetCanceled();
				result = false;
			}
			else
			{
				result = task.Result;
			}
		}
		catch (AggregateException ex)
		{
			Exception innerException = ex.InnerException;
			if (innerException != null)
			{
				this.activityLog.LogException(innerException, Resources.ExecuteCommandFailed + Resources.Colon + innerException.Message);
			}
			result = false;
		}
		catch (Exception ex2)
		{
			if (this.failureLog.LogOn)
			{
				this.failureLog.Write(string.Format(Resources.FailedToQueueCommand, new object[]
				{
					state.commandId,
					state.arg1,
					state.arg2,
					state.args,
					ex2
				}));
			}
			result = false;
		}
		return result;
	}

	private readonly TimeSpan timeout = TimeSpan.FromSeconds(5.0);

	private readonly ActivityLog activityLog;

	private readonly IUdFailureLog failureLog;

	private readonly ClientRegistry clientRegistry;

	private readonly DeviceHandleRegistry devices;

	private sealed partial class WorkItemState
	{
		public CommandExecutor owner;

		public int commandId;

		public int arg1;

		public int arg2;

		public object[] args;

		public TaskCompletionSource<bool> completion;
	}
}
