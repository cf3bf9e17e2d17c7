// Joined from EvteTix 014 (ControlRegistry.Session.cs) into the IXRIREL family.
// ControlRegistry, the command and control session PanelConnection starts (written from PanelConnection's
// calls in 014; EvteTix's device-name table, ControlRegistry.cs, names EvteTix device types and nothing reads it: not joined).
using System;
using System.Collections.Generic;
using Ace;
using IXRIREL.Panel.Connection;
using IXRIREL.Utilities;
using UdPluginApi.Utilities;

internal sealed partial class ControlRegistry : ContextBase
{
    /// <summary>
    /// The panel controls the link holds, by the control interface they serve; any other kind is
    /// refused.
    /// </summary>
    private static readonly Dictionary<Type, Func<ControlPort, int[], IPanelControl>> ControlFactories = new Dictionary<Type, Func<ControlPort, int[], IPanelControl>>
    {
        { typeof(IControlUser), ControlMessageProxy.CreateControl },
        { typeof(IControlTestCall), TestingPanelControl.Create }
    };

    private readonly IPanelStatusObserver observer;
    private readonly ControlPort port;
    private bool started;

    internal ControlRegistry(PanelConnection connection, IPanelStatusObserver observer, IUdProgressIndicator progress) : base(connection, progress)
    {
        this.observer = observer;
        this.port = new ControlPort(connection);
    }

    /// <summary>
    /// Attaches the session to the connection with control and monitor access; it stays attached
    /// until Stop.
    /// </summary>
    internal void Start()
    {
        if (started)
        {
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
        port.Close();
        base.Stop();
    }

    /// <summary>
    /// A control opened for privileges: the kinds the link holds take no devices.
    /// </summary>
    internal T BeginControl<T>(string[] privileges) where T : IPanelControl
    {
        return BeginControl<T>(new int[0]);
    }

    /// <summary>
    /// Opens the panel control of the asked kind for the devices (areas, users, outputs…); a kind
    /// the link holds no control for is refused (NotSupportedException).
    /// </summary>
    internal T BeginControl<T>(int[] areas) where T : IPanelControl
    {
        Func<ControlPort, int[], IPanelControl> factory;
        if (!ControlFactories.TryGetValue(typeof(T), out factory))
        {
            throw new NotSupportedException(typeof(T).Name);
        }

        return (T)factory(port, areas);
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

    private IDictionary<string, bool> QueryDeviceStatus(int deviceType, int index)
    {
        IMessage request = GetConnection().CreateMessage("Ats:QueryDeviceStatus");

        request.SetProperty("DeviceType", 0, deviceType);
        request.SetProperty("Index", 0, index);

        IMessage response = GetConnection().EndSendRequest(GetConnection().BeginSendRequest(request, null));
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
        GetConnection().ConnectWithOptions(ConnectOptions.Control, ConnectOptions.Monitor, "CommandAndControl");
    }

    protected override void Execute()
    {
    }

    protected override void OnFinished()
    {
    }
}
