/*
 * Runs the two-stage panel probe over a connection's channel: an initialize stage returns a byte
 * buffer, and a finalize stage turns that buffer into DeviceDiscoveryData. Retry count and timeout
 * come from application settings and depend on whether the connection is reliable. ProbeDevice
 * runs both stages synchronously, and the Begin/End methods run each stage asynchronously, with
 * EndInitialize's result passed to BeginFinalize as connInfo.
 */
using EvteTix.Panel.Connection;
using System;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Ace;
using EvteTix.Panel.Connection.Probe;

// Obtains the panel status used in the probe.
internal sealed class DiscoveryProbe
{
    private readonly ICommunicationChannel channel;
    private readonly int numberOfRetries;
    private readonly int timeout;

    /// <summary>
    /// A fresh instance is built for each call only to hold these three settings; nothing is kept
    /// between probes.
    /// </summary>
    private DiscoveryProbe(IUdConnection connection)
    {
        this.channel = connection.Channel as ICommunicationChannel;
        if (null == this.channel)
        {
            // With no usable channel, the retry count and timeout stay at 0 and callers check the
            // channel before probing.
            return;
        }
        // Reliable connections read the Tcp-prefixed keys, defaulting to 0 retries and a timeout
        // of 20000. Other connections default to 3 retries and 10000, unless the settings file
        // overrides them.
        this.numberOfRetries = connection.IsReliable ? AppSettings2.GetAppSettingOrDefault("TcpNumberOfRetries", 0) : AppSettings2.GetAppSettingOrDefault("NumberOfRetries", 3);
        this.timeout = connection.IsReliable ? AppSettings2.GetAppSettingOrDefault("TcpTimeout", 20000) : AppSettings2.GetAppSettingOrDefault("Timeout", 10000);
    }

    internal static DeviceDiscoveryData ProbeDevice(IUdFailureLog log, IUdConnection connection)
    {
        DiscoveryProbe probeController = new DiscoveryProbe(connection);
        if (null == probeController.channel)
        {
            return null;
        }
        // The initialize stage is begun and ended at once, which blocks until its buffer is
        // available.
        byte[] info = ProbePanel.InitializeEnd(ProbePanel.InitializeBegin(probeController.channel, probeController.timeout, probeController.numberOfRetries, null, null));
        if (null == info)
        {
            // A null buffer from initialize means the panel did not answer, so finalize is
            // skipped.
            return null;
        }
        return ProbePanel.FinalizeEnd(ProbePanel.FinalizeBegin(log, info, probeController.channel, probeController.timeout, probeController.numberOfRetries, null, null));
    }

    internal static IAsyncResult BeginInitialize(IUdConnection conn, AsyncCallback callback, object asyncState)
    {
        DiscoveryProbe probeController = new DiscoveryProbe(conn);
        return ProbePanel.InitializeBegin(probeController.channel, probeController.timeout, probeController.numberOfRetries, callback, asyncState);
    }

    internal static object EndInitialize(IAsyncResult asyncResult)
    {
        return ProbePanel.InitializeEnd(asyncResult);
    }

    internal static IAsyncResult BeginFinalize(IUdFailureLog log, IUdConnection conn, object connInfo, AsyncCallback callback, object asyncState)
    {
        DiscoveryProbe probeController = new DiscoveryProbe(conn);
        if (null == probeController.channel)
        {
            return null;
        }
        // Only a byte array from EndInitialize is accepted as connInfo. For anything else, and for
        // a missing channel, null is returned instead of an IAsyncResult, so callers must check
        // before calling EndFinalize.
        byte[] buffer = connInfo as byte[];
        if (null == buffer)
        {
            return null;
        }
        return ProbePanel.FinalizeBegin(log, buffer, probeController.channel, probeController.timeout, probeController.numberOfRetries, callback, asyncState);
    }

    internal static DeviceDiscoveryData EndFinalize(IAsyncResult asyncResult)
    {
        return ProbePanel.FinalizeEnd(asyncResult);
    }
}
