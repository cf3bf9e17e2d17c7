/*
 * Wraps a control started by IActiveSystemControl.BeginControl and guards its use with an integer
 * state changed only by compare-exchange, for example Idle to Busy and Busy to Idle or Faulted.
 * TryExecute runs caller actions only while Idle and pauses status polling during them. A one-shot
 * 500 ms timer polls Status, re-arms itself, and hands the result to HandleStatus, which calls the
 * subclass hooks or releases the control. Failures are stored in lastException and reported by
 * refreshing the observer.
 */
using System;
using System.Threading;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel;

internal abstract partial class ControlHost<TControl, TNotifier> : IErrorHolder where TControl : IControlGeneric where TNotifier : IStateChangeNotifier
{
	protected readonly IUdFailureLog failureLog;
	private readonly IActiveSystemControl systemControl;
	private readonly TNotifier observer;
	private readonly Func<TControl> controlFactory;
	private TControl control;
	private int state;
	private ControlState status;
	private Exception lastException;
	private Timer pollTimer;

	protected abstract void OnStatusReached(ControlState currentStatus);

	protected abstract void OnStatusStale(ControlState currentStatus);

	protected internal ControlHost(IUdFailureLog failureLog, IActiveSystemControl systemControl, TNotifier observer, int[] arguments) : this(failureLog, systemControl, observer)
	{
		// The factory gets its own copy, so the caller's later changes to the array do not reach
		// it.
		var copy = (int[])arguments.Clone();
		controlFactory = () => this.systemControl.BeginControl<TControl>(copy);
	}

	protected internal ControlHost(IUdFailureLog failureLog, IActiveSystemControl systemControl, TNotifier observer, string[] arguments) : this(failureLog, systemControl, observer)
	{
		var copy = (string[])arguments.Clone();
		controlFactory = () => this.systemControl.BeginControl<TControl>(copy);
	}

	private ControlHost(IUdFailureLog failureLog, IActiveSystemControl systemControl, TNotifier observer)
	{
		this.failureLog = failureLog;
		this.systemControl = systemControl;
		this.observer = observer;
	}

	protected internal TNotifier GetObserver() => observer;

	/// <summary>
	/// Throws ObjectDisposedException while no control is held.
	/// </summary>
	protected internal TControl GetControl()
	{
		TControl current = control;
		if (current == null) throw new ObjectDisposedException(ResourceDecoder.GetString(1698626700));

		return current;
	}

	Exception IErrorHolder.LastException()
	{
		ChangeState(HostState.Created, HostState.Starting);
		try
		{
			if (observer != null) observer.StartNotifying();

			ZalvaRel.Utilities.FireAndForget(failureLog, ResourceDecoder.GetString(1698625906), AcquireControl, null);
			if (observer != null) observer.StopNotifying();
		}
		catch (ObjectDisposedException exception)
		{
			if (failureLog.LogOn) failureLog.Write(string.Format(ResourceDecoder.GetString(1698625858), exception));
		}
		catch (Exception exception)
		{
			if (failureLog.LogOn) failureLog.Write(string.Format(ResourceDecoder.GetString(1698626036), exception));
			throw;
		}
		finally
		{
			ZalvaRel.Utilities.FireAndForget(failureLog, ResourceDecoder.GetString(1698625544), ReleaseSafely, null);
		}

		return lastException;
	}

	void IErrorHolder.ClearError()
	{
	}

	protected internal bool TryExecute(Action action)
	{
		// A faulted host refuses all further work. A host that is merely not Idle, for example
		// during a poll, returns false.
		if (Thread.VolatileRead(ref state) == (int)HostState.Faulted) throw new OperationCanceledException();
		if (!ChangeState(HostState.Idle, HostState.Busy)) return false;

		try
		{
			StopPolling();
			action();
			StartPolling();
			return ChangeState(HostState.Busy, HostState.Idle);
		}
		catch (ControlStatusChangedException exception)
		{
			status = exception.Status;
			StartPolling();
			ChangeState(HostState.Busy, HostState.Idle);
			NotifyChanged();
			return false;
		}
		catch (Exception exception)
		{
			ChangeState(HostState.Busy, HostState.Faulted);
			lastException = exception;
			if (observer != null) observer.Refresh();
			return false;
		}
	}

