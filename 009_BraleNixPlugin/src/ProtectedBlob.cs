/*
 * Holds a byte block made of a 32-byte header and a payload, built either by reading a stream
 * (Load) or by wrapping a payload (Seal). Load reads the header and takes the payload length and
 * the expected checksum from it. It then reads exactly that many bytes and throws
 * FileLoadException when anything is short or the checksum differs. Seal pads the payload,
 * computes its checksum and writes the header in front. Callers get either a copy of the buffer or
 * a read-only stream over it.
 */
using System;
using System.IO;
using BraleNixPlugin;

/// <summary>
/// Data block preceded by a header that carries its length and checksum.
/// </summary>
internal sealed class ProtectedBlob
{
    private const int HeaderSize = 32;

    private readonly byte[] data;

    private ProtectedBlob(byte[] data)
    {
        this.data = data;
    }

    internal string ToText()
    {
        return new EnvelopeHeader(this.data).GetProductName().TrimEnd('\0');
    }

    internal byte[] ToByteArray()
    {
        var copy = new byte[this.data.Length];
        Buffer.BlockCopy(this.data, 0, copy, 0, this.data.Length);
        return copy;
    }

    internal Stream OpenStream()
    {
        return new MemoryStream(this.data, false);
    }

    internal static ProtectedBlob Load(Stream stream)
    {
        if (stream.Length > int.MaxValue)
        {
            throw new FileLoadException();
        }

        // Read and check the header.
        var header = new byte[HeaderSize];
        if (!ReadFully(stream, header, 0, HeaderSize))
        {
            throw new FileLoadException();
        }

        int length, checksum;
        try
        {
            var envelope = new EnvelopeHeader(header);
            length = envelope.GetDataLength();
            // The value read by GetVersion is what the payload checksum must equal below.
            checksum = envelope.GetVersion();
        }
        catch (ArgumentException exception)
        {
            throw new FileLoadException(null, exception);
        }

        // Read and check the payload.
        var buffer = new byte[length + HeaderSize];
        Buffer.BlockCopy(header, 0, buffer, 0, HeaderSize);
        if (!ReadFully(stream, buffer, HeaderSize, length))
        {
            throw new FileLoadException();
        }
        if (Checksums.Compute(buffer, HeaderSize, length) != checksum)
        {
            throw new FileLoadException();
        }
        return new ProtectedBlob(buffer);
    }

    internal static ProtectedBlob Seal(string productName, byte kind, byte[] payload, int alignment)
    {
        var align = Math.Abs(alignment);
        // For a power-of-two alignment this is the count of bytes up to the next multiple: 10
        // bytes with alignment 8 give -10 & 7 = 6, so length 16.
        var padding = -payload.Length & (align - 1);
        var length = payload.Length + padding;
        var buffer = new byte[HeaderSize + length];
        Buffer.BlockCopy(payload, 0, buffer, HeaderSize, payload.Length);

        // A negative alignment fills the padding with 0xFF.
        if (alignment < 0 && padding > 0)
        {
            for (var index = 0; index < padding; index++)
            {
                buffer[HeaderSize + payload.Length + index] = 255;
            }
        }
        EnvelopeHeader.Serialize(buffer, length, Checksums.Compute(buffer, HeaderSize, length), productName, kind);
        return new ProtectedBlob(buffer);
    }

    /// <summary>
    /// Loops because Read may return fewer bytes than asked; a return of 0 means the stream ended
    /// early, so the result is false.
    /// </summary>
    private static bool ReadFully(Stream stream, byte[] buffer, int offset, int count)
    {
        while (count > 0)
        {
            var read = stream.Read(buffer, offset, count);
            if (read == 0)
            {
                return false;
            }
            offset += read;
            count -= read;
        }
        return true;
    }
}
