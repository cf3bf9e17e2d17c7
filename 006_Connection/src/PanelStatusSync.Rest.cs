// The rest of PanelStatusSync (its file holds the session; the halves of its nested helpers are in no
// part): written from PanelStatusSync's calls, after ZENBEZA's session (038's PanelDeviceCache and
// its joined halves, PanelDeviceCache.Rest.cs), which holds the same helpers under other names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ace;
using BraleNix.Panel.Connection;
using BraleNix.Utilities;

internal sealed partial class PanelStatusSync
{
    /// <summary>
    /// The connection the session runs on (the names its controls and reports call it by).
    /// </summary>
    internal PanelConnection GetEnvironment() => this.PanelConnection;

    /// <summary>
    /// The panel's configuration constants (its driver's factory properties).
    /// </summary>
    internal PanelConfig GetConfig() => new PanelConfig(this.PanelConnection);

    private sealed partial class ResultHolder
    {
        public void StoreResult(int index, IMessage request, IMessage reply)
        {
            Results[index] = reply;
        }
    }

    private sealed partial class RefreshState
    {
        /// <summary>
        /// A status reply (zones, outputs, devices) goes to the observer as that device's flags;
        /// the selected device's status bits are cached; a reply to the panel time asks for the
        /// time to be read again.
        /// </summary>
        public void UpdateBuffers(int index, IMessage request, IMessage reply)
        {
            if (reply == null)
            {
                return;
            }

            if (index == Device17Index)
            {
                Owner.Observer.UpdateDeviceFlags((int)ATSDevices.HW_DS_17_OSB, 1, new MessageControl(reply));
            }
            else if (index == Device8Index)
            {
                Owner.Observer.UpdateDeviceFlags((int)ATSDevices.HW_DS_08_BA, 1, new MessageControl(reply));
            }
            else if (index == Device20Index)
            {
                Owner.Observer.UpdateDeviceFlags((int)ATSDevices.HW_DS_20_MR, 1, new MessageControl(reply));
                NeedsRefresh = true;
            }
            else if (index == DeviceNameIndex)
            {
                lock (Owner.statuses)
                {
                    Owner.statuses[Device] = new BitArray((byte[])reply.GetProperty(MessageDefinitions.GetStatus_DeviceStatusArray, 0, typeof(byte[])));
                }
            }
        }
    }

    private sealed partial class NameFilter
    {
        /// <summary>
        /// A message table entry matches when it holds a valid property of one of the names.
        /// </summary>
        public bool Matches(IMessage entry)
        {
            return entry != null && Names.Any(name => entry.Info.Properties.Any(property => property.Id == name) && entry.GetPropertyStatus(name, 0) == PropertyStatus.Valid);
        }
    }

    private sealed partial class SendContext
    {
        /// <summary>
        /// A device's name reply: kept for the id and handed to the observer as the id's flags.
        /// </summary>
        public void UpdateNames(int index, IMessage request, IMessage reply)
        {
            if (reply == null)
            {
                return;
            }

            int id = (int)request.GetProperty(MessageDefinitions.Get_X_DeviceName_DeviceNumber, 0, typeof(int));
            lock (Owner.currentIds)
            {
                if (Owner.currentIds.ContainsKey(id))
                {
                    Owner.currentIds[id] = reply;
                }
            }

            Owner.Observer.UpdateDeviceFlags((int)Device, id, new MessageControl(reply));
        }

        /// <summary>
        /// Stops the batch once the session closed or another device was selected.
        /// </summary>
        public void UpdateNames()
        {
            Owner.UpdateBackupLocations();
            if (Owner.currentDevice != Device)
            {
                throw Cancellation;
            }
        }
    }

    private sealed partial class DeviceTable
    {
        public DeviceProperties this[ATSDevices key] { get { return mapping[key]; } set { throw new NotSupportedException(); } }
        public ICollection<ATSDevices> Keys => mapping.Keys;
        public ICollection<DeviceProperties> Values => mapping.Values;
        public int Count => mapping.Count;
        public bool IsReadOnly => true;

        public bool ContainsKey(ATSDevices key) => mapping.ContainsKey(key);
        public bool TryGetValue(ATSDevices key, out DeviceProperties value) => mapping.TryGetValue(key, out value);
        public bool Contains(KeyValuePair<ATSDevices, DeviceProperties> item) => mapping.Contains(item);
        public void CopyTo(KeyValuePair<ATSDevices, DeviceProperties>[] array, int arrayIndex) => mapping.CopyTo(array, arrayIndex);
        public IEnumerator<KeyValuePair<ATSDevices, DeviceProperties>> GetEnumerator() => mapping.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Add(ATSDevices key, DeviceProperties value) { throw new NotSupportedException(); }
        public void Add(KeyValuePair<ATSDevices, DeviceProperties> item) { throw new NotSupportedException(); }
        public bool Remove(ATSDevices key) { throw new NotSupportedException(); }
        public bool Remove(KeyValuePair<ATSDevices, DeviceProperties> item) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }
    }
}

/// <summary>
/// The panel's configuration as the session's reports read it: its constants (the driver factory's
/// properties, such as its block counts), its time zone and the connection's value translator.
/// </summary>
internal sealed class PanelConfig
{
    private readonly PanelConnection connection;

    internal PanelConfig(PanelConnection connection)
    {
        this.connection = connection;
    }

    internal object GetProperty(string name, Type type)
    {
        return connection.CreateMessage(MessageDefinitions.GetMessageDefinitions).Factory.GetProperty(name, 0, type);
    }

    internal AtsTimeZoneInfo GetServerTimeZoneInfo() => connection.ObtainTimeZoneInfo();

    internal IValueTranslator GetValueFormatter() => connection.GetValueTranslator();
}
