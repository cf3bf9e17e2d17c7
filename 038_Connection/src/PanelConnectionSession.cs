/*
 * Runs one panel session as a background task and waits for it to end. ExecuteWorker starts the
 * session through BeginSession. Its send callbacks chain into OnSessionStarted, which reads the
 * session id from the reply and sends a follow-up request carrying it, and then into
 * OnSessionRequested, which swaps the connection's ping settings and keeps the old ones. While the
 * worker polls every 100 ms, Received hands matching session messages to the link and closes the
 * session on the end message; a disconnect, a timeout or a cancel also end it. Listener and
 * callback paths signal the completed event and store any error for ExecuteWorker to rethrow, and
 * the saved ping settings are restored on the way out.
 */
using Ace;
using Ace.Ats;
using ZENBEZA.Config;
using ZENBEZA.Panel.Connection;
using System;
using System.Threading;
using ZalvaRel.Extensions;

#nullable enable
internal sealed class PanelConnectionSession : PanelTaskBase, IEventListener, IListener, IConnectionStateListener
{
    private readonly PanelConnection connection;
    private readonly PanelLink link;
    /// <summary>
    /// Every path that ends the session sets this, except the timeout. That covers the end message,
    /// a disconnect, Fail, a successful cancel, a failed or unbuildable start request and the
    /// virtual-modem path. ExecuteWorker's polling loop waits on it.
    /// </summary>
    private readonly ManualResetEvent completed = new(false);
    /// <summary>
    /// Written by listeners and callbacks and thrown by ExecuteWorker after its wait ends; null
    /// means the session ended without error.
    /// </summary>
    private Exception? error;
    /// <summary>
    /// -1 means no session id is held. It is set from the start reply and goes back to -1 when the
    /// session ends, times out or the connection drops.
    /// </summary>
    private int sessionId;
    /// <summary>
    /// Written on the listener thread by Received and read by the polling loop, hence volatile.
    /// </summary>
    private volatile int lastActivity;
    private PingSettings savedPingSettings;

    internal PanelConnectionSession(PanelConnection panelConnection, PanelLink panelLink)
        : base(panelLink.GetExpectedCount(), CultureResources.GetString(StringResolver.Lookup(1061103521)))
    {
        this.connection = panelConnection;
        this.link = panelLink;
        // Starting as Disabled means ExecuteWorker's finally block restores nothing if the session
        // never reaches OnSessionRequested.
        this.savedPingSettings = PingSettings.Disabled;
    }

