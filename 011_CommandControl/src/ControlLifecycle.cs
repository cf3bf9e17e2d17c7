/*
 * Runs a one-shot operation guarded by a lock-free state number. The state is 0 before Start, 1
 * after Start, 2 once RequestCancel has caught it at 1, and 3 after Shutdown. Start runs Prepare
 * and then Run, and a failure in Run shuts down and rethrows. Shutdown can be reached from Stop,
 * Fail or a failed Run; it swaps in 3, and only the caller that finds another value runs OnCancel
 * and OnDispose. Completion handlers are notified only from Fail, and only when that Fail moved
 * the state to 3; RequestCancel schedules CheckCancellation, which ends in Fail.
 */
using System;
using System.Threading;
using EvteTix.Config;
using EvteTix.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel;

internal abstract class ControlLifecycle
{
	private readonly Func<IControlCamera> cameraProvider;

	private int state;

	/// <summary>
	/// A multicast completion handler, changed only through the compare-and-swap loops below and
	/// invoked from Fail with null or an error.
	/// </summary>
	private Action<ControlLifecycle, Exception> completed;

	private readonly IUdFailureLog failureLog;

	protected abstract void Prepare();

	protected abstract void OnDispose();

	protected abstract void Run();

	protected abstract bool IsRunning();

	protected abstract void OnCancel();

	internal ControlLifecycle(IUdFailureLog failureLog, Func<IControlCamera> cameraProvider)
	{
		this.failureLog = failureLog;
		Func<IControlCamera> func = cameraProvider;
		func();
		this.cameraProvider = func;
	}

	internal void AddCompletedHandler(Action<ControlLifecycle, Exception> handler)
	{
		Action<ControlLifecycle, Exception> current = completed;
		Action<ControlLifecycle, Exception> previous;
		// This is a lock-free add. If another thread replaced completed between the read and
		// CompareExchange, the returned value differs from previous and the loop retries with it,
		// so no concurrent add or remove is lost.
		do
		{
			previous = current;
			Action<ControlLifecycle, Exception> updated = (Action<ControlLifecycle, Exception>)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange(ref completed, updated, previous);
		}
		while (current != previous);
	}

	internal void RemoveCompletedHandler(Action<ControlLifecycle, Exception> handler)
	{
		Action<ControlLifecycle, Exception> current = completed;
		Action<ControlLifecycle, Exception> previous;
		do
		{
			previous = current;
			// Delegate.Remove returns the list unchanged when handler is absent, and null when it
			// removed the last entry.
			Action<ControlLifecycle, Exception> updated = (Action<ControlLifecycle, Exception>)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange(ref completed, updated, previous);
		}
		while (current != previous);
	}

	protected IUdFailureLog GetLog()
	{
		return failureLog;
	}

	protected IControlCamera GetCamera()
	{
		return cameraProvider();
	}

	internal void Start()
	{
		// Only the first call finds 0. Any later call, including one after Stop, throws, so an
		// instance can be started once.
		if (Interlocked.CompareExchange(ref state, 1, 0) != 0)
		{
			throw new InvalidOperationException();
		}
		// Prepare runs before the try, so only an exception from Run leads to Shutdown here.
		Prepare();
		try
		{
			Run();
		}
		catch (Exception ex)
		{
			if (GetLog().LogOn)
			{
				GetLog().Write(string.Format(StringResolver.GetString(1527020044), ex));
			}
			Shutdown();
			// The rethrow keeps the original stack trace, and completion handlers are not called
			// on this path.
			throw;
		}
		finally
		{
		}
	}

	internal void Stop()
	{
		Shutdown();
	}

	protected void Fail(Exception error)
	{
		// Shutdown returns the previous state. A value of 3 means another Stop or Fail already
		// moved the state to 3, so the handlers are not called a second time.
		if (Shutdown() == 3)
		{
			return;
		}
		Action<ControlLifecycle, Exception> action = completed;
		if (action != null)
		{
			action(this, error);
		}
	}

	protected void FailWithCode(int code)
	{
		// Codes 0 and 30 give a null error. Any other code, for example 5, becomes an Exception
		// whose message formats the resource PanelFaults names for that code, with the code as the
		// argument.
		Exception exception = ((code != 0 && code != 30) ? new Exception(CultureResources.Format(PanelFaults.GetResourceName(code), new object[1] { code })) : null);
		Fail(exception);
	}

	private int Shutdown()
	{
		// Exchange lets exactly one caller see a value other than 3, so OnCancel and OnDispose run
		// at most once.
		int previousState = Interlocked.Exchange(ref state, 3);
		if (previousState != 3)
		{
			// Any exception from OnCancel is logged and dropped so that OnDispose still runs.
			try
			{
				OnCancel();
			}
			catch (Exception ex)
			{
				if (GetLog().LogOn)
				{
					GetLog().Write(string.Format(StringResolver.GetString(1527020512), ex));
				}
			}
			// Only ObjectDisposedException is swallowed here. Any other exception from OnDispose
			// leaves Shutdown with the state already at 3.
			try
			{
				OnDispose();
			}
			catch (ObjectDisposedException disposedException)
			{
				if (GetLog().LogOn)
				{
					GetLog().Write(string.Format(StringResolver.GetString(1527020472), disposedException));
				}
			}
		}
		return previousState;
	}

	internal void RequestCancel()
	{
		// Moves 1 to 2 only while running. In any other state the value is left alone, but the
		// scheduled check and OnCancel below still happen.
		Interlocked.CompareExchange(ref state, 2, 1);
		Utilities.FireAndForget(GetLog(), StringResolver.GetString(1527020318), CheckCancellation, null);
		// OnCancel runs on the calling thread right away, while CheckCancellation is handed to
		// FireAndForget.
		OnCancel();
	}

	private void CheckCancellation(object context)
	{
		Thread.VolatileRead(ref state);
		Exception ex = null;
		try
		{
			// A cancellation error is created only when the operation no longer runs and the state
			// is not yet 3. If IsRunning is still true, ex stays null.
			if (!IsRunning() && Thread.VolatileRead(ref state) != 3)
			{
				ex = new OperationCanceledException(LocalizedResources.GetText009());
			}
		}
		catch (ObjectDisposedException disposedException)
		{
			if (GetLog().LogOn)
			{
				GetLog().Write(string.Format(StringResolver.GetString(1527020334), disposedException));
			}
		}
		catch (Exception exception)
		{
			if (GetLog().LogOn)
			{
				GetLog().Write(string.Format(StringResolver.GetString(1527019678), exception));
			}
		}
		// Fail is reached on every path. It gets null when IsRunning was true or threw, and it
		// returns early if the state is already 3.
		Fail(ex);
	}
}
