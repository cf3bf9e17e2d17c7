/*
 * Reads and writes length-prefixed frames on a stream. Each frame has an 8-byte header (a two-byte
 * marker, a big-endian 32-bit protocol number and a big-endian 16-bit payload length) followed by
 * the payload.
 */
#pragma warning disable C1801
#pragma warning disable S1244
#pragma warning disable S1871
#pragma warning disable S2444
#pragma warning disable T1901

internal static class FrameIO
{
    public static byte[] ReadFrame(System.IO.Stream strm, int proto)
    {
        byte[] buf = new byte[8];
        if (!ReadExactly(strm, buf, 0, buf.Length))
            throw new global::Ace.InternalErrorException(12986624);
        // Rejects the frame unless the marker matches the one WriteFrame writes and the protocol
        // number equals proto.
        if ((((int)buf[0] << 8) | (int)buf[1]) != 44258 ||
            ((((((int)buf[2] << 24) | ((int)buf[3] << 16)) |
            ((int)buf[4] << 8)) | (int)buf[5]) != proto))
            throw new global::Ace.InternalErrorException(12986625);
        int length = ((int)buf[6] << 8) | (int)buf[7];
        byte[] buffer = new byte[length];
        if (length > 0 && !ReadExactly(strm, buffer, 0, length))
            throw new global::Ace.InternalErrorException(12986626);
        return buffer;
    }

    public static void WriteFrame(System.IO.Stream strm, int proto, byte[] meta)
    {
        int length = meta.Length;
        // The header's length field has 16 bits, so payloads above 65535 bytes cannot be framed.
        if (length > ushort.MaxValue)
            throw new global::Ace.InternalErrorException(12986627);
        byte[] numArray = new byte[8] {
            (byte)172,
            (byte)226,
            (byte)(proto >> 24),
            (byte)(proto >> 16),
            (byte)(proto >> 8),
            (byte) proto,
            (byte)(length >> 8),
            (byte) length
        };
        strm.Write(numArray, 0, numArray.Length);
        strm.Write(meta, 0, meta.Length);
    }

    public static bool ReadExactly(System.IO.Stream strm, byte[] buf, int idx, int len)
    {
        // Stream.Read may return fewer bytes than asked for, so this loops. A zero return means
        // the stream ended early and yields false.
        while (len > 0) {
            int read = strm.Read(buf, idx, len);
            if (read == 0)
                return false;
            idx += read;
            len -= read;
        }
        return true;
    }
}
