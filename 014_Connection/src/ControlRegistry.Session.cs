// The rest of ControlRegistry (ControlRegistry.cs holds only its device table): the command and
// control session PanelConnection starts, written from PanelConnection's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Ace;
using EvteTix.Panel.Connection;
using EvteTix.Utilities;
using UdPluginApi.Controls;
using UdPluginApi.Utilities;

/// <summary>
/// The panel's names for one device type (ZENBEZA's PanelDeviceCache.DeviceDescriptor, 038, is the
/// same table): its status flag, item property, read request, bulk read request (the valid objects)
/// and name request. A null member means the type lacks that feature.
/// </summary>
internal sealed class DeviceInfo
{
    internal DeviceInfo(string enabledPropertyName, string itemPropertyName, string readRequest, string bulkReadRequest, string nameRequest)
    {
        EnabledPropertyName = enabledPropertyName;
        ItemPropertyName = itemPropertyName;
        ReadRequest = readRequest;
        BulkReadRequest = bulkReadRequest;
        NameRequest = nameRequest;
    }

    internal string EnabledPropertyName { get; }
    internal string ItemPropertyName { get; }
    internal string ReadRequest { get; }
    internal string BulkReadRequest { get; }
    internal string NameRequest { get; }
}

internal sealed partial class ControlRegistry
{
    private readonly IPanelStatusObserver observer;
    private readonly DeviceInfoTable devices = new DeviceInfoTable();
    private readonly List<ControlBase> controls = new List<ControlBase>();
    private readonly Dictionary<ATSDevices, BitArray> validObjects = new Dictionary<ATSDevices, BitArray>();
    private readonly Dictionary<ATSDevices, IDictionary<int, string>> names = new Dictionary<ATSDevices, IDictionary<int, string>>();
    private bool started;

    /// <summary>
    /// The panel controls the session creates, by the interface asked for (ZENBEZA's ControlResolver,
    /// 038, maps its controls the same way); any other kind is refused.
    /// </summary>
    private static readonly IDictionary<Type, Func<ControlRegistry, int[], IPanelControl>> factories = new Dictionary<Type, Func<ControlRegistry, int[], IPanelControl>>
    {
        [typeof(IControlLearnCard)] = LearnCardControl.CreateLearnCard,
        [typeof(IControlTestCall)] = TestCallControl.CreateTestCall,
        [typeof(IMonitorControl)] = MonitorPanelControl.CreateMonitor,
        [typeof(IUserInfo)] = PanelUserInfo.Create,
    };

    internal ControlRegistry(PanelConnection connection, IPanelStatusObserver observer, IUdProgressIndicator progress) : base(connection, progress)
    {
        this.observer = observer;
    }

    /// <summary>
    /// Attaches the session to the connection with control and monitor access; it stays attached
    /// until Stop.
    /// </summary>
    internal void Start()
    {
        if (started)
        {
            observer?.Restarted();
            return;
        }

        GetConnection().AttachOperation(this);

        try
        {
            Prepare();
            started = true;
        }
        catch (Exception exception)
        {
            GetConnection().DetachOperation(this);
            observer?.Cancelled(exception);
            throw;
        }
    }

    internal override void Stop()
    {
        started = false;
        base.Stop();

        foreach (ControlBase control in GetControls())
        {
            control.OnConnectionLost();
        }
    }

    /// <summary>
    /// A control for the devices of the named types (ATSDevices names); names that match no type
    /// leave the control without access.
    /// </summary>
    internal T BeginControl<T>(string[] privileges) where T : IPanelControl
    {
        List<int> ids = new List<int>();

        foreach (string name in privileges)
        {
            ATSDevices device;

            if (Enum.TryParse(name, out device))
            {
                ids.Add((int)device);
            }
        }

        if (privileges.Length > 0 && ids.Count == 0)
        {
            throw new UnauthorizedAccessException();
        }

        return BeginControl<T>(ids.ToArray());
    }

    internal T BeginControl<T>(int[] areas) where T : IPanelControl
    {
        Func<ControlRegistry, int[], IPanelControl> factory;

        if (!factories.TryGetValue(typeof(T), out factory))
        {
            throw new NotSupportedException(typeof(T).Name);
        }

        return (T)factory(this, areas);
    }

    internal void AddControl(ControlBase control)
    {
        lock (controls)
        {
            controls.Add(control);
        }
    }

    internal void RemoveControl(ControlBase control)
    {
        lock (controls)
        {
            controls.Remove(control);
        }
    }

    private ControlBase[] GetControls()
    {
        lock (controls)
        {
            return controls.ToArray();
        }
    }

    /// <summary>
    /// The valid objects of a device type (bit i for object i + 1), read once with the type's bulk
    /// request and kept; null for a type without one.
    /// </summary>
    internal BitArray GetDeviceBits(ATSDevices device)
    {
        DeviceInfo info;

        lock (validObjects)
        {
            BitArray bits;

            if (validObjects.TryGetValue(device, out bits))
            {
                return new BitArray(bits);
            }
        }

        if (!devices.TryGetValue(device, out info) || info.BulkReadRequest == null)
        {
            return null;
        }

        IMessage reply = GetConnection().EndSendRequest(GetConnection().BeginSendRequest(GetConnection().CreateMessage(info.BulkReadRequest), null));
        BitArray map = new BitArray((byte[])reply.GetProperty("Valid", 0, typeof(byte[])));

        lock (validObjects)
        {
            validObjects[device] = map;
        }

        return new BitArray(map);
    }

