internal sealed class Sha1Hasher
{
    private byte[] buffer;
    
    private int bufferOffset;
    
    private long byteCount;
    
    private uint h1;
    
    private uint h2;
    
    private uint h3;
    
    private uint h4;

    private uint h5;

    private int wordOffset;

    private uint[] words = new uint[0x50];
    
    public Sha1Hasher()
    {
        // The staging buffer holds a single 32-bit word, not a 64-byte block. Bytes are packed
        // four at a time into words[], and ProcessWords compresses once 16 words are gathered.
        buffer = new byte[0x4];
        Reset();
    }
    
    public Sha1Hasher(Sha1Hasher other)
    {
        CopyState(other);
    }
    
    public void Update(byte input)
    {
        buffer[bufferOffset++] = input;
        if (bufferOffset == buffer.Length)
        {
            ProcessBlock(buffer, 0);
            bufferOffset = 0;
        }
        byteCount++;
    }
    
    public void UpdateRange(byte[] input, int offset, int length)
    {
        // A negative length is treated as zero, so nothing is read and byteCount does not change.
        length = System.Math.Max(0, length);
        int i = 0;
        // A partly filled word buffer is topped up first, so the aligned loop below always starts
        // on a word boundary. If length runs out first, the bytes simply stay buffered.
        if (bufferOffset != 0)
        {
            while (i < length)
            {
                buffer[bufferOffset++] = input[offset + i++];
                if (bufferOffset == 4)
                {
                    ProcessBlock(buffer, 0);
                    bufferOffset = 0;
                    break;
                }
            }
        }
        int limit;
        // limit is i plus the remaining length rounded down to a multiple of 4. Example: with i =
        // 1 and length = 11, (10 & -4) + 1 gives 9, so whole words are read straight from input at
        // i = 1 and 5.
        for (limit = (length - i & -4) + i; i < limit; i += 4)
        {
            ProcessBlock(input, offset + i);
        }
        while (i < length)
        {
            buffer[bufferOffset++] = input[offset + i++];
        }
        byteCount += length;
    }
    
    public void Finish()
    {
        // The bit count is taken before padding, because the Update calls below also increase
        // byteCount. Example: 3 bytes of input gives a bit length of 24.
        long bitLength = byteCount << 3;
        
        Update((byte)0x80);
        while (bufferOffset != 0)
        {
            Update((byte)0x0);
        }

        WriteBitLength(bitLength);

        ProcessWords();
    }
    
    public int GetBlockSize()
    {
        return 0x40;
    }
    
    private void CopyState(Sha1Hasher other)
    {
        // The buffer is allocated at the source's size. words is never reallocated, because it is
        // always created with 80 entries.
        buffer = new byte[other.buffer.Length];
        System.Buffer.BlockCopy(other.buffer, 0, buffer, 0, other.buffer.Length);
        bufferOffset = other.bufferOffset;
        byteCount = other.byteCount;
        h1 = other.h1;
        h2 = other.h2;
        h3 = other.h3;
        h4 = other.h4;
        h5 = other.h5;
        System.Array.Copy(other.words, 0, words, 0, other.words.Length);
        wordOffset = other.wordOffset;
    }

    public int GetHashSize()
    {
        return 0x14;
    }
    
    /// <summary>
    /// Reads one big-endian word from input at offset. After every 16th word, the 512-bit block is
    /// compressed and wordOffset goes back to 0.
    /// </summary>
    public void ProcessBlock(byte[] input, int offset)
    {
        words[wordOffset] = ReadUInt32(input, offset);
        if (++wordOffset == 0x10)
            ProcessWords();

    }

    public void WriteBitLength(long bitLength)
    {
        // The length takes words 14 and 15. When more than 14 words of the block are already
        // filled, the block is compressed first, and the length goes into a fresh, zeroed block.
        if (wordOffset > 14)
            ProcessWords();
        // The 64-bit bit length is stored big-endian, high word first. It is only picked up by the
        // ProcessWords call that Finish makes next.
        words[14] = (uint)(bitLength >> 32);
        words[15] = (uint)bitLength;
    }

    /// <summary>
    /// Writes 20 bytes into output from offset, big-endian, and then resets, so the same instance
    /// can start a new hash. The caller must provide 20 bytes of room.
    /// </summary>
    public int FinalizeHash(byte[] output, int offset)
    {
        Finish();
        WriteUInt32(h1, output, offset);
        WriteUInt32(h2, output, offset + 0x4);
        WriteUInt32(h3, output, offset + 0x8);
        WriteUInt32(h4, output, offset + 0xC);
        WriteUInt32(h5, output, offset + 0x10);
        Reset();
        return 0x14;
    }
    
