/*
 * Adapts DeviceDiscovery's two-stage detection, which uses Begin/End method pairs, to the
 * task-based IUdAsyncProbe interface. InitializeDetection runs the first stage and returns its
 * result as an opaque context. FinalizeDetection passes that context into the second stage and
 * wraps any discovered data for the framework.
 */
using System;
using System.Threading.Tasks;
using ZENBEZA.Panel.Connection;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

internal sealed class DeviceDetectionProbe : IUdAsyncProbe
{
    private readonly IServiceProvider serviceProvider;

    internal DeviceDetectionProbe(IServiceProvider sp)
    {
        serviceProvider = sp;
    }

    Task<object> IUdAsyncProbe.InitializeDetection(IUdConnection pdc, string responseData)
    {
        // Both delegates are the first stage's pair (BeginInitialize, EndInitialize), so detection starts through the APM
        // begin/end pattern.
        return Task.Factory.FromAsync<IUdConnection, IServiceProvider, object>(DeviceDiscovery.BeginInitialize, DeviceDiscovery.EndInitialize, pdc, serviceProvider, null);
    }

    async Task<IUdDeviceInfo> IUdAsyncProbe.FinalizeDetection(IUdConnection pdc, string responseData, object context)
    {
        // context is whatever the InitializeDetection task produced. responseData is ignored in
        // both stages.
        DeviceDiscoveryData data = await Task.Factory.FromAsync<IUdConnection, IServiceProvider, object, DeviceDiscoveryData>(DeviceDiscovery.BeginFinalize, DeviceDiscovery.EndFinalize, pdc, serviceProvider, context, null);
        // A null discovery result means no device was recognised, and it is passed on as null
        // rather than as an empty adapter.
        return data != null ? new DeviceInfoAdapter(data) : null;
    }
}
