/*
 * Caches device information for one panel connection and turns panel messages into status
 * refreshes, item name lookups and value reads. On start it authenticates, reads one descriptor
 * message per device number into _panelDevices and measures the panel's clock offset. Incoming
 * status messages raise change flags. RefreshDevices consumes those flags to build a single batch
 * of reads, then NotifyRelevantDeviceStateChanged re-reads the subscribed items whose state may
 * have changed. Item numbers are one-based and are checked against per-device bit maps in
 * _activeStateMaps, which are fetched lazily by bulk requests and shared under a lock;
 * ExecuteBatch reconnects with other permissions, then resets and reloads everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Ace;

using ZalvaRel.IoC;

using ZENBEZA.Panel.Connection;
using ZENBEZA.Utilities;

internal sealed partial class PanelDeviceCache
    : CancelableOperation
{
    /// <summary>
    /// Resolved once from the connection; CreateControl passes it this cache, so the controls it
    /// builds read through this instance.
    /// </summary>
    private readonly IControlFactory _controlFactory;
    /// <summary>
    /// Fixed table from device kind to the message and property names used to test, read, bulk-read
    /// and name its items; a null entry means that device has no such step.
    /// </summary>
    private readonly IDictionary<ZENBEZADevices, DeviceDescriptor> _panelConnectionDetailsForDevices;
    /// <summary>
    /// Indexed by device number and filled by LoadDevices with one reply per slot; GetDeviceIds
    /// searches from slot 1 and only consults slot 0 when nothing else matched.
    /// </summary>
    private readonly IMessage[] _panelDevices;
    /// <summary>
    /// Per-device maps of which items exist, with bit n-1 standing for item number n; every access
    /// locks this dictionary, and GetDeviceBits hands out copies so callers cannot alter the cached
    /// maps.
    /// </summary>
    private readonly IDictionary<ZENBEZADevices, BitArray> _activeStateMaps =
                      new Dictionary<ZENBEZADevices, BitArray>();
    /// <summary>
    /// Item names per device and item number, filled in whole blocks from name replies by
    /// ReadDeviceString.
    /// </summary>
    private readonly IDictionary<ZENBEZADevices, IDictionary<int, String>> _names =
                      new Dictionary<ZENBEZADevices, IDictionary<int, string>>();

    /// <summary>
    /// These three start true so the first RefreshDevices reads all three fixed devices; status
    /// messages set them again and RefreshDevices clears each with GetAndSet(false) as it queues
    /// the read.
    /// </summary>
    private readonly AtomicBool _deviceStateChanged = new AtomicBool(true);
    private readonly AtomicBool _sensorsStateChanged = new AtomicBool(true);
    private readonly AtomicBool _nacePortStateChanged = new AtomicBool(true);
    /// <summary>
    /// Starts false, so the subscribed device's items are read only after SetSubscriptions or a
    /// status message whose enabled property for that device is true.
    /// </summary>
    private readonly AtomicBool _relevanteStateChanged = new AtomicBool(false);
    /// <summary>
    /// Subscribed item numbers, each mapped to a message that starts null; its lock also guards
    /// changes to _deviceId and the snapshot taken before notifying.
    /// </summary>
    private readonly Dictionary<int, IMessage> _deviceIdsForDeviceStatusUpdate = new Dictionary<int, IMessage>();
    /// <summary>
    /// -1 means no subscription yet; ProcessPanelStatusMessage returns false until SetSubscriptions
    /// replaces it.
    /// </summary>
    private ZENBEZADevices _deviceId = (ZENBEZADevices)(-1);

    /// <summary>
    /// Sizes the device array from a count the connection's message factory reports, resolves the
    /// control factory and builds the descriptor table.
    /// </summary>
    internal PanelDeviceCache(PanelConnection panelConnection,
        IPanelStatusObserver panelObserver,
        IDisposable panelStatusObserverCookie) : base(panelConnection, panelObserver, panelStatusObserverCookie)
    {
        _controlFactory = panelConnection.Resolve<IControlFactory>();
        // The device count is read as an int property through the factory of a freshly created
        // message.
        var zenbezaDevices = (int)panelConnection.CreateMessage(
            StringResolver.Lookup(1061047416)).Factory.GetProperty(StringResolver.Lookup(1061047401), 0, typeof(int));
        _panelDevices = new IMessage[zenbezaDevices + 1]; // Include Panel (0).

        _panelConnectionDetailsForDevices = new DeviceTable();
    }

    /// <summary>
    /// Sends one synchronous read, always for item 1, and wraps the reply in a PropertyMap. Only
    /// the three single-unit option devices have a message type chosen here. The connection is
    /// checked before sending and again after the reply arrives, so a drop during the wait surfaces
    /// here rather than being returned as data.
    /// </summary>
    internal PropertyMap ReadStatus(ZENBEZADevices device)
    {
        EnsureConnected();
        var panelDeviceType = string.Empty;

        switch (device)
        {
            case ZENBEZADevices.PanelAm20:
                panelDeviceType = StringResolver.Lookup(1061045279);
                break;
            case ZENBEZADevices.PanelRearInputsOutputOption:
                panelDeviceType = StringResolver.Lookup(1061045314);
                break;
            case ZENBEZADevices.PanelSdiOption:
                panelDeviceType = StringResolver.Lookup(1061045371);
                break;
        }
        var request = GetConnection().CreateMessage(panelDeviceType);
        request.SetProperty(StringResolver.Lookup(1061045196), 0, 1);
        var reply = GetConnection().EndReceiveMessage(GetConnection().BeginSendMessage(request, null));
        EnsureConnected();
        return new PropertyMap(reply);
    }

    /// <summary>
    /// Replaces the whole subscription: new device, new item numbers, and all four flags raised so
    /// the next refresh re-reads every source, then schedules that refresh. A duplicate item number
    /// makes Dictionary.Add throw ArgumentException after the flags are set and the dictionary is
    /// partly filled.
    /// </summary>
    internal void SetSubscriptions(int deviceId, int[] deviceIdsForDeviceStatusUpdate)
    {
        lock (_deviceIdsForDeviceStatusUpdate)
        {
            _deviceStateChanged.Value = true;
            _sensorsStateChanged.Value = true;
            _nacePortStateChanged.Value = true;
            _relevanteStateChanged.Value = true;
            _deviceIdsForDeviceStatusUpdate.Clear();
            _deviceId = (ZENBEZADevices)deviceId;

            foreach (var device in deviceIdsForDeviceStatusUpdate)
            {
                // A null value marks the item as never read, so NotifyRelevantDeviceStateChanged
                // requests it once even when its current bit is clear.
                _deviceIdsForDeviceStatusUpdate.Add(device, default(IMessage));
            }
            // The refresh is triggered while the lock is still held, after the new subscription is
            // complete.
            TriggerRefresh();
        }
    }

    /// <summary>
    /// Returns null for devices without a bulk request, which GetDeviceStateMaps leaves out of its
    /// result; otherwise the first call may send a bulk read and later calls use the cache.
    /// </summary>
    internal BitArray GetDeviceBits(ZENBEZADevices deviceId)
    {
        BitArray activeStateMap;
        if (!GetDeviceStateMaps(new[] { deviceId })
            .TryGetValue(deviceId, out activeStateMap))
        {
            return null;
        }
        return new BitArray(activeStateMap);
    }

    /// <summary>
    /// Returns null unless the device has a name request, an active map, and the one-based number
    /// falls inside that map with its bit set. On a cache miss one request fetches a block of names
    /// starting at some number, and every name in the block is cached.
    /// </summary>
    internal string ReadDeviceString(ZENBEZADevices deviceId,
        int number)
    {
        DeviceDescriptor baseDevice;
        if (!_panelConnectionDetailsForDevices.TryGetValue(deviceId, out baseDevice))
        {
            return null;
        }
        if (baseDevice.NameRequest == null)
        {
            return null;
        }
        var activeStateMap = GetDeviceBits(deviceId);
        var n = number - 1; // number is not zero-based.
        // Example: number 1 checks bit 0; number 0 gives -1 and returns null, as does a number
        // beyond the map's length.
        if (activeStateMap == null || n < 0 || n >= activeStateMap.Length)
        {
            return null;
        }
        if (!activeStateMap[n])
        {
            return null;
        }
        IDictionary<int, String> bag;
        if (!_names.TryGetValue(deviceId, out bag))
        {
            bag = new Dictionary<int, string>();
            _names[deviceId] = bag;
        }
        String name;
        if (!bag.TryGetValue(number, out name))
        {
            var request = GetConnection().CreateMessage(
                baseDevice.NameRequest);

            request.SetProperty(StringResolver.Lookup(1061047360), 0, number);

            var asyncResult = GetConnection().BeginSendMessage(request, null);
            var reply = GetConnection().EndReceiveMessage(
                asyncResult);

            // The reply states the number of its first name and carries reply.Count names at
            // indices 1 to Count; for first number 5 and three names, numbers 5, 6 and 7 are
            // cached.
            var firstReply = (int)reply.GetProperty(
                StringResolver.Lookup(1061047360), 0, typeof(int));
            var numberOfStateReplies = reply.Count;

            for (var i = 0; i < numberOfStateReplies; ++i)
            {
                var replyNumber = firstReply + i;
                var value = (string)reply.GetProperty(
                   StringResolver.Lookup(1061047476), i + 1, typeof(string));
                bag[replyNumber] = value;
                // If the block does not cover the requested number, name stays null, nothing is
                // cached for it, and the next call sends the request again.
                if (replyNumber == number)
                    name = value;
            }
        }
        return name;
    }

    /// <summary>
    /// Hands this cache and the device numbers to the control factory; the control is not checked
    /// against the device table here.
    /// </summary>
    internal T CreateControl<T>(
        int[] deviceIds
        )
        where T : IPanelControl
    {
        return _controlFactory.CreateControl2<T>(
            this,
            deviceIds
            );
    }

    /// <summary>
    /// Resolves device type names to device numbers first, so an unknown name can end in
    /// UnauthorizedAccessException from GetDeviceIds.
    /// </summary>
    internal T CreateControlByName<T>(
        string[] deviceTypes
        )
        where T : IPanelControl
    {
        return
            CreateControl<T>(
               GetDeviceIds(
                   deviceTypes
                   )
                );
    }

    /// <summary>
    /// Routes by message id to the status or log handler; returning false tells the caller the
    /// message was not handled here.
    /// </summary>
    internal override bool ProcessMessage(IMessage message)
    {
        var messageId = message.Info.Id;
        if (messageId == StringResolver.Lookup(1061047481))
        {
            return ProcessPanelStatusMessage(message);
        }
        if (messageId == StringResolver.Lookup(1061047464))
        {
            return ProcessPanelLogMessage(message);
        }
        return false;
    }

    /// <summary>
    /// Nothing is prepared before start; all loading happens in OnStart.
    /// </summary>
    protected override void OnBeforeStart()
    {
    }

    protected override void OnStart()
    {
        // First load: authenticates without the reconnect permission.
        LoadDevices(false);
    }

    private void LoadDevices(bool reconnect)
    {
        // Asks for control rights, adding the reconnect flag only when reloading after
        // ExecuteBatch.
        GetConnection().ConnectAndAuthenticate(
            PanelPermissions.Control | (reconnect ? PanelPermissions.Reconnect : 0),
            PanelPermissions.Upload | PanelPermissions.Diagnostics | PanelPermissions.Monitor,
            StringResolver.Lookup(1061047430));
        // One request per device number, 0 through the panel's reported count, all sent together.
        var batch = new MessageBatchResult(GetConnection(), _panelDevices.Length, null);
        for (var i = 0; i < _panelDevices.Length; i++)
        {
            var request = GetConnection().CreateMessage(StringResolver.Lookup(1061047550));
            request.SetProperty(StringResolver.Lookup(1061047529), 0, i);
            batch.AddRequest(request);
        }
        batch.EndProcessing(batch.BeginProcessing(null, null, null));
        // Replies are read back by position, so slot i holds the reply to the request for device
        // number i.
        for (var i = 0; i < _panelDevices.Length; i++)
        {
            var pair = batch[i];
            _panelDevices[i] = pair.Value;
        }
        // Each load ends by re-measuring the panel clock offset for the observer.
        SetPanelTime();
    }

    /// <summary>
    /// Runs caller-supplied requests on a freshly reset connection authenticated for upload and
    /// download, returning replies as collected by StoreReply. Whatever happens, the connection is
    /// afterwards reset and reloaded so normal monitoring resumes; an exception still propagates
    /// after that restore.
    /// </summary>
    internal IMessage[] ExecuteBatch(IMessage[] requests)
    {
        IMessage[] replies;
        var result = new BatchResult();
        var reset = false;
        var connected = false;
        result.Results = new IMessage[requests.Length];
        try
        {
            // The batch is built before the reset, so a failure here leaves the connection
            // untouched because reset is still false.
            var batch = new MessageBatchResult(GetConnection(), requests.Length, null);
            foreach (var request in requests)
            {
                batch.AddRequest(request);
            }
            GetConnection().ResetConnection();
            // From here on the finally block must reload devices, even if authentication fails.
            reset = true;
            GetConnection().ConnectAndAuthenticate(
                PanelPermissions.Upload | PanelPermissions.Download | PanelPermissions.SkipChangeEncryption,
                PanelPermissions.Diagnostics | PanelPermissions.Monitor,
                StringResolver.Lookup(1061047430));
            connected = true;
            batch.AddProgressHandler(result.StoreReply);
            batch.EndProcessing(batch.BeginProcessing(null, null, null));
            replies = result.Results;
        }
        finally
        {
            // The second reset and the five second wait run only if authentication succeeded; the
            // reload with the reconnect permission and the Restarted notice run whenever the first
            // reset happened.
            if (connected)
            {
                GetConnection().ResetConnection();
                Thread.Sleep(5000);
            }
            if (reset)
            {
                LoadDevices(true);
                GetStatusObserver().Restarted();
            }
        }
        return replies;
    }

    /// <summary>
    /// Clears the pending device, sensor and item flags and drops all subscribed item numbers under
    /// their lock.
    /// </summary>
    protected override void OnStop()
    {
        _deviceStateChanged.Value = false;
        _sensorsStateChanged.Value = false;
        _relevanteStateChanged.Value = false;
        lock (_deviceIdsForDeviceStatusUpdate)
        {
            _deviceIdsForDeviceStatusUpdate.Clear();
        }
    }

    /// <summary>
    /// Builds one batch from whichever flags are set, recording each request's slot index, runs it,
    /// re-syncs the clock if asked, and then passes the new item map of the subscribed device to
    /// NotifyRelevantDeviceStateChanged. Every slot left at -1 means that read was not queued this
    /// round.
    /// </summary>
    protected override void RefreshDevices()
    {
        var context = new RefreshContext();
        context.owner = this;
        context.device = _deviceId;
        context.baseSlot = -1;
        context.inputSlot = -1;
        context.outputSlot = -1;
        var itemSlot = -1;
        context.nameSlot = -1;
        context.batch = new MessageBatchResult(GetConnection(), 4, null);
        DeviceDescriptor descriptor;
        // GetAndSet(false) clears the flag as the read is queued, so a status message that arrives
        // during the batch sets it again and is picked up by the next refresh.
        if (_deviceStateChanged.GetAndSet(false))
        {
            // The slot is taken from RequestCount before AddRequest, so it is the index this
            // request will have in the batch.
            context.baseSlot = context.batch.RequestCount();
            var request = GetConnection().CreateMessage(
                _panelConnectionDetailsForDevices[ZENBEZADevices.PanelSdiOption].ReadRequest);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, 1);
            context.batch.AddRequest(request);
        }
        if (_sensorsStateChanged.GetAndSet(false))
        {
            context.inputSlot = context.batch.RequestCount();
            var request = GetConnection().CreateMessage(
                _panelConnectionDetailsForDevices[ZENBEZADevices.PanelAm20].ReadRequest);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, 1);
            context.batch.AddRequest(request);
        }
        if (_nacePortStateChanged.GetAndSet(false))
        {
            context.outputSlot = context.batch.RequestCount();
            var request = GetConnection().CreateMessage(
                _panelConnectionDetailsForDevices[ZENBEZADevices.PanelRearInputsOutputOption].ReadRequest);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, 1);
            context.batch.AddRequest(request);
        }
        // Only devices with an item property take part: the three single-unit options and the
        // history entry have none, so for them nothing is queued here.
        if (_relevanteStateChanged.GetAndSet(false)
            && _panelConnectionDetailsForDevices.TryGetValue(context.device, out descriptor)
            && descriptor.ItemPropertyName != null)
        {
            itemSlot = context.batch.RequestCount();
            context.batch.AddRequest(GetConnection().CreateMessage(descriptor.ItemPropertyName));
            // The bulk map is requested only while no map is cached for the device; once cached it
            // is not fetched again by refresh.
            if (descriptor.BulkReadRequest != null)
            {
                lock (_activeStateMaps)
                {
                    if (!_activeStateMaps.ContainsKey(context.device))
                    {
                        IMessage bulkRequest;
                        try
                        {
                            bulkRequest = GetConnection().CreateMessage(descriptor.BulkReadRequest);
                        }
                        catch (ArgumentException)
                        {
                            bulkRequest = null;
                        }
                        if (bulkRequest != null)
                        {
                            context.nameSlot = context.batch.RequestCount();
                            context.batch.AddRequest(bulkRequest);
                        }
                    }
                }
            }
        }
        // needsPostUpdate is cleared here; if it is true after the batch, the clock offset is
        // re-read.
        context.needsPostUpdate = false;
        context.batch.AddProgressHandler(context.HandleReply);
        context.batch.EndProcessing(context.batch.BeginProcessing(EnsureConnected, null, null));
        if (context.needsPostUpdate)
        {
            SetPanelTime();
        }
        if (itemSlot >= 0)
        {
            BitArray previousDeviceStateMap;
            lock (_activeStateMaps)
            {
                // With no cached map the previous map is null, which
                // NotifyRelevantDeviceStateChanged treats as every item having been active.
                if (!_activeStateMaps.TryGetValue(context.device, out previousDeviceStateMap))
                {
                    previousDeviceStateMap = null;
                }
            }
            // The reply's byte array becomes the new map; each byte holds eight items, lowest bit
            // first.
            var deviceStateMap = new BitArray(
                (byte[])context.batch[itemSlot].Value.GetProperty(
                    StringResolver.Lookup(1061047516), 0, typeof(byte[])));
            NotifyRelevantDeviceStateChanged(context.device, deviceStateMap, previousDeviceStateMap);
        }
    }

    /// <summary>
    /// Returns maps for the given devices, serving cached ones directly, inventing an all-true map
    /// for PanelHistory, and bulk-reading the rest in one batch. Devices with no descriptor or no
    /// bulk request are simply absent from the result.
    /// </summary>
    private IDictionary<ZENBEZADevices, BitArray> GetDeviceStateMaps(ZENBEZADevices[] deviceIds)
    {
        var batch = new MessageBatchResult(GetConnection(), deviceIds.Length, null);
        var requestedDevices = new List<ZENBEZADevices>(deviceIds.Length);
        var stateMaps = new Dictionary<ZENBEZADevices, BitArray>(deviceIds.Length);
        lock (_activeStateMaps)
        {
            foreach (var deviceId in deviceIds)
            {
                BitArray activeStateMap;
                DeviceDescriptor descriptor;
                if (_activeStateMaps.TryGetValue(deviceId, out activeStateMap))
                {
                    stateMaps.Add(deviceId, activeStateMap);
                }
                else if (deviceId == ZENBEZADevices.PanelHistory)
                {
                    // PanelHistory has no bulk request, so it gets 255 active items, cached like a
                    // real map.
                    var allActive = new BitArray(255, true);
                    _activeStateMaps.Add(ZENBEZADevices.PanelHistory, allActive);
                    stateMaps.Add(ZENBEZADevices.PanelHistory, allActive);
                }
                else if (_panelConnectionDetailsForDevices.TryGetValue(deviceId, out descriptor)
                         && descriptor.BulkReadRequest != null)
                {
                    try
                    {
                        batch.AddRequest(GetConnection().CreateMessage(descriptor.BulkReadRequest));
                        requestedDevices.Add(deviceId);
                    }
                    catch (ArgumentException ex)
                    {
                        // A bulk message type that cannot be created is only logged, when logging
                        // is on, and the device is left out of the result.
                        if (GetConnection().GetFailureLog().LogOn)
                        {
                            GetConnection().GetFailureLog().Write(
                                string.Format(StringResolver.Lookup(1061047503), deviceIds, ex));
                        }
                    }
                }
            }
        }
        // The network round trip runs outside the lock so other readers of the cache are not
        // blocked while waiting.
        if (batch.RequestCount() > 0)
        {
            batch.EndProcessing(batch.BeginProcessing(EnsureConnected, null, null));
            lock (_activeStateMaps)
            {
                // requestedDevices was filled in the same order as the batch, so reply i belongs
                // to requestedDevices[i]; the indexer assignment replaces any map another thread
                // stored meanwhile.
                for (var i = 0; i < batch.RequestCount(); i++)
                {
                    var bits = (byte[])batch[i].Value.GetProperty(
                        StringResolver.Lookup(1061045236), 0, typeof(byte[]));
                    var deviceId = requestedDevices[i];
                    var activeStateMap = new BitArray(bits);
                    _activeStateMaps[deviceId] = activeStateMap;
                    stateMaps.Add(deviceId, activeStateMap);
                }
            }
        }
        return stateMaps;
    }

    /// <summary>
    /// Maps device type names to the device numbers whose loaded descriptor matches, skipping slot
    /// 0. With no match it returns an empty array only when slot 0 matches, and otherwise throws
    /// UnauthorizedAccessException.
    /// </summary>
    private int[] GetDeviceIds(
        string[] deviceTypes
        )
    {
        var filter = new NameFilter();
        filter.Names = deviceTypes;
        // An empty name list returns at once without searching.
        if (filter.Names.Length == 0)
        {
            return new int[0];
        }
        var predicate = new Predicate<IMessage>(filter.Matches);
        var deviceIndices = new List<int>();
        // Each search restarts one past the last hit, so every matching slot from 1 upward is
        // collected in ascending order.
        for (
            var found = Array.FindIndex(
                _panelDevices,
                1,
                predicate
                );
            found != -1 && found < _panelDevices.Length;
            found = Array.FindIndex(
                _panelDevices,
                found + 1,
                predicate
                )
            )
        {
            deviceIndices.Add(found);
        }

        if (deviceIndices.Count == 0
            && !predicate(_panelDevices[0]))
        {
            throw new UnauthorizedAccessException();
        }

        return deviceIndices.ToArray();
    }

    /// <summary>
    /// Estimates the panel's clock offset from one time request and passes it with the daylight
    /// saving rules to the observer. The panel is assumed to have stamped its reply halfway through
    /// the round trip.
    /// </summary>
    private void SetPanelTime()
    {
        var clientRequest = DateTime.Now.ToUniversalTime();
        var reply =
            GetConnection().EndReceiveMessage(
                GetConnection().BeginSendMessage(
                    GetConnection().CreateMessage(
                        StringResolver.Lookup(1061047641)
                        ),
                    null
                    )
                );
        var clientReply = DateTime.Now.ToUniversalTime();
        // Example: request sent at 10:00:00.000 and reply received at 10:00:00.200 give a midpoint
        // of 10:00:00.100; a panel time of 10:00:05.100 then yields an offset of +5 seconds.
        var desiredUtcReply = clientRequest +
                              TimeSpan.FromMilliseconds(
                                  (clientReply - clientRequest).TotalMilliseconds / 2.0
                                  );
        var utcOffset = (DateTime)reply.GetProperty(
            StringResolver.Lookup(1061047734), 0, typeof(DateTime)
            ) - desiredUtcReply;

        var tz = GetConnection().GetTimeZoneInfo();

        if (tz.DaylightEnabled)
        {
            // Months are passed minus one, so the observer receives them zero-based; weeks are
            // passed unchanged.
            GetStatusObserver().UpdateTime(
                utcOffset,
                tz.StartDaylightMonth - 1,
                tz.StartDaylightWeek,
                tz.EndDaylightMonth - 1,
                tz.EndDaylightWeek,
                tz.Utc
                );
        }
        else
        {
            // Without daylight saving every month and week argument is zero and only the offset
            // and base zone are sent.
            GetStatusObserver().UpdateTime(
                utcOffset,
                0,
                0,
                0,
                0,
                tz.Utc
                );
        }
    }

    /// <summary>
    /// Sends the same time request as SetPanelTime but returns the panel's raw time with no
    /// round-trip correction.
    /// </summary>
    internal DateTime GetServerTime()
    {
        var reply =
            GetConnection().EndReceiveMessage(
                GetConnection().BeginSendMessage(
                    GetConnection().CreateMessage(
                        StringResolver.Lookup(1061047641)
                        ),
                    null
                    )
                );
        return (DateTime)reply.GetProperty(
            StringResolver.Lookup(1061047734), 0, typeof(DateTime)
            );
    }

    /// <summary>
    /// Raises a change flag for each source the message marks, and triggers one refresh only if
    /// some flag went from false to true. Returns false while nothing is subscribed, true
    /// otherwise.
    /// </summary>
    private bool ProcessPanelStatusMessage(IMessage message)
    {
        if (_deviceId == (ZENBEZADevices)(-1)) return false;
        var doRefresh = false;
        // These three properties are the enabled names of the table's option devices, and
        // RefreshDevices reads those same devices when the matching flag is set.
        if ((bool)message.GetProperty(StringResolver.Lookup(1061045260), 0, typeof(bool)))
        {
            // GetAndSet returns the old value: a flag that was already true adds nothing, because
            // a refresh is already pending for it.
            doRefresh |= !_deviceStateChanged.GetAndSet(true);
        }
        if ((bool)message.GetProperty(StringResolver.Lookup(1061045281), 0, typeof(bool)))
        {
            doRefresh |= !_sensorsStateChanged.GetAndSet(true);
        }
        if ((bool)message.GetProperty(StringResolver.Lookup(1061045353), 0, typeof(bool)))
        {
            doRefresh |= !_nacePortStateChanged.GetAndSet(true);
        }
        // Read once into a local so the lookup below uses one value even if SetSubscriptions
        // changes the field meanwhile.
        var deviceId = _deviceId;
        DeviceDescriptor descriptor;
        if (_panelConnectionDetailsForDevices.TryGetValue(deviceId, out descriptor)
            && (bool)message.GetProperty(descriptor.EnabledPropertyName, 0, typeof(bool)))
        {
            doRefresh |= !_relevanteStateChanged.GetAndSet(true);
        }
        if (doRefresh)
        {
            TriggerRefresh();
        }
        // The message counts as handled even when no flag changed.
        return true;
    }

    /// <summary>
    /// Unpacks a log event and forwards it to the observer, returning its answer; invalid messages
    /// are swallowed by returning true without logging anything.
    /// </summary>
    private bool ProcessPanelLogMessage(IMessage message)
    {
        if (!message.Valid)
        {
            return true;
        }
        var eventDateTime = (DateTime)message.GetProperty(
            StringResolver.Lookup(1061047734), 0, typeof(DateTime)
            );
        var deviceType = (int)message.GetProperty(
            StringResolver.Lookup(1061047718), 0, typeof(int)
            );
        var value1 = (int)message.GetProperty(
            StringResolver.Lookup(1061047702), 0, typeof(int)
            );
        var value2 = (int)message.GetProperty(
            StringResolver.Lookup(1061047704), 0, typeof(int)
            );
        var number = (int)message.GetProperty(
            StringResolver.Lookup(1061047689), 0, typeof(int)
            );
        var eventCode = (int)message.GetProperty(
            StringResolver.Lookup(1061047782), 0, typeof(int)
            );

        var eventName = EventLogUtils.SerializeDetails(EventDetails.Create(message, true));
        // Read as a nullable int, so a missing value reaches the observer as null instead of
        // failing the cast.
        var user = (int?)message.GetProperty(
            StringResolver.Lookup(1061047766), 0, typeof(int)
            );
        long? sequenceNumber = EventDetails.GetSequenceNumber(message);

        return GetStatusObserver().LogEvent(eventDateTime, deviceType, value1, value2, number,
                                            eventCode, eventName, user, sequenceNumber);
    }

    /// <summary>
    /// Re-reads the subscribed items that may have changed and feeds each reply to
    /// notifier.HandleReply. It does nothing when the device has no descriptor, is no longer the
    /// subscribed one, or has no subscribed items.
    /// </summary>
    private void NotifyRelevantDeviceStateChanged(ZENBEZADevices panelObserverDeviceId,
        BitArray deviceStateMap, BitArray previousDeviceStateMap)
    {
        var notifier = new ChangeNotifier();
        notifier.owner = this;
        notifier.device = panelObserverDeviceId;
        DeviceDescriptor descriptor;
        if (!_panelConnectionDetailsForDevices.TryGetValue(notifier.device, out descriptor))
        {
            return;
        }
        List<KeyValuePair<int, IMessage>> pairs;
        lock (_deviceIdsForDeviceStatusUpdate)
        {
            // The subscription may have moved to another device while the refresh batch ran; stale
            // results are dropped.
            if (notifier.device != _deviceId) return;
            // A copy is taken so the batch can run without holding the lock.
            pairs = new List<KeyValuePair<int, IMessage>>(_deviceIdsForDeviceStatusUpdate);
        }

        if (pairs.Count <= 0) return;

        var batch = new MessageBatchResult(GetConnection(), pairs.Count, new[] { 2, 3 });
        foreach (var device in pairs)
        {
            // Subscription keys are one-based item numbers; map bits are zero-based.
            var index = device.Key - 1;
            bool deviceStateChanged;
            try
            {
                // An item is read if it was active before (or no earlier map exists) and is active
                // now or has never been read. Example: previously active, now inactive, with a
                // stored reply gives false; the same with a null value gives true.
                deviceStateChanged = (previousDeviceStateMap == null || previousDeviceStateMap[index])
                                     && (deviceStateMap[index] || device.Value == null);
            }
            catch (ArgumentOutOfRangeException) // Exception thrown if the map is smaller than expected.
            {
                // An item number of 0 or one past the map also lands here, so it is never
                // requested.
                deviceStateChanged = false;
            }
            if (!deviceStateChanged) continue;

            var request = GetConnection().CreateMessage(descriptor.ReadRequest);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, device.Key);
            batch.AddRequest(request);
        }

        batch.AddProgressHandler(notifier.HandleReply);
        // A fresh instance lets the catch tell this notifier's own cancellation apart from any
        // other OperationCanceledException.
        notifier.cancelException = new OperationCanceledException();
        try
        {
            var progress = new Action(notifier.ThrowIfStale);
            batch.EndProcessing(batch.BeginProcessing(progress, null, null));
        }
        catch (OperationCanceledException ex)
        {
            // Only the notifier's own cancellation is logged and swallowed; any other cancellation
            // is logged and rethrown.
            if (ex == notifier.cancelException)
            {
                if (GetConnection().GetFailureLog().LogOn)
                {
                    GetConnection().GetFailureLog().Write(string.Format(StringResolver.Lookup(1061047771),
                        notifier.device, deviceStateMap, previousDeviceStateMap, ex));
                }
                return;
            }
            if (GetConnection().GetFailureLog().LogOn)
            {
                GetConnection().GetFailureLog().Write(string.Format(StringResolver.Lookup(1061047880),
                    notifier.device, deviceStateMap, previousDeviceStateMap, ex));
            }
            throw;
        }
    }

    /// <summary>
    /// Reads items given as device-kind and item-number pairs and returns one entry per pair, in
    /// input order. Null input gives null, empty gives an empty list, and a device kind missing
    /// from the table throws ArgumentException before anything is sent.
    /// </summary>
    internal IList<IDictionary<string, bool>> ReadValues(KeyValuePair<int, int>[] items)
    {
        if (items == null)
        {
            return null;
        }
        if (items.Length == 0)
        {
            return new List<IDictionary<string, bool>>(0);
        }
        var devicesWithItems = new HashSet<ZENBEZADevices>();
        foreach (var item in items)
        {
            DeviceDescriptor descriptor;
            if (!_panelConnectionDetailsForDevices.TryGetValue((ZENBEZADevices)item.Key, out descriptor))
            {
                throw new ArgumentException();
            }
            if (descriptor.ItemPropertyName != null)
            {
                devicesWithItems.Add((ZENBEZADevices)item.Key);
            }
        }

        var stateMaps = GetDeviceStateMaps(devicesWithItems.ToArray());
        var slots = new Dictionary<KeyValuePair<int, int>, int>(items.Length);
        var batch = new MessageBatchResult(GetConnection(), items.Length, null);
        foreach (var item in items)
        {
            var descriptor = _panelConnectionDetailsForDevices[(ZENBEZADevices)item.Key];
            // Devices without items are read whole, so their number collapses to 1 and all pairs
            // for them share one request.
            var number = descriptor.ItemPropertyName != null ? item.Value : 1;
            var key = new KeyValuePair<int, int>(item.Key, number);
            BitArray stateMap;
            if (!stateMaps.TryGetValue((ZENBEZADevices)item.Key, out stateMap))
            {
                stateMap = null;
            }
            // Pairs repeated in the input get one slot and one request, and each repeat reuses
            // that reply.
            if (slots.ContainsKey(key))
            {
                continue;
            }
            if (stateMap != null)
            {
                // With a known map, an out-of-range or inactive number gets slot -1 and a null
                // result without any request; devices without a map are read unchecked.
                if (number <= 0 || number > stateMap.Count || !stateMap[number - 1])
                {
                    slots.Add(key, -1);
                    continue;
                }
            }
            var request = GetConnection().CreateMessage(descriptor.ReadRequest);
            if (descriptor.ItemPropertyName != null)
            {
                request.SetProperty(StringResolver.Lookup(1061045196), 0, number);
            }
            // The slot is recorded before AddRequest, so it equals this request's index in the
            // batch.
            slots.Add(key, batch.RequestCount());
            batch.AddRequest(request);
        }
        batch.EndProcessing(batch.BeginProcessing(EnsureConnected, null, null));

        var values = new List<IDictionary<string, bool>>(items.Length);
        // The number is recomputed exactly as above so each pair finds the slot it was given.
        foreach (var item in items)
        {
            var number = _panelConnectionDetailsForDevices[(ZENBEZADevices)item.Key].ItemPropertyName != null
                ? item.Value
                : 1;
            var slot = slots[new KeyValuePair<int, int>(item.Key, number)];
            if (slot == -1)
            {
                values.Add(null);
            }
            else
            {
                var reply = batch[slot].Value;
                // A reply with this particular message id is returned as null rather than as a
                // property map.
                if (StringComparer.Ordinal.Equals(reply.Info.Id, StringResolver.Lookup(1061045309)))
                {
                    values.Add(null);
                }
                else
                {
                    values.Add(new PropertyMap(reply));
                }
            }
        }
        return values;
    }

    private sealed partial class BatchResult
    {
        /// <summary>
        /// Sized to the request count by ExecuteBatch and filled by StoreReply as the batch
        /// progresses.
        /// </summary>
        public IMessage[] Results;
    }

    private sealed partial class RefreshContext
    {
        /// <summary>
        /// Holds one refresh round's batch and the slot of each queued request; RefreshDevices sets
        /// every slot to -1 before queuing.
        /// </summary>
        public int baseSlot;
        public PanelDeviceCache owner;
        public bool needsPostUpdate;
        public int inputSlot;
        public int outputSlot;
        public int nameSlot;
        public MessageBatchResult batch;
        public ZENBEZADevices device;
    }

    private sealed partial class NameFilter
    {
        /// <summary>
        /// The type names GetDeviceIds matches against each loaded device descriptor.
        /// </summary>
        public string[] Names;
    }

    /// <summary>
    /// Names used for one device kind: the status property that flags a change, the item property
    /// (null for devices read whole), the read, bulk-map and name message types.
    /// </summary>
    private struct DeviceDescriptor
    {
        internal readonly string EnabledPropertyName;
        internal readonly string ItemPropertyName;
        internal readonly string ReadRequest;
        internal readonly string BulkReadRequest;
        internal readonly string NameRequest;

        internal DeviceDescriptor(string enabledPropertyName, string itemPropertyName, string readRequest,
            string bulkReadRequest, string nameRequest)
        {
            EnabledPropertyName = enabledPropertyName;
            ItemPropertyName = itemPropertyName;
            ReadRequest = readRequest;
            BulkReadRequest = bulkReadRequest;
            NameRequest = nameRequest;
        }
    }

    private sealed partial class ChangeNotifier
    {
        /// <summary>
        /// State for one notification round; cancelException is compared by reference to recognise
        /// this round's own cancellation.
        /// </summary>
        public PanelDeviceCache owner;
        public ZENBEZADevices device;
        public OperationCanceledException cancelException;
    }

    private sealed partial class DeviceTable
      : IDictionary<ZENBEZADevices, DeviceDescriptor>
    {
        /// <summary>
        /// Entries are fixed at construction; enumeration copies them under a lock.
        /// </summary>
        private IDictionary<ZENBEZADevices, DeviceDescriptor> _entries =
            new Dictionary<ZENBEZADevices, DeviceDescriptor>();

        internal DeviceTable()
        {
            // The three single-unit options have only an enabled property and a read request, so
            // they have no item map and no names.
            _entries.Add(ZENBEZADevices.PanelAm20, new DeviceDescriptor(
                StringResolver.Lookup(1061045281), null, StringResolver.Lookup(1061045279), null, null));
            _entries.Add(ZENBEZADevices.PanelSdiOption, new DeviceDescriptor(
                StringResolver.Lookup(1061045260), null, StringResolver.Lookup(1061045371), null, null));
            _entries.Add(ZENBEZADevices.PanelRearInputsOutputOption, new DeviceDescriptor(
                StringResolver.Lookup(1061045353), null, StringResolver.Lookup(1061045314), null, null));
            _entries.Add(ZENBEZADevices.Panel, new DeviceDescriptor(
                StringResolver.Lookup(1061045439), StringResolver.Lookup(1061045423), StringResolver.Lookup(1061045405),
                StringResolver.Lookup(1061045386), StringResolver.Lookup(1061045477)));
            _entries.Add(ZENBEZADevices.PanelCpu, new DeviceDescriptor(
                StringResolver.Lookup(1061045467), StringResolver.Lookup(1061045449), StringResolver.Lookup(1061045543),
                StringResolver.Lookup(1061045524), StringResolver.Lookup(1061045519)));
            _entries.Add(ZENBEZADevices.AfdaModule, new DeviceDescriptor(
                StringResolver.Lookup(1061045605), StringResolver.Lookup(1061045588), StringResolver.Lookup(1061045571),
                StringResolver.Lookup(1061045681), StringResolver.Lookup(1061045676)));
            _entries.Add(ZENBEZADevices.NfpaInterfaceModule, new DeviceDescriptor(
                StringResolver.Lookup(1061045638), StringResolver.Lookup(1061045746), StringResolver.Lookup(1061045742),
                StringResolver.Lookup(1061045721), StringResolver.Lookup(1061045810)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP1, new DeviceDescriptor(
                StringResolver.Lookup(1061045801), StringResolver.Lookup(1061045784), StringResolver.Lookup(1061045879),
                StringResolver.Lookup(1061045861), StringResolver.Lookup(1061045841)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP3, new DeviceDescriptor(
                StringResolver.Lookup(1061045835), StringResolver.Lookup(1061045945), StringResolver.Lookup(1061045911),
                StringResolver.Lookup(1061045892), StringResolver.Lookup(1061046015)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP5, new DeviceDescriptor(
                StringResolver.Lookup(1061045992), StringResolver.Lookup(1061045959), StringResolver.Lookup(1061046070),
                StringResolver.Lookup(1061046052), StringResolver.Lookup(1061046045)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP7, new DeviceDescriptor(
                StringResolver.Lookup(1061046132), StringResolver.Lookup(1061046112), StringResolver.Lookup(1061046108),
                StringResolver.Lookup(1061046199), StringResolver.Lookup(1061046189)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP9, new DeviceDescriptor(
                StringResolver.Lookup(1061046145), StringResolver.Lookup(1061046257), StringResolver.Lookup(1061046241),
                StringResolver.Lookup(1061046224), StringResolver.Lookup(1061046326)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP11, new DeviceDescriptor(
                StringResolver.Lookup(1061046314), StringResolver.Lookup(1061046296), StringResolver.Lookup(1061046390),
                StringResolver.Lookup(1061046371), StringResolver.Lookup(1061046366)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP13, new DeviceDescriptor(
                StringResolver.Lookup(1061046455), StringResolver.Lookup(1061046439), StringResolver.Lookup(1061046423),
                StringResolver.Lookup(1061046406), StringResolver.Lookup(1061046515)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP15, new DeviceDescriptor(
                StringResolver.Lookup(1061046510), StringResolver.Lookup(1061046493), StringResolver.Lookup(1061046476),
                StringResolver.Lookup(1061046586), StringResolver.Lookup(1061046550)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP17, new DeviceDescriptor(
                StringResolver.Lookup(1061046528), StringResolver.Lookup(1061046653), StringResolver.Lookup(1061046634),
                StringResolver.Lookup(1061046598), StringResolver.Lookup(1061046718)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP19, new DeviceDescriptor(
                StringResolver.Lookup(1061046676), StringResolver.Lookup(1061046669), StringResolver.Lookup(1061046779),
                StringResolver.Lookup(1061046760), StringResolver.Lookup(1061046735)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP21, new DeviceDescriptor(
                StringResolver.Lookup(1061046820), StringResolver.Lookup(1061046803), StringResolver.Lookup(1061046786),
                StringResolver.Lookup(1061046896), StringResolver.Lookup(1061046892)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP23, new DeviceDescriptor(
                StringResolver.Lookup(1061046854), StringResolver.Lookup(1061046962), StringResolver.Lookup(1061046958),
                StringResolver.Lookup(1061046937), StringResolver.Lookup(1061047026)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP25, new DeviceDescriptor(
                StringResolver.Lookup(1061047017), StringResolver.Lookup(1061047001), StringResolver.Lookup(1061046985),
                StringResolver.Lookup(1061047096), StringResolver.Lookup(1061047070)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP27, new DeviceDescriptor(
                StringResolver.Lookup(1061047154), StringResolver.Lookup(1061047148), StringResolver.Lookup(1061047129),
                StringResolver.Lookup(1061047221), StringResolver.Lookup(1061047215)));
            _entries.Add(ZENBEZADevices.ExternalMapModuleP29, new DeviceDescriptor(
                StringResolver.Lookup(1061047175), StringResolver.Lookup(1061047282), StringResolver.Lookup(1061047277),
                StringResolver.Lookup(1061047239), StringResolver.Lookup(1061047359)));
            // The history entry has no read or bulk request, so GetDeviceStateMaps supplies its
            // map, but it does have a name request.
            _entries.Add(ZENBEZADevices.PanelHistory, new DeviceDescriptor(
                StringResolver.Lookup(1061047317), null, null, null, StringResolver.Lookup(1061047297)));
        }

        /// <summary>
        /// Yields from a snapshot taken under the lock, so iteration does not hold the lock while
        /// the caller processes entries.
        /// </summary>
        public IEnumerator<KeyValuePair<ZENBEZADevices, DeviceDescriptor>> GetEnumerator()
        {
            KeyValuePair<ZENBEZADevices, DeviceDescriptor>[] snapshot;
            lock (_entries)
            {
                snapshot = new KeyValuePair<ZENBEZADevices, DeviceDescriptor>[_entries.Count];
                _entries.CopyTo(snapshot, 0);
            }
            foreach (var entry in snapshot)
            {
                yield return entry;
            }
        }
    }
}
