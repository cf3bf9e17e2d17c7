/*
 * Holds a whole package image in one byte array. The array starts with an 11-byte file header,
 * whose length field counts the header plus all records and whose flags byte counts the records.
 * The records follow, and a Footer of Footer.Size bytes closes the array. Each record is a
 * 274-byte ImageHeader followed by chunks, and each chunk is an 8-byte little-endian id and length
 * prefix followed by its data. Readers walk the records from offset 11, and AppendRecord rebuilds
 * the array with the new record placed before the footer. The loaders accept only buffers whose
 * Checksum2 over all bytes is zero, and WriteWithChecksum refreshes the last four bytes before
 * writing.
 */
using System;
using System.IO;

internal sealed class PackageFile
{
    byte[] data;

    private PackageFile(byte[] bytes)
    {
        data = bytes;
    }

    /// <summary>
    /// Builds an empty package: a header with length 11 and no records, followed by a footer that
    /// carries id, version and checksum.
    /// </summary>
    internal PackageFile(ushort id, ushort version, ushort checksum)
    {
        using (MemoryStream ms = new MemoryStream(11 + Footer.Size))
        {
            new FileHeader(11, 0).WriteTo(ms);
            new Footer(id, version, checksum).WriteTo(ms);
            data = ms.ToArray();
        }
    }

    internal ushort GetFirstWord()
    {
        return new Footer(data).GetFirstWord();
    }

    internal ushort GetSecondWord()
    {
        return new Footer(data).GetSecondWord();
    }

    internal ushort GetThirdWord()
    {
        return new Footer(data).GetThirdWord();
    }

    /// <summary>
    /// The walk stops once fewer than 274 bytes remain before the footer, so a trailing fragment
    /// shorter than one ImageHeader is not counted.
    /// </summary>
    internal int CountBlocks()
    {
        int offset = 11;
        int end = data.Length - Footer.Size;
        int count = 0;
        while (end - offset >= 274)
        {
            ++count;
            ImageHeader header = new ImageHeader(data, offset, end);
            offset += 274;
            // After the 274-byte header, header.GetOffset() more bytes are skipped to reach the
            // next record.
            offset += header.GetOffset();
        }
        return count;
    }

    internal MemoryRecord this[int index]
    {
        get
        {
            // Negative indexes and indexes past the last record both end in
            // IndexOutOfRangeException.
            if (index >= 0)
            {
                int offset = 11;
                int end = (data.Length - Footer.Size);
                while (end - offset >= 274)
                {
                    ImageHeader header = new ImageHeader(data, offset, end);
                    offset += 274;
                    if (index == 0)
                        return ReadRecord(header, offset);
                    --index;
                    offset += header.GetOffset();
                }
            }
            throw new IndexOutOfRangeException(ResourceStringDecoder.GetString(-523748573));
        }
    }

    internal void AppendRecord(MemoryRecord record)
    {
        byte recordCount;
        int length, recordLength;
        FileHeader oldHeader = new FileHeader(data); // header reader
        Footer footer = new Footer(data); // footer reader
        length = oldHeader.GetLength();
        recordCount = oldHeader.GetFlags();
        int dataLength = GetDataLength(record);
        ImageHeader header = new ImageHeader(record.GetKind(), record.GetName(), dataLength, record.GetBlockCount());
        // Example: chunks of 100 and 20 bytes give a data length of 8 + 100 + 8 + 20 = 136, so the
        // record adds 410 bytes.
        recordLength = dataLength + 274;
        if (int.MaxValue - length < recordLength)
            throw new ArgumentException(ResourceStringDecoder.GetString(-523748531));
        // The record count is stored in the header's flags byte, so 255 records is the limit.
        if (recordCount == 255)
            throw new ArgumentException(ResourceStringDecoder.GetString(-523748470));
        length += recordLength;
        recordCount += 1;
        using (MemoryStream ms = new MemoryStream(length + Footer.Size))
        {
            new FileHeader(length, recordCount).WriteTo(ms);
            // Copies the existing records unchanged: everything between the old header and the old
            // end of the record area.
            ms.Write(data, 11, oldHeader.GetLength() - 11);
            header.WriteTo(ms);
            WriteChunks(record, ms);
            footer.WriteTo(ms);
            data = ms.ToArray();
        }
    }

