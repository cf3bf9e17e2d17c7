/*
 * Adapts a CommunicationChannelBase to the SinkBase interface. Write copies the requested bytes
 * and encodes them with the codec and address. It then wraps them as a channel response, encrypts
 * and sends the frame, and reports through the callback. Subscribe hands the channel a closure
 * over the completion callback, and Close disposes the held subscription before completing.
 */
using System;

internal sealed partial class ChannelWriter : SinkBase
{
    private readonly CommunicationChannelBase _channel;
    private readonly FrameCodec _codec;
    private readonly int _address;
    private IDisposable _subscription;

    internal ChannelWriter(CommunicationChannelBase channel, FrameCodec codec, int address)
    {
        _channel = channel;
        _codec = codec;
        _address = address;
    }

    void SinkBase.Subscribe(byte[] data, CompletionCallback callback)
    {
        var subscriber = new Action<IDisposable>(new WriteClosure { owner = this, completion = callback }.Run);
        _channel.RegisterSubscriber(subscriber);
    }

    void SinkBase.Write(byte[] data, int offset, int count, ResultCallback<byte[]> callback)
    {
        try
        {
            // Only the count bytes starting at offset are encoded, not the whole input array.
            var slice = new byte[count];
            Buffer.BlockCopy(data, offset, slice, 0, count);
            data = SecureUtil.Encode(_codec, _address, false, slice);
            var frame = _channel.Encrypt(_channel.CreateResponse(data));
            _channel.Write(frame, 0, frame.Length);
            // An empty array with a null error means success; any exception from copying, encoding
            // or sending goes to the callback instead of propagating.
            callback(new byte[0], null);
        }
        catch (Exception e)
        {
            callback(null, e);
        }
    }

    void SinkBase.Close(byte[] data, byte[] response, CompletionCallback callback)
    {
        SecureUtil.DisposeAndReset(ref _subscription);
        callback(null);
    }

    private sealed partial class WriteClosure
    {
        public ChannelWriter owner;
        public CompletionCallback completion;
    }
}
