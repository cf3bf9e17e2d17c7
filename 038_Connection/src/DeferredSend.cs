/*
 * Sends one message asynchronously and exposes the outcome as an IAsyncResult. Start moves the
 * state from pending to working and calls Send2, whose completion lands in TxD_Complete. A timeout
 * either sends a message to the device's parent or simply waits, then resends; fault code 21
 * causes a one-second delayed resend. Outcomes end in Complete, which records the ack or error,
 * sets completed to 1, signals the wait handle if one exists and runs the caller's callback.
 * WaitForResponse blocks on that handle, marks the operation ended and returns the ack or rethrows
 * the error.
 */
using System;
using System.Threading;
using Ace;
using Ace.Ats;

internal sealed class DeferredSend : IAsyncResult
{
    private readonly object syncRoot;
    private readonly ISender sender;
    private readonly IMessage message;
    private readonly IMessageFactory messageFactory;
    private readonly AsyncCallback callback;
    private readonly object state;
    private readonly int sendTimeout;
    private readonly int sendRetry;
    /// <summary>
    /// Created lazily by AsyncWaitHandle and stays null when nobody waits, so Complete signals it
    /// only if it exists.
    /// </summary>
    private ManualResetEvent waitHandle;
    /// <summary>
    /// Written by Send2 and read by TxD_Complete, both under syncRoot.
    /// </summary>
    private IAsyncResult result;
    private Exception error;
    private IMessage ack;
    /// <summary>
    /// Counts resends after timeouts, bounded by sendRetry; snGetRetry counts resends after fault
    /// 21, bounded by 5.
    /// </summary>
    private int sendAttempt = 0;
    private int snGetRetry = 0;
    /// <summary>
    /// The single pending delay timer; timer callbacks act only if it is still the one stored here.
    /// </summary>
    private System.Threading.Timer delaySend;
    private UdPluginApi.Utilities.IUdFailureLog FailureLog()
    {
        return this.failureLog;
    }
    private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;
    /// <summary>
    /// Only Start moves -1 to 0, Complete sets 1, and WaitForResponse sets 2.
    /// </summary>
    private int completed = -1; //-1 => pending; 0 => working; 1 => complete; 2 => ended
    internal DeferredSend(UdPluginApi.Utilities.IUdFailureLog logger, ISender sender, IMessage message, IMessageFactory messageFactory, int sendTimeout, int sendRetry, AsyncCallback callback, object state)
    {
        this.failureLog = logger;
        this.syncRoot = new object(); //don't lock state, as that's public, so could produce weird deadlocks
        this.sender = sender;
        this.message = message;
        this.messageFactory = messageFactory;
        this.sendTimeout = sendTimeout;
        this.sendRetry = sendRetry;
        this.callback = callback;
        this.state = state;
    }
    object IAsyncResult.AsyncState //Gets a user-defined object that qualifies or contains information about an asynchronous operation.
    {
        get
        {
            return this.state;
        }
    }
    public WaitHandle AsyncWaitHandle
    {
        get
        {
            // Racing threads are settled by CompareExchange: the first handle published wins, and
            // a losing thread closes its own.
            if (null == this.waitHandle)
            {
                bool completed = this.IsCompleted;
                ManualResetEvent mre = new ManualResetEvent(completed);
                if (null != System.Threading.Interlocked.CompareExchange(ref this.waitHandle, mre, null))
                {
                    mre.Close();
                }
                else if (!completed && this.IsCompleted) //is now completed (because another thread completed in between the two calls above)
                {
                    this.waitHandle.Set();
                }
            }
            return this.waitHandle;
        }
    }
    bool IAsyncResult.CompletedSynchronously
    {
        get
        {
            return false;
        }
    }
    public bool IsCompleted //Gets a value that indicates whether the asynchronous operation has completed.
    {
        get
        {
            // The barrier makes a value written by another thread visible here; both 1 and 2 count
            // as completed.
            System.Threading.Thread.MemoryBarrier();
            return 0 < this.completed;
        }
    }
    /// <exception cref="System.InvalidOperationException"/>
    internal void Start()
    {
        // Atomic, so only one Start begins sending; a second call, or a call after completion,
        // throws.
        if (System.Threading.Interlocked.CompareExchange(ref this.completed, 0, -1) != -1) //-1 => pending; 0 => working; 1 => complete; 2 => ended
        {
            throw new InvalidOperationException();
        }
        this.Send2();
    }
    internal IMessage WaitForResponse()
    {
        // Only a working operation blocks; pending and ended states fall through to the check
        // below.
        if (0 == this.completed)
        {
            this.AsyncWaitHandle.WaitOne(); //Blocks the current thread until the current WaitHandle receives a signal.
        }
        // Rejects both a never-started (-1) and an already ended (2) operation, so the response
        // can be taken only once.
        if (1 != this.completed)
        {
            throw new InvalidOperationException(); //already ended
        }
        // Marking the operation ended before returning makes any later call throw.
        this.completed = 2;
        if (null != this.error)
        {
            throw this.error;
        }
        return this.ack;
    }
    private void Send2()
    {
        bool lockTaken = false;
        try
        {
            // The lock is held across BeginSend so that TxD_Complete, which takes the same lock,
            // cannot read result before it is assigned, even if the send completes at once.
            System.Threading.Monitor.Enter(this.syncRoot, ref lockTaken);
            // Passes 0 retries because this class does its own retrying through its counters.
            this.result = this.sender.BeginSend(this.message, this.sendTimeout, 0, TxD_Complete, null);
        }
        finally
        {
            if (lockTaken)
            {
                System.Threading.Monitor.Exit(this.syncRoot);
            }
        }
    }
    /// <summary>
    /// The argument is ignored; the pending send is taken from result.
    /// </summary>
    private void TxD_Complete(object ar)
    {
        try
        {
            lock (this.syncRoot)
            {
                this.ack = this.sender.EndSend(this.result);
            }
            this.Complete();
        }
        catch (TimeoutException x)
        {
            if (this.FailureLog().LogOn)
            {
                this.FailureLog().Write(string.Format("ACK is late? {0}", x));
            }
            // Example: with sendRetry 2, the third timeout completes the operation with that
            // TimeoutException.
            if (this.sendAttempt >= this.sendRetry)
            {
                this.Complete(x);
            }
            else
            {
                ++this.sendAttempt;
                this.GetSn();
            }
        }
        catch (AtsFaultException x) when (x.Code == 21)
        {
            // Fault 21 is retried up to five times, each after a one-second delay; the sixth such
            // fault completes the operation with it.
            if (this.snGetRetry >= 5)
            {
                this.Complete(x);
            }
            else
            {
                ++this.snGetRetry;
                this.DelaySend(1000, this.TxD_DelaySend);
            }
        }
        catch (Exception x)
        {
            if (this.FailureLog().LogOn)
            {
                this.FailureLog().Write(string.Format("ACK is late? {0}", x));
            }
            // Any other failure ends the operation with that exception.
            this.Complete(x);
        }
    }
    private void GetSn()
    {
        // Only these two device types have a Parent to contact. Any other sender waits half the
        // timeout and goes to TxD_DelaySend2, which resends directly.
        if (this.sender is AtsRasDevice)
        {
            //if no answer for over tm, then we issue a "get device s/n" message for the sake of clearing the pending TxD status
            AtsRasDevice device = this.sender as AtsRasDevice;
            this.GetSn(device.Parent, GetSn_End);
        }
        else if (this.sender is AtsDgpDevice)
        {
            //if no answer for over tm, then we issue a "get device s/n" message for the sake of clearing the pending TxD status
            AtsDgpDevice device = this.sender as AtsDgpDevice;
            this.GetSn(device.Parent, GetSn_End);
        }
        else
        {
            this.DelaySend(this.sendTimeout / 2, this.TxD_DelaySend2);
        }
    }
    private void GetSn(ISender that, AsyncCallback gotSnProc)
    {
        try
        {
            IMessage msg = this.messageFactory.CreateMessage(StringResolver.Lookup(1061047416));
            // The parent is passed as the state so the end callback can call EndSend on the same
            // sender; this send uses the configured retry count.
            that.BeginSend(msg, this.sendTimeout, this.sendRetry, gotSnProc, that);
        }
        catch (Exception x)
        {
            this.Complete(x);
        }
    }
    private void GetSn_End(IAsyncResult ar)
    {
        try
        {
            ISender sender = ar.AsyncState as ISender;
            sender.EndSend(ar);
            // After the parent answers, waits half the send timeout before TxD_DelaySend2 runs.
            this.DelaySend(this.sendTimeout / 2, this.TxD_DelaySend2);
        }
        catch (Exception x)
        {
            this.Complete(x);
        }
    }
    private void DelaySend(int interval, TimerCallback callback)
    {
        // The Timer(TimerCallback) constructor passes the timer itself as the state, which the
        // callbacks cast back and compare with delaySend.
        this.delaySend = new System.Threading.Timer(callback);
        // Fires once, with no period, after at least one second: sendTimeout 5000 waits 2500 ms,
        // and sendTimeout 1000 waits 1000 ms.
        delaySend.Change(System.Math.Max(interval, 1000), Timeout.Infinite);
    }
    private void TxD_DelaySend(object state)
    {
        try
        {
            System.Threading.Timer ds = (System.Threading.Timer)state;
            // Clears delaySend only if it still holds this timer, so a superseded timer does
            // nothing.
            if (System.Threading.Interlocked.CompareExchange(ref this.delaySend, null, ds) == ds)
            {
                ds.Dispose();
                this.Send2();
            }
        }
        catch (Exception x)
        {
            this.Complete(x);
        }
    }
    private void TxD_DelaySend2(object state)
    {
        try
        {
            System.Threading.Timer ds = (System.Threading.Timer)state;
            if (System.Threading.Interlocked.CompareExchange(ref this.delaySend, null, ds) == ds)
            {
                ds.Dispose();
                // Contacts the parent a second time before resending; TxD_DelaySend2_GetSn_End
                // then calls Send2.
                if (this.sender is AtsRasDevice)
                {
                    //if no answer for over tm, then we issue a "get device s/n" message for the sake of clearing the pending TxD status
                    AtsRasDevice device = this.sender as AtsRasDevice;
                    this.GetSn(device.Parent, TxD_DelaySend2_GetSn_End);
                }
                else if (this.sender is AtsDgpDevice)
                {
                    //if no answer for over tm, then we issue a "get device s/n" message for the sake of clearing the pending TxD status
                    AtsDgpDevice device = this.sender as AtsDgpDevice;
                    this.GetSn(device.Parent, TxD_DelaySend2_GetSn_End);
                }
                else
                {
                    this.Send2();
                }
            }
        }
        catch (Exception x)
        {
            this.Complete(x);
        }
    }
    private void TxD_DelaySend2_GetSn_End(IAsyncResult ar)
    {
        try
        {
            ISender sender = ar.AsyncState as ISender;
            sender.EndSend(ar);
            this.Send2();
        }
        catch (Exception x)
        {
            this.Complete(x);
        }
    }
    private void Complete(Exception error)
    {
        ZalvaRel.Extensions.ExceptionExtensions.PreserveStackTrace(error);
        this.error = error;
        this.Complete();
    }
    private void Complete()
    {
        // Set before signalling, so a thread woken by the handle sees 1 in WaitForResponse.
        this.completed = 1;
        ManualResetEvent mre = this.waitHandle;
        if (null != mre)
        {
            mre.Set();
        }
        AsyncCallback che = this.callback;
        if (null != che)
        {
            try
            {
                // The callback receives this object; anything it throws is logged when logging is
                // on and never reaches the sender's thread.
                che(this);
            }
            catch (Exception x)
            {
                if (this.FailureLog().LogOn)
                {
                    this.FailureLog().Write(string.Format("callback of beginsend {0} {1}", this, x));
                }
            }
        }
    }
    public override string ToString()
    {
        return base.ToString();
    }
}
