// The rest of PanelDeviceCache (PanelDeviceCache.cs holds the cache; its nested helpers' method halves are in no part):
// written from PanelDeviceCache's calls. DeviceTable's dictionary members as EvteTix 014's ControlRegistry.DeviceInfoTable
// has them (read-only, under the lock).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ace;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Utilities;

internal sealed partial class PanelDeviceCache
{
    /// <summary>
    /// The connection the cache runs on (the discovery and diagnostics reports' name for it).
    /// </summary>
    internal PanelConnection GetPanelConnection()
    {
        return GetConnection();
    }

    private sealed partial class DeviceTable
    {
        public DeviceDescriptor this[ZENBEZADevices key] { get { lock (_entries) return _entries[key]; } set { throw new NotSupportedException(); } }
        public ICollection<ZENBEZADevices> Keys { get { lock (_entries) return new List<ZENBEZADevices>(_entries.Keys); } }
        public ICollection<DeviceDescriptor> Values { get { lock (_entries) return new List<DeviceDescriptor>(_entries.Values); } }
        public int Count { get { lock (_entries) return _entries.Count; } }
        public bool IsReadOnly => true;

        public bool ContainsKey(ZENBEZADevices key) { lock (_entries) return _entries.ContainsKey(key); }
        public bool TryGetValue(ZENBEZADevices key, out DeviceDescriptor value) { lock (_entries) return _entries.TryGetValue(key, out value); }
        public bool Contains(KeyValuePair<ZENBEZADevices, DeviceDescriptor> item) { lock (_entries) return _entries.Contains(item); }
        public void CopyTo(KeyValuePair<ZENBEZADevices, DeviceDescriptor>[] array, int arrayIndex) { lock (_entries) _entries.CopyTo(array, arrayIndex); }

        public void Add(ZENBEZADevices key, DeviceDescriptor value) { throw new NotSupportedException(); }
        public void Add(KeyValuePair<ZENBEZADevices, DeviceDescriptor> item) { throw new NotSupportedException(); }
        public bool Remove(ZENBEZADevices key) { throw new NotSupportedException(); }
        public bool Remove(KeyValuePair<ZENBEZADevices, DeviceDescriptor> item) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    private sealed partial class BatchResult
    {
        /// <summary>
        /// The batch's reply to request index, kept in request order.
        /// </summary>
        public void StoreReply(int index, IMessage request, IMessage reply)
        {
            Results[index] = reply;
        }
    }

    private sealed partial class RefreshContext
    {
        /// <summary>
        /// A status reply (panel base, inputs, outputs) goes to the observer as the flags of that
        /// device; the bulk reply is the subscribed device's state map, cached.
        /// </summary>
        public void HandleReply(int index, IMessage request, IMessage reply)
        {
            if (reply == null)
            {
                return;
            }
            if (index == baseSlot)
            {
                owner.GetStatusObserver().UpdateDeviceFlags((int)ZENBEZADevices.PanelSdiOption, 1, new PropertyMap(reply));
            }
            else if (index == inputSlot)
            {
                owner.GetStatusObserver().UpdateDeviceFlags((int)ZENBEZADevices.PanelAm20, 1, new PropertyMap(reply));
            }
            else if (index == outputSlot)
            {
                owner.GetStatusObserver().UpdateDeviceFlags((int)ZENBEZADevices.PanelRearInputsOutputOption, 1, new PropertyMap(reply));
            }
            else if (index == nameSlot)
            {
                lock (owner._activeStateMaps)
                {
                    owner._activeStateMaps[device] = new BitArray((byte[])reply.GetProperty(StringResolver.Lookup(1061047516), 0, typeof(byte[])));
                }
            }
        }
    }

    private sealed partial class NameFilter
    {
        /// <summary>
        /// A device entry matches when it holds a valid property of one of the type names.
        /// </summary>
        public bool Matches(IMessage entry)
        {
            return entry != null && Names.Any(name => entry.GetPropertyStatus(name, 0) == PropertyStatus.Ok);
        }
    }

    private sealed partial class ChangeNotifier
    {
        /// <summary>
        /// An item's status reply: kept as the item's last status and handed to the observer.
        /// </summary>
        public void HandleReply(int index, IMessage request, IMessage reply)
        {
            if (reply == null)
            {
                return;
            }
            var item = (int)request.GetProperty(StringResolver.Lookup(1061045196), 0, typeof(int));
            lock (owner._deviceIdsForDeviceStatusUpdate)
            {
                if (owner._deviceIdsForDeviceStatusUpdate.ContainsKey(item))
                {
                    owner._deviceIdsForDeviceStatusUpdate[item] = reply;
                }
            }
            owner.GetStatusObserver().UpdateDeviceFlags((int)device, item, new PropertyMap(reply));
        }

        /// <summary>
        /// Stops the batch once the subscription moved to another device.
        /// </summary>
        public void ThrowIfStale()
        {
            owner.EnsureConnected();
            if (owner._deviceId != device)
            {
                throw cancelException;
            }
        }
    }
}

/// <summary>
/// The extra details of a panel event (written from PanelDeviceCache's log handler): its valid
/// properties by name, for EventLogUtils.SerializeDetails.
/// </summary>
internal sealed partial class EventDetails
{
    internal static IDictionary<string, object> Create(IMessage message, bool validOnly)
    {
        var details = new Dictionary<string, object>();
        foreach (IPropertyInfo property in message.Info.Properties)
        {
            if (!validOnly || message.GetPropertyStatus(property.Id, 0) == PropertyStatus.Ok)
            {
                details[property.Id] = message.GetProperty(property.Id, 0, null);
            }
        }
        return details.Count == 0 ? null : details;
    }

    /// <summary>
    /// The event's sequence number, where the event carries one (the log's "details" column).
    /// </summary>
    internal static long? GetSequenceNumber(IMessage message)
    {
        return null;
    }
}
