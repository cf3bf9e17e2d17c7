using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

/// <summary>
/// The devices the service currently holds, by device identifier.
/// </summary>
internal sealed class DeviceTable : DeviceHandleRegistry
{
    private readonly ConcurrentDictionary<int, ConnectionHandle> devices = new ConcurrentDictionary<int, ConnectionHandle>();

    IEnumerable<ConnectionHandle> DeviceHandleRegistry.GetDevices()
    {
        return devices.Values.ToList();
    }

    int DeviceHandleRegistry.Count()
    {
        return devices.Count;
    }

    bool DeviceHandleRegistry.TryGetDevice(int deviceIdentifier, out ConnectionHandle device)
    {
        return devices.TryGetValue(deviceIdentifier, out device);
    }

    void DeviceHandleRegistry.SetDevice(int deviceIdentifier, ConnectionHandle device)
    {
        devices[deviceIdentifier] = device;
    }

    void DeviceHandleRegistry.AddDevice(int deviceIdentifier, ConnectionHandle device)
    {
        devices.TryAdd(deviceIdentifier, device);
    }

    bool DeviceHandleRegistry.RemoveDevice(int deviceIdentifier, ConnectionHandle device)
    {
        return ((ICollection<KeyValuePair<int, ConnectionHandle>>)devices).Remove(new KeyValuePair<int, ConnectionHandle>(deviceIdentifier, device));
    }
}

/// <summary>
/// One device of the database as the service holds it: its plug-in, its context and, once
/// activated, the device object the plug-in created for it.
/// </summary>
internal sealed class DeviceHandle : ConnectionHandle
{
    private readonly int deviceIdentifier;
    private readonly PluginData plugin;
    private readonly IUdContext context;
    private IUdDeviceEvents deviceEvents;
    private string name;
    private Uri address;
    private bool enabled;

    internal DeviceHandle(int deviceIdentifier, PluginData plugin, IUdContext context, string name)
    {
        this.deviceIdentifier = deviceIdentifier;
        this.plugin = plugin;
        this.context = context;
        this.name = name;
    }

    internal void SetDeviceEvents(IUdDeviceEvents value)
    {
        deviceEvents = value;
    }

    public int DeviceId() => deviceIdentifier;

    public PluginData Plugin() => plugin;

    public string Name() => name;

    public UdDeviceState State() => deviceEvents?.DeviceState ?? UdDeviceState.Offline;

    public IUdDeviceEvents Events() => deviceEvents;

    public IUdContext Context() => context;

    public Uri Address() => address;

    public void SetAddress(Uri value) => address = value;

    public string Description() => address?.Scheme;

    public void SetName(string value) => name = value;

    public bool IsEnabled() => enabled;

    public void SetEnabled(bool value) => enabled = value;

    public bool IsBusy() => deviceEvents?.Active ?? false;

    public bool IsConnected() => State() != UdDeviceState.Offline && State() != UdDeviceState.None;

    public IUdDeviceEvents GetDeviceEvents() => deviceEvents;

    public IUdProcess GetProcess() => deviceEvents;

    public IUdDevice GetDevice() => deviceEvents;

    public IUdDevice Device() => deviceEvents;

    public bool IsRunning() => deviceEvents?.Active ?? false;
}

/// <summary>
/// Makes device handles from the database and activates their devices through the plug-in that
/// owns them.
/// </summary>
internal sealed class DeviceProvider : DeviceFactory
{
    private readonly Func<IDbConnection> connectionFactory;
    private readonly IRunningPlugins runningPlugins;
    private readonly IContextFactory contextFactory;
    private readonly DeviceHandleRegistry devices;
    private readonly IConnectionProvider connections;

    internal DeviceProvider(IUdDbConnectionFactory connectionFactory, IRunningPlugins runningPlugins, IContextFactory contextFactory, DeviceHandleRegistry devices, IConnectionProvider connections)
    {
        this.connectionFactory = new Func<IDbConnection>(connectionFactory.CreateConnection);
        this.runningPlugins = runningPlugins;
        this.contextFactory = contextFactory;
        this.devices = devices;
        this.connections = connections;
    }