    /// <summary>
    /// The name of object number (one-based) of a device type: null for an invalid object or a type
    /// without a name request. One reply may carry several consecutive names; all are kept.
    /// </summary>
    internal string ReadDeviceName(ATSDevices device, int number)
    {
        DeviceInfo info;

        if (!devices.TryGetValue(device, out info) || info.NameRequest == null)
        {
            return null;
        }

        BitArray bits = GetDeviceBits(device);

        if (bits != null && (number < 1 || number > bits.Length || !bits[number - 1]))
        {
            return null;
        }

        lock (names)
        {
            IDictionary<int, string> known;
            string name;

            if (names.TryGetValue(device, out known) && known.TryGetValue(number, out name))
            {
                return name;
            }
        }

        IMessage request = GetConnection().CreateMessage(info.NameRequest);

        request.SetProperty("Index", 0, number);

        IMessage reply = GetConnection().EndSendRequest(GetConnection().BeginSendRequest(request, null));
        int first = (int)reply.GetProperty("Index", 0, typeof(int));
        string result = null;

        lock (names)
        {
            IDictionary<int, string> known;

            if (!names.TryGetValue(device, out known))
            {
                names[device] = known = new Dictionary<int, string>();
            }

            for (int i = 0; i < reply.Count; i++)
            {
                string value = (string)reply.GetProperty("Name", i, typeof(string));

                known[first + i] = value;

                if (first + i == number)
                {
                    result = value;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Reads the devices' flags and hands them to the observer.
    /// </summary>
    internal void RequestStatus(int deviceType, int[] indexes)
    {
        foreach (int index in indexes)
        {
            observer?.UpdateDeviceFlags(deviceType, index, QueryDeviceStatus(deviceType, index));
        }
    }

    internal IList<IDictionary<string, bool>> BeginUpdateRequest(KeyValuePair<int, int>[] devices)
    {
        List<IDictionary<string, bool>> result = new List<IDictionary<string, bool>>();

        foreach (KeyValuePair<int, int> device in devices)
        {
            result.Add(QueryDeviceStatus(device.Key, device.Value));
        }

        return result;
    }

    internal DateTime QueryPanelTime()
    {
        IMessage response = GetConnection().EndSendRequest(GetConnection().BeginSendRequest(GetConnection().CreateMessage("Ats:QueryDateTime"), null));

        return (DateTime)response.GetProperty("DateTime", 0, typeof(DateTime));
    }

    /// <summary>
    /// The device's flags, read with its type's read request from the device table (with the
    /// index for a type with items), as the reply's flags (ZENBEZA's PanelDeviceCache.ReadValues).
    /// </summary>
    private IDictionary<string, bool> QueryDeviceStatus(int deviceType, int index)
    {
        DeviceInfo info = devices[(ATSDevices)deviceType];
        IMessage request = GetConnection().CreateMessage(info.ReadRequest);

        if (info.ItemPropertyName != null)
        {
            request.SetProperty("Index", 0, index);
        }

        return new PropertyMap(GetConnection().EndSendRequest(GetConnection().BeginSendRequest(request, null)));
    }

    /// <summary>
    /// A panel event is the session's when one of its controls takes it.
    /// </summary>
    internal override bool IsRelevant(IMessage message)
    {
        foreach (ControlBase control in GetControls())
        {
            if (control.HandleEvent(message))
            {
                return true;
            }
        }

        return false;
    }

    protected override void OnStarted()
    {
    }

    protected override void Prepare()
    {
        GetConnection().ConnectWithOptions(ConnectOptions.Control, ConnectOptions.Monitor, "CommandAndControl");
    }

    protected override void Execute()
    {
    }

    protected override void OnFinished()
    {
    }

    private sealed partial class DeviceInfoTable
    {
        private readonly IDictionary<ATSDevices, DeviceInfo> devices;

        // The session's callers name zones by the panel's number (ZonesDev); the table keys them as Zone.
        private static ATSDevices TableKey(ATSDevices key) => key == ATSDevices.ZonesDev ? ATSDevices.Zone : key;

        public DeviceInfo this[ATSDevices key] { get { lock (devices) return devices[TableKey(key)]; } set { throw new NotSupportedException(); } }
        public ICollection<ATSDevices> Keys { get { lock (devices) return new List<ATSDevices>(devices.Keys); } }
        public ICollection<DeviceInfo> Values { get { lock (devices) return new List<DeviceInfo>(devices.Values); } }
        public int Count { get { lock (devices) return devices.Count; } }
        public bool IsReadOnly => true;

        public bool ContainsKey(ATSDevices key) { lock (devices) return devices.ContainsKey(TableKey(key)); }
        public bool TryGetValue(ATSDevices key, out DeviceInfo value) { lock (devices) return devices.TryGetValue(TableKey(key), out value); }
        public bool Contains(KeyValuePair<ATSDevices, DeviceInfo> item) { lock (devices) return ((ICollection<KeyValuePair<ATSDevices, DeviceInfo>>)devices).Contains(item); }
        public void CopyTo(KeyValuePair<ATSDevices, DeviceInfo>[] array, int arrayIndex) { lock (devices) ((ICollection<KeyValuePair<ATSDevices, DeviceInfo>>)devices).CopyTo(array, arrayIndex); }

        public void Add(ATSDevices key, DeviceInfo value) { throw new NotSupportedException(); }
        public void Add(KeyValuePair<ATSDevices, DeviceInfo> item) { throw new NotSupportedException(); }
        public bool Remove(ATSDevices key) { throw new NotSupportedException(); }
        public bool Remove(KeyValuePair<ATSDevices, DeviceInfo> item) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
