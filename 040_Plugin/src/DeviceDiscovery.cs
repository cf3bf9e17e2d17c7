using System;
using ZENBEZA.Panel.Connection;
using UdPluginApi.Framework;

/// <summary>
/// The plug-in's panel discovery over a host connection (DeviceProbe, DeviceDetectionProbe and
/// the manager's device creation), written from its callers. Discovery runs 038's two-stage probe
/// (ProbePanel: the probe request, then the panel's status and name), which is not built: the
/// probe stops there. A created device takes the discovery data the probe left on its connection.
/// </summary>
internal static class DeviceDiscovery
{
    private const string NoProbe = "The ZENBEZA panel probe (038 ProbePanel) is not built.";

    internal static DeviceDiscoveryData GetDiscoveryData(IUdConnection connection, IServiceProvider serviceProvider) =>
        throw new NotSupportedException(NoProbe);

    /// <summary>
    /// The probe's first stage (begin, end): the panel's answer to the probe request.
    /// </summary>
    internal static IAsyncResult aeh(IUdConnection connection, IServiceProvider serviceProvider, AsyncCallback callback, object state) =>
        throw new NotSupportedException(NoProbe);

    internal static object aeh(IAsyncResult result) =>
        throw new NotSupportedException(NoProbe);

    /// <summary>
    /// The probe's second stage (begin, end): the discovery data from the first stage's answer.
    /// </summary>
    internal static IAsyncResult aeh(IUdConnection connection, IServiceProvider serviceProvider, object probeData, AsyncCallback callback, object state) =>
        throw new NotSupportedException(NoProbe);

    internal static DeviceDiscoveryData aei(IAsyncResult result) =>
        throw new NotSupportedException(NoProbe);

    /// <summary>
    /// The discovery data of the panel the connection was probed for (its ProbeInfo), or null
    /// when the connection carries none of this plug-in's.
    /// </summary>
    internal static DeviceDiscoveryData RestoreDeviceDiscoveryData(IUdConnection connection, IUdContext context) =>
        (connection.ProbeInfo as DeviceInfoAdapter)?.Data;
}
