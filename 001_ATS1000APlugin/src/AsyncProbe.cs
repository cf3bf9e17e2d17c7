/*
 * Exposes the probe helper's two-step panel detection as tasks for the plugin host. The object
 * returned by InitializeDetection must be passed back as the result argument of FinalizeDetection.
 * Both steps use the failure log given at construction.
 */
using System;
using System.Threading.Tasks;

using IXRIREL.Panel.Connection;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;

internal sealed class AsyncProbe : IUdAsyncProbe
{
    private readonly IUdFailureLog _log;

    internal AsyncProbe(IUdFailureLog log)
    {
        _log = log;
    }

    Task<object> IUdAsyncProbe.InitializeDetection(IUdConnection connection, string connectionString)
    {
        return Task<object>.Factory.FromAsync(ProbeHelper.BeginInitialize, ProbeHelper.EndInitialize, _log, connection, null);
    }

    async Task<IUdDeviceInfo> IUdAsyncProbe.FinalizeDetection(IUdConnection connection, string connectionString, object result)
    {
        DeviceDiscoveryData device = await Task.Factory.FromAsync<IUdFailureLog, IUdConnection, object, DeviceDiscoveryData>(ProbeHelper.BeginFinalize, ProbeHelper.EndFinalize, _log, connection, result, null);
        // Missing discovery data yields no device info rather than an empty one.
        return device != null ? new DeviceInfo(device) : null;
    }
}
