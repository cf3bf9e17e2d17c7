// The rest of ControlHost (its begin and release of the panel control), written from its callers: its
// start queues AcquireControl and, once the observer stops notifying, the release (ReleaseSafely runs
// ReleaseControl); an observer whose state changes (its window closing) releases the control too. It
// begins and releases the control as ControlBase (the control-side version of this host) does.
using System;
using System.Threading;

internal abstract partial class ControlHost<TControl, TNotifier>
{
	private readonly object controlLock = new object();

	/// <summary>
	/// Begins the control on the panel connection, follows the observer's state and reads the first
	/// status; the poll then follows the status every 500 ms.
	/// </summary>
	private void AcquireControl(object unused)
	{
		try
		{
			TControl acquired = controlFactory();
			lock (controlLock)
			{
				control = acquired;
			}

			if (observer != null) observer.AddStateChanged(OnObserverStateChanged);
			OnControlAttached(acquired);
			ChangeState(HostState.Starting, HostState.Started);
			status = acquired.Status();
			ChangeState(HostState.Started, HostState.Idle);
			StartPolling();
			NotifyChanged();
		}
		catch (Exception exception)
		{
			// A refused control faults the host; the observer is told to show it.
			if (failureLog.LogOn) failureLog.Write(exception.ToString());
			Interlocked.Exchange(ref state, (int)HostState.Faulted);
			lastException = exception;
			if (observer != null) observer.Refresh();
		}
	}

	/// <summary>
	/// Stops the poll, stops following the observer and disposes the control; releasing twice does
	/// nothing.
	/// </summary>
	private void ReleaseControl()
	{
		StopPolling();
		TControl released;
		lock (controlLock)
		{
			released = control;
			control = default(TControl);
		}

		if (released == null) return;

		if (observer != null) observer.RemoveStateChanged(OnObserverStateChanged);
		try
		{
			OnControlDetached(released);
		}
		finally
		{
			released.Dispose();
		}
	}
}
