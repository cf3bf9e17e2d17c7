// Written from its callers (OperationBase and the picture operations, PirCamPictureControl): the base of
// the camera operations. An operation subscribes to the camera control's events, starts its panel
// session and completes when the session ends, is cancelled or fails; its completed handlers get the
// operation and the error (null on success).
using System;
using System.Globalization;
using System.Threading;
using UdPluginApi.Utilities;
using ZENBEZA.Utilities;

internal abstract class Operation
{
    private const int Created = 0;
    private const int Running = 1;
    private const int Completed = 2;

    private readonly IUdFailureLog failureLog;
    private readonly Func<IControlCamera> deviceResource;
    private Action<Operation, Exception> completedHandlers;
    private int state;

    protected Operation(IUdFailureLog failureLog, Func<IControlCamera> deviceResource)
    {
        this.failureLog = failureLog;
        this.deviceResource = deviceResource;
    }

    /// <summary>
    /// The failure log the operation writes its faults to.
    /// </summary>
    protected IUdFailureLog LogCenter => failureLog;

    /// <summary>
    /// The camera control, asked of the owner on each call.
    /// </summary>
    protected IControlCamera GetControl() => deviceResource();

    protected abstract void SubscribeEvents();

    protected abstract void UnsubscribeEvents();

    protected abstract void StartOperation();

    /// <summary>
    /// Asks the panel to cancel the session; false when it can't.
    /// </summary>
    protected abstract bool TryCancel();

    /// <summary>
    /// Releases what the operation holds besides the control's events.
    /// </summary>
    protected virtual void DetachHandlers()
    {
    }

    /// <summary>
    /// The display the operation reports to changed: the operation is cancelled.
    /// </summary>
    protected virtual void OnDevicesChanged()
    {
        this.Cancel();
    }

    internal void AddCompletedHandler(Action<Operation, Exception> handler)
    {
        Action<Operation, Exception> current = completedHandlers;
        Action<Operation, Exception> comparand;
        do
        {
            comparand = current;
            var combined = (Action<Operation, Exception>)Delegate.Combine(comparand, handler);
            current = Interlocked.CompareExchange(ref completedHandlers, combined, comparand);
        }
        while (current != comparand);
    }

    internal void RemoveCompletedHandler(Action<Operation, Exception> handler)
    {
        Action<Operation, Exception> current = completedHandlers;
        Action<Operation, Exception> comparand;
        do
        {
            comparand = current;
            var removed = (Action<Operation, Exception>)Delegate.Remove(comparand, handler);
            current = Interlocked.CompareExchange(ref completedHandlers, removed, comparand);
        }
        while (current != comparand);
    }

    /// <summary>
    /// Subscribes to the control's events and starts the session; the result comes through the
    /// completed handlers. An operation runs once; a start that throws unsubscribes again.
    /// </summary>
    internal void Run()
    {
        if (Interlocked.CompareExchange(ref state, Running, Created) != Created)
        {
            throw new InvalidOperationException();
        }

        SubscribeEvents();
        try
        {
            StartOperation();
        }
        catch (Exception)
        {
            Interlocked.Exchange(ref state, Completed);
            UnsubscribeEvents();
            DetachHandlers();
            throw;
        }
    }

    /// <summary>
    /// Cancels a running operation: when the panel takes the cancel, the operation completes with
    /// OperationCanceledException.
    /// </summary>
    internal void Cancel()
    {
        if (Thread.VolatileRead(ref state) == Running && TryCancel())
        {
            Complete(new OperationCanceledException());
        }
    }

    /// <summary>
    /// The owner stops: a running operation is cancelled.
    /// </summary>
    internal void RequestStop()
    {
        Cancel();
    }

    /// <summary>
    /// Ends the operation once: null or a zero session result is success, an exception or another
    /// session result is the error the completed handlers get.
    /// </summary>
    protected void Complete(object result)
    {
        if (Interlocked.Exchange(ref state, Completed) == Completed)
        {
            return;
        }

        Exception error = result as Exception;
        if (error == null && result is int && (int)result != 0)
        {
            error = new InvalidOperationException(((int)result).ToString(CultureInfo.InvariantCulture));
        }

        try
        {
            UnsubscribeEvents();
        }
        catch (Exception ex)
        {
            if (failureLog != null && failureLog.LogOn)
            {
                failureLog.Write(ex.ToString());
            }
        }

        DetachHandlers();
        completedHandlers?.Invoke(this, error);
    }
}
