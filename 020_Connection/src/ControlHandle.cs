/*
 * Runs a ControlSession's work on a dedicated background thread, started on demand and stopped
 * through the stopRequested flag guarded by syncRoot. RunOnWorker stops and replaces a thread that
 * was already started, installs a per-call callback in startCallback, starts the thread and waits
 * on the startCallback monitor, then rethrows any error left in its holder. On the worker,
 * RunWorkLoop invokes the callback with null once running and then idles until a stop is
 * requested; ThreadMain passes other exceptions to the callback or, when none is set, to the
 * status observer. The progress adapter turns each progress report into a cancellation check and
 * each warning into a status-observer warning.
 */
using System;
using System.Threading;
using SYTELOR.Panel.Connection;
using SYTELOR.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;
internal abstract partial class ControlHandle : ControlSession
{
	private sealed partial class ThreadErrorHolder
	{
		/// <summary>
		/// Read by RunOnWorker only after its start wait ends; a non-null value is rethrown on the
		/// calling thread.
		/// </summary>
		public Exception error;

		public ControlHandle owner;

		public ThreadErrorHolder()
		{
		}
	}

	private sealed partial class ProgressIndicatorAdapter : IUdProgressIndicator
	{
		private ControlHandle owner;

		public ProgressIndicatorAdapter()
		{
		}

		public void Warn(string message, Exception exception)
		{
			owner.ReportWarning(exception);
		}

		public void Progress(int value, string message)
		{
			// Value and message are ignored: each report is only a point where a pending stop
			// request ends the work with OperationCanceledException.
			owner.ThrowIfCancelled();
		}

		public void Start(string message, int total)
		{
		}

		public void Cancel()
		{
		}

		public void Finish()
		{
		}
	}

	private sealed partial class PanelStatusLogger : IPanelStatusObserver
	{
		private readonly IUdFailureLog failureLog;

		private readonly IPanelStatusObserver inner;

		internal PanelStatusLogger(IUdFailureLog failureLog, IPanelStatusObserver inner)
		{
			this.failureLog = failureLog;
			this.inner = inner;
		}

		internal sealed class TimedLogEntry
		{
			public PanelStatusLogger logOwner;

			public TimeSpan duration;
		}
	}

	private readonly IPanelStatusObserver statusObserver;

	private readonly IDisposable resource;

	private readonly object syncRoot = new object();

	private Atomic<Action<Exception>> startCallback = new Atomic<Action<Exception>>();

	private bool stopRequested;

	private Thread workerThread;

	protected abstract void DoWork();

	internal ControlHandle(CDC4Connection connection, IPanelStatusObserver observer, IDisposable resource)
		: base(connection, new ProgressIndicatorAdapter())
	{
		((ProgressIndicatorAdapter)GetProgressIndicator()).Attach(this);
		workerThread = new Thread(ThreadMain);
		// Background, so a thread still waiting for a stop request does not keep the process
		// alive.
		workerThread.IsBackground = true;
		statusObserver = new PanelStatusLogger(connection.GetFailureLog(), observer);
		this.resource = resource;
	}

	internal IPanelStatusObserver GetStatusObserver()
	{
		return statusObserver;
	}

	internal void RunOnWorker()
	{
		ThreadErrorHolder holder = new ThreadErrorHolder();
		holder.owner = this;
		// A clear Unstarted bit means this thread was started before; a Thread cannot be
		// restarted, so it is signalled, joined and replaced with a fresh one.
		if ((workerThread.ThreadState & System.Threading.ThreadState.Unstarted) == 0)
		{
			lock (syncRoot)
			{
				stopRequested = true;
				Monitor.Pulse(syncRoot);
			}
			workerThread.Join();
			// Cleared only after Join, so the old thread still sees the stop and the new thread
			// does not.
			stopRequested = false;
			workerThread = new Thread(ThreadMain);
			workerThread.IsBackground = true;
		}
		holder.error = null;
		Action<Exception> callback = new Action<Exception>(holder.SetResult);
		lock (startCallback)
		{
			// Succeeds only when no other call's callback is installed; otherwise this call waits
			// on the startCallback monitor until it is pulsed, then tries again.
			while (!startCallback.CompareAndSet((Action<Exception>)null, callback))
			{
				Monitor.Wait(startCallback);
			}
			workerThread.Start();
			// Releases the startCallback lock and blocks until another thread pulses it;
			// holder.error is read only after this returns.
			Monitor.Wait(startCallback);
		}
		if (holder.error != null)
		{
			holder.error.PreserveStackTrace();
			throw holder.error;
		}
	}

	internal void Shutdown()
	{
		lock (syncRoot)
		{
			stopRequested = true;
			Monitor.Pulse(syncRoot);
		}
		if ((workerThread.ThreadState & System.Threading.ThreadState.Unstarted) == 0)
		{
			// Polls in one-second joins with no upper bound, so Shutdown returns only once the
			// worker has exited.
			while (!workerThread.Join(1000))
			{
			}
		}
		if (resource != null)
		{
			resource.Dispose();
		}
	}

	protected void ThrowIfCancelled()
	{
		if (stopRequested)
		{
			throw new OperationCanceledException();
		}
	}

	protected override void RunWorkLoop()
	{
		// Called with null to tell the waiting RunOnWorker call that the worker started without
		// error.
		startCallback.Value(null);
		while (true)
		{
			ThrowIfCancelled();
			lock (syncRoot)
			{
				// Once the flag is set, the loop exits and the next ThrowIfCancelled throws
				// OperationCanceledException, which ThreadMain treats as a normal end.
				while (!stopRequested)
				{
					Monitor.Wait(syncRoot);
				}
			}
		}
	}

	private void ThreadMain(object state)
	{
		try
		{
			base.Run(null);
		}
		catch (OperationCanceledException)
		{
		}
		catch (Exception ex)
		{
			(startCallback.Value ?? new Action<Exception>(statusObserver.Warn))(ex);
		}
	}

	private void ReportWarning(Exception exception)
	{
		statusObserver.Warn(exception);
	}
}