    /// <summary>
    /// Clears the buffered input and word state, and loads the standard initial chaining values.
    /// </summary>
    public void Reset()
    {
        byteCount = 0L;
        bufferOffset = 0;
        
        System.Array.Clear(buffer, 0, buffer.Length);
        
        h1 = 1732584193u;
        h2 = 4023233417u;
        h3 = 2562383102u;
        h4 = 271733878u;
        h5 = 3285377520u;
        wordOffset = 0;
        System.Array.Clear(words, 0, words.Length);
    }
    
    private static uint Choose(uint x, uint y, uint z)
    {
        return (x & y) | (~x & z);
    }
    
    private static uint Parity(uint x, uint y, uint z)
    {
        return x ^ y ^ z;
    }
    
    private static uint Majority(uint x, uint y, uint z)
    {
        return (x & y) | (x & z) | (y & z);
    }
    
    private void ProcessWords()
    {
        uint a, b, c, d, e;
        // Expands the 16 message words to 80, rotating each left by 1. Words 16..79 are rebuilt
        // for every block, so their old contents never matter.
        for (int i = 0x10; i < 80; i++)
        {
            uint t = words[i - 3] ^ words[i - 8] ^ 
                words[i - 14] ^ words[i - 16];
            words[i] = ((t << 1) | (t >> 31));
        }
        a = h1;
        b = h2;
        c = h3;
        d = h4;
        e = h5;
        // Each loop runs 4 times with 5 rounds per pass, giving 20 rounds per stage and 80 in
        // total. The a..e roles rotate, so values never need to be moved between variables.
        int index = 0;
        for (int i = 0; i < 4; i++)
        {
            e += (((a << 5) | (a >> 27)) + Choose(b, c, d) + words[index++] + 0x5A827999U);
            b = (b << 30) | (b >> 2);
            d += (((e << 5) | (e >> 27)) + Choose(a, b, c) + words[index++] + 0x5A827999U);
            a = (a << 30) | (a >> 2);
            c += (((d << 5) | (d >> 27)) + Choose(e, a, b) + words[index++] + 0x5A827999U);
            e = (e << 30) | (e >> 2);
            b += (((c << 5) | (c >> 27)) + Choose(d, e, a) + words[index++] + 0x5A827999U);
            d = (d << 30) | (d >> 2);
            a += (((b << 5) | (b >> 27)) + Choose(c, d, e) + words[index++] + 0x5A827999U);
            c = (c << 30) | (c >> 2);
        }
        for (int i = 0; i < 4; i++)
        {
            e += (((a << 5) | (a >> 27)) + Parity(b, c, d) + words[index++] + 0x6ED9EBA1U);
            b = (b << 30) | (b >> 2);
            d += (((e << 5) | (e >> 27)) + Parity(a, b, c) + words[index++] + 0x6ED9EBA1U);
            a = (a << 30) | (a >> 2);
            c += (((d << 5) | (d >> 27)) + Parity(e, a, b) + words[index++] + 0x6ED9EBA1U);
            e = (e << 30) | (e >> 2);
            b += (((c << 5) | (c >> 27)) + Parity(d, e, a) + words[index++] + 0x6ED9EBA1U);
            d = (d << 30) | (d >> 2);
            a += (((b << 5) | (b >> 27)) + Parity(c, d, e) + words[index++] + 0x6ED9EBA1U);
            c = (c << 30) | (c >> 2);
        }
        for (int i = 0; i < 4; i++)
        {
            e += (((a << 5) | (a >> 27)) + Majority(b, c, d) + words[index++] + 0x8F1BBCDCU);
            b = (b << 30) | (b >> 2);
            d += (((e << 5) | (e >> 27)) + Majority(a, b, c) + words[index++] + 0x8F1BBCDCU);
            a = (a << 30) | (a >> 2);
            c += (((d << 5) | (d >> 27)) + Majority(e, a, b) + words[index++] + 0x8F1BBCDCU);
            e = (e << 30) | (e >> 2);
            b += (((c << 5) | (c >> 27)) + Majority(d, e, a) + words[index++] + 0x8F1BBCDCU);
            d = (d << 30) | (d >> 2);
            a += (((b << 5) | (b >> 27)) + Majority(c, d, e) + words[index++] + 0x8F1BBCDCU);
            c = (c << 30) | (c >> 2);
        }
        for (int i = 0; i < 4; i++)
        {
            e += (((a << 5) | (a >> 27)) + Parity(b, c, d) + words[index++] + 0xCA62C1D6U);
            b = (b << 30) | (b >> 2);
            d += (((e << 5) | (e >> 27)) + Parity(a, b, c) + words[index++] + 0xCA62C1D6U);
            a = (a << 30) | (a >> 2);
            c += (((d << 5) | (d >> 27)) + Parity(e, a, b) + words[index++] + 0xCA62C1D6U);
            e = (e << 30) | (e >> 2);
            b += (((c << 5) | (c >> 27)) + Parity(d, e, a) + words[index++] + 0xCA62C1D6U);
            d = (d << 30) | (d >> 2);
            a += (((b << 5) | (b >> 27)) + Parity(c, d, e) + words[index++] + 0xCA62C1D6U);
            c = (c << 30) | (c >> 2);
        }
        h1 += a;
        h2 += b;
        h3 += c;
        h4 += d;
        h5 += e;
        wordOffset = 0;
        // Only the 16 message words are cleared. This is needed because WriteBitLength relies on
        // words 0..13 of a new block being zero.
        System.Array.Clear(words, 0, 0x10);
    }
    
