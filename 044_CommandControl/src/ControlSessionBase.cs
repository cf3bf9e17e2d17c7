/*
 * Runs one camera request per instance as a small state machine kept in state: 0 before Run, 1
 * running, 2 after StartWatch, 3 shut down. Run subscribes and then starts the request. Shutdown
 * is reached from Abort, from RaiseFailure or from a failed start; it moves state to 3 and stops
 * and detaches only for its first caller. Completion listeners receive null on success or an
 * exception on failure, and are called at most once, by the call that first reaches state 3.
 * Subclasses supply subscription, start, cancel and stop.
 */
using System;
using System.Threading;
using IXRIREL.Config;
using IXRIREL.Utilities;
using UdPluginApi.Utilities;

internal abstract class ControlSessionBase
{
    private readonly Func<IControlCamera> camera;
    /// <summary>
    /// Lifecycle value: 0 new, 1 running, 2 watching, 3 shut down. It is changed only through
    /// Interlocked.
    /// </summary>
    private int state;
    /// <summary>
    /// Multicast listeners, changed by compare-and-swap loops rather than under a lock.
    /// </summary>
    private Action<ControlSessionBase, Exception> onCompleted;
    private readonly IUdFailureLog failureLog;

    protected abstract void Subscribe();

    protected abstract void Detach();

    protected abstract void Start();

    protected abstract bool CancelRequest();

    protected abstract void StopRequest();

    internal ControlSessionBase(IUdFailureLog _failureLog, Func<IControlCamera> _camera)
    {
        failureLog = _failureLog;
        _camera();
        camera = _camera;
    }

    /// <summary>
    /// Lock-free add. It builds the combined delegate from the value it read and publishes it only
    /// if the field still holds that value; otherwise it retries with the newer value, so
    /// concurrent adds are not lost.
    /// </summary>
    internal void AddFailureHandler(Action<ControlSessionBase, Exception> listener)
    {
        Action<ControlSessionBase, Exception> current = onCompleted;
        Action<ControlSessionBase, Exception> expected;
        do
        {
            expected = current;
            Action<ControlSessionBase, Exception> updated = (Action<ControlSessionBase, Exception>)Delegate.Combine(expected, listener);
            current = Interlocked.CompareExchange(ref onCompleted, updated, expected);
        }
        while (current != expected);
    }

    /// <summary>
    /// The same retry loop using Delegate.Remove. Removing a listener that is not present leaves
    /// the list unchanged.
    /// </summary>
    internal void RemoveFailureHandler(Action<ControlSessionBase, Exception> listener)
    {
        Action<ControlSessionBase, Exception> current = onCompleted;
        Action<ControlSessionBase, Exception> expected;
        do
        {
            expected = current;
            Action<ControlSessionBase, Exception> updated = (Action<ControlSessionBase, Exception>)Delegate.Remove(expected, listener);
            current = Interlocked.CompareExchange(ref onCompleted, updated, expected);
        }
        while (current != expected);
    }

    protected IUdFailureLog GetLog()
    {
        return failureLog;
    }

    /// <summary>
    /// Invokes the camera factory on every call instead of caching an instance.
    /// </summary>
    protected IControlCamera GetCamera()
    {
        return camera();
    }

    /// <summary>
    /// Allowed once only: a second call, or a call after Abort, finds state non-zero and throws.
    /// Subscribe runs before Start, so handlers are attached before the request begins. A failing
    /// Start is logged, the session is shut down and the exception is rethrown.
    /// </summary>
    internal void Run()
    {
        if (Interlocked.CompareExchange(ref state, 1, 0) != 0)
        {
            throw new InvalidOperationException();
        }

        Subscribe();
        try
        {
            Start();
        }
        catch (Exception operation)
        {
            if (GetLog().LogOn)
            {
                GetLog().Write(string.Format(ManifestStringTable.ResolveString(-1378809556), state, operation));
            }

            Shutdown();
            throw;
        }
    }

    internal void Abort()
    {
        Shutdown();
    }

    /// <summary>
    /// Calls listeners only if this call is the one that moved state to 3. A null status means
    /// success.
    /// </summary>
    protected void RaiseFailure(Exception status)
    {
        if (Shutdown() != 3)
        {
            onCompleted?.Invoke(this, status);
        }
    }

    /// <summary>
    /// Status 0 and status 30 both count as success and pass null. Any other code becomes an
    /// exception whose message is that code's fault resource text, formatted with the code.
    /// </summary>
    protected void RaiseFaultCode(int status)
    {
        RaiseFailure((status != 0 && status != 30) ? new Exception(CultureResources.Format(PanelFaults.GetResourceName(status), new object[] { status })) : null);
    }

    /// <summary>
    /// Exchange returns the previous state, so only the first caller, which sees a value other than
    /// 3, runs StopRequest and Detach. A StopRequest exception is logged and swallowed so that
    /// Detach still runs. From Detach, only ObjectDisposedException is swallowed.
    /// </summary>
    private int Shutdown()
    {
        int result = Interlocked.Exchange(ref state, 3);
        if (result != 3)
        {
            try
            {
                StopRequest();
            }
            catch (Exception value)
            {
                if (GetLog().LogOn)
                {
                    GetLog().Write(string.Format(ManifestStringTable.ResolveString(-1378809391), value));
                }
            }

            try
            {
                Detach();
            }
            catch (ObjectDisposedException disposedException)
            {
                if (GetLog().LogOn)
                {
                    GetLog().Write(string.Format(ManifestStringTable.ResolveString(-1378809228), disposedException));
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Moves state from 1 to 2 only while running. It then starts CheckRequest in the background
    /// and issues StopRequest on the calling thread.
    /// </summary>
    internal void StartWatch()
    {
        Interlocked.CompareExchange(ref state, 2, 1);
        ZalvaRel.Utilities.FireAndForget(GetLog(), ManifestStringTable.ResolveString(-1378809334), CheckRequest, null);
        StopRequest();
    }

    /// <summary>
    /// The cancel result decides the outcome. A refused cancel while not shut down yields
    /// OperationCanceledException; a successful cancel, or an exception that gets logged, yields
    /// null. RaiseFailure then reports the outcome unless the session was already shut down.
    /// </summary>
    private void CheckRequest(object _)
    {
        Thread.VolatileRead(ref state);
        Exception value = null;
        try
        {
            if (!CancelRequest() && Thread.VolatileRead(ref state) != 3)
            {
                value = new OperationCanceledException(UiResources.ResourceText08());
            }
        }
        catch (ObjectDisposedException disposedException)
        {
            if (GetLog().LogOn)
            {
                GetLog().Write(string.Format(ManifestStringTable.ResolveString(-1378809094), disposedException));
            }
        }
        catch (Exception exception)
        {
            if (GetLog().LogOn)
            {
                GetLog().Write(string.Format(ManifestStringTable.ResolveString(-1378809201), exception));
            }
        }

        RaiseFailure(value);
    }
}
