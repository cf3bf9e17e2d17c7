using System;
using System.Threading;
using Ace;
using Ace.Ats;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

/// <summary>
/// Represents an asynchronous send operation that retries the request when it fails
/// </summary>
internal sealed class SendAsyncResult : IAsyncResult
{
    private readonly object _theLock;

    private readonly ISender _sender;

    private readonly IMessage _message;

    private readonly AsyncCallback _callback;

    private readonly object _asyncState;

    private readonly int _timeoutMs;

    private readonly int _maxRetryAttempts;

    private ManualResetEvent _asyncWaitHandle;

    private IAsyncResult _beginSendAsyncResult;

    private Exception _faultException;

    private IMessage _message_;

    private int _retryAttempts;

    private int _retryRetryAttempts;

    private Timer _timer;

    private readonly IUdFailureLog _failureLog;

    /// <summary>
    /// State: -1 not started, 0 running, 1 completed, 2 result taken by End.
    /// </summary>
    private int _iDone = -1;

    /// <summary>
    /// Initializes the instance of this type
    /// </summary>
    /// <param name="failureLog">The failure log</param>
    /// <param name="sender">The sender</param>
    /// <param name="message">The message</param>
    /// <param name="timeoutMs">The request timeout in ms</param>
    /// <param name="maxRetryAttempts">The maximum retry attempts count</param>
    /// <param name="callback">The callback invoked by the underlying system at the end of the specified operation</param>
    /// <param name="asyncState">The user-provided object containing state information for this operation</param>
    internal SendAsyncResult(IUdFailureLog failureLog, ISender sender, IMessage message, int timeoutMs, int maxRetryAttempts, AsyncCallback callback, object asyncState)
    {
        _failureLog = failureLog;

        _theLock = new object();

        _sender = sender;
        _message = message;

        _timeoutMs = timeoutMs;
        _maxRetryAttempts = maxRetryAttempts;

        _callback = callback;
        _asyncState = asyncState;
    }

    IUdFailureLog GetFailureLog()
    {
        return _failureLog;
    }

    object IAsyncResult.AsyncState
    {
        get
        {
            return _asyncState;
        }
    }

    /// <summary>
    /// Returns true if the operation is completed, otherwise false
    /// </summary>
    public bool IsCompleted
    {
        get
        {
            // The barrier makes a completion written on another thread visible before _iDone is
            // read.
            Thread.MemoryBarrier();

            return _iDone > 0;
        }
    }

    /// <summary>
    /// Gets the handle that is signaled when the operation completes
    /// </summary>
    public WaitHandle AsyncWaitHandle
    {
        get
        {
            if (_asyncWaitHandle == null)
            {
                // The event is created already set if the work is done; the recheck after
                // publishing covers completion landing between the read and the publish.
                var done = IsCompleted;
                var manualResetEvent = new ManualResetEvent(done);
                if (Interlocked.CompareExchange(ref _asyncWaitHandle, manualResetEvent, null) != null)
                {
                    // Another thread published its handle first; this one is discarded so all
                    // waiters share one event.
                    manualResetEvent.Close();
                }
                else if (!done && IsCompleted)
                {
                    _asyncWaitHandle.Set();
                }
            }

            return _asyncWaitHandle;
        }
    }

    bool IAsyncResult.CompletedSynchronously
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Starts the operation
    /// </summary>
    internal void Begin()
    {
        // Begin may run only once; a second call throws.
        if (Interlocked.CompareExchange(ref _iDone, 0, -1) != -1)
        {
            throw new InvalidOperationException();
        }

        BeginSendInternal();
    }

    /// <summary>
    /// Carries over the received message
    /// </summary>
    /// <returns>The received message</returns>
    internal IMessage End()
    {
        if (_iDone == 0)
        {
            AsyncWaitHandle.WaitOne();
        }

        // End may be called only once after completion; a second call sees 2 and throws.
        if (_iDone != 1)
        {
            throw new InvalidOperationException();
        }

        _iDone = 2;

        if (_faultException != null)
        {
            throw _faultException;
        }

        return _message_;
    }

    /// <summary>
    /// Sends the message
    /// </summary>
    void BeginSendInternal()
    {
        var asyncResult = this;

        // Holding the lock while storing _beginSendAsyncResult keeps a fast completion from
        // reading it in EndBeginSend before it is assigned.
        Monitor.Enter(asyncResult._theLock);
        try
        {
            _beginSendAsyncResult = _sender.BeginSend(_message, _timeoutMs, 0, EndBeginSend, null);
        }
        finally
        {
            Monitor.Exit(asyncResult._theLock);
        }
    }