    private static void WriteUInt32(uint value, byte[] output, int offset)
    {
        output[offset] = (byte)(value >> 24);
        output[offset + 0x1] = (byte)(value >> 16);
        output[offset + 0x2] = (byte)(value >> 8);
        output[offset + 0x3] = (byte)value;
    }
    
    private static uint ReadUInt32(byte[] input, int offset)
    {
        return ((uint)input[offset] << 24) | ((uint)input[offset + 0x1] << 16) | ((uint)input[offset + 0x2] << 8) | (uint)input[offset + 0x3];
    }
    public Sha1Hasher Clone()
    {
        return new Sha1Hasher(this);
    }
    public void CopyFrom(Sha1Hasher other)
    {
        CopyState(other);
    }
}
/// <summary>
/// Wraps an OS-provided keyed transform. The block and output sizes come from the primary key's bit
/// size and are swapped between the two directions.
/// </summary>
#if OBFUSCATOR_RUNTIME // obfuscator runtime: its base types are not in the tree and nothing in the product uses it
internal sealed class NativeKeyedHash : IBlockTransform, System.IDisposable
{
    protected c.f algorithmHandle;
    protected c.e hashHandle;
    protected int bufferLength;
    private int blockSize;
    private int outputSize;
    private byte[] inputBuffer;
    private byte[] outputBuffer;
    private bool buffersCreated;
    
    protected NativeKeyedHash(bool forEncryption, EndpointPair pair)
    {
        if (pair == null)
        {
            throw new System.ArgumentNullException(StringLookup.GetString(282942985));
        }
        // bits is the primary key's size in bits, and it sets all the byte sizes below. Example:
        // with 2048 bits, bufferLength is 256, and the block size is 255 for encryption or 256
        // otherwise.
        int bits = pair.GetPrimary().dar();
        bufferLength = ComputeBufferLength(bits);
        SetBlockSize(ComputeBlockSize(bits, forEncryption));
        SetOutputSize(ComputeOutputSize(bits, forEncryption));
        c.qr(c.qr(out algorithmHandle, StringLookup.GetString(282941384), 0U));
        string blobType;
        byte[] keyBlob = GetKeyBlob(pair, out blobType);
        c.qr(c.qr(algorithmHandle, System.IntPtr.Zero, blobType, System.IntPtr.Zero, 
            out hashHandle, keyBlob, keyBlob.Length, 64U));
    }
    
    /// <summary>
    /// This flag is process-wide. Once it turns false, Create returns null for all later calls and
    /// never tries the native path again.
    /// </summary>
    private static bool isSupported = true;
    
    public static NativeKeyedHash Create(bool forEncryption, EndpointPair pair)
    {
        if (!isSupported)
        {
            return null;
        }
        if (!PlatformSupport.IsSessionZeroSafe())
        {
            isSupported = false;
            return null;
        }
        // If the constructor throws, result is still null, so the Dispose branch cannot run. Any
        // handle it had already opened is left to its own finalization.
        NativeKeyedHash result = null;
        try
        {
            result = new NativeKeyedHash(forEncryption, pair);
        }
        catch 
        {
            if (result != null)
            {
                result.Dispose();
            }
            isSupported = false;
            result = null;
        }
        return result;
    }
    
    public int GetBlockSize()
    {
        return blockSize;
    }
    
    private void SetBlockSize(int value)
    {
        blockSize = value;
    }
    
    public int GetOutputSize()
    {
        return outputSize;
    }
    
    private void SetOutputSize(int value)
    {
        outputSize = value;
    }
    