    internal bool IsMatch(ushort id, ushort version, ushort checksum)
    {
        Footer footer = new Footer(data);
        // A footer word of 0xFFFF acts as a wildcard, and once a word matches this way the later
        // words are not checked. Example: a footer of (5, 0xFFFF, 3) matches id 5 with any version
        // and any checksum.
        if (footer.GetFirstWord() == 0xFFFF)
            return true;
        if (footer.GetFirstWord() != id)
            return false;
        if (footer.GetSecondWord() == 0xFFFF)
            return true;
        if (footer.GetSecondWord() != version)
            return false;
        // The third word also accepts any checksum less than or equal to it, not only an equal
        // one.
        return footer.GetThirdWord() == 0xFFFF || footer.GetThirdWord() >= checksum;
    }

    int GetDataLength(MemoryRecord record)
    {
        // Sums in uint and then casts to int. Each chunk counts 8 prefix bytes plus its data.
        uint u = 0;
        for (int i = 0; i < record.GetBlockCount(); ++i)
        {
            Chunk chunk = record[i];
            u += 8;
            u += chunk.GetLength();
        }
        return (int)u;
    }

    static void WriteChunks(MemoryRecord record, Stream s)
    {
        byte[] buffer = new byte[8];
        for (int i = 0; i < record.GetBlockCount(); ++i)
        {
            Chunk chunk = record[i];
            uint id = chunk.GetId();
            uint len = chunk.GetLength();
            // Id and length are written little-endian, in the same order ReadRecord decodes them.
            buffer[0] = (byte)id;
            buffer[1] = (byte)(id >> 8);
            buffer[2] = (byte)(id >> 16);
            buffer[3] = (byte)(id >> 24);
            buffer[4] = (byte)len;
            buffer[5] = (byte)(len >> 8);
            buffer[6] = (byte)(len >> 16);
            buffer[7] = (byte)(len >> 24);
            s.Write(buffer, 0, buffer.Length);
            chunk.WriteTo(s);
        }
    }

    MemoryRecord ReadRecord(ImageHeader header, int chunkOffset)
    {
        int i;
        // header.GetLength() is used here as the chunk count, not as a byte length.
        Chunk[] chunks = new Chunk[header.GetLength()];
        for (i = 0; i < header.GetLength(); ++i)
        {
            byte[] chunkData;
            uint id = (uint)data[chunkOffset] | (uint)data[chunkOffset + 1] << 8 | (uint)data[chunkOffset + 2] << 16 | (uint)data[chunkOffset + 3] << 24;
            int size = data[chunkOffset + 4] | (data[chunkOffset + 5] << 8) | (data[chunkOffset + 6] << 16) | (data[chunkOffset + 7] << 24);
            chunkOffset += 8;     // id and len
            chunkData = new byte[size];
            Buffer.BlockCopy(data, chunkOffset, chunkData, 0, size);
            chunkOffset += size;  // data
            chunks[i] = new Chunk(id, chunkData);
        }
        MemoryRecord record = new MemoryRecord(header.GetVersion(), chunks);
        record.SetName(header.GetLabel());
        return record;
    }