    bool IEventListener.Received(ISender sender, IMessage message)
    {
        // Any received message refreshes the activity time, including ones this listener does not
        // consume, so other traffic also holds off the timeout.
        this.lastActivity = Environment.TickCount;
        string id = message.Info.Id;
        // Data message: it is consumed and added to the link only when its session property equals
        // the current sessionId; returning false leaves it unconsumed.
        if (id == StringResolver.Lookup(1061103604))
        {
            if ((int) message.GetProperty(StringResolver.Lookup(1061054650), 0, typeof (int)) != this.sessionId)
                return false;
            this.link.Add(message);
            return true;
        }
        // Closing message for this session. It clears the id and detaches the listener. When it
        // carries an integer code, that code becomes the stored error, and then the waiting worker
        // is released.
        if (id == StringResolver.Lookup(1061103598))
        {
            if ((int) message.GetProperty(StringResolver.Lookup(1061054650), 0, typeof (int)) != this.sessionId)
                return false;
            // After this, later messages carrying the old id no longer match.
            this.sessionId = -1;
            this.connection.RemoveListener((IListener) this);
            object property = message.GetProperty(StringResolver.Lookup(1061056152), 0, typeof (int));
            if (property != null)
            {
                this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061103557), property);
                this.error = PanelConnection.CreateFaultException((int) property);
            }
            else
                this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061103645));
            this.completed.Set();
            return true;
        }
        return false;
    }

    void IConnectionStateListener.ConnectionState(ISender sender, bool connected)
    {
        // Only a disconnect is handled; it ends the session with a generic error, so ExecuteWorker
        // throws once its wait returns.
        if (!connected)
        {
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061103717));
            this.sessionId = -1;
            this.connection.RemoveListener((IListener) this);
            this.error = new Exception(CultureResources.GetString(StringResolver.Lookup(1061094760)));
            this.completed.Set();
        }
    }

    internal override void ExecuteWorker()
    {
        try
        {
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061103685));
            // Each polling step reports the link's received count to this scheduler.
            PollScheduler scheduler = new PollScheduler(new Action<int>(this._AddStep));
            this.BeginSession();
            // The activity clock starts once the start request is on its way, so the timeout
            // measures silence from here on.
            this.lastActivity = Environment.TickCount;
            int timeout = this.connection.GetSendTimeout();
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061103805));
            while (!this.completed.WaitOne(100))
            {
                scheduler.Advance(this.link.GetReceivedCount());
                // Elapsed time is the difference of two TickCount readings, which stays correct
                // across TickCount's wrap in unchecked arithmetic. Example: timeout 30000, last
                // activity at 1000 and now 31200 give 30200, so the session is abandoned.
                if (Environment.TickCount - this.lastActivity > timeout)
                {
                    this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061103756));
                    this.sessionId = -1;
                    this.connection.RemoveListener((IListener) this);
                    // TimeoutException is not an OperationCanceledException, so it skips the
                    // cancel handler; the finally block still restores the ping settings.
                    throw new TimeoutException();
                }
            }
        }
        catch (OperationCanceledException)
        {
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061103842));
            // A cancel request is sent only while the session is still open. The unbounded wait
            // that follows returns only once OnCancelCompleted, Fail, the end message or a
            // disconnect sets completed.
            if (!this.completed.WaitOne(0))
            {
                this.connection.BeginSendMessage(this.connection.CreateMessage(StringResolver.Lookup(1061103814)), new AsyncCallback(this.OnCancelCompleted));
                this.completed.WaitOne();
            }
            // The cancellation is rethrown to the caller; any error stored in the meantime is not
            // thrown.
            throw;
        }
        finally
        {
            // These are the settings OnSessionRequested swapped out. A Disabled value means
            // nothing was swapped, or pinging was already off before the session.
            PingSettings restore = this.savedPingSettings;
            if (!restore.IsDisabled)
            {
                this.connection.SwapPingSettings(restore);
                this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061103920), restore.PeriodMilliseconds, restore.TimeoutMilliseconds, restore.Retries);
            }
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061103995));
        }
        // Reached only when the loop ended through completed. A stored error from a listener or
        // callback is rethrown here; null means a normal end.
        if (this.error != null)
            throw this.error;
    }

    /// <summary>
    /// Shared failure path for the async callbacks. It detaches the listener, calls
    /// PreserveStackTrace on the exception, stores it and releases the worker's wait.
    /// </summary>
    private void Fail(Exception exception)
    {
        this.connection.RemoveListener((IListener) this);
        exception.PreserveStackTrace();
        this.error = exception;
        this.completed.Set();
    }

    private void BeginSession()
    {
        // With a virtual modem no request is sent and completed is set at once, so the polling
        // loop exits on its first wait with no error.
        if (this.connection.UsesVirtualModem())
        {
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061103957));
            this.completed.Set();
        }
        else
        {
            IMessage request;
            try
            {
                request = this.connection.CreateMessage(StringResolver.Lookup(1061104019));
            }
            catch (ArgumentException ex)
            {
                this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061104011), (object) ex.Message);
                if (this.connection.GetFailureLog().LogOn)
                    this.connection.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061104083), (object) ex));
                this.completed.Set();
                return;
            }
            try
            {
                // The reset comes before the listener is added and the request sent. A fast reply
                // or callback that sets completed therefore cannot be wiped out by this reset.
                this.completed.Reset();
                this.connection.AddListener((IListener) this);
                this.sessionId = -1;
                this.connection.BeginSendMessage(request, new AsyncCallback(this.OnSessionStarted));
                this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061104235));
            }
            catch (Exception ex)
            {
                this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061104207), (object) ex.Message);
                if (this.connection.GetFailureLog().LogOn)
                    this.connection.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061104297), (object) ex));
                this.connection.RemoveListener((IListener) this);
                this.completed.Set();
                throw;
            }
        }
    }

    /// <summary>
    /// Send callback for the start request. It reads the new session id from the reply and then
    /// sends the follow-up request tagged with that id, with OnSessionRequested as its callback.
    /// </summary>
    private void OnSessionStarted(IAsyncResult result)
    {
        IMessage request;
        try
        {
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061104441));
            IMessage response = this.connection.EndReceiveMessage(result);
            this.sessionId = (int) response.GetProperty(StringResolver.Lookup(1061054559), 0, typeof (int));
        }
        catch (AtsFaultException ex)
        {
            // Fault code 50 ends the session with no stored error, so ExecuteWorker returns
            // normally; any other fault code is stored through Fail and rethrown.
            if (ex.Code == 50)
            {
                this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061104387));
                if (this.connection.GetFailureLog().LogOn)
                    this.connection.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061104575), (object) result, (object) ex));
                this.connection.RemoveListener((IListener) this);
                this.completed.Set();
            }
            else
            {
                this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061104683), (object) ex.Code);
                if (this.connection.GetFailureLog().LogOn)
                    this.connection.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061104742), (object) result, (object) ex));
                this.Fail((Exception) ex);
            }
            // Returning here keeps the follow-up request from being sent after a failed start.
            return;
        }
        catch (Exception ex)
        {
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061104852), (object) ex.Message);
            if (this.connection.GetFailureLog().LogOn)
                this.connection.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061104956), (object) result, (object) ex));
            this.Fail(ex);
            return;
        }
        try
        {
            request = this.connection.CreateMessage(StringResolver.Lookup(1061105058));
            // The id goes under the same property key that Received compares on incoming messages.
            request.SetProperty(StringResolver.Lookup(1061054650), 0, (object) this.sessionId);
            this.connection.BeginSendMessage(request, new AsyncCallback(this.OnSessionRequested));
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061105052));
        }
        catch (Exception ex)
        {
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061105137), (object) ex.Message);
            if (this.connection.GetFailureLog().LogOn)
                this.connection.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061105112), (object) result, (object) ex));
            this.Fail(ex);
        }
    }

    private void OnSessionRequested(IAsyncResult result)
    {
        try
        {
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061105221));
            this.connection.EndReceiveMessage(result);
            // Pinging is switched off first, and the value returned is kept as the settings to
            // restore when ExecuteWorker finishes.
            this.savedPingSettings = this.connection.SwapPingSettings(PingSettings.Disabled);
            int period = this.connection.GetConfiguredAddress();
            // A positive value turns pinging back on with the larger of the saved period and this
            // value, keeping the saved timeout and retries. Example: saved period 5000 and value
            // 20000 give 20000, while value 3000 gives 5000. Zero or less leaves pinging off for
            // the whole session.
            if (period > 0)
            {
                PingSettings pingSettings = new PingSettings(Math.Max(this.savedPingSettings.PeriodMilliseconds, period), this.savedPingSettings.TimeoutMilliseconds, this.savedPingSettings.Retries);
                this.connection.SwapPingSettings(pingSettings);
                this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061105312), pingSettings.PeriodMilliseconds, pingSettings.TimeoutMilliseconds, pingSettings.Retries);
            }
            else
                this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061105386));
        }
        catch (Exception ex)
        {
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061105456), (object) ex.Message);
            if (this.connection.GetFailureLog().LogOn)
                this.connection.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061105433), (object) result, (object) ex));
            this.Fail(ex);
        }
    }

    private void OnCancelCompleted(IAsyncResult result)
    {
        bool flag = false;
        try
        {
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061105581));
            this.connection.EndReceiveMessage(result);
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061105536));
            flag = true;
        }
        catch (Exception ex)
        {
            this.connection.GetLogCallback()?.Invoke(StringResolver.Lookup(1061105636), (object) ex.Message);
            if (this.connection.GetFailureLog().LogOn)
                this.connection.GetFailureLog().Write(string.Format(StringResolver.Lookup(1061105615), (object) result, (object) ex));
            this.Fail(ex);
        }
        finally
        {
            // Only a successful reply detaches and releases here; on failure, Fail has already
            // done both and stored the error.
            if (flag)
            {
                this.connection.RemoveListener((IListener) this);
                this.completed.Set();
            }
        }
    }
}