    private static int ComputeBlockSize(int bits, bool forEncryption)
    {
        if (!forEncryption)
        {
            return (bits + 7) / 8;
        }
        return (bits - 1) / 8;
    }
    
    private static int ComputeOutputSize(int bits, bool forEncryption)
    {
        if (!forEncryption)
        {
            return (bits - 1) / 8;
        }
        return (bits + 7) / 8;
    }
    
    private static int ComputeBufferLength(int bits)
    {
        return (bits + 7) / 8;
    }
    
    private void EnsureBuffers()
    {
        if (!buffersCreated)
        {
            inputBuffer = new byte[bufferLength];
            outputBuffer = new byte[bufferLength];
            buffersCreated = true;
        }
    }
    
    public int TransformBlock(byte[] input, int inputOffset, int inputCount, 
        byte[] output, int outputOffset)
    {
        EnsureBuffers();
        byte[] block = inputBuffer;
        // Input shorter than the buffer is right-aligned, with leading zero padding. inputCount
        // must not be larger than bufferLength, or padding goes negative and the copy fails.
        int padding = block.Length - inputCount;
        if (padding > 0)
        {
            System.Array.Clear(block, 0, padding);
        }
        System.Buffer.BlockCopy(input, inputOffset, block, padding, inputCount);
        int size, written;
        c.qr(c.qr(hashHandle, block, block.Length, System.IntPtr.Zero, outputBuffer, bufferLength, out written, 
            1));
        size = GetOutputSize();
        int start;
        // Only the last GetOutputSize bytes of what the native call wrote are returned. This
        // assumes written is at least that many bytes.
        start = written - size;
        System.Buffer.BlockCopy(outputBuffer, start, output, outputOffset, size);
        return size;
    }
    
    protected byte[] GetKeyBlob(EndpointPair pair, out string blobType)
    {
        blobType = StringLookup.GetString(282941214);
        return BuildKeyBlob(pair);
    }
    
    protected static byte[] BuildKeyBlob(EndpointPair pair)
    {
        int headerSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(c.d));
        // Layout of the blob: the header struct, then the secondary component, then the primary
        // one. Header fields qu and qv hold their lengths in that same order.
        byte[] array = new byte[headerSize + pair.GetSecondary().bks() + pair.GetPrimary().bks()];
        WriteStructure(new c.d{qs = 826364754U, qt = pair.GetPrimary().dar(), qu = pair.GetSecondary().bks(), 
            qv = pair.GetPrimary().bks()}, array, 0);
        int position = headerSize;
        {
            position = position + pair.GetSecondary().bkp(array, position);
            position += pair.GetPrimary().bkp(array, position);
            return array;
        }
    }
    
    protected static void WriteStructure(c.d header, byte[] target, int offset)
    {
        // Throws if the marshalled header would not fit at offset in target.
        int size = System.Runtime.InteropServices.Marshal.SizeOf(header);
        if (offset + size > target.Length)
        {
            throw new System.ArgumentException(StringLookup.GetString(282941194));
        }
        // The marshalling is done inside a finally block so that a thread abort cannot land
        // between AllocHGlobal and FreeHGlobal.
        try
        {
        }
        finally
        {
            System.IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(
                size);
            System.Runtime.InteropServices.Marshal.StructureToPtr(header, intPtr, false);
            System.Runtime.InteropServices.Marshal.Copy(intPtr, target, offset, size);
            System.Runtime.InteropServices.Marshal.DestroyStructure(intPtr, typeof(
                c.d));
            System.Runtime.InteropServices.Marshal.FreeHGlobal(intPtr);
        }
    }
    
    public void Dispose()
    {
        if (algorithmHandle != null)
        {
            algorithmHandle.Dispose();
            algorithmHandle = null;
        }
        if (hashHandle != null)
        {
            hashHandle.Dispose();
            hashHandle = null;
        }
    }
}
#endif
internal sealed class DeviceInfoResolver : IDeviceInfoResolver
{
    private readonly ActivityLog activityLog;
    
    private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;
    
    private readonly IDeviceInfoStore deviceStore;
    
    internal DeviceInfoResolver(ActivityLog activityLog, UdPluginApi.Utilities.IUdFailureLog failureLog, IDeviceInfoStore deviceStore)
    {
        this.activityLog = activityLog;
        this.failureLog = failureLog;
        this.deviceStore = deviceStore;
    }

