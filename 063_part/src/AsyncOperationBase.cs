using System;
using System.Threading;

/// <summary>
/// IAsyncResult of an operation completed once, with or without an error; the callback runs after
/// completion.
/// </summary>
internal abstract class AsyncOperationBase : IAsyncResult
{
    private readonly AsyncCallback _callback;
    private readonly object _state;
    private readonly ManualResetEvent _event = new ManualResetEvent(false);
    private int _completed;
    private Exception _error;

    protected AsyncOperationBase(AsyncCallback callback, object state)
    {
        _callback = callback;
        _state = state;
    }

    public object AsyncState
    {
        get { return _state; }
    }

    public WaitHandle AsyncWaitHandle
    {
        get { return _event; }
    }

    public bool CompletedSynchronously
    {
        get { return false; }
    }

    public bool IsCompleted
    {
        get { return Volatile.Read(ref _completed) != 0; }
    }

    /// <summary>
    /// The first call completes the operation; later calls are ignored.
    /// </summary>
    public void Complete(Exception error)
    {
        if (Interlocked.CompareExchange(ref _completed, 1, 0) != 0)
        {
            return;
        }

        _error = error;
        _event.Set();
        _callback?.Invoke(this);
    }

    /// <summary>
    /// Waits for completion and throws the error the operation ended with.
    /// </summary>
    public void WaitAndThrow()
    {
        _event.WaitOne();
        if (_error != null)
        {
            throw _error;
        }
    }
}
