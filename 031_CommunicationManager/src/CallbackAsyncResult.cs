/*
 * Completion token for an asynchronous operation. A derived class finishes it through
 * SetException, which stores the exception, marks the operation complete, signals any wait handle
 * already created and then runs the callback on that same thread. GetException blocks until then
 * and returns the stored exception.
 */
using System;
using System.Threading;

internal class CallbackAsyncResult : IAsyncResult
{
	private readonly AsyncCallback _callback;
	private readonly object _state;
	private Exception _exception;
	private bool _completed;
	private ManualResetEvent _waitHandle;

	internal CallbackAsyncResult(AsyncCallback callback, object state)
	{
		_callback = callback;
		_state = state;
	}

	object IAsyncResult.AsyncState => _state;
	bool IAsyncResult.CompletedSynchronously => false;

	WaitHandle IAsyncResult.AsyncWaitHandle
	{
		get
		{
			var waitHandle = _waitHandle;

			if (waitHandle == null)
			{
				waitHandle = new ManualResetEvent(_completed);

				// Racing getters may each build a handle; only the first one published is kept,
				// and a completion that landed in the meantime is signalled here.
				if (Interlocked.CompareExchange(ref _waitHandle, waitHandle, null) != null)
					waitHandle = _waitHandle;
				else if (_completed)
					waitHandle.Set();
			}

			return waitHandle;
		}
	}

	bool IAsyncResult.IsCompleted
	{
		get
		{
			Thread.MemoryBarrier();
			return _completed;
		}
	}

	internal Exception GetException()
	{
		if (!_completed)
			((IAsyncResult)this).AsyncWaitHandle.WaitOne();

		return _exception;
	}

	protected void SetException(Exception exception)
	{
		_exception = exception;
		_completed = true;

		Thread.MemoryBarrier();

		var waitHandle = _waitHandle;

		if (waitHandle != null)
			waitHandle.Set();

		var callback = _callback;

		if (callback != null)
			callback(this);
	}
}
