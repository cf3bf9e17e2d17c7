// The session framework of BraleNix's command and control (PanelStatusSync and its panel controls:
// LearnCardControl, ChangeDateTimeControl, CdcController), which no family holds: written from its
// callers, after ZENBEZA's session (038's PanelDeviceCache on CancelableOperation, whose joined halves
// are the same code under other names). The session opens on the connection ControlRegistry keeps
// (Open), hands the panel's unsolicited messages to itself and to its open controls (Dispatch) and
// ends with it (Close).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ace;
using Ace.Ats;
using BraleNix.Panel.Connection;
using BraleNix.Utilities;
using UdPluginApi.Controls;
using UdPluginApi.Utilities;

internal abstract class PanelStatusBase
{
    private readonly IDisposable connectionLogger;
    private readonly List<PanelControlBase> controls = new List<PanelControlBase>();
    private int open;
    private int refreshing;

    protected PanelStatusBase(PanelConnection connection, IPanelStatusObserver observer, IDisposable connectionLogger)
    {
        PanelConnection = connection;
        Observer = observer;
        this.connectionLogger = connectionLogger;
    }

    internal PanelConnection PanelConnection { get; }

    internal IPanelStatusObserver Observer { get; }

    /// <summary>
    /// The connection's failure log.
    /// </summary>
    internal IUdFailureLog ConnectionLogger => PanelConnection.GetFailureLog();

    internal abstract bool HandleMessage(IMessage message);

    protected abstract void OnSessionOpened();

    protected abstract void OnConnected();

    protected abstract void OnDisconnected();

    protected abstract void RefreshStatus();

    /// <summary>
    /// Opens the session on the connection: the session is told it opened, then that it is
    /// connected (PanelStatusSync reads the panel's message table there).
    /// </summary>
    internal void Open()
    {
        Interlocked.Exchange(ref open, 1);
        OnSessionOpened();
        OnConnected();
    }

    /// <summary>
    /// Ends the session: its open controls are released and the observer's cookie disposed.
    /// </summary>
    internal void Close()
    {
        if (Interlocked.Exchange(ref open, 0) == 0)
        {
            return;
        }

        PanelControlBase[] opened;
        lock (controls)
        {
            opened = controls.ToArray();
            controls.Clear();
        }

        foreach (PanelControlBase control in opened)
        {
            control.Release();
        }

        OnDisconnected();
        connectionLogger?.Dispose();
    }

    internal bool IsOpen => Volatile.Read(ref open) == 1;

    /// <summary>
    /// An unsolicited message: the session's status events first, then each open control's.
    /// </summary>
    internal bool Dispatch(IMessage message)
    {
        if (!IsOpen)
        {
            return false;
        }

        if (HandleMessage(message))
        {
            return true;
        }

        PanelControlBase[] opened;
        lock (controls)
        {
            opened = controls.ToArray();
        }

        return opened.Any(control => control.Dispatch(message));
    }

    internal void Attach(PanelControlBase control)
    {
        lock (controls)
        {
            controls.Add(control);
        }
    }

    internal void Detach(PanelControlBase control)
    {
        lock (controls)
        {
            controls.Remove(control);
        }
    }

    /// <summary>
    /// Reads the statuses the session was told changed, on a worker; a refresh already running
    /// takes the new changes with it.
    /// </summary>
    protected void QueryDatabase()
    {
        if (Interlocked.CompareExchange(ref refreshing, 1, 0) != 0)
        {
            return;
        }

        ZalvaRel.Utilities.FireAndForget(ConnectionLogger, "PanelStatusSync.RefreshStatus", state =>
        {
            try
            {
                RefreshStatus();
            }
            catch (Exception ex)
            {
                Observer?.Warn(ex);
            }
            finally
            {
                Interlocked.Exchange(ref refreshing, 0);
            }
        }, null);
    }

    /// <summary>
    /// Run around each batch of requests: a closed session stops it.
    /// </summary>
    protected void UpdateBackupLocations()
    {
        if (!IsOpen || PanelConnection.Info == null)
        {
            throw new OperationCanceledException();
        }
    }
}

/// <summary>
/// Requests sent to the panel one after another, each reply kept with its request in their order
/// (ZENBEZA's MessageBatchResult, 038, does the same in batch messages). A fault whose code is one of
/// the batch's tolerated codes gives a PanelReply in place of the reply. Add(request) adds a request,
/// Add(handler) a handler told of each reply, Add(prologue, callback, state) runs the batch (the
/// prologue before each request) and Add(result) waits for it and passes its error on.
/// </summary>
internal sealed class MessageBatch
{
    private readonly PanelConnection connection;
    private readonly List<IMessage> requests;
    private readonly List<IMessage> replies;
    private readonly HashSet<int> toleratedFaults;
    private Action<int, IMessage, IMessage> replyHandler;

    internal MessageBatch(PanelConnection connection, int capacity, int[] toleratedFaults)
    {
        this.connection = connection;
        requests = new List<IMessage>(capacity);
        replies = new List<IMessage>(capacity);
        this.toleratedFaults = new HashSet<int>(toleratedFaults ?? new int[0]);
    }

    internal int Count => requests.Count;

    internal KeyValuePair<IMessage, IMessage> this[int index] => new KeyValuePair<IMessage, IMessage>(requests[index], index < replies.Count ? replies[index] : null);

    internal void Add(IMessage request)
    {
        requests.Add(request);
    }

    internal void Add(Action<int, IMessage, IMessage> handler)
    {
        replyHandler += handler;
    }

