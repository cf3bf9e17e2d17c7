using System;
using Ace;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Panel.Connection.Probe;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

/// <summary>
/// The plug-in's panel discovery over a host connection (DeviceProbe, DeviceDetectionProbe and
/// the manager's device creation), written from its callers: 038's two-stage probe (ProbePanel:
/// the probe request, then the panel's status text) on the connection's channel. Timeout and
/// retries are those IXRIREL's probe (001 ProbeHelper) defaults to: a reliable connection 20000 ms
/// and no retry, others 10000 ms and 3 retries. A created device takes the discovery data the
/// probe left on its connection.
/// </summary>
internal static class DeviceDiscovery
{
    private static int GetTimeout(IUdConnection connection) => connection.IsReliable ? 20000 : 10000;

    private static int GetRetries(IUdConnection connection) => connection.IsReliable ? 0 : 3;

    /// <summary>
    /// Both stages in turn; null when the connection has no panel channel.
    /// </summary>
    internal static DeviceDiscoveryData GetDiscoveryData(IUdConnection connection, IServiceProvider serviceProvider)
    {
        if (!(connection.Channel is ICommunicationChannel))
            return null;
        object probeData = EndInitialize(BeginInitialize(connection, serviceProvider, null, null));
        return EndFinalize(BeginFinalize(connection, serviceProvider, probeData, null, null));
    }

    /// <summary>
    /// The probe's first stage (begin, end): the panel's answer to the probe request.
    /// </summary>
    internal static IAsyncResult BeginInitialize(IUdConnection connection, IServiceProvider serviceProvider, AsyncCallback callback, object state) =>
        ProbePanel.InitializeBegin((ICommunicationChannel)connection.Channel, serviceProvider, GetTimeout(connection), GetRetries(connection), callback, state);

    internal static object EndInitialize(IAsyncResult result) =>
        ProbePanel.InitializeEnd(result);

    /// <summary>
    /// The probe's second stage (begin, end): the discovery data from the first stage's answer.
    /// </summary>
    internal static IAsyncResult BeginFinalize(IUdConnection connection, IServiceProvider serviceProvider, object probeData, AsyncCallback callback, object state) =>
        ProbePanel.FinalizeBegin((byte[])probeData, (ICommunicationChannel)connection.Channel, serviceProvider, GetTimeout(connection), GetRetries(connection), callback, state);

    internal static DeviceDiscoveryData EndFinalize(IAsyncResult result) =>
        ProbePanel.FinalizeEnd(result);

    /// <summary>
    /// The discovery data of the panel the connection was probed for (its ProbeInfo), or null
    /// when the connection carries none of this plug-in's.
    /// </summary>
    internal static DeviceDiscoveryData RestoreDeviceDiscoveryData(IUdConnection connection, IUdContext context) =>
        (connection.ProbeInfo as DeviceInfoAdapter)?.Data;
}