    RalroLin.Contract.CommunicationManager.ServiceDeviceInfo IDeviceInfoResolver.FetchServiceDevice(int clientIdentifier, int deviceIdentifier)
    {
        try
        {
            activityLog.LogEvent(LogCategory.Request, StringLookup.GetString(282933947), new object[]
            {
                clientIdentifier,
                deviceIdentifier
            });
            return deviceStore.GetDeviceInfo(deviceIdentifier);
        }
        catch (System.Exception ex)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringLookup.GetString(282934010), clientIdentifier, deviceIdentifier, ex));
            }
            activityLog.LogException(ex, ex.Message);
        }
        // Returns null on any failure after logging it, so callers cannot tell a failure apart
        // from a device that was not found.
        return null;
    }
}
#if OBFUSCATOR_RUNTIME // obfuscator runtime: its base types are not in the tree and nothing in the product uses it
internal sealed class BooleanVariant : ValueBase
{
    private bool value;
    
    public BooleanVariant() : base(19)
    {
    }
    
    public bool GetValue()
    {
        return value;
    }
    
    public void SetValue(bool newValue)
    {
        value = newValue;
    }
    
    public override object ValueAsObject()
    {
        return GetValue();
    }
    
    public override void SetValueFromObject(object newValue)
    {
        SetValue(System.Convert.ToBoolean(newValue));
    }
    
    public override ValueBase CopyFrom(ValueBase source)
    {
        // Copies the source's cxr value first, then converts its payload by type code. Zero maps
        // to false and any other number maps to true. An unknown code throws, and by then this.rl
        // has already been changed.
        this.rl(source.cxr());
        switch (source.rl())
        {
            case 19:
                SetValue(((BooleanVariant)source).GetValue());
                break;
            case 10:
                SetValue(System.Convert.ToBoolean(((DecimalValue)source).cid()));
                break;
            case 22:
                SetValue(System.Convert.ToBoolean(((LongValue)source).Value()));
                break;
            case 5:
                SetValue(System.Convert.ToBoolean(((Int16Value)source).GetValue()));
                break;
            case 24:
                SetValue(System.Convert.ToBoolean(((UIntValue)source).Value()));
                break;
            case 14:
                SetValue(System.Convert.ToBoolean(((UInt64Value)source).GetValue()));
                break;
            case 15:
                SetValue(System.Convert.ToBoolean(((DecimalValue2)source).ciu()));
                break;
            case 26:
                SetValue(System.Convert.ToBoolean((object)((IntPtrCell)source).GetValue()));
                break;
            case 3:
                SetValue(System.Convert.ToBoolean((object)((UnsignedNativeValue)source).GetValue()));
                break;
            case 11:
                SetValue(System.Convert.ToBoolean(((ObjectCell)source).GetValue()));
                break;
            case 1:
                SetValue(System.Convert.ToBoolean(((SByteValue)source).Value()));
                break;
            case 7:
                SetValue(System.Convert.ToBoolean(((ByteValue)source).Value()));
                break;
            case 21:
                SetValue(System.Convert.ToBoolean((object)((EnumValueWrapper)source).GetValue()));
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }
    public override ValueBase Clone()
    {
        BooleanVariant copy = new BooleanVariant();
        copy.SetValue(value);
        copy.rl(this.cxr());
        return copy;
    }
}
#endif
internal sealed class DeviceConnectionHandler : IDeviceInfoRequestHandler
{
    private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;
    
    private readonly ClientRegistry clientRegistry;
    
    private readonly DeviceHandleRegistry deviceRegistry;
    
    private readonly IDeviceInfoStore deviceStore;
        
    internal DeviceConnectionHandler(UdPluginApi.Utilities.IUdFailureLog failureLog, ClientRegistry clientRegistry, DeviceHandleRegistry deviceRegistry, IDeviceInfoStore deviceStore)
    {
        this.failureLog = failureLog;
        this.clientRegistry = clientRegistry;
        this.deviceRegistry = deviceRegistry;
        this.deviceStore = deviceStore;
    }

    void IDeviceInfoRequestHandler.RequestDeviceInfo(int clientIdentifier)
    {
        try
        {
            IClientSession session;
            if (!clientRegistry.TryGetClient(clientIdentifier, out session))
            {
                return;
            }
            // Only Monitor clients get the replay. Unknown clients and other client kinds
            // return quietly.
            if (session.ClientKind() != RalroLin.Contract.CommunicationManager.ClientType.Monitor)
            {
                return;
            }
            // Pushes the stored info for every registered device to the client's callbacks.
            // Devices without stored info are skipped.
            foreach (ConnectionHandle handle in deviceRegistry.GetDevices())
            {
                RalroLin.Contract.CommunicationManager.ServiceDeviceInfo serviceDeviceInfo;
                serviceDeviceInfo = 
                    deviceStore.GetDeviceInfo(handle.DeviceId());
                if (serviceDeviceInfo != null)
                {
                    session.GetCallbacks().Notify(
                        serviceDeviceInfo);
                }
            }
        }
        catch (System.Exception ex)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringLookup.GetString(282932604), clientIdentifier, ex));
            }
        }
    }
}
#if CONNECTION_CACHE // nothing uses it; ConnectionCache.cs, which it needs, is left out
internal sealed class InstanceCache
{
    private System.Collections.Generic.Dictionary<AppDefaults, ConnectionCache> caches;
    private object syncRoot = new object();
    
