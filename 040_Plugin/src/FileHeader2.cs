/*
 * Parses and writes a 32-byte header: a four-byte signature, a little-endian 32-bit total length
 * at offset 4, a 16-bit page count at offset 8, a 16-byte ASCII label at offset 10 and a flags
 * byte at offset 31. The constructor checks and reads an existing header, and WriteHeader produces
 * the same layout.
 */
using System;
using System.Text;

internal sealed class FileHeader2
{
    private static readonly byte[] signature = new byte[4] { 68, 85, 70, 33 };

    private int totalLength;

    private int pageCount;

    private string label;

    private readonly byte flags;

    /// <summary>
    /// buf must hold at least 32 bytes. A shorter array fails with an index exception, not an
    /// ArgumentException.
    /// </summary>
    internal FileHeader2(byte[] buf)
    {
        for (int i = 0; i < signature.Length; i++)
        {
            if (buf[i] != signature[i])
            {
                throw new ArgumentException(ResourceStringDecoder.GetString(-523748184), ResourceStringDecoder.GetString(-523763147));
            }
        }

        // Bytes 10 00 00 00 give 16. Any value with the top bit set is above int.MaxValue and is
        // rejected, so the length is never negative.
        uint num = (uint)(buf[4] + (buf[5] << 8) + (buf[6] << 16) + (buf[7] << 24));
        if (num > int.MaxValue)
        {
            throw new ArgumentException(ResourceStringDecoder.GetString(-523748123), ResourceStringDecoder.GetString(-523763134));
        }

        this.SetTotalLength((int)num);
        this.SetPageCount(buf[8] + (buf[9] << 8));
        try
        {
            // All 16 bytes are always taken, so any padding stays in the label string.
            this.SetLabel(Encoding.ASCII.GetString(buf, 10, 16));
        }
        catch (Exception innerException)
        {
            throw new ArgumentException(ResourceStringDecoder.GetString(-523763105), innerException);
        }

        flags = buf[31];
    }

    internal int GetTotalLength()
    {
        return totalLength;
    }

    private void SetTotalLength(int value)
    {
        totalLength = value;
    }

    internal int GetPageCount()
    {
        return pageCount;
    }

    private void SetPageCount(int value)
    {
        pageCount = value;
    }

    internal string GetLabel()
    {
        return label;
    }

    private void SetLabel(string value)
    {
        label = value;
    }

    internal byte GetFlags()
    {
        return flags;
    }

    /// <summary>
    /// Only label.Length bytes are written at offset 10. A label shorter than 16 characters
    /// therefore leaves the rest of that area as it already was.
    /// </summary>
    internal static void WriteHeader(byte[] buf, int totalLength, int pageCount, string label, byte flags)
    {
        Buffer.BlockCopy(signature, 0, buf, 0, signature.Length);
        buf[4] = (byte)totalLength;
        buf[5] = (byte)(totalLength >> 8);
        buf[6] = (byte)(totalLength >> 16);
        buf[7] = (byte)(totalLength >> 24);
        buf[8] = (byte)pageCount;
        buf[9] = (byte)(pageCount >> 8);
        Encoding.ASCII.GetBytes(label, 0, label.Length, buf, 10);
        buf[31] = flags;
    }
}