    /// <summary>
    /// Ends the pending asynchronous operation
    /// </summary>
    void EndBeginSend(object state)
    {
        try
        {
            lock (_theLock)
            {
                _message_ = _sender.EndSend(_beginSendAsyncResult);
            }

            SetCompleteOnOtherThread();
        }
        catch (TimeoutException e1)
        {
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(String.Format(StringTable.Get(-305027258), e1));
            }
            // Timeouts are retried up to _maxRetryAttempts times after the first try, each retry
            // first pinging the parent device.
            if (_retryAttempts >= _maxRetryAttempts)
            {
                SetComplete(e1);
            }
            else
            {
                _retryAttempts++;
                SendRetryAttempt();
            }
        }
        catch (AtsFaultException e2) when (e2.Code == 21)
        {
            if (_retryRetryAttempts >= 5)
            {
                SetComplete(e2);
            }
            else
            {
                _retryRetryAttempts++;
                LaunchRetryTimer(1000, BeginSendInternalRetry);
            }
        }
        catch (Exception e3)
        {
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(String.Format(StringTable.Get(-305027258), e3));
            }
            SetComplete(e3);
        }
    }

    /// <summary>
    /// Sends the retry attempt
    /// </summary>
    void SendRetryAttempt()
    {
        var rasDevice = default(AtsRasDevice);
        var dgpDevice = default(AtsDgpDevice);
        var sender = _sender;
        // For RAS or DGP devices the parent is contacted before resending; other senders just wait
        // and resend.
        if ((rasDevice = sender as AtsRasDevice) != null)
        {
            SendRetryAttempt(rasDevice.Parent, EndSendRetryAttempt);

            return;
        }
        if ((dgpDevice = sender as AtsDgpDevice) != null)
        {
            SendRetryAttempt(dgpDevice.Parent, EndSendRetryAttempt);

            return;
        }
        LaunchRetryTimer(_timeoutMs / 2, SendRetryAttempt);
    }

    /// <summary>
    /// Sends a request to the specified sender before the retry
    /// </summary>
    /// <param name="sender">The sender that initiates the retry</param>
    /// <param name="callback">The callback to be invoked to signal the end of the asynchronous operation</param>
    void SendRetryAttempt(ISender sender, AsyncCallback callback)
    {
        try
        {
            var message = MessageFactories.GetDefault().CreateMessage(StringTable.Get(-305082119));
            // AsyncState carries the parent so the completion can call EndSend on it.
            sender.BeginSend(message, _timeoutMs, _maxRetryAttempts, callback, sender);
        }
        catch (Exception e)
        {
            SetComplete(e);
        }
    }

    /// <summary>
    /// Carries over the pending, asynchronous response and schedules the retry
    /// </summary>
    /// <param name="asyncResult">The asynchronous result</param>
    void EndSendRetryAttempt(IAsyncResult asyncResult)
    {
        try
        {
            var sender = (ISender)asyncResult.AsyncState;
            sender.EndSend(asyncResult);

            // After the parent replies, the resend waits half the timeout, but never less than
            // 1000 ms.
            LaunchRetryTimer(_timeoutMs / 2, SendRetryAttempt);
        }
        catch (Exception e)
        {
            SetComplete(e);
        }
    }

    /// <summary>
    /// Launches the retry timer
    /// </summary>
    /// <param name="timeoutMs">The timeout</param>
    /// <param name="callback">The callback</param>
    void LaunchRetryTimer(int timeoutMs, TimerCallback callback)
    {
        _timer = new Timer(callback);
        // The delay is raised to at least 1000 ms and fires once; the timer passes itself as state
        // so the callback can claim it.
        _timer.Change(Math.Max(timeoutMs, 1000), -1);
    }

    /// <summary>
    /// Gets called when the timer signals the next attempt
    /// </summary>
    /// <param name="value">The state, which is the timer</param>
    void BeginSendInternalRetry(object value)
    {
        try
        {
            var timer = (Timer)value;
            // Only the callback whose timer is still current proceeds; a replaced timer's callback
            // returns without sending.
            if (Interlocked.CompareExchange(ref _timer, null, timer) != timer)
            {
                return;
            }
            timer.Dispose();

            BeginSendInternal();
        }
        catch (Exception ex)
        {
            SetComplete(ex);
        }
    }

    /// <summary>
    /// Gets called when the timer signals the next attempt
    /// </summary>
    /// <param name="value">The state, which is the timer</param>
    void SendRetryAttempt(object value)
    {
        try
        {
            var timer = (Timer)value;
            if (Interlocked.CompareExchange(ref _timer, null, timer) != timer)
            {
                return;
            }
            timer.Dispose();

            var rasDevice = default(AtsRasDevice);
            var dgpDevice = default(AtsDgpDevice);
            var sender = _sender;
            if ((rasDevice = sender as AtsRasDevice) != null)
            {
                SendRetryAttempt(rasDevice.Parent, EndSendRetryAttemptThenResend);

                return;
            }
            if ((dgpDevice = sender as AtsDgpDevice) != null)
            {
                SendRetryAttempt(dgpDevice.Parent, EndSendRetryAttemptThenResend);

                return;
            }
            BeginSendInternal();
        }
        catch (Exception ex)
        {
            SetComplete(ex);
        }
    }

    /// <summary>
    /// Carries over the pending, asynchronous response and resends the message
    /// </summary>
    /// <param name="asyncResult">The asynchronous result</param>
    void EndSendRetryAttemptThenResend(IAsyncResult asyncResult)
    {
        try
        {
            var sender = (ISender)asyncResult.AsyncState;
            sender.EndSend(asyncResult);

            BeginSendInternal();
        }
        catch (Exception ex)
        {
            SetComplete(ex);
        }
    }

    /// <summary>
    /// Sets to complete while treating the specified object as an exception
    /// </summary>
    /// <param name="ex">An exception to be treated as the result for this instance of the asynchronous operation</param>
    void SetComplete(Exception ex)
    {
        // Keeps the original stack trace when End rethrows the stored exception.
        ExceptionExtensions.PreserveStackTrace(ex);
        _faultException = ex;

        SetCompleteOnOtherThread();
    }

    /// <summary>
    /// Marks that operation is completed on the thread other than the initiating thread
    /// </summary>
    void SetCompleteOnOtherThread()
    {
        // The state is set before the handle and callback so waiters and End both see a completed
        // result.
        _iDone = 1;
        var waitHandle = _asyncWaitHandle;
        if (waitHandle != null)
        {
            waitHandle.Set();
        }
        var event_ = _callback;
        if (event_ != null)
        {
            try
            {
                // A throwing callback is logged only so the retry chain's thread is not torn down.
                event_(this);
            }
            catch (Exception ex)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(String.Format(StringTable.Get(-305027180), ex));
                }
            }
        }
    }
}