    internal static PackageFile LoadSeekingFooter(Stream s)
    {
        // Reads the first 11 bytes and the footer first, so a bad header or footer is reported
        // before the rest is loaded. The buffer size comes from the stream length, not from the
        // header's length field.
        if (!s.CanSeek)
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748426));
        if (s.Length > int.MaxValue)
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748394));
        s.Seek(0, SeekOrigin.Begin);
        byte[] headerZeroBytes = new byte[11];
        if (!ReadFully(s, headerZeroBytes, 0, 11))
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748367));
        // Called only to validate the header; the returned length is not used here.
        ReadHeaderLength(headerZeroBytes);
        byte[] footerBytes = new byte[Footer.Size];
        try
        {
            s.Seek(-Footer.Size, SeekOrigin.End);
        }
        catch (SystemException sx)
        {
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748336), sx);
        }
        if (!ReadFully(s, footerBytes, 0, Footer.Size))
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748336));
        ValidateFooter(footerBytes);
        // headerLen holds the whole stream length. The header and footer bytes already read are
        // copied into their places in the new buffer.
        int headerLen = (int)s.Length;
        byte[] bytes = new byte[headerLen];
        Buffer.BlockCopy(headerZeroBytes, 0, bytes, 0, 11);
        Buffer.BlockCopy(footerBytes, 0, bytes, headerLen - Footer.Size, Footer.Size);
        try
        {
            s.Seek(11, SeekOrigin.Begin);
        }
        catch (SystemException sx)
        {
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748297), sx);
        }
        if (!ReadFully(s, bytes, 11, headerLen - 11 - 11))
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748297));
        // Any corruption that leaves Checksum2 over the full buffer non-zero rejects the load.
        if (Checksum2.Compute(bytes, 0, bytes.Length) != 0U)
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748272));
        return new PackageFile(bytes);
    }

    /// <summary>
    /// For streams that cannot seek: total size is the header's length plus the footer size.
    /// The stream length is checked only when the stream can seek.
    /// </summary>
    internal static PackageFile LoadSequential(Stream s)
    {
        if (s.CanSeek && s.Length > int.MaxValue)
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748394));
        byte[] headerZeroBytes = new byte[11];
        if (!ReadFully(s, headerZeroBytes, 0, 11))
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748367));
        // Bytes beyond the header length plus Footer.Size are left unread in the stream.
        int len = ReadHeaderLength(headerZeroBytes) + Footer.Size;
        byte[] bytes = new byte[len];
        Buffer.BlockCopy(headerZeroBytes, 0, bytes, 0, 11);
        if (!ReadFully(s, bytes, 11, len - 11))
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748297));
        ValidateFooter(bytes);
        if (Checksum2.Compute(bytes, 0, bytes.Length) != 0)
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748272));
        return new PackageFile(bytes);
    }

    /// <summary>
    /// Turns an ArgumentException from FileHeader parsing into a FileLoadException so that the
    /// loaders report one exception type. ValidateFooter does the same for Footer.
    /// </summary>
    static int ReadHeaderLength(byte[] bytes)
    {
        try
        {
            FileHeader header = new FileHeader(bytes);
            return header.GetLength();
        }
        catch (ArgumentException argEx)
        {                
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748250), argEx);
        }
    }

    static void ValidateFooter(byte[] bytes)
    {
        try
        {
            new Footer(bytes);
        }
        catch (ArgumentException argEx)
        {
            throw new FileLoadException(ResourceStringDecoder.GetString(-523748221), argEx);
        }
    }

    internal void WriteWithChecksum(Stream s)
    {
        int count = data.Length;
        // The checksum covers every byte except the last four and is then stored in those four
        // bytes, little-endian. data is changed in place, so later reads see the new value.
        uint checksum = Checksum2.Compute(data, 0, count - 4);
        data[count - 4] = (byte)checksum;
        data[count - 3] = (byte)(checksum >> 8);
        data[count - 2] = (byte)(checksum >> 16);
        data[count - 1] = (byte)(checksum >> 24);
        s.Write(data, 0, count);
    }

    static bool ReadFully(Stream s, byte[] bytes, int offset, int count)
    {
        // Stream.Read may return fewer bytes than asked, so this loops until count is filled. A
        // zero read means the stream ended early, and the method returns false.
        while (count > 0)
        {
            int c = s.Read(bytes, offset, count);
            if (c == 0)
                return false;
            offset += c;
            count -= c;
        }
        return true;
    }
}