    ConnectionHandle DeviceFactory.CreateDevice(int deviceIdentifier)
    {
        if (!connectionFactory.TryGetPluginNameAndId(deviceIdentifier, out string name, out Guid pluginType))
        {
            return null;
        }
        PluginData plugin = runningPlugins.FirstOrDefault(item => item.PluginType == pluginType);
        if (plugin == null)
        {
            return null;
        }
        return new DeviceHandle(deviceIdentifier, plugin, contextFactory.Communication(deviceIdentifier, connections.GetConnection(deviceIdentifier)), name);
    }

    ConnectionHandle DeviceFactory.FindDevice(int deviceIdentifier)
    {
        return devices.TryGetDevice(deviceIdentifier, out ConnectionHandle device) ? device : null;
    }

    ConnectionHandle DeviceFactory.FindDevice(string customIdentifier)
    {
        if (string.IsNullOrEmpty(customIdentifier))
        {
            return null;
        }
        return devices.GetDevices().FirstOrDefault(device => (device.GetDevice()?.Info as IUdCustomDeviceInfo)?.CustomIdentifier == customIdentifier);
    }

    ConnectionHandle DeviceFactory.GetIoDevice(int deviceIdentifier)
    {
        DeviceFactory self = this;
        return self.FindDevice(deviceIdentifier) ?? self.CreateDevice(deviceIdentifier);
    }

    ConnectionHandle DeviceFactory.LoadDevice(int deviceIdentifier)
    {
        DeviceFactory self = this;
        ConnectionHandle device = self.CreateDevice(deviceIdentifier);
        if (device != null)
        {
            self.InitializeDevice(device);
        }
        return device;
    }

    ConnectionHandle DeviceFactory.LoadDevice(string displayIdentifier, PluginData plugin)
    {
        int[] found = plugin.Resolve<IUdProbe>().Find(displayIdentifier);
        if (found == null || found.Length == 0)
        {
            return null;
        }
        return ((DeviceFactory)this).LoadDevice(found[0]);
    }

    ConnectionHandle DeviceFactory.NewConnectedDevice(int deviceIdentifier)
    {
        return ((DeviceFactory)this).CreateDevice(deviceIdentifier);
    }

    void DeviceFactory.InitializeDevice(ConnectionHandle device)
    {
        if (device.GetDeviceEvents() == null)
        {
            ((DeviceHandle)device).SetDeviceEvents(device.Plugin().Resolve<IUdActivator>().CreateInstance(device.Context()));
        }
    }

    void DeviceFactory.CloseTransferDataChannel(ConnectionHandle device)
    {
        ((DeviceFactory)this).InitializeDevice(device);
    }

    /// <summary>
    /// Releases the device: it leaves the registry and its device object is closed.
    /// </summary>
    void DeviceFactory.AddDevice(ConnectionHandle device)
    {
        devices.RemoveDevice(device.DeviceId(), device);
        device.GetDevice()?.Dispose();
        ((DeviceHandle)device).SetDeviceEvents(null);
    }
}

/// <summary>
/// Asks a plug-in's probe who is at the other end of a connection.
/// </summary>
internal sealed class DeviceInfoSource
{
    private readonly IRunningPlugins runningPlugins;
    private readonly PluginData plugin;
    private readonly IUdConnection connection;
    private readonly string configuration;

    internal DeviceInfoSource(IRunningPlugins runningPlugins, PluginData plugin, IUdConnection connection, string configuration)
    {
        this.runningPlugins = runningPlugins;
        this.plugin = plugin;
        this.connection = connection;
        this.configuration = configuration;
    }

    internal PluginData GetDiscovererPlugin()
    {
        return plugin;
    }

    /// <summary>
    /// Runs the plug-in's probe on a pool thread.
    /// </summary>
    internal Task<IUdDeviceInfo> DiscoverAsync(bool discovery)
    {
        return Task.Run(() => plugin.Resolve<IUdProbe>().Detect(connection, configuration));
    }
}