	protected internal void NotifyChanged() => ZalvaRel.Utilities.FireAndForget(failureLog, ResourceDecoder.GetString(1698625698), RaiseStatus, null);

	protected virtual void OnControlAttached(TControl attached)
	{
	}

	protected virtual void OnControlDetached(TControl detached)
	{
	}

	/// <summary>
	/// Returns true only if the state was expected and has now been replaced by next. A thread that
	/// loses the race sees false and changes nothing.
	/// </summary>
	private bool ChangeState(HostState expected, HostState next) => (int)expected == Interlocked.CompareExchange(ref state, (int)next, (int)expected);

	private void OnObserverStateChanged(object sender, EventArgs e) => ZalvaRel.Utilities.FireAndForget(failureLog, ResourceDecoder.GetString(1698625714), ReleaseSafely, null);

	private void StartPolling()
	{
		if (pollTimer != null) return;

		// The one-argument Timer constructor passes the timer itself as its state, which
		// PollStatus uses to recognise it.
		var timer = new Timer(PollStatus);
		timer.Change(500, -1);
		// If another thread installed a timer first, this one is discarded.
		if (Interlocked.CompareExchange(ref pollTimer, timer, null) != null) timer.Dispose();
	}

	private void StopPolling()
	{
		var timer = Interlocked.Exchange(ref pollTimer, null);
		timer?.Dispose();
	}

	private void PollStatus(object timerState)
	{
		var timer = (Timer)timerState;
		// Continues only if this timer is still the current one. A callback from a stopped or
		// replaced timer returns here.
		if (Interlocked.CompareExchange(ref pollTimer, null, timer) != timer) return;
		if (!ChangeState(HostState.Idle, HostState.Busy)) return;

		bool changed;
		try
		{
			ControlState previous = status;
			status = control.Status();
			changed = status != previous;
			if (!ChangeState(HostState.Busy, HostState.Idle)) return;

			StartPolling();
		}
		catch (Exception exception)
		{
			ChangeState(HostState.Busy, HostState.Faulted);
			lastException = exception;
			if (observer != null) observer.Refresh();

			return;
		}

		try
		{
			HandleStatus(changed);
		}
		catch (Exception exception)
		{
			if (failureLog.LogOn) failureLog.Write(string.Format(ResourceDecoder.GetString(1698626427), timer, exception));
			// Keeps the first recorded exception rather than overwriting it.
			Interlocked.CompareExchange(ref lastException, exception, null);
			if (observer != null) observer.Refresh();
		}
	}

	private void HandleStatus(bool changed)
	{
		ControlState current = status;
		// The unsigned cast groups status values 0 and 1 and excludes any negative value. Either
		// of these releases the control and, unless a cause is already known, records a generic
		// one.
		if ((uint)current <= 1u)
		{
			if (Thread.VolatileRead(ref state) != (int)HostState.Faulted && lastException == null) lastException = new Exception(LocalizedStrings.GetResourceText019());

			ReleaseSafely(null);
			if (observer != null) observer.Refresh();
		}
		else if (changed)
		{
			OnStatusReached(status);
		}
		else
		{
			OnStatusStale(status);
		}
	}

	private void ReleaseSafely(object unused)
	{
		try
		{
			ReleaseControl();
		}
		catch (Exception exception)
		{
			if (failureLog.LogOn) failureLog.Write(string.Format(ResourceDecoder.GetString(1698626447), exception));
		}
	}

	private void RaiseStatus(object unused) => HandleStatus(true);

	internal enum HostState
	{
		Created,
		Starting,
		Started,
		Idle,
		Busy,
		Faulted
	}
}