    public InstanceCache()
    {
    }
    
    internal ConnectionCache GetOrCreate(AppDefaults key)
    {
        if (key == null)
        {
            throw new System.ArgumentNullException();
        }
        // Every lookup and creation happens under one lock, so each key always maps to a single
        // ConnectionCache, and the dictionary is created lazily.
        object obj = syncRoot;
        System.Threading.Monitor.Enter(obj);
        ConnectionCache result;
        try
        {
            if (caches == null)
            {
                caches = new System.Collections.Generic.Dictionary<AppDefaults, ConnectionCache>();
            }
            ConnectionCache cache;
            if (!caches.TryGetValue(key, out cache))
            {
                cache = new ConnectionCache(key);
                caches[key] = cache;
            }
            result = cache;
        }
        finally
        {
            System.Threading.Monitor.Exit(obj);
        }
        return result;
    }
}
#endif
internal sealed class Base64LineDecoder
{
    private int plusCount;
    
    private int pendingLength;
    
    private int completedLength;
    
    private readonly byte[] buffer = new byte[0x1000];
    
    public Base64LineDecoder()
    {
    }
    
    internal void Reset()
    {
        plusCount = 0;
        pendingLength = 0;
    }
    
    internal byte[] ToArray()
    {
        byte[] array = new byte[completedLength];
        
        System.Buffer.BlockCopy(buffer, 0, array, 0, completedLength);
        
        return array;
    }
    
    /// <summary>
    /// Gathers bytes and skips CR and LF. It returns the index just past the point where a line
    /// completes, which is either a third '+' in a row or a full 4096-byte buffer. Otherwise it
    /// returns -1 and keeps the partial length for the next call.
    /// </summary>
    internal int Decode(byte[] data, int offset, int count)
    {
        int length = pendingLength;
        int i = offset;
        int end = offset + count;
        while (i < end)
        {
            byte b = data[i];
            if (b == 10 || b == 13)
            {
                i++;
            }
            else if (b == 43)
            {
                // Only '+' bytes in a row count toward the three. Any other kept byte sets the
                // count back to 0, while CR and LF leave it unchanged.
                plusCount++;
                buffer[length++] = 43;
                i++;
                if (plusCount != 3 && length != buffer.Length)
                {
                    continue;
                }
            }
            else
            {
                plusCount = 0;
                buffer[length++] = data[i++];
                if (length != buffer.Length)
                {
                    continue;
                }
            }
            plusCount = 0;
            // completedLength is the length ToArray will copy. The buffer contents stay in place
            // until the next Decode writes over them.
            completedLength = length;
            pendingLength = 0;
            return i;
        }
        pendingLength = length;
        return -1;
    }
}
internal sealed partial class AccountCodeVerifier : IAccountCodeVerifier
{
    private readonly ActivityLog activityLog;
    
    private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;
    
    private readonly RalroLin.Api.ILog log;
    
    private readonly RalroLin.Api.IRunningPlugins runningPlugins;
    
    private readonly RalroLin.Api.IApplicationSession applicationSession;
    
    private readonly UdPluginApi.Framework.IUdAuthorizationParametersHelper authorizationParametersHelper;
    
    private readonly DeviceFinder deviceFinder;
    
    private readonly DeviceRegistry deviceRegistry;
    
    private readonly ConnectionReleaser connectionReleaser;
    
    private readonly DeviceFactory deviceFactory;
    
    internal AccountCodeVerifier(ActivityLog activityLog, UdPluginApi.Utilities.IUdFailureLog failureLog, 
        RalroLin.Api.ILog log, RalroLin.Api.IRunningPlugins runningPlugins, 
        RalroLin.Api.IApplicationSession applicationSession, 
        UdPluginApi.Framework.IUdAuthorizationParametersHelper authorizationParametersHelper, DeviceFinder deviceFinder, DeviceRegistry deviceRegistry, 
        ConnectionReleaser connectionReleaser, DeviceFactory deviceFactory)
    {
        this.activityLog = activityLog;
        this.failureLog = failureLog;
        this.log = log;
        this.runningPlugins = runningPlugins;
        this.applicationSession = applicationSession;
        this.authorizationParametersHelper = authorizationParametersHelper;
        this.deviceFinder = deviceFinder;
        this.deviceRegistry = deviceRegistry;
        this.connectionReleaser = connectionReleaser;
        this.deviceFactory = deviceFactory;
    }

