using System;
using System.IO;
using Ace;

/// <summary>
/// Helpers of the link: random prefixes, resetting disposables, and converting between messages
/// and the raw tag data carried in frames.
/// </summary>
internal static class SecureUtil
{
    private static readonly System.Security.Cryptography.RandomNumberGenerator s_random = System.Security.Cryptography.RandomNumberGenerator.Create();

    internal static void FillRandom(byte[] buffer)
    {
        lock (s_random)
        {
            s_random.GetBytes(buffer);
        }
    }

    internal static void DisposeAndReset<T>(ref T disposable) where T : class, IDisposable
    {
        var value = System.Threading.Interlocked.Exchange(ref disposable, null);
        if (value != null)
        {
            value.Dispose();
        }
    }

    /// <summary>
    /// Reads the tag data as a message of the factory (the factory's stored form is an 8-byte
    /// header, 0xAC 0xE2, the protocol type and the length, followed by the data). Returns null
    /// when the factory does not know the data.
    /// </summary>
    internal static IMessage CreateMessage(IMessageFactory factory, byte[] data)
    {
        int protocolType = factory.Driver.ProtocolType;
        var stream = new MemoryStream(data.Length + 8);
        stream.WriteByte(0xAC);
        stream.WriteByte(0xE2);
        stream.WriteByte((byte)(protocolType >> 24));
        stream.WriteByte((byte)(protocolType >> 16));
        stream.WriteByte((byte)(protocolType >> 8));
        stream.WriteByte((byte)protocolType);
        stream.WriteByte((byte)(data.Length >> 8));
        stream.WriteByte((byte)data.Length);
        stream.Write(data, 0, data.Length);
        stream.Position = 0;
        try
        {
            return factory.LoadMessage(stream);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The raw tag data of the message: its stored form without the 8-byte header. The first byte,
    /// the tag id, must pass isTagId.
    /// </summary>
    internal static byte[] GetTagData(IMessage message, Predicate<byte> isTagId)
    {
        var stream = new MemoryStream();
        message.Factory.StoreMessage(stream, message);
        var stored = stream.ToArray();
        var data = new byte[stored.Length - 8];
        Buffer.BlockCopy(stored, 8, data, 0, data.Length);
        if (data.Length == 0 || !isTagId(data[0]))
        {
            throw new ArgumentException(ExceptionMessages.InvalidMessage(), "message");
        }

        return data;
    }

    /// <summary>
    /// Wraps data for a device behind the panel into a message tag frame of its address.
    /// </summary>
    internal static byte[] Encode(FrameCodec codec, int address, bool isShutdown, byte[] data)
    {
        return isShutdown
            ? FrameEncoder.EncodeHeader(address, codec == FrameCodec.Extended, true, false)
            : FrameEncoder.CreateMessageTagData(address, codec == FrameCodec.Extended, data);
    }
}

/// <summary>
/// Frame form of the message tags sent to a device behind the panel.
/// </summary>
internal enum FrameCodec
{
    Standard,
    Extended
}

/// <summary>
/// Builds the request frames of the devices behind the panel.
/// </summary>
internal static class FrameFactory
{
    // The header tags the header-tag builder (MessageBuilder.cs) packs requests behind. Data the tree
    // lacks, in its plainest form: a tag id and a sub-code (its validators show resource tags as 0xC0 and
    // transaction tags as 0xA0).
    internal static readonly byte[] RESOURCE_AVAILABLE = { 0xC0, 0x00 };
    internal static readonly byte[] TRANSACTION_ACTIVATION_REQUEST = { 0xA0, 0x00 };
    internal static readonly byte[] TRANSACTION_CONFIRMATION_REQUEST = { 0xA0, 0x01 };

    internal static bool IsDataTagId(byte tagId)
    {
        return tagId != 0;
    }

    internal static byte[] EncodeRequest(int address, FrameCodec codec, int count, byte[] payload)
    {
        return SecureUtil.Encode(codec, address, false, payload);
    }

    internal static bool StartsWith(byte[] data, byte[] prefix, int length)
    {
        if (data.Length < length)
        {
            return false;
        }

        for (int index = 0; index < length; index++)
        {
            if (data[index] != prefix[index])
            {
                return false;
            }
        }

        return true;
    }
}

/// <summary>
/// Sink of a session on the link: subscribe, write a request, close.
/// </summary>
internal interface SinkBase
{
    void Subscribe(byte[] data, CompletionCallback callback);

    void Write(byte[] data, int offset, int count, ResultCallback<byte[]> callback);

    void Close(byte[] data, byte[] response, CompletionCallback callback);
}

/// <summary>
/// Runs the callback once, after a delay.
/// </summary>
internal sealed class DelayedCallback
{
    private readonly CompletionCallback _callback;
    private System.Threading.Timer _timer;

    internal DelayedCallback(CompletionCallback callback)
    {
        _callback = callback;
    }

    internal void Start(int delayMilliseconds)
    {
        _timer = new System.Threading.Timer(OnTimer, null, delayMilliseconds, System.Threading.Timeout.Infinite);
    }

    private void OnTimer(object state)
    {
        _timer.Dispose();
        _callback(null);
    }
}
