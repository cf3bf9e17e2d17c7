/*
 * Runs the two-step panel detection over a connection's communication channel. An initialize
 * exchange returns a byte-array packet, which the finalize exchange turns into discovery data.
 * Detect does both steps blocking, while the Begin/End pairs let callers such as AsyncProbe wrap
 * each step in a task; the initialize result must be handed unchanged to BeginFinalize. Every
 * entry point builds a new instance just to read the channel, timeout and retry count.
 */
using System;

using Ace;
using IXRIREL.Panel.Connection;
using IXRIREL.Panel.Connection.Probe;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

internal sealed class ProbeHelper
{
    private readonly ICommunicationChannel _channel;
    private readonly int _timeout;
    private readonly int _attempts;

    /// <summary>
    /// Reliable connections default to 0 retries and a 20000 timeout, others to 3 and 10000, unless
    /// settings override them. Without an ICommunicationChannel both values stay 0.
    /// </summary>
    private ProbeHelper(IUdConnection connection)
    {
        _channel = connection.Channel as ICommunicationChannel;
        if (_channel != null)
        {
            _attempts = connection.IsReliable ? AppSettings.ReadInt(ResourceKeys.rb(1258791369), 0) : AppSettings.ReadInt(ResourceKeys.rb(1258791398), 3);
            _timeout = connection.IsReliable ? AppSettings.ReadInt(ResourceKeys.rb(1258794613), 20000) : AppSettings.ReadInt(ResourceKeys.rb(1258791314), 10000);
        }
    }

    internal static DeviceDiscoveryData Detect(IUdFailureLog log, IUdConnection connection)
    {
        var parameters = new ProbeHelper(connection);
        if (parameters._channel == null)
            return null;

        var packet = ProbePanel.InitializeEnd(ProbePanel.InitializeBegin(log, parameters._channel, parameters._timeout, parameters._attempts, null, null));
        if (packet == null)
            return null;
        return ProbePanel.FinalizeEnd(ProbePanel.FinalizeBegin(log, packet, parameters._channel, parameters._timeout, parameters._attempts, null, null));
    }

    internal static IAsyncResult BeginInitialize(IUdFailureLog log, IUdConnection connection, AsyncCallback callback, object state)
    {
        var parameters = new ProbeHelper(connection);
        return ProbePanel.InitializeBegin(log, parameters._channel, parameters._timeout, parameters._attempts, callback, state);
    }

    internal static object EndInitialize(IAsyncResult result)
    {
        return ProbePanel.InitializeEnd(result);
    }

    internal static IAsyncResult BeginFinalize(IUdFailureLog log, IUdConnection connection, object initializationResult, AsyncCallback callback, object state)
    {
        var parameters = new ProbeHelper(connection);
        if (parameters._channel == null)
            return null;

        // Anything other than a byte array, including null from a failed initialize step, ends
        // detection with a null result.
        var packet = initializationResult as byte[];
        if (packet == null)
            return null;

        return ProbePanel.FinalizeBegin(log, packet, parameters._channel, parameters._timeout, parameters._attempts, callback, state);
    }

    internal static DeviceDiscoveryData EndFinalize(IAsyncResult result)
    {
       return ProbePanel.FinalizeEnd(result);
    }
}