    RalroLin.Contract.CommunicationManager.ServiceDeviceInfo IAccountCodeVerifier.VerifyAccountCode(int requestingClientIdentifier, int deviceIdentifier, System.Uri connectionString)
    {
        System.Exception @throw;
        try
        {
            activityLog.LogEvent(LogCategory.Request, StringLookup.GetString(282930925), new object[]
            {
                requestingClientIdentifier,
                deviceIdentifier,
                connectionString
            });
            // A null connection string skips verification, and the method returns null without
            // logging.
            if (!(connectionString == null))
            {
                System.Threading.Tasks.Task<RalroLin.Contract.CommunicationManager.ServiceDeviceInfo> task = VerifyAccountCodeAsync(requestingClientIdentifier, deviceIdentifier, connectionString);
                // Blocks for up to 120 seconds. After a timeout the async work keeps running, and
                // this method logs a TimeoutException and returns null.
                if (!task.Wait(System.TimeSpan.FromSeconds(120.0)))
                {
                    throw new System.TimeoutException();
                }
                return task.Result;
            }
        }
        catch (System.AggregateException ex)
        {
            System.AggregateException flattened = ex.Flatten();
            // Logs the first real inner exception instead of the aggregate wrapper, and falls back
            // to the wrapper itself when it has no inner exceptions.
            @throw = (flattened.InnerException ?? System.Linq.Enumerable.FirstOrDefault<System.Exception>(((System.Collections.Generic.IEnumerable<System.Exception>)flattened.InnerExceptions)) ?? ex);
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringLookup.GetString(282930758), new object[]
                {
                    requestingClientIdentifier,
                    deviceIdentifier,
                    connectionString,
                    @throw
                }));
            }
            activityLog.LogException(@throw, CommunicationManager.Properties.Resources.DeviceAccountCodeVerificationFailed + StringLookup.GetString(282950750) + @throw.Message);
        }
        catch (System.Exception ex)
        {
            @throw = ex;
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringLookup.GetString(282930758), new object[]
                {
                    requestingClientIdentifier,
                    deviceIdentifier,
                    connectionString,
                    @throw
                }));
            }
            activityLog.LogException(@throw, CommunicationManager.Properties.Resources.DeviceAccountCodeVerificationFailed + StringLookup.GetString(282950750) + @throw.Message);
        }
        return null;
    }

    private async System.Threading.Tasks.Task<RalroLin.Contract.CommunicationManager.ServiceDeviceInfo> VerifyAccountCodeAsync(int requestingClientIdentifier, int deviceIdentifier, System.Uri connectionString)
    {
        VerificationContext context = new VerificationContext();
        context.service = this;
        context.deviceIdentifier = deviceIdentifier;
        RalroLin.Contract.CommunicationManager.ServiceDeviceInfo result = null;
        DeviceConnection connection = null;
        try
        {
            connection = await deviceFinder.ConnectAsync(connectionString);
            if (connection == null)
            {
                return null;
            }
            ConnectionHandle device = deviceFactory.CreateDevice(context.deviceIdentifier);
            if (device == null)
            {
                return null;
            }
            UdPluginApi.Plugin.IUdProbe probe;
            if (!ZalvaRel.IoC.ServiceProviderExtensions.TryResolve<UdPluginApi.Plugin.IUdProbe>(device.Plugin(), out probe) || probe == null)
            {
                return null;
            }
            UdPluginApi.Data.IUdConfigurationParameters parameters = authorizationParametersHelper.Read(context.deviceIdentifier);
            string text = probe.ConvertActivatorConfiguration(parameters.ConnectionString);
            DeviceInfoSource source = new DeviceInfoSource(runningPlugins, device.Plugin(), connection, text);
            UdPluginApi.Plugin.IUdDeviceInfo deviceInfo = await source.DiscoverAsync(false);
            // The device info goes to the connection before the null check below, so a null value
            // is passed to it as well.
            connection.SetProbeInfo(deviceInfo);
            if (deviceInfo == null)
            {
                throw new System.ArgumentException(CommunicationManager.Properties.Resources.AccountCodeWrongPanelError);
            }
            if (!ZalvaRel.IoC.ServiceProviderExtensions.Resolve<UdPluginApi.IUdAccountValidatorHelper>(device.Plugin()).CheckPanelFirmware(context.deviceIdentifier, deviceInfo))
            {
                string deviceName = string.Empty;
                try
                {
                    ConnectionHandle handle = deviceFactory.CreateDevice(context.deviceIdentifier);
                    deviceName = string.Concat(new string[]
                    {
                        StringLookup.GetString(282920680),
                        handle.Name(),
                        StringLookup.GetString(282920467)
                    });
                }
                catch 
                {
                }
                throw new System.ArgumentException(string.Format(CommunicationManager.Properties.Resources.ErrorConnectedToIncompatibleDevice, deviceName));
            }
            // The system GUID is derived from the plugin type together with the device's reported
            // system identifier, so the same device always maps to the same GUID.
            context.deviceSystemIdentifier = ZalvaRel.UdHash.CreateGuidFromName(device.Plugin().PluginType, deviceInfo.SystemIdentifier);
            UdPluginApi.UdAccVerificationStatus status = new AccountValidatorHelper(failureLog, log, device.Plugin()).VerifyOutPhysicalConnection2(context.deviceIdentifier, context.deviceSystemIdentifier, deviceInfo);
            RalroLin.Contract.CommunicationManager.ServiceDeviceInfo serviceDeviceInfo = new RalroLin.Contract.CommunicationManager.ServiceDeviceInfo();
            serviceDeviceInfo.DeviceIdentifier = context.deviceIdentifier;
            serviceDeviceInfo.DisplayIdentifier = deviceInfo.DisplayIdentifier;
            serviceDeviceInfo.Model = deviceInfo.Model;
            serviceDeviceInfo.SystemIdentifier = deviceInfo.SystemIdentifier;
            serviceDeviceInfo.Version = deviceInfo.Version;
            serviceDeviceInfo.DeviceSystemIdentifier = context.deviceSystemIdentifier;
            serviceDeviceInfo.PluginType = device.Plugin().PluginType;
            serviceDeviceInfo.RequestingClientIdentifier = requestingClientIdentifier;
            serviceDeviceInfo.Discovered = false;
            serviceDeviceInfo.PanelCodeStatus = status;
            serviceDeviceInfo.ConnectionString = connectionString;
            serviceDeviceInfo.ServiceIdentifier = applicationSession.SessionIdentifier;
            result = serviceDeviceInfo;
            UdPluginApi.Plugin.IUdDefaultParameters defaultParameters = connection;
            string channelType = (defaultParameters != null) ? defaultParameters[StringLookup.GetString(282940618)] : null;
            if (channelType == null)
            {
                channelType = ((connectionString != null) ? RalroLin.Connection.Data.ClientConnectionData.ValueOf(connectionString).TypeDescription : CommunicationManager.Properties.Resources.ClientConnectionTypePCConnection);
            }
            result.ChannelType = channelType;
            UdPluginApi.Plugin.IUdCustomDeviceInfo udCustomDeviceInfo = deviceInfo as UdPluginApi.Plugin.IUdCustomDeviceInfo;
            if (udCustomDeviceInfo != null)
            {
                result.CustomIdentifier = udCustomDeviceInfo.CustomIdentifier;
            }
            try
            {
                ((ConnectionService)deviceRegistry).RegisterDevice(context.deviceSystemIdentifier, connection, device.Plugin(), deviceInfo, false);
            }
            catch (System.Exception ex)
            {
                // result is still returned even when registration fails. This status marks it,
                // because the outer catch swallows the rethrown exception.
                result.PanelCodeStatus = UdPluginApi.UdAccVerificationStatus.Error;
                throw ex;
            }
            connection.SubscribeStateChanged(new System.EventHandler(context.OnConnectionClosed));
            // A NotAvailable status is raised only after the device has been registered. The catch
            // below disposes the connection, but result keeps its value and is returned.
            if (status == UdPluginApi.UdAccVerificationStatus.DeviceNotFound)
            {
                throw new System.Exception(CommunicationManager.Properties.Resources.ErrorDeviceException);
            }
        }
        catch (System.ComponentModel.WarningException ex2)
        {
            LogExtensions.LogWarningFormat(log, 12651008, ex2.Message, System.Array.Empty<object>());
            if (connection != null)
            {
                ((System.IDisposable)connection).Dispose();
            }
        }
        catch (System.Exception ex3)
        {
            LogExtensions.LogException(log, 11798016, ex3);
            if (connection != null)
            {
                ((System.IDisposable)connection).Dispose();
            }
        }
        return result;
    }

    private sealed partial class VerificationContext
    {
        public AccountCodeVerifier service;
        
        public int deviceIdentifier;
        
        public System.Guid deviceSystemIdentifier;
        
        public VerificationContext()
        {
        }
    }
}
