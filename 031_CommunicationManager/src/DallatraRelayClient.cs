using System;
using System.Net.Sockets;
using Ace.Communication;
using Ace.DALLATRA;
using UdPluginApi.Utilities;

/// <summary>
/// The relay servers of the UC panels' cloud: the authentication server and relay port, with the
/// account the service logs in with.
/// </summary>
internal sealed class DallatraServerInfo : DallatraCloud
{
    internal DallatraServerInfo(string authServer, int relayPort, string userName, string password, bool ordinal)
        : base(authServer, relayPort, userName, password)
    {
    }
}

/// <summary>
/// A connection to a panel through the cloud relay, which tells its owner when it closes.
/// </summary>
internal sealed class DallatraRelayClient : DallatraCommunicationChannel
{
    private readonly IUdFailureLog failureLog;
    private EventHandler closed;

    internal DallatraRelayClient(IUdFailureLog failureLog, DallatraCloud cloud, TcpClient client)
        : base(cloud, client)
    {
        this.failureLog = failureLog;
    }

    internal void AddClosed(EventHandler handler)
    {
        closed += handler;
    }

    internal void RemoveClosed(EventHandler handler)
    {
        closed -= handler;
    }

    protected override void Dispose(bool explicitDispose)
    {
        base.Dispose(explicitDispose);
        closed?.Invoke(this, EventArgs.Empty);
    }
}
