/*
 * Wraps DiscoveryProbe's Begin/End method pairs in tasks with TaskFactory.FromAsync, so the host
 * can run detection as two awaitable steps. InitializeDetection hands only the connection to the
 * initialize pair and returns whatever object EndInitialize yields. FinalizeDetection passes the
 * stored failure log, the connection and the caller's state to the finalize pair, then wraps the
 * discovery data in a DeviceInfoAdapter.
 */
using System;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;

internal sealed class AsyncProbe : global::UdPluginApi.Plugin.IUdAsyncProbe {
    private readonly IUdFailureLog failureLog;

    internal AsyncProbe(global::UdPluginApi.Utilities.IUdFailureLog failureLog) {
        this.failureLog = failureLog;
    }

    System.Threading.Tasks.Task<object> global::UdPluginApi.Plugin.IUdAsyncProbe.InitializeDetection(UdPluginApi.Framework.IUdConnection connection, string address) {
        return global::System.Threading.Tasks.Task<object>.Factory.FromAsync<global::UdPluginApi.Framework.IUdConnection>(DiscoveryProbe.BeginInitialize, DiscoveryProbe.EndInitialize, connection, null);
    }

    async global::System.Threading.Tasks.Task<global::UdPluginApi.Plugin.IUdDeviceInfo> global::UdPluginApi.Plugin.IUdAsyncProbe.FinalizeDetection(global::UdPluginApi.Framework.IUdConnection connection, string address, object state) {
        EvteTix.Panel.Connection.DeviceDiscoveryData data = await global::System.Threading.Tasks.Task.Factory.FromAsync<global::UdPluginApi.Utilities.IUdFailureLog, global::UdPluginApi.Framework.IUdConnection, object, EvteTix.Panel.Connection.DeviceDiscoveryData>(DiscoveryProbe.BeginFinalize, DiscoveryProbe.EndFinalize, this.failureLog, connection, state, null);
        // A null result from EndFinalize becomes a null device info instead of an adapter around
        // null; the object cast keeps the check a plain reference comparison.
        return (object)data != null ? new DeviceInfoAdapter(data) : null;
    }
}
