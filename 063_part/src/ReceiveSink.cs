using System;

internal sealed partial class ReceiveSink
    : SinkBase
    , IDisposable
{
    private readonly CommunicationChannelBase m_connection;
    private readonly FrameCodec m_codec;
    private readonly int m_count;
    private System.IDisposable m_subscription;
    private ReceiveOperation m_operation;

    /// <summary>
    /// Constructor.
    /// </summary>
    internal ReceiveSink(CommunicationChannelBase connection, FrameCodec codec, int count)
    {
        this.m_connection = connection;
        this.m_codec = codec;
        this.m_count = count;
    }

    /// <summary>
    /// Destructor.
    /// </summary>
    ~ReceiveSink()
    {
        Dispose(false);
    }

    void SinkBase.Subscribe(byte[] data, CompletionCallback wrapper)
    {
        m_connection.RegisterSubscriber(activeItem => wrapper(null));
    }

    void SinkBase.Write(byte[] request, int offset, int count, ResultCallback<byte[]> output)
    {
        try
        {
            // Any previous operation is disposed before a new one replaces it, so the sink keeps a
            // single pending receive.
            IDisposable remote = m_operation;
            if (remote != null)
            {
                remote.Dispose();
            }

            m_operation = new ReceiveOperation(this.m_connection, m_codec, m_count, request, output);
            m_operation.Start(offset, count);
        }
        catch (System.Exception error)
        {
            // A failure while creating or starting the operation is reported through output with a
            // null result instead of being thrown.
            IDisposable remote = m_operation;
            if (remote != null)
            {
                remote.Dispose();
            }
            output(null, error);
        }
    }

    void SinkBase.Close(byte[] request, byte[] response, CompletionCallback callback)
    {
        SecureUtil.DisposeAndReset<ReceiveOperation>(ref m_operation);
        this.m_connection.Initialize();
        SecureUtil.DisposeAndReset<IDisposable>(ref m_subscription);
        callback(null);
    }

    /// <summary>
    /// Dispose implementation.
    /// </summary>
    void IDisposable.Dispose()
    {
        Dispose(true);
        // The finalizer is suppressed because the cleanup has already run.
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases the pending operation and the subscription.
    /// </summary>
    /// <param name="disposing"></param>
    private void Dispose(bool disposing)
    {
        // Managed fields are touched only when disposing, since during finalization the objects
        // they refer to may already be finalized.
        if (disposing)
        {
            SecureUtil.DisposeAndReset<ReceiveOperation>(ref m_operation);
            SecureUtil.DisposeAndReset<IDisposable>(ref m_subscription);
        }
    }


    private sealed partial class ReceiveOperation
        : IDisposable
    {
        private readonly CommunicationChannelBase m_connection;
        private readonly byte[] m_request;
        private readonly int m_count;
        private readonly ResultCallback<byte[]> m_callback;
        private RetryTimer m_retryTimer;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal ReceiveOperation(CommunicationChannelBase connection, FrameCodec codec, int count, byte[] payload, ResultCallback<byte[]> callback)
        {
            this.m_connection = connection;
            // The request frame is built once, at construction, from the connection, codec, count
            // and payload.
            m_request = FrameFactory.EncodeRequest(connection.Address, codec, count, payload);
            this.m_callback = callback;

            this.m_count = count;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~ReceiveOperation()
        {
            Dispose(false);
        }
    }
}


/// <summary>
/// Table-driven cyclic redundancy check for a reflected polynomial.
/// </summary>
internal struct Crc32
{
    /// <summary>
    /// The table holds 258 entries. Entries 0-255 serve the byte lookup, entry 256 holds the mask
    /// of all bits up to the polynomial's highest set bit, and entry 257 holds the polynomial.
    /// </summary>
    private readonly uint[] m_table;
    /// <summary>
    /// GetTable replaces this dictionary as a whole and never changes it in place.
    /// </summary>
    static private System.Collections.Generic.Dictionary<uint, System.WeakReference> s_tables = new System.Collections.Generic.Dictionary<uint, System.WeakReference>();


    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="polynomial"></param>
    /// <exception cref="ArgumentException"></exception>
    public Crc32(int polynomial)
    {
        if (polynomial == 0)
        {
            throw new ArgumentException(ArgumentMessages.PolynomialIsZero(), Resources.gz(-2025382005));
        }
        this.m_table = GetTable((uint)polynomial);
    }

    /// <summary>
    /// Returns the mask that covers all bits of the polynomial.
    /// </summary>
    public int GetMask()
    {
        return (int)m_table[256];
    }

    /// <summary>
    /// Computes the checksum of the data.
    /// </summary>
    /// <param name="polynomial"></param>
    /// <param name="data"></param>
    /// <exception cref="ArgumentException"></exception>
    public static int Compute(int polynomial, byte[] data)
    {
        return Compute(polynomial, data, 0, data.Length);
    }

    /// <summary>
    /// Computes the checksum of a part of the data.
    /// </summary>
    /// <param name="polynomial"></param>
    /// <param name="data"></param>
    /// <param name="offset"></param>
    /// <param name="numBytes"></param>
    /// <exception cref="ArgumentException"></exception>
    public static int Compute(int polynomial, byte[] data, int offset, int numBytes)
    {
        if (polynomial == 0)
        {
            throw new ArgumentException(ArgumentMessages.PolynomialIsZero(), Resources.gz(-2025381986));
        }

        uint[] lookup = GetTable((uint)polynomial);

        // The register starts at the mask, all ones across the polynomial's width. It is returned
        // without a final inversion.
        uint crc = lookup[256];
        while (numBytes-- > 0)
        {
            crc = lookup[(int)(crc ^ data[offset++]) & 0xff] ^ (crc >> 8);
        }
        return (int)crc;
    }


    /// <summary>
    /// Updates the checksum with one byte.
    /// </summary>
    /// <param name="crc"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public int UpdateByte(int crc, byte value)
    {
        // The shift is done on uint so the sign bit is not carried into the result.
        return (int)m_table[(crc ^ value) & 0xff] ^ (int)((uint)crc >> 8);
    }

    /// <summary>
    /// Updates the checksum with the input.
    /// </summary>
    /// <param name="value">The current checksum.</param>
    public int Update(int value, byte[] input)
    {
        return Update(value, input, 0, input.Length);
    }

    /// <summary>
    /// Updates the checksum with a part of the input.
    /// </summary>
    /// <param name="value">The current checksum.</param>
    /// <param name="input"></param>
    /// <param name="offset"></param>
    /// <param name="length"></param>
    public int Update(int value, byte[] input, int offset, int length)
    {
        while (length-- > 0)
        {
            value = (int)m_table[(value ^ input[offset++]) & 0xff] ^ (int)((uint)value >> 8);
        }
        return value;
    }

    /// <summary>
    /// Runs the checksum register backwards from the given value.
    /// </summary>
    public int ReverseUpdate(int value)
    {
        uint crc = (uint)value;
        uint mask = m_table[256];
        uint polynomial = m_table[257];

        uint top;
        // The loop runs once per bit of the mask, starting at its top bit, for example 16 times
        // for a mask of 0xFFFF.
        for (uint msb = top = mask ^ (mask >> 1); msb != 0; msb >>= 1)
        {
            // A set top bit means the forward step shifted out a 1 and XORed the polynomial, so
            // both are undone. Otherwise only the shift is undone.
            if ((crc & top) != 0)
            {
                crc = ((crc ^ polynomial) << 1) + 1;
            }
            else
            {
                crc <<= 1;
            }
        }

        // The final XOR with the mask mirrors the all-ones start.
        crc ^= mask;

        return (int)crc;
    }

    /// <summary>
    /// Returns the cached lookup table of the polynomial, creating it when needed.
    /// </summary>
    private static uint[] GetTable(uint polynomial)
    {
        System.WeakReference wr;

        if (s_tables.TryGetValue(polynomial, out wr))
        {
            uint[] array = wr.Target as uint[];
            if (array != null)
            {
                return array;
            }
        }

        var lookup = new uint[258];
        for (uint divident = 0; divident <= 255; divident++)
        {
            uint crc = divident & 0xff;
            // Shifting right and XORing the polynomial gives the reflected form. Each entry is the
            // register after eight steps for one byte.
            for (int bit = 0; bit < 8; bit++)
            {
                uint temp = crc;
                crc >>= 1;
                if ((temp & 1) != 0)
                {
                    crc ^= polynomial;
                }
            }
            lookup[divident] = crc;
        }
        lookup[257] = polynomial;

        {
            // Smearing the top bit downwards gives the mask. A polynomial whose highest set bit is
            // bit 15 gives 0xFFFF.
            uint msb = polynomial;

            msb |= msb >> 1;
            msb |= msb >> 2;
            msb |= msb >> 4;
            msb |= msb >> 8;
            msb |= msb >> 16;

            lookup[256] = msb;
        }


        // Tables are held weakly so unused ones can be collected and rebuilt later.
        var weak = new System.WeakReference(lookup);
        for (var startup = s_tables; ; )
        {
            System.WeakReference exist;
            if (startup.TryGetValue(polynomial, out exist))
            {
                uint[] array = exist.Target as uint[];
                if (array != null)
                {
                    return array;
                }
            }

            // This is copy-on-write. A new dictionary with this table and every entry still alive
            // is published only if no other thread has replaced the old one.
            var tables = new System.Collections.Generic.Dictionary<uint, System.WeakReference>();
            tables.Add(polynomial, weak);
            foreach (var content in startup)
            {
                System.WeakReference items = content.Value;
                if (items.Target != null)
                {
                    tables.Add(content.Key, items);
                }
            }

            var target = System.Threading.Interlocked.CompareExchange(ref s_tables, tables, startup);
            if (target == startup)
            {
                break;
            }

            // On a lost race the loop retries with the winning dictionary, returning its table if
            // it already holds this polynomial.
            startup = target;
        }

        return lookup;
    }
}


/// <summary>
/// Base of an asynchronous operation that produces a result.
/// </summary>
/// <typeparam name="TResult">The value type of the operation result.</typeparam>
internal abstract class AsyncResult<TResult>
    : AsyncOperationBase
{
    private TResult m_result;

    /// <summary>
    /// Constructor.
    /// </summary>
    protected AsyncResult(System.AsyncCallback callbackAction, object state)
        : base(callbackAction, state)
    {
    }

    /// <summary>
    /// Gets the result of this operation.
    /// </summary>
    public virtual TResult Result()
    {
        return m_result;
    }

    /// <summary>
    /// Sets the result of the operation and completes it.
    /// </summary>
    public void SetResult(TResult result)
    {
        // The result is assigned before Complete is called, so it is already in place for whatever that
        // call runs.
        m_result = result;
        Complete(null);
    }
}
