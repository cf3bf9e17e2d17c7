using System;
using System.Threading;
using Ace;
using Ace.Ats;
using EvteTix.Panel.Connection;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;
using ProbePanel = EvteTix.Panel.Connection.Probe.ProbePanel;

/// <summary>
/// Probes a device in three steps: identification on its own port, then the access point query and
/// the code query over the transport. Complete ends every path.
/// </summary>
internal sealed class ProbeAsyncResult : IAsyncResult
{
    private static readonly string[] events = new[] { "DiagnosticsMessage", "DiagnosticsMessage2", "DiagnosticsMessage3" };

    private readonly IUdFailureLog log;
    private readonly ICommunicationChannel transport;
    private readonly int panelAp;
    private readonly int panelResponse;
    private readonly AsyncCallback userCallback;
    private readonly object userState;

    /// <summary>
    /// The internal locks.
    /// </summary>
    private readonly object locks = new object();

    private readonly BraleNixPanel panel = new BraleNixPanel();

    /// <summary>
    /// The wait handle, which gets signaled when the asynchronous operation completes. The wait handle is created lazily on request.
    /// </summary>
    private ManualResetEvent waitHandle;

    // The synchronized boolean, whether the asynchronous operation is completed.

    private int asynchronous;

    // The synchronized object reference, which will hold an exception if the asynchronous operation fails.

    private Exception failure;

    // The synchronized object reference, which will hold the initialization result if the asynchronous operation returns normally.

    private DeviceDiscoveryData initData;

    internal ProbeAsyncResult(IUdFailureLog log, byte[] bytes, ICommunicationChannel transport, int panelAp, int panelResponse, AsyncCallback userCallback, object userState)
    {
        this.log = log;
        this.transport = transport;
        this.panelAp = panelAp;
        this.panelResponse = panelResponse;
        this.userState = userState;
        this.userCallback = userCallback;

        co port = new co(bytes);
        panel.Open(port, false);
        // The identification request waits 300 ms and passes 0 as the numeric argument that takes
        // panelResponse on later requests.
        panel.BeginSend(ProbePanel.bcf(), 300, 0, OnIdentified, port);
    }

    /// <summary>
    /// Waits for the probe to complete and returns its result.
    /// </summary>
    /// <returns>The discovered device data.</returns>
    internal DeviceDiscoveryData GetResult()
    {
        IAsyncResult result = this;
        if (!result.IsCompleted)
        {
            result.AsyncWaitHandle.WaitOne();
        }
        // Failure is set only when no identification data was read, so a later query failure still
        // returns the partial data.
        if (failure != null)
        {
            failure.PreserveStackTrace();
            throw failure;
        }
        return initData;
    }

    private void Complete()
    {
        lock (locks)
        {
            // Closes the channel if a step left it open, before waiters and the callback are
            // released.
            if (panel.Channel != null)
            {
                panel.Close();
            }
            asynchronous = 1;
            // A wait handle created after this point starts out signalled, because completion is
            // already recorded.
            waitHandle?.Set();

            if (userCallback != null)
            {
                // The user callback runs on another thread, so it never runs under this lock.
                ZalvaRel.Utilities.FireAndForget(log, "EvteTix.Panel.Connection.Probe", new WaitCallback(InvokeCallback), this);
            }
        }
    }

    private void OnIdentified(IAsyncResult ar)
    {
        _ = ar.AsyncState;
        try
        {
            IMessage reply = panel.EndSend(ar);
            panel.Close();
            string target = ProbePanel.bcf(reply);
            // A reply naming none of the diagnostics messages ends the probe with no data and no
            // failure.
            if (!Array.Exists(events, s => StringComparer.Ordinal.Equals(target, s)))
            {
                Complete();
                return;
            }
            initData = ProbePanel.bjj(reply);
            IMessage ap = ProbePanel.bch();
            panel.Open(transport, false);
            panel.BeginSend(ap, panelAp, panelResponse, OnApReceived, null);
        }
        catch (Exception exception)
        {
            if (log.LogOn)
            {
                log.Write(string.Format("ProbeAsyncResult: Identification {0} failed. Exception: {1}", ar, exception));
            }
            if (initData == null)
            {
                failure = exception;
            }
            Complete();
        }
    }

    private void OnApReceived(IAsyncResult ar)
    {
        _ = ar.AsyncState;
        try
        {
            IMessage reply = panel.EndSend(ar);
            // The channel is closed after each reply and opened again for the next request.
            panel.Close();
            initData.ayq(ProbePanel.bch(reply));
            IMessage analog = ProbePanel.bcg();
            panel.Open(transport, false);
            panel.BeginSend(analog, panelAp, panelResponse, OnCodesReceived, null);
        }
        catch (Exception exception)
        {
            if (log.LogOn)
            {
                log.Write(string.Format("ProbeAsyncResult: Access point query {0} failed. Exception: {1}", ar, exception));
            }
            if (initData == null)
            {
                failure = exception;
            }
            Complete();
        }
    }

    private void OnCodesReceived(IAsyncResult ar)
    {
        try
        {
            IMessage reply = panel.EndSend(ar);
            initData.ayp(ProbePanel.bcg(reply));
            return;
        }
        catch (Exception exception)
        {
            if (log.LogOn)
            {
                log.Write(string.Format("ProbeAsyncResult: Code query {0} failed. Exception: {1}", ar, exception));
            }
            return;
        }
        finally
        {
            // The last step always completes, even when the code query fails; that error is only
            // logged.
            Complete();
        }
    }

    object IAsyncResult.AsyncState
    {
        get { return userState; }
    }

    /// <summary>
    /// Gets a <see cref="T:System.Threading.ManualResetEvent"/> that is signaled when the asynchronous operation completes.
    /// </summary>
    WaitHandle IAsyncResult.AsyncWaitHandle
    {
        get
        {
            if (waitHandle == null)
            {
                lock (locks)
                {
                    if (waitHandle == null)
                    {
                        // Double-checked creation; it starts signalled if the probe is already
                        // finished.
                        waitHandle = new ManualResetEvent(asynchronous == 1);
                    }
                }
            }
            return waitHandle;
        }
    }

    /// <summary>
    /// Tells whether the asynchronous operation was completed on the caller's thread. Always <c>false</c>.
    /// </summary>
    bool IAsyncResult.CompletedSynchronously
    {
        get { return false; }
    }

    /// <summary>
    /// Tells whether the asynchronous operation is completed.
    /// </summary>
    bool IAsyncResult.IsCompleted
    {
        get
        {
            // Volatile read, so the flag set under the lock is seen without taking it.
            return Thread.VolatileRead(ref asynchronous) == 1;
        }
    }

    private void InvokeCallback(object p)
    {
        userCallback?.Invoke(p as IAsyncResult);
    }
}
