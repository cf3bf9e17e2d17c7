using System;
using EvteTix.Panel.Connection;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

/// <summary>
/// Probes a connection for a panel of this plug-in and finds the devices of a system identifier.
/// </summary>
internal sealed class DeviceProbe : IUdProbe
{
    private readonly IServiceProvider provider;

    internal DeviceProbe(IServiceProvider provider)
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
        DeviceDiscoveryData data = DiscoveryProbe.ProbeDevice(provider.Resolve<IUdFailureLog>(), connection);
        return data == null ? null : new DeviceInfoAdapter(data);
    }

    int[] IUdProbe.Find(string systemIdentifier)
    {
        using (var connection = provider.Resolve<IUdDbConnectionFactory>().CreateConnection())
            return PanelPlugin.QueryDeviceIds(connection, systemIdentifier);
    }
}
