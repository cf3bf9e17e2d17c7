/*
 * Runs one job over a panel connection. Execute binds the job as the connection's active
 * operation, reports progress 0, runs the subclass's open and prepare steps and then the caller's
 * action, waits two seconds, and reports 100. IO and timeout failures are rethrown, and the
 * finally block then drops the connection and restarts background polling with false. A thread
 * abort instead runs OnAbort and ignores any exception it raises.
 */
using System;
using System.IO;
using System.Threading;
using Ace;
using Classic.Panel.Connection;
using UdPluginApi.Utilities;

internal abstract class ConnectionJob {
	private readonly ClassicConnection connection;
	private readonly IUdProgressIndicator progress;
	protected abstract void ReleaseResources();
	protected abstract void OpenStep();
	protected abstract void PrepareStep();
	internal abstract bool HandleMessage(IMessage message);
	internal ConnectionJob(ClassicConnection connection, IUdProgressIndicator progress) {
		this.connection = connection;
		this.progress = progress;
	}
	internal ClassicConnection Connection() {
		return connection;
	}
	internal IUdProgressIndicator ProgressIndicator() {
		return progress;
	}
	internal void LogFailure(Exception exception) {
		progress.Warn(string.Empty, exception);
	}
	internal void Execute(Action action) {
		bool bound = false;
		bool failed = false;
		try {
			connection.BindActiveOperation(this);
			// The flag is set only after BindActiveOperation returns, so the finally block unbinds
			// only a job that was actually bound.
			bound = true;
			progress.Progress(0, (string)null);
			OpenStep();
			PrepareStep();
			action?.Invoke();
			Thread.Sleep(2000);
			progress.Progress(100, (string)null);
		} catch (IOException) {
			failed = true;
			throw;
		} catch (TimeoutException) {
			failed = true;
			throw;
		} catch (ThreadAbortException) {
			try {
				OnAbort();
			} catch (Exception) {
			}
		} finally {
			if (bound) {
				connection.UnbindActiveOperation(this);
			}
			// Only IO and timeout failures set this flag; other exceptions still unbind the job
			// but leave the connection open.
			if (failed) {
				connection.DropConnection();
				connection.StartBackgroundPoll(false);
			}
		}
	}
	protected virtual void OnAbort() {
	}
}
