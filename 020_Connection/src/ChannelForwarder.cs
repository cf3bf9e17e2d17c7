/*
 * Sits between an inner communication channel and a single outer listener. On construction it
 * subscribes itself to the inner channel; writes go straight down, and data and errors are relayed
 * up with the forwarder as sender. Non-empty data is handed to OnDataReceived before the listener
 * sees it, so derived classes can inspect the traffic first.
 */
using System;
using System.Threading;
using Ace;

internal abstract partial class ChannelForwarder : ICommunicationChannel, ICommunicationChannelListener, IDisposable
{
    internal ChannelForwarder(ICommunicationChannel channel)
    {
        innerChannel = channel;
        innerChannel.AddListener(this);
    }

    /// <summary>
    /// Only one listener is held: the swap succeeds, returning true, only when the slot is empty,
    /// so a second add returns false and leaves the first in place.
    /// </summary>
    bool ICommunicationChannel.AddListener(ICommunicationChannelListener channelListener)
    {
        return Interlocked.CompareExchange(ref listener, channelListener, null) == null;
    }

    /// <summary>
    /// Clears the slot only if it still holds this same listener; removing any other listener
    /// returns false and changes nothing.
    /// </summary>
    bool ICommunicationChannel.RemoveListener(ICommunicationChannelListener channelListener)
    {
        return Interlocked.CompareExchange(ref listener, null, channelListener) == channelListener;
    }

    void ICommunicationChannel.Write(byte[] buffer, int offset, int count)
    {
        innerChannel.Write(buffer, offset, count);
    }

    void ICommunicationChannelListener.OnData(object sender, CommunicationChannelDataReceivedEventArgs e)
    {
        // Empty reads skip the hook but are still relayed to the listener below.
        if (e.Count > 0)
        {
            OnDataReceived(e);
        }

        listener?.OnData(this, e);
    }

    void ICommunicationChannelListener.OnError(object sender, UnhandledExceptionEventArgs e)
    {
        listener?.OnError(this, e);
    }

    void IDisposable.Dispose()
    {
        // Only unsubscribes from the inner channel; the inner channel itself is not disposed here.
        innerChannel.RemoveListener(this);
        GC.SuppressFinalize(this);
    }
}
