// The rest of ControlRegistry (ControlRegistry.cs holds only its device table): the command and
// control session PanelConnection starts, written from PanelConnection's calls.
using System;
using System.Collections.Generic;
using Ace;
using EvteTix.Panel.Connection;
using EvteTix.Utilities;
using UdPluginApi.Utilities;

/// <summary>
/// Names of one device type's texts (the table's five slots).
/// </summary>
internal sealed class DeviceInfo
{
    internal DeviceInfo(string name, string plural, string description, string activeText, string inactiveText)
    {
        Name = name;
        Plural = plural;
        Description = description;
        ActiveText = activeText;
        InactiveText = inactiveText;
    }

    internal string Name { get; }
    internal string Plural { get; }
    internal string Description { get; }
    internal string ActiveText { get; }
    internal string InactiveText { get; }
}

internal sealed partial class ControlRegistry
{
    private readonly IPanelStatusObserver observer;
    private bool started;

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

        bdj().AttachOperation(this);

        try
        {
            Prepare();
            started = true;
        }
        catch (Exception exception)
        {
            bdj().DetachOperation(this);
            observer?.Cancelled(exception);
            throw;
        }
    }

    internal override void Stop()
    {
        started = false;
        base.Stop();
    }

    /// <summary>
    /// The panel controls (LearnCardControl, TestCallControl, MonitorPanelControl) are built on
    /// ControlBase, which is in no part of the tree.
    /// </summary>
    internal T BeginControl<T>(string[] privileges) where T : UdPluginApi.Controls.IPanelControl
    {
        throw new NotSupportedException(typeof(T).Name);
    }

    internal T BeginControl<T>(int[] areas) where T : UdPluginApi.Controls.IPanelControl
    {
        throw new NotSupportedException(typeof(T).Name);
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
        IMessage response = bdj().EndSendRequest(bdj().BeginSendRequest(bdj().CreateMessage("Ats:QueryDateTime"), null));

        return (DateTime)response.GetProperty("DateTime", 0, typeof(DateTime));
    }

    private IDictionary<string, bool> QueryDeviceStatus(int deviceType, int index)
    {
        IMessage request = bdj().CreateMessage("Ats:QueryDeviceStatus");

        request.SetProperty("DeviceType", 0, deviceType);
        request.SetProperty("Index", 0, index);

        IMessage response = bdj().EndSendRequest(bdj().BeginSendRequest(request, null));
        Dictionary<string, bool> flags = new Dictionary<string, bool>();

        foreach (string flag in new[] { "Active", "Alarm", "Tamper", "Fault", "Isolated" })
        {
            if (response.GetPropertyStatus(flag, 0) == PropertyStatus.Valid)
            {
                flags[flag] = (bool)response.GetProperty(flag, 0, typeof(bool));
            }
        }

        return flags;
    }

    internal override bool IsRelevant(IMessage message)
    {
        return false;
    }

    protected override void OnStarted()
    {
    }

    protected override void Prepare()
    {
        bdj().ConnectWithOptions(ConnectOptions.Control, ConnectOptions.Monitor, "CommandAndControl");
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

        public DeviceInfo this[ATSDevices key] { get { lock (devices) return devices[key]; } set { throw new NotSupportedException(); } }
        public ICollection<ATSDevices> Keys { get { lock (devices) return new List<ATSDevices>(devices.Keys); } }
        public ICollection<DeviceInfo> Values { get { lock (devices) return new List<DeviceInfo>(devices.Values); } }
        public int Count { get { lock (devices) return devices.Count; } }
        public bool IsReadOnly => true;

        public bool ContainsKey(ATSDevices key) { lock (devices) return devices.ContainsKey(key); }
        public bool TryGetValue(ATSDevices key, out DeviceInfo value) { lock (devices) return devices.TryGetValue(key, out value); }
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
