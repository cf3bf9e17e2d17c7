/*
 * Runs a queue of panel queries one at a time, asynchronously, and writes results into an XML
 * writer whose root element the constructor opens. Requests are queued with Enqueue before Start
 * runs. Start writes the panel info and may insert Ras and Dgp probe requests. StartRequest then
 * takes the head of the queue and sends it on the connection, either directly or through a Ras or
 * Dgp device cached per index. EndSendQuery runs the request's callback, counts it as done and
 * starts the next request. A 200 ms timer reports the percent done to progress handlers. Finish or
 * Terminate stops the timer, and whichever runs first notifies completion handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using EvteTix.Panel.Connection;
using Ace;
using Ace.Ats;
using UdPluginApi.Utilities;

internal abstract partial class DiscoveryJob : IDisposable
{
    /// <summary>
    /// Supplies local messages. Remote messages come from the panel connection.
    /// </summary>
    private readonly IMessageFactory messageFactory;
    private readonly ControlRegistry host;
    private readonly XmlWriter output;
    /// <summary>
    /// Number of requests whose callbacks have completed; it is the numerator of the progress
    /// percent.
    /// </summary>
    private int state;
    private Timer requestTimer;
    /// <summary>
    /// Set by Terminate so that no further request is sent.
    /// </summary>
    private bool requestTerminated;
    private Action<int> percentHandler;
    private Action<int> terminateHandler;
    /// <summary>
    /// Pending requests; index 0 is the next one to send.
    /// </summary>
    private readonly IList<PendingRequest> requestInfos = new List<PendingRequest>();
    /// <summary>
    /// Devices are cached by index, so repeated requests for one index reuse a single device.
    /// </summary>
    private readonly IDictionary<int, AtsRasDevice> rasDevices = new Dictionary<int, AtsRasDevice>();
    private readonly IDictionary<int, AtsDgpDevice> dgpDevices = new Dictionary<int, AtsDgpDevice>();

    private IUdFailureLog Log => this.host.GetPanelConnection().GetFailureLog();

    /// <summary>
    /// Lock-free add: combines the handler with a snapshot and retries when another thread changed
    /// the field in between, so concurrent adds are not lost.
    /// </summary>
    internal void AddProgressHandler(Action<int> action)
    {
        var current = Volatile.Read(ref this.percentHandler);
        Action<int> location;
        do
        {
            location = current;
            var combination = (Action<int>)Delegate.Combine(location, action);
            current = Interlocked.CompareExchange(ref this.percentHandler, combination, location);
        } while (!ReferenceEquals(current, location));
    }

    /// <summary>
    /// Same retry loop. Removing a handler that is absent leaves the list as it was.
    /// </summary>
    internal void RemoveProgressHandler(Action<int> action)
    {
        var current = Volatile.Read(ref this.percentHandler);
        Action<int> location;
        do
        {
            location = current;
            var combination = (Action<int>)Delegate.Remove(location, action);
            current = Interlocked.CompareExchange(ref this.percentHandler, combination, location);
        } while (!ReferenceEquals(current, location));
    }

    /// <summary>
    /// Same compare-exchange pattern as the progress handlers, applied to completion handlers.
    /// </summary>
    internal void AddCompletedHandler(Action<int> action)
    {
        var current = Volatile.Read(ref this.terminateHandler);
        Action<int> location;
        do
        {
            location = current;
            var combination = (Action<int>)Delegate.Combine(location, action);
            current = Interlocked.CompareExchange(ref this.terminateHandler, combination, location);
        }
        while (!ReferenceEquals(current, location));
    }

    internal void RemoveCompletedHandler(Action<int> action)
    {
        var current = Volatile.Read(ref this.terminateHandler);
        Action<int> location;
        do
        {
            location = current;
            var combination = (Action<int>)Delegate.Remove(location, action);
            current = Interlocked.CompareExchange(ref this.terminateHandler, combination, location);
        }
        while (!ReferenceEquals(current, location));
    }

    internal ControlRegistry GetHost()
    {
        return this.host;
    }

    internal XmlWriter GetWriter()
    {
        return this.output;
    }
    
    /// <param name="host">
    /// <see cref="host" />
    /// </param>
    /// <param name="output">
    /// <see cref="output" />
    /// </param>
    /// <param name="localName">
    /// The local name of the root element to write.
    /// </param>
    protected DiscoveryJob(ControlRegistry host, XmlWriter output, string localName)
    {
        // The root element opens immediately, and Finish's WriteEndDocument closes it along with
        // any other open elements.
        this.host = host;
        this.output = output;
        output.WriteStartElement(localName);
        this.messageFactory = MessageFactoryProvider.GetSecondaryFactory();
    }

    /// <summary>
    /// Must run after all requests are queued, since the probe checks below look at the queue.
    /// </summary>
    internal void Start()
    {
        // A due time of 0 fires the first progress report at once, then every 200 ms.
        this.requestTimer = new Timer(this.OnRequestPercentChanged, null, 0, 200);

        WriteDeviceInfo(this.GetWriter(), this.host.GetPanelConnection().Info);

        // Both probes go through RequestDirect because their flags are false. If both are needed,
        // Ras sits at 0 and Dgp at 1. If only Dgp is needed, Insert(1) puts it behind the first
        // queued request. For example, [A] becomes [A, Dgp].
        if (this.requestInfos.Any(requestInfo => requestInfo.NeedsOutputDevice()))
        {
            this.requestInfos.Insert(0, new PendingRequest(false, false, 0, this.CreateRemoteMessage("Ras"), this.HandleRequestRasFaultException));
        }

        if (this.requestInfos.Any(requestInfo => requestInfo.NeedsInterfaceDevice()))
        {
            this.requestInfos.Insert(1, new PendingRequest(false, false, 0, this.CreateRemoteMessage("Dgp"), this.HandleRequestDgpFaultException));
        }

        this.StartRequest();
    }

    protected void Enqueue(PendingRequest requestInfo)
    {
        this.requestInfos.Add(requestInfo);
    }

    protected IMessage CreateRemoteMessage(string messageId)
    {
        return this.host.GetPanelConnection().CreateMessage(messageId);
    }

    protected IMessage CreateLocalMessage(string messageId)
    {
        return this.messageFactory.CreateMessage(messageId);
    }

    /// <summary>
    /// Drops queued output-device requests for the index; the ByCode variant below drops
    /// interface-device ones.
    /// </summary>
    protected void RemovePendingById(int deviceIndex)
    {
        this.RemoveAll(requestInfo => requestInfo.NeedsOutputDevice() && requestInfo.GetDeviceIndex() == deviceIndex);
    }

    protected void RemovePendingByCode(int deviceIndex)
    {
        this.RemoveAll(requestInfo => requestInfo.NeedsInterfaceDevice() && requestInfo.GetDeviceIndex() == deviceIndex);
    }

    /// <summary>
    /// Walks backward so that RemoveAt never shifts an item that has not been visited.
    /// </summary>
    private void RemoveAll(Predicate<PendingRequest> predicate)
    {
        for (var i = this.requestInfos.Count - 1; i >= 0; i--)
        {
            var requestInfo = this.requestInfos[i];
            if (predicate.Invoke(requestInfo))
            {
                this.requestInfos.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Used as the Ras probe's callback. A null answer after a fault or timeout removes nothing. A
    /// Ras answer drops every queued output-device request whose index is absent from the answer's
    /// device bitmap.
    /// </summary>
    private void HandleRequestRasFaultException(PendingRequest requestInfo, IMessage answer, AtsFaultException exception)
    {
        if (answer != null && StringComparer.Ordinal.Equals(answer.Info.Id, "Ras"))
        {
            var indexesToRemove = requestInfos.Where(item => item.NeedsOutputDevice()).Select(item => item.GetDeviceIndex()).Distinct().ToArray();
            RemoveMissingIndexes(answer, indexesToRemove, this.RemovePendingById);
        }
    }

    private void HandleRequestDgpFaultException(PendingRequest requestInfo, IMessage answer, AtsFaultException exception)
    {
        if (answer != null && StringComparer.Ordinal.Equals(answer.Info.Id, "Dgp"))
        {
            var indexesToRemove = requestInfos.Where(item => item.NeedsInterfaceDevice()).Select(item => item.GetDeviceIndex()).Distinct().ToArray();
            RemoveMissingIndexes(answer, indexesToRemove, this.RemovePendingByCode);
        }
    }

    /// <summary>
    /// Indexes are 1-based and map to bit index-1, with bytes read low bit first. Example: devExist
    /// {0x05} sets bits 0 and 2, so indexes 1 and 3 stay, while 2 and 9 are removed. Index 9 is
    /// past the 8 bits. Index 0 or below is also removed.
    /// </summary>
    private static void RemoveMissingIndexes(IMessage answer, IEnumerable<int> indexesToRemove, Action<int> remove)
    {
        var array = new BitArray((byte[])answer.GetProperty("devExist", 0, typeof(byte[])));

        foreach (var index in indexesToRemove)
        {
            var i = index - 1;
            if (i < 0 || i >= array.Length || !array[i])
            {
                remove(index);
            }
        }
    }

    /// <summary>
    /// A terminated job stops silently. An empty queue finishes with result 0.
    /// </summary>
    private void StartRequest()
    {
        if (this.requestTerminated)
        {
            return;
        }

        if (this.requestInfos.Count == 0)
        {
            this.Finish(0);
            return;
        }

        // Dequeues the head before sending, so the progress count no longer includes it.
        var requestInfo = this.requestInfos[0];
        this.requestInfos.RemoveAt(0);

        // A request that needs both an output and an interface device matches no branch. It is
        // dropped, and the next request is started.
        if (!requestInfo.NeedsOutputDevice() && !requestInfo.NeedsInterfaceDevice())
        {
            this.RequestDirect(requestInfo);
        }
        else if (requestInfo.NeedsOutputDevice() && !requestInfo.NeedsInterfaceDevice())
        {
            this.RequestOutputDevice(requestInfo);
        }
        else if (requestInfo.NeedsOutputDevice() == false)
        {
            this.RequestInterfaceDevice(requestInfo);
        }
        else
        {
            this.StartRequest();
        }
    }

    private void RequestDirect(PendingRequest requestInfo)
    {
        this.BeginSendQuery(null, requestInfo);
    }

    private void RequestOutputDevice(PendingRequest requestInfo)
    {
        if (!this.rasDevices.TryGetValue(requestInfo.GetDeviceIndex(), out var device))
        {
            device = this.GetHost().GetPanelConnection().CreateRasDevice(requestInfo.GetDeviceIndex());
            this.rasDevices.Add(requestInfo.GetDeviceIndex(), device);
        }

        this.BeginSendQuery(device, requestInfo);
    }

    private void RequestInterfaceDevice(PendingRequest requestInfo)
    {
        if (!this.dgpDevices.TryGetValue(requestInfo.GetDeviceIndex(), out var device))
        {
            device = this.GetHost().GetPanelConnection().CreateDgpDevice(requestInfo.GetDeviceIndex());

            this.dgpDevices.Add(requestInfo.GetDeviceIndex(), device);
        }

        this.BeginSendQuery(device, requestInfo);
    }

    /// <summary>
    /// The closure carries the device and request so that EndSendQuery ends the call on the same
    /// path it began on. A null device means a connection-level request.
    /// </summary>
    private void BeginSendQuery(ISender device, PendingRequest requestInfo)
    {
        AsyncCallback callback = result => this.EndSendQuery(result, device, requestInfo);

        if (device is null)
        {
            this.GetHost().GetPanelConnection().BeginSendRequest(requestInfo.GetMessage(), callback);
        }
        else
        {
            this.GetHost().GetPanelConnection().BeginSendOnSender(device, requestInfo.GetMessage(), callback, null);
        }
    }

    /// <summary>
    /// An AtsFaultException gives the callback a null answer plus the exception, and a timeout
    /// gives both as null. Any other exception ends the whole job with int.MaxValue.
    /// </summary>
    private void EndSendQuery(IAsyncResult result, ISender device, PendingRequest requestInfo)
    {
        AtsFaultException exception = null;
        IMessage answer = null;
        try
        {
            if (device != null)
            {
                answer = device.EndSend(result);
            }
            else
            {
                answer = this.GetHost().GetPanelConnection().EndSendRequest(result);
            }
        }
        catch (AtsFaultException until)
        {
            exception = until;
            answer = null;
        }
        catch (TimeoutException)
        {
            exception = null;
            answer = null;
        }
        catch (Exception exception1)
        {
            if (this.Log.LogOn)
            {
                this.Log.Write(string.Format("EndSendQuery device:{0} requestInfo:{1} exception:{2}", result, device, requestInfo, exception1));
            }

            this.Finish(int.MaxValue);
            return;
        }

        try
        {
            // The counter rises only after the callback succeeds. A failure here, or while
            // starting the next request, also ends the job with int.MaxValue.
            requestInfo.GetCallback().Invoke(requestInfo, answer, exception);
            this.state++;
            this.StartRequest();
        }
        catch (Exception exception1)
        {
            if (this.Log.LogOn)
            {
                this.Log.Write(string.Format("EndSendQuery device:{0} requestInfo:{1} exception:{2}", result, device, requestInfo, exception1));
            }
            this.Finish(int.MaxValue);
        }
    }

    /// <summary>
    /// Builds a LOG message that carries the fault's Code in its passwordOffset property.
    /// </summary>
    private IMessage CreateFaultMessage(AtsFaultException atsException)
    {
        var message = this.GetHost().GetPanelConnection().CreateMessage("LOG");
        message.SetProperty("passwordOffset", 0, atsException.Code);
        return message;
    }

    void IDisposable.Dispose()
    {
        this.Terminate(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Acts only when disposing and only once. If Finish already took the timer, completion
    /// handlers are not notified again. Unlike Finish, it leaves the XML document open.
    /// </summary>
    protected void Terminate(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        if (this.requestTerminated)
        {
            return;
        }

        this.requestTerminated = true;

        var handle = Interlocked.Exchange(ref this.requestTimer, null);
        if (handle is null)
        {
            return;
        }

        handle.Dispose();

        this.terminateHandler?.Invoke(30);
    }

    protected void Finish(int result)
    {
        // The atomic swap lets only the first caller of Finish or Terminate close the document and
        // notify handlers.
        var handle = Interlocked.Exchange(ref this.requestTimer, null);
        if (handle is null)
        {
            return;
        }
        else
        {
            handle.Dispose();

            this.GetWriter().WriteEndDocument();

            // On success the queue is cleared and one last report is pushed. For example, state 5
            // and 0 pending give 100 * 5 / 5 = 100.
            if (result == 0)
            {
                this.requestInfos.Clear();
                this.OnRequestPercentChanged(null);
            }

            this.terminateHandler?.Invoke(result);
        }
    }

    private static void WriteDeviceInfo(XmlWriter writer, DeviceDiscoveryData discovered)
    {
        writer.WriteStartElement("PanelInfo");
        writer.WriteElementString("Name", discovered.Name);
        writer.WriteElementString("Model", discovered.Model);
        writer.WriteElementString("Version", discovered.Version);
        writer.WriteElementString("NumberSN", discovered.SerialNumber);
        if (discovered.MacAddress != null)
        {
            writer.WriteElementString("MAC", discovered.MacAddress);
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Percent is 100 * done / (done + pending), using integer division. For example, 3 done and 9
    /// queued gives 300 / 12 = 25. Nothing done and nothing queued gives 0.
    /// </summary>
    private void OnRequestPercentChanged(object state)
    {
        var handler = this.percentHandler;
        if (handler is null)
        {
            return;
        }

        var compare = this.state;

        var count = compare + this.requestInfos.Count;

        var percent = count > 0 ? 100 * compare / count : 0;

        // Handler exceptions are logged and not rethrown, so later timer reports still run.
        try
        {
            handler.Invoke(percent);
        }
        catch (Exception exception)
        {
            if (this.Log.LogOn)
            {
                this.Log.Write(string.Format("RequestPercentChanged exception:{0}", exception));
            }
        }
    }

    protected sealed partial class PendingRequest
    {
        private bool needsInterfaceDevice;
        private bool needsOutputDevice;
        private int deviceIndex;
        private IMessage message;
        private Action<PendingRequest, IMessage, AtsFaultException> callback;

        /// <summary>
        /// The interface flag comes before the output flag in the parameter list. Start passes
        /// false for both on its probe requests.
        /// </summary>
        internal PendingRequest(bool needsInterfaceDevice, bool needsOutputDevice, int deviceIndex, IMessage message, Action<PendingRequest, IMessage, AtsFaultException> callback)
        {
            this.SetNeedsInterfaceDevice(needsInterfaceDevice);
            this.SetNeedsOutputDevice(needsOutputDevice);
            this.SetDeviceIndex(deviceIndex);
            this.SetMessage(message);
            this.SetCallback(callback);
        }
    }
}
