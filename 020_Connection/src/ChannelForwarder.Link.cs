using System;
using Ace;
using SYTELOR.Panel.Connection.Probe;

/// <summary>
/// The rest of ChannelForwarder: the inner channel and the one listener of the forwarder.
/// </summary>
internal abstract partial class ChannelForwarder
{
    private readonly ICommunicationChannel innerChannel;

    private ICommunicationChannelListener listener;

    internal ChannelForwarder(ICommunicationChannel channel, IProbeSettings settings)
        : this(channel)
    {
    }

    /// <summary>
    /// Sees each non-empty read before the listener does.
    /// </summary>
    protected virtual void OnDataReceived(CommunicationChannelDataReceivedEventArgs e)
    {
    }
}
