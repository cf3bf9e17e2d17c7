// Joined from EvteTix 014 (ControlRegistry.Session.cs, without EvteTix's device-text table) into the
// BraleNix family: the command and control session PanelConnection starts, written there from
// PanelConnection's calls. Its panel controls come from BraleNix's own session (PanelStatusSync), which
// it opens on the connection when the first control is begun.
using System;
using System.Collections.Generic;
using Ace;
using BraleNix.Panel.Connection;
using BraleNix.Utilities;
using UdPluginApi.Utilities;

internal sealed class ControlRegistry : ContextBase
{
    private readonly IPanelStatusObserver observer;
    private bool started;
    private PanelStatusSync statusSync;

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
        PanelStatusSync sync;
        lock (this)
        {
            started = false;
            sync = statusSync;
            statusSync = null;
        }

        sync?.Close();
        base.Stop();
    }

    /// <summary>
    /// The panel control of the kind for the devices named (their type and card names) or given
    /// (areas, users, lines), from BraleNix's session (PanelStatusSync), which refuses the kinds no
    /// family holds.
    /// </summary>
    internal T BeginControl<T>(string[] privileges) where T : UdPluginApi.Controls.IPanelControl
    {
        return GetStatusSync().CreateControlByName<T>(privileges);
    }

    internal T BeginControl<T>(int[] areas) where T : UdPluginApi.Controls.IPanelControl
    {
        return GetStatusSync().CreateControl<T>(areas);
    }

    /// <summary>
    /// The session the controls run on, opened on first use (it reads the panel's message table).
    /// </summary>
    private PanelStatusSync GetStatusSync()
    {
        lock (this)
        {
            if (!started)
            {
                throw new ObjectDisposedException(nameof(ControlRegistry));
            }

            if (statusSync == null)
            {
                var sync = new PanelStatusSync(GetConnection(), observer, null);
                sync.Open();
                statusSync = sync;
            }

            return statusSync;
        }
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

    /// <summary>
    /// The panel's status events and the open controls' messages, while the session is open.
    /// </summary>
    internal override bool IsRelevant(IMessage message)
    {
        return statusSync?.Dispatch(message) ?? false;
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
