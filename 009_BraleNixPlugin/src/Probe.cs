// The plug-in's probe (IUdProbe), which the plug-in class registers as "Probe" and no file of the
// part holds: joined from EvteTix's (010 DeviceProbe.cs), on BraleNix's own panel probe
// (ProbeConnection.ProbePanel, as the asynchronous probe DeviceProbe uses) and the device class's
// lookup of the devices of a system identifier.
using System;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

internal sealed class Probe : IUdProbe
{
    private readonly IServiceProvider provider;

    internal Probe(IServiceProvider provider)
    {
        this.provider = provider;
    }

    bool IUdProbe.DiscoverSupported
    {
        get { return true; }
    }

    string IUdProbe.Configure(string description, string configuration)
    {
        return null;
    }

    string IUdProbe.ConvertActivatorConfiguration(string activatorConfiguration)
    {
        return null;
    }

    IUdDeviceInfo IUdProbe.Detect(IUdConnection connection, string configuration)
    {
        BraleNix.Panel.Connection.DeviceDiscoveryData data = ProbeConnection.ProbePanel(provider.Resolve<IUdFailureLog>(), connection);
        return data == null ? null : new DeviceInfoAdapter(data);
    }

    int[] IUdProbe.Find(string systemIdentifier)
    {
        using (var connection = provider.Resolve<IUdDbConnectionFactory>().CreateConnection())
            return DevicePlugin.QueryDeviceIds(connection, systemIdentifier);
    }
}