    internal IAsyncResult Add(Action prologue, AsyncCallback callback, object state)
    {
        var result = new BatchResult(state);
        try
        {
            for (int i = replies.Count; i < requests.Count; i++)
            {
                prologue?.Invoke();
                IMessage reply;
                try
                {
                    reply = connection.ExecuteCommand(connection.BeginExecuteCommand(requests[i], null));
                }
                catch (AtsFaultException fault) when (toleratedFaults.Contains(fault.Code))
                {
                    reply = connection.CreateMessage(MessageDefinitions.PanelReply);
                }

                replies.Add(reply);
                replyHandler?.Invoke(i, requests[i], reply);
            }
        }
        catch (Exception ex)
        {
            result.Error = ex;
        }

        result.Complete();
        callback?.Invoke(result);
        return result;
    }

    internal void Add(IAsyncResult result)
    {
        Exception error = ((BatchResult)result).Error;
        if (error != null)
        {
            throw error;
        }
    }

    private sealed class BatchResult : IAsyncResult
    {
        private readonly ManualResetEvent done = new ManualResetEvent(false);

        internal BatchResult(object state)
        {
            AsyncState = state;
        }

        internal Exception Error;

        internal void Complete()
        {
            IsCompleted = true;
            done.Set();
        }

        public object AsyncState { get; }

        public WaitHandle AsyncWaitHandle => done;

        public bool CompletedSynchronously => true;

        public bool IsCompleted { get; private set; }
    }
}

/// <summary>
/// A panel control of the command and control session (IControlGeneric): it sends its requests over
/// the session's connection and sees the panel's unsolicited messages while open. The name is the
/// control's own (a resource key).
/// </summary>
internal abstract class PanelControlBase : IControlGeneric, IPanelControl, IDisposable
{
    private readonly PanelStatusSync panel;
    private readonly int[] capabilities;
    private readonly string name;
    private int released;

    protected PanelControlBase(PanelStatusSync panel, int[] capabilities, string name)
    {
        this.panel = panel;
        this.capabilities = capabilities ?? new int[0];
        this.name = name;
        panel.Attach(this);
    }

    public event Action ConnectionLost;

    protected PanelStatusSync GetPanel() => panel;

    /// <summary>
    /// The devices the control was begun for.
    /// </summary>
    protected int[] GetCapabilities() => capabilities;

    internal string GetName() => name;

    /// <summary>
    /// Open: the panel's control state (Created); once released, Destroyed.
    /// </summary>
    ControlState IControlGeneric.Status()
    {
        return Volatile.Read(ref released) == 0 && panel.IsOpen ? ControlState.Created : ControlState.Destroyed;
    }

    BitArray IControlGeneric.GetValidObjects(ATSDevices deviceType) => GetDevicesEnabledState(deviceType);

    string IControlGeneric.GetObjectName(ATSDevices deviceType, int index) => GetDeviceName(deviceType, index);

    protected virtual bool HandleMessage(IMessage message) => false;

    internal bool Dispatch(IMessage message) => Volatile.Read(ref released) == 0 && HandleMessage(message);

    protected IMessage CreateMessage(string id)
    {
        return panel.PanelConnection.CreateMessage(id);
    }

    /// <summary>
    /// A message of the given name; the flag marks the newer (V2) names, which a driver without them
    /// refuses, so the caller falls back to the older ones.
    /// </summary>
    protected IMessage CreateMessage(string id, bool extended)
    {
        return panel.PanelConnection.CreateMessage(id);
    }

    /// <summary>
    /// Sends the request and waits for the panel's reply (the flag: the reply is awaited).
    /// </summary>
    protected IMessage SendMessage(IMessage request, bool waitForReply)
    {
        IAsyncResult sent = panel.PanelConnection.BeginExecuteCommand(request, null);
        return waitForReply ? panel.PanelConnection.ExecuteCommand(sent) : null;
    }

    /// <summary>
    /// The requests as one batch of the session (PanelStatusSync.SendBatch), their replies in order.
    /// </summary>
    protected IMessage[] SendMessages(IMessage[] requests)
    {
        return panel.SendBatch(requests);
    }

    /// <summary>
    /// A reply is a success unless the panel answered with its fault reply.
    /// </summary>
    protected static bool IsSuccessReply(IMessage reply)
    {
        return reply != null && !StringComparer.Ordinal.Equals(reply.Info.Id, MessageDefinitions.PanelReply);
    }

    protected BitArray GetDevicesEnabledState(ATSDevices device)
    {
        return panel.GetDeviceBits(device);
    }

    protected string GetDeviceName(ATSDevices device, int index)
    {
        return panel.GetDeviceText(device, index);
    }

    internal void Release()
    {
        if (Interlocked.Exchange(ref released, 1) == 0)
        {
            ConnectionLost?.Invoke();
        }
    }

    public void Dispose()
    {
        Interlocked.Exchange(ref released, 1);
        panel.Detach(this);
    }
}

/// <summary>
/// A state change of an upload session (UploadSession): its stage and session.
/// </summary>
internal sealed class StateChangedArgs : EventArgs
{
    internal StateChangedArgs(int sessionId, int stage, Exception error)
    {
        SessionId = sessionId;
        Stage = stage;
        Error = error;
    }

    internal int SessionId { get; }

    internal int Stage { get; }

    internal Exception Error { get; }
}

/// <summary>
/// Values of the panel's event messages as the session's observer takes them.
/// </summary>
internal static class DatabaseConverter
{
    /// <summary>
    /// The number of the sensor (trigger) that raised an event, where the event names one.
    /// </summary>
    internal static long? GetTriggerNumber(IMessage message)
    {
        string name = MessageDefinitions.GetEventLogRecord_SensorNumber;
        if (!message.Info.Properties.Any(property => property.Id == name) || message.GetPropertyStatus(name, 0) != PropertyStatus.Valid)
        {
            return null;
        }

        return Convert.ToInt64(message.GetProperty(name, 0, typeof(int)));
    }
}
