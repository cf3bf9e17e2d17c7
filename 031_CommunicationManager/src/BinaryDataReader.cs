/*
 * Decodes primitive values, decimals and length-prefixed strings from an AbstractStream, decoding
 * characters with a stateful decoder that is UTF-8 by default. Fixed-size values are first
 * gathered into dataBuffer by FillBuffer and then assembled, several of them from a shuffled byte
 * order. Floats and doubles pass through a scratch buffer into a reused MemoryStream/BinaryReader
 * pair, and decimals go through ToDecimal. Character reads keep partial multi-byte sequences in
 * the decoder between calls, and a stream that is an IBufferedSource is read through its own
 * buffer for chars and Int32 values. After Close or Dispose, baseStream is null and most reads
 * throw through EnsureOpen.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

/// <summary>
/// Reads primitive .NET data types and strings from a stream using an encoding.
/// </summary>
sealed class BinaryDataReader : IDisposable
{
    #region Private Fields

    /// <summary>
    /// Every read goes to this stream. It is set to null on dispose, and that null is what
    /// EnsureOpen checks.
    /// </summary>
    private AbstractStream baseStream;
    /// <summary>
    /// Holds the bytes of one fixed-size value. It is at least 16 bytes, so ReadDecimal's
    /// FillBuffer(16) fits.
    /// </summary>
    private byte[] dataBuffer;
    private Decoder decoder;
    /// <summary>
    /// A 128-byte staging area for string and char reads, created on first use.
    /// </summary>
    private byte[] charBytes;
    private char[] singleChar;
    private char[] charBuffer;
    /// <summary>
    /// The char capacity needed to decode 128 bytes, so charBuffer can hold the output of one full
    /// charBytes chunk.
    /// </summary>
    private int maxCharsSize;
    /// <summary>
    /// True only for UnicodeEncoding, where each single-char read feeds two bytes to the decoder
    /// instead of one.
    /// </summary>
    private bool is2BytesPerChar;
    private bool isBufferedSource;
    /// <summary>
    /// Holds the reordered bytes of a float, double or decimal. It is 16 bytes and is reused
    /// between calls.
    /// </summary>
    private byte[] scratchBuffer;
    /// <summary>
    /// Created lazily by GetReaderFor and reused, together with memoryReader, for every float and
    /// double conversion.
    /// </summary>
    private MemoryStream memoryStream;
    private BinaryReader memoryReader;

    #endregion
    #region Constructors

    public BinaryDataReader(AbstractStream stream) : this(stream, new UTF8Encoding())
    { }

    private BinaryDataReader(AbstractStream stream, Encoding encoding)
    {
        // Argument validation
        if (stream == null)
        {
            throw new ArgumentNullException();
        }
        if (encoding == null)
        {
            throw new ArgumentNullException();
        }
        // The stream must pass this check, or construction fails with ArgumentException.
        if (!stream.__n810883b15b4ffed5931357bc())
        {
            throw new ArgumentException();
        }

        baseStream = stream;
        decoder = encoding.GetDecoder();
        maxCharsSize = encoding.GetMaxCharCount(128);
        int minBufferSize = encoding.GetMaxByteCount(1);    // max bytes per one char
        // Raised to 16 so that dataBuffer always fits a decimal, the largest fixed-size read.
        if (minBufferSize < 16) { minBufferSize = 16; }
        dataBuffer = new byte[minBufferSize];
        charBuffer = null;
        charBytes = null;
        is2BytesPerChar = encoding is System.Text.UnicodeEncoding;
        isBufferedSource = baseStream is IBufferedSource;
    }

    #endregion
    #region Public Members

    public AbstractStream BaseStream()
    {
        return baseStream;
    }

    public void Close()
    {
        Dispose(true);
    }

    /// <summary>
    /// Close and IDisposable.Dispose both end here. baseStream is cleared before the stream's
    /// method is called, so a second call finds null and leaves the stream alone. The buffers are
    /// dropped as well.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            AbstractStream stream = baseStream;
            baseStream = null;
            if (stream != null) { stream.__n810883b15b4ffed5931357bc(); }
        }
        baseStream = null;
        dataBuffer = null;
        decoder = null;
        charBytes = null;
        singleChar = null;
        charBuffer = null;
    }

    void IDisposable.Dispose()
    {
        Dispose(true);
    }

    /// <summary>
    /// Returns the next character without consuming it, or -1 when the stream 
    /// does not allow to restore the position.
    /// </summary>
    public int PeekChar()
    {
        EnsureOpen();
        if (!baseStream.IsOpen())
        {
            return -1;
        }
        // Remembers the position so the read below can be undone by seeking back to it.
        long pos = baseStream.__nd93ae09fabf449c8570c2069();
        int result = ReadCharCode();
        baseStream.__n810883b15b4ffed5931357bc(pos);
        return result;
    }

    /// <summary>
    /// Reads the next character from the stream, or -1 at the end of the stream.
    /// </summary>
    public int ReadCharCode()
    {
        EnsureOpen();
        return InternalReadOneChar();
    }

    public bool ReadBoolean()
    {
        // Any nonzero byte reads as true.
        FillBuffer(1);
        return dataBuffer[0] != 0;
    }

    public byte ReadByte()
    {
        EnsureOpen();
        // Reads a single byte directly. A result of -1 means the end of the stream and throws.
        int b = baseStream.__n810883b15b4ffed5931357bc();
        if (b == -1)
        {
            throw new Exception();
        }
        return (byte)b;
    }

    public sbyte ReadSByte()
    {
        FillBuffer(1);
        return (sbyte)dataBuffer[0];
    }

    public char ReadChar()
    {
        // Here the -1 from ReadCharCode (end of stream) becomes an exception instead of a return
        // value.
        int value = ReadCharCode();
        if (value == -1)
        {
            throw new Exception();
        }
        return (char)value;
    }

    #region Convert - Decimal

    /// <summary>
    /// The sign is the top bit of flags and the scale is bits 16 to 23. For example, lo 12345, mid
    /// 0, hi 0 and flags 0x80020000 give -123.45.
    /// </summary>
    private static decimal ToDecimal(int lo, int mid, int hi, int flags)
    {
        bool isNegative = (flags & int.MinValue) != 0;
        byte scale = (byte)(flags >> 16);
        return new decimal(lo, mid, hi, isNegative, scale);
    }

    /// <summary>
    /// Reads lo, mid, hi and flags as little-endian Int32 values from bytes 0-3, 4-7, 8-11 and
    /// 12-15, so the array needs at least 16 bytes.
    /// </summary>
    internal static decimal ToDecimal(byte[] bytes)
    {
        int lo = (int)bytes[0] | ((int)bytes[1] << 8) | ((int)bytes[2] << 16) | ((int)bytes[3] << 24);
        int mid = (int)bytes[4] | ((int)bytes[5] << 8) | ((int)bytes[6] << 16) | ((int)bytes[7] << 24);
        int hi = (int)bytes[8] | ((int)bytes[9] << 8) | ((int)bytes[10] << 16) | ((int)bytes[11] << 24);
        int flags = (int)bytes[12] | ((int)bytes[13] << 8) | ((int)bytes[14] << 16) | ((int)bytes[15] << 24);
        return ToDecimal(lo, mid, hi, flags);
    }

    #endregion

    /// <summary>
    /// Reads a length-prefixed string, a zero length gives an empty string.
    /// </summary>
    public string ReadString()
    {
        int len;
        int startPos = 0;
        EnsureOpen();

        // The prefix counts bytes, not chars. A negative value, which a five-byte prefix can
        // produce, is rejected.
        len = Read7BitEncodedInt();
        if (len < 0)
        {
            throw new IOException();
        }
        if (len == 0)
        {
            return string.Empty;
        }
        else
        {
            if (charBytes == null) { charBytes = new byte[128]; }
            if (charBuffer == null) { charBuffer = new char[maxCharsSize]; }
            StringBuilder sb = null;
            do
            {
                // Each round reads at most 128 bytes, so a 300-byte string takes rounds of 128,
                // 128 and 44.
                int readLength = ((len - startPos) > 128) ? 128 : (len - startPos);
                // Short reads are allowed and the loop simply continues. A read of zero bytes
                // means the stream ended before the declared length, and it throws.
                int rlen = baseStream.__n810883b15b4ffed5931357bc(charBytes, 0, readLength);
                if (rlen == 0)
                {
                    throw new Exception();
                }

                // The decoder carries a multi-byte character that is split across two chunks into
                // the next GetChars call, so chunk edges do not corrupt the text.
                int charsRead = decoder.GetChars(charBytes, 0, rlen, charBuffer, 0);
                // This fast path handles a string that arrived whole in one read, with no
                // StringBuilder needed.
                if (startPos == 0 && rlen == len)
                {
                    return new string(charBuffer, 0, charsRead);
                }
                if (sb == null)
                {
                    // The byte length is used as the capacity hint for the builder.
                    sb = new StringBuilder(len);
                }
                sb.Append(charBuffer, 0, charsRead);
                startPos += rlen;
            } while (startPos < len);
            return sb.ToString();
        }
    }

    public int ReadChars(char[] buffer, int index, int count)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException(StringLookup.GetString(282943202), StringLookup.GetString(282942999));
        }
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (buffer.Length - index < count)
        {
            throw new ArgumentException();
        }

        // Returns fewer than count chars when the stream ends early.
        EnsureOpen();
        return InternalReadChars(buffer, index, count);
    }

    /// <summary>
    /// Reads until count chars are stored or the stream ends, and returns the number actually
    /// stored.
    /// </summary>
    private int InternalReadChars(char[] buffer, int index, int count)
    {
        int read = 0;
        int totalRead = 0;
        int charsRemaining = count;

        if (charBytes == null) { charBytes = new byte[128]; }

        while (charsRemaining > 0)
        {
            // Turns the chars still needed into a byte request, doubled for UTF-16 and capped at
            // 128. For example, 200 chars in UTF-16 ask for 400 bytes, cut to 128, which gives 64
            // chars per round. For UTF-8 one byte per char is requested, so multi-byte characters
            // take extra rounds.
            totalRead = charsRemaining;
            if (is2BytesPerChar)
            {
                totalRead <<= 1;
            }
            if (totalRead > 128)
            {
                totalRead = 128;
            }

            // An IBufferedSource is decoded in place from the array that boz returns, starting at
            // the position dbj gave, for the byte count dbh returns. Nothing is copied into
            // charBytes.
            if (isBufferedSource)
            {
                IBufferedSource mss = (IBufferedSource)baseStream;
                int pos = mss.dbj();
                totalRead = mss.dbh(totalRead);

                if (totalRead == 0)
                {
                    // The stream is exhausted, so this reports how many chars were stored so far.
                    return count - charsRemaining;
                }

                read = decoder.GetChars(mss.boz(), pos, totalRead, buffer, index);
            }
            else
            {
                totalRead = baseStream.__n810883b15b4ffed5931357bc(charBytes, 0, totalRead);

                if (totalRead == 0)
                {
                    return count - charsRemaining;
                }

                read = decoder.GetChars(charBytes, 0, totalRead, buffer, index);
            }

            // read can be smaller than the bytes consumed, because of multi-byte chars or bytes
            // the decoder still holds as an incomplete sequence.
            charsRemaining -= read;
            index += read;
        }
        return count;
    }

    /// <summary>
    /// Reads one character from the stream, or -1 at the end of the stream.
    /// </summary>
    private int InternalReadOneChar()
    {
        int count = 0;
        int charsRead = 0;
        long pos = 0L;
        // The start position is recorded only when IsOpen is true, and it is the target of the
        // rewind in the catch below.
        if (baseStream.IsOpen())
        {
            pos = baseStream.__nd93ae09fabf449c8570c2069();
        }
        if (charBytes == null) { charBytes = new byte[128]; }
        if (singleChar == null) { singleChar = new char[1]; }

        // Loops while the decoder returns no char, i.e. while it is still collecting a multi-byte
        // sequence. Each pass feeds it one byte, or two for UTF-16.
        while (charsRead == 0)
        {
            count = is2BytesPerChar ? 2 : 1;
            int b = baseStream.__n810883b15b4ffed5931357bc();
            charBytes[0] = (byte)b;
            if (b == -1)
            {
                count = 0;
            }
            if (count == 2)
            {
                b = baseStream.__n810883b15b4ffed5931357bc();
                charBytes[1] = (byte)b;
                if (b == -1)
                {
                    // For UTF-16, a lone trailing byte at the end of the stream is still passed to
                    // the decoder as a one-byte input.
                    count = 1;
                }
            }
            if (count == 0)
            {
                return -1;
            }
            try
            {
                charsRead = decoder.GetChars(charBytes, 0, count, singleChar, 0);
            }
            // deal with partial byte sequences
            catch (Exception) {
                // Seeks by (pos - current position) relative to the current position, which
                // returns the stream to where this call started, and then rethrows.
                if (baseStream.IsOpen())
                {
                    baseStream.__n810883b15b4ffed5931357bc(pos - baseStream.__nd93ae09fabf449c8570c2069(), SeekOrigin.Current);
                }
                throw;
            }
        }
        if (charsRead == 0)
        {
            return -1;
        }
        return singleChar[0];
    }

    public char[] ReadChars(int count)
    {
        EnsureOpen();
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        char[] chars = new char[count];
        int n = InternalReadChars(chars, 0, count);
        // A short read returns a trimmed array. BlockCopy counts bytes, so n chars are 2 * n
        // bytes.
        if (n != count)
        {
            char[] copy = new char[n];
            Buffer.BlockCopy(chars, 0, copy, 0, 2 * n);
            chars = copy;
        }
        return chars;
    }

    public int ReadBytesInto(byte[] buffer, int index, int count)
    {
        // Argument validation
        if (buffer == null)
        {
            throw new ArgumentNullException();
        }
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (buffer.Length - index < count)
        {
            throw new ArgumentException();
        }

        EnsureOpen();
        // Makes a single read call, which may store fewer than count bytes, and returns the count
        // actually read.
        return baseStream.__n810883b15b4ffed5931357bc(buffer, index, count);
    }

    #region Read - Variable Length Types

    // Throws when the reader has been closed.
    private void EnsureOpen()
    {
        if (baseStream == null)
        {
            throw new Exception();
        }
    }

    public byte[] ReadBytes(int count)
    {
        // Argument validation
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        EnsureOpen();
        byte[] buffer = new byte[count];
        int index = 0;

        // Keeps reading until count bytes have arrived or a read returns 0.
        do
        {
            int n = baseStream.__n810883b15b4ffed5931357bc(buffer, index, count);
            if (n == 0)
            {
                break;
            }
            index += n;
            count -= n;
        } while (count > 0);

        // On an early end the result is trimmed. Asking for 10 bytes with 6 left returns a 6-byte
        // array, and with nothing left returns an empty array.
        if (index != buffer.Length)
        {
            byte[] copy = new byte[index];
            Buffer.BlockCopy(buffer, 0, copy, 0, index);
            buffer = copy;
        }

        return buffer;
    }

    #endregion

    #region Read - Fix Length Types

    // Fills the internal buffer with the specified number of bytes read from this stream.
    // Typlically you specify very small numbers - less than 10 bytes

    private void FillBuffer(int numBytes)
    {
        EnsureOpen();
        int offset = 0;
        int n = 0;
        // The single-byte path uses the one-byte read, where -1 marks the end of the stream.
        if (numBytes == 1)
        {
            n = baseStream.__n810883b15b4ffed5931357bc();
            if (n == -1)
            {
                throw new Exception();
            }
            dataBuffer[0] = (byte)n;
            return;
        }

        do
        {
            n = baseStream.__n810883b15b4ffed5931357bc(dataBuffer, offset, numBytes - offset);
            // A zero-byte read before numBytes are gathered throws, so callers never see a partly
            // filled value.
            if (n == 0) { throw new Exception(); }
            offset += n;
        } while (offset < numBytes);
    }

    #endregion

    // Decodes an int from a UTF8 encoded integer. In the UTF8 encoding integers
    // are represented by one to five bytes. The high bit of each byte represents
    // whether there are any more bytes that are part of the integer. The bytes
    // are ordered with the least-significant bits coming first.

    internal int Read7BitEncodedInt()
    {
        int n = 0;
        int shift = 0;

        byte b;
        do
        {
            // A fifth byte that still has its high bit set would need a sixth, so the next pass
            // rejects the input.
            if (shift == 35/*5 * 7*/)
            {
                throw new FormatException();
            }

            // ReadByte throws at the end of the stream, so a truncated prefix fails.
            b = ReadByte();
            // For example, bytes 0xAC 0x02 give 0x2C | (0x02 << 7) = 44 + 256 = 300.
            n |= (b & 127/*0x7f*/) << shift;
            shift += 7;
        } while ((b & 128/*0x80*/) != 0);

        return n;
    }

    public int ReadInt32()
    {
        if (isBufferedSource)
        {
            // With an IBufferedSource the value comes from bpb, and dataBuffer is not used.
            return ((IBufferedSource)baseStream).bpb();
        }
        FillBuffer(4);
        // Byte 3 gives bits 24-31, byte 0 bits 16-23, byte 1 bits 8-15 and byte 2 bits 0-7. For
        // example, bytes 00 01 00 02 give 0x02000100.
        return ((int)dataBuffer[3] << 24) | ((int)dataBuffer[1] << 8) | ((int)dataBuffer[0] << 16) | dataBuffer[2];
    }

    public uint ReadUInt32()
    {
        FillBuffer(4);
        // The order differs from ReadInt32: byte 1 is the top byte, then bytes 3 and 0, with byte
        // 2 lowest.
        return (uint)(((uint)dataBuffer[2]) | ((uint)dataBuffer[0] << 8) | ((uint)dataBuffer[1] << 24) |
                        ((uint)dataBuffer[3] << 16));
    }

    public long ReadInt64()
    {
        FillBuffer(8);
        byte[] buffer = dataBuffer;
        unchecked
        {
            // The low word takes bytes 4, 3, 2 and 1 from high to low, and the high word takes
            // bytes 6, 5, 0 and 7.
            uint lo = (uint)(buffer[4] << 24 | buffer[2] << 8 | buffer[1] | buffer[3] << 16);
            uint hi = (uint)(buffer[6] << 24 | buffer[0] << 8 | buffer[5] << 16 | buffer[7]);
            return (long)(((ulong)hi << 32) | lo);
        }
    }

    public ulong ReadUInt64()
    {
        FillBuffer(8);
        byte[] buffer = dataBuffer;
        unchecked
        {
            // The low word takes bytes 1, 2, 6 and 3 from high to low, and the high word takes
            // bytes 7, 4, 0 and 5.
            uint lo = (uint)(buffer[3] | buffer[6] << 8 | buffer[1] << 24 | buffer[2] << 16);
            ulong hi = (uint)(buffer[4] << 16 | buffer[0] << 8 | buffer[5] | buffer[7] << 24);
            return ((ulong)hi << 32) | lo;
        }
    }

    public short ReadInt16()
    {
        FillBuffer(2);
        byte[] buffer = dataBuffer;
        unchecked
        {
            // Byte 0 is the high byte, so 0x12 0x34 gives 0x1234. Values of 0x8000 and above
            // become negative in the short cast.
            return (short)(buffer[1] | buffer[0] << 8);
        }
    }

    public ushort ReadUInt16()
    {
        FillBuffer(2);
        byte[] buffer = dataBuffer;
        unchecked
        {
            // Uses the same order as ReadInt16, without a sign.
            return (ushort)(buffer[1] | buffer[0] << 8);
        }
    }

    private byte[] GetScratchBuffer()
    {
        // Created once and reused. Each caller overwrites only the bytes it needs, and the rest
        // keep older values.
        byte[] buffer = scratchBuffer;
        if (buffer == null)
        {
            scratchBuffer = buffer = new byte[16];
        }
        return buffer;
    }

    public float ReadSingle2()
    {
        FillBuffer(4);
        byte[] xx = dataBuffer;
        byte[] yy = GetScratchBuffer();
        // Scratch bytes 0 to 3 take dataBuffer bytes 2, 0, 3 and 1, and BinaryReader then reads
        // them little-endian.
        yy[3] = xx[1];
        yy[2] = xx[3];
        yy[0] = xx[2];
        yy[1] = xx[0];
        BinaryReader mm = GetReaderFor(yy);
        return mm.ReadSingle();
    }

    public double ReadDouble2()
    {
        FillBuffer(8);
        byte[] xx = dataBuffer;
        byte[] yy = GetScratchBuffer();
        // Scratch bytes 0 to 7 take dataBuffer bytes 4, 7, 2, 5, 6, 1, 3 and 0 before BinaryReader
        // reads them little-endian.
        yy[2] = xx[2];
        yy[0] = xx[4];
        yy[4] = xx[6];
        yy[7] = xx[0];
        yy[3] = xx[5];
        yy[5] = xx[1];
        yy[1] = xx[7];
        yy[6] = xx[3];
        BinaryReader mm = GetReaderFor(yy);
        return mm.ReadDouble();
    }

    public decimal ReadDecimal()
    {
        FillBuffer(16);
        byte[] xx = dataBuffer;
        byte[] yy = GetScratchBuffer();
        // Permutes all 16 bytes so that ToDecimal can read lo, mid, hi and flags as little-endian
        // words. BinaryReader is not used here.
        yy[8] = xx[2];
        yy[6] = xx[6];
        yy[0] = xx[5];
        yy[4] = xx[13];
        yy[13] = xx[9];
        yy[1] = xx[3];
        yy[10] = xx[10];
        yy[9] = xx[14];
        yy[14] = xx[4];
        yy[11] = xx[15];
        yy[7] = xx[7];
        yy[5] = xx[8];
        yy[2] = xx[0];
        yy[3] = xx[11];
        yy[15] = xx[1];
        yy[12] = xx[12];
        return ToDecimal(yy);
    }

    private BinaryReader GetReaderFor(byte[] buffer)
    {
        // Writes the whole buffer at position 0 and rewinds, so the reader sees the new bytes
        // first. The stream and reader are created once and shared by later calls.
        MemoryStream mem = memoryStream;
        BinaryReader del = memoryReader;
        if (mem == null)
        {
            memoryStream = mem = new MemoryStream(8);
            memoryReader = del = new BinaryReader(mem);
        }
        else
        {
            // del.BaseStream is memoryStream, so this rewinds the same stream before it is
            // overwritten.
            del.BaseStream.Position = 0L;
        }
        mem.Write(buffer, 0, buffer.Length);
        mem.Position = 0L;
        return del;
    }
    #endregion
}
