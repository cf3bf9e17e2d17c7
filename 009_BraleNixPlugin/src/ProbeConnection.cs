/*
 * Runs a two-stage panel probe over a connection's channel: the initialize stage yields a byte
 * array that the finalize stage turns into DeviceDiscoveryData. ProbePanel chains both stages in
 * one call. The Begin/End pairs expose each stage separately, with EndInitialize's result passed
 * back as BeginFinalize's obj. Each entry point creates a fresh instance only to read the channel
 * and its retry and timeout values.
 */
using System;
using BraleNix.Panel.Connection;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using PanelProbe = BraleNix.Panel.Connection.Probe.ProbePanel;

internal sealed class ProbeConnection
{
    private readonly Ace.ICommunicationChannel _channel;
    private readonly int _maxTries;
    private readonly int _timeoutMs;

    private ProbeConnection(IUdConnection connection)
    {
        // A channel of another type gives null, and the tries and timeout then stay 0.
        this._channel = connection.Channel as Ace.ICommunicationChannel;
        if(null != this._channel)
        {
            // Reliable connections pass 0 tries and 20000 ms, others 3 tries and 10000 ms, each
            // under its own setting key.
            this._maxTries = connection.IsReliable ? ConfigSettings.aff(StringDecoder.aap(-721637358), 0) : ConfigSettings.aff(StringDecoder.aap(-721636873), 3);
            this._timeoutMs = connection.IsReliable ? ConfigSettings.aff(StringDecoder.aap(-721637306), 20000) : ConfigSettings.aff(StringDecoder.aap(-721637333), 10000);
        }
    }

    internal static DeviceDiscoveryData ProbePanel(IUdFailureLog failureLog, IUdConnection connection)
    {
        var me = new ProbeConnection(connection);
        if (null == me._channel)
            return null;

        // A null result from the initialize stage ends the probe with null.
        byte[] ddq = PanelProbe.InitializeEnd(PanelProbe.InitializeBegin(me._channel, me._timeoutMs, me._maxTries, null, null));
        if (null == ddq)
            return null;

        return PanelProbe.FinalizeEnd(PanelProbe.FinalizeBegin(failureLog, ddq, me._channel, me._timeoutMs, me._maxTries, null, null));
    }

    internal static IAsyncResult BeginInitialize(IUdConnection connection, AsyncCallback asyncCallback, object asyncState)
    {
        var me = new ProbeConnection(connection);
        return PanelProbe.InitializeBegin(me._channel, me._timeoutMs, me._maxTries, asyncCallback, asyncState);
    }

    internal static object EndInitialize(IAsyncResult asyncResult)
    {
        return PanelProbe.InitializeEnd(asyncResult);
    }

    internal static IAsyncResult BeginFinalize(IUdFailureLog failureLog, IUdConnection connection, object obj, AsyncCallback asyncCallback, object asyncState)
    {
        var me = new ProbeConnection(connection);
        if (null == me._channel)
            return null;

        // obj must be the byte array from EndInitialize; anything else, including null, returns
        // null without probing.
        if (!(obj is byte[] ddq))
            return null;

        return PanelProbe.FinalizeBegin(failureLog, ddq, me._channel, me._timeoutMs, me._maxTries, asyncCallback, asyncState);
    }

    internal static DeviceDiscoveryData EndFinalize(IAsyncResult asyncResult)
    {
        return PanelProbe.FinalizeEnd(asyncResult);
    }
}
