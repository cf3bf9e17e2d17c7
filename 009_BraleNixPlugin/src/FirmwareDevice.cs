// The firmware image the firmware upgrade reads (FormatSerializer, BlobStorage, PanelFirmwareUpgrader),
// which no part of the tree holds: written from their calls, with only the members they call. The file
// format is not in the tree either: an image is read and written here as Intel HEX records (a record is
// at least 11 characters, the size FormatSerializer.DetectFormat checks first; 32-bit addresses through
// extended linear address records), kept as address/bytes segments. A real image may differ.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// The hardware class of a firmware file and of a panel. 3 (a protocol package) and 4 (a door
/// controller file) are the values DevicePlugin sends with its upgrade command; the rest in order.
/// </summary>
internal enum HardwareClass
{
    None = 0,
    Normal = 1,
    // Standard firmware is the normal class.
    Standard = Normal,
    Extended = 2,
    Protocol = 3,
    // From protocol P4002 on a panel takes protocol packages.
    Synchronize = Protocol,
    Cdc = 4,
    Advanced = 5,
    Ats250B = 6,
    Ats500Sensor = 7,
    LiteUp = 8
}

/// <summary>
/// Reads a block of the image: false where the image holds no byte at the address range.
/// </summary>
internal interface IFrameTransport
{
    bool WriteBlock(int channel, uint address, byte[] buffer, uint offset, uint count);
}

/// <summary>
/// The product names of the RFU variants FormatSerializer.ResolveVariant tells apart (the model data
/// names the variant of a firmware version).
/// </summary>
internal static class LunaProtocolManagerConfig
{
    internal const string Luna = "LUNA";
    internal const string LunaV2 = "LUNA_V2";
}

/// <summary>
/// The payload checksum of a protected blob: the sum of its bytes.
/// </summary>
internal static class Checksums
{
    internal static int Compute(byte[] data, int offset, int count)
    {
        int sum = 0;
        for (int index = offset; index < offset + count; index++)
        {
            sum += data[index];
        }
        return sum;
    }
}

/// <summary>
/// The first record of a firmware image: throws ArgumentException unless the buffer starts with a
/// valid Intel HEX record.
/// </summary>
internal sealed class ModernHeader
{
    internal const int Size = 11;

    internal ModernHeader(byte[] data)
    {
        if (data == null || data.Length < Size || data[0] != ':')
        {
            throw new ArgumentException("Not a firmware image.");
        }
        int length = ReadHex(data, 1);
        int end = 1 + (5 + length) * 2;
        if (end > data.Length)
        {
            // The first record is longer than the buffer: only its hex digits are checked.
            end = data.Length - (data.Length - 1) % 2;
        }
        for (int index = 1; index < end; index += 2)
        {
            ReadHex(data, index);
        }
    }

    private static int ReadHex(byte[] data, int index)
    {
        int value;
        if (!int.TryParse(Encoding.ASCII.GetString(data, index, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
        {
            throw new ArgumentException("Not a firmware image.");
        }
        return value;
    }
}

/// <summary>
/// A firmware image: data segments by address.
/// </summary>
internal sealed class Device
{
    private readonly SortedDictionary<uint, byte[]> segments = new SortedDictionary<uint, byte[]>();

    internal IEnumerable<KeyValuePair<uint, byte[]>> Segments
    {
        get { return segments; }
    }

    internal void Add(uint address, byte[] data)
    {
        segments[address] = data;
    }

    /// <summary>
    /// Loads the image of a file.
    /// </summary>
    internal static Device Load(string path, bool strict)
    {
        using (FileStream stream = File.OpenRead(path))
        {
            return Load(stream, strict);
        }
    }

    /// <summary>
    /// Loads the image of a stream: every record's checksum is checked; the image ends at the
    /// end-of-file record.
    /// </summary>
    internal static Device Load(Stream source, bool strict)
    {
        var device = new Device();
        uint upper = 0;
        var reader = new StreamReader(source, Encoding.ASCII);
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            if (line[0] != ':' || line.Length < ModernHeader.Size || (line.Length - 1) % 2 != 0)
            {
                throw new InvalidDataException("Bad firmware record.");
            }
            byte[] record = new byte[(line.Length - 1) / 2];
            for (int index = 0; index < record.Length; index++)
            {
                record[index] = byte.Parse(line.Substring(1 + index * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            }
            int length = record[0];
            byte sum = 0;
            foreach (byte value in record) sum += value;
            if (record.Length != length + 5 || sum != 0)
            {
                throw new InvalidDataException("Bad firmware record checksum.");
            }
            uint address = (uint)(record[1] << 8 | record[2]);
            switch (record[3])
            {
                case 0:
                    byte[] data = new byte[length];
                    Buffer.BlockCopy(record, 4, data, 0, length);
                    device.Add(upper | address, data);
                    break;
                case 1:
                    return device;
                case 4:
                    upper = (uint)(record[4] << 24 | record[5] << 16);
                    break;
            }
        }
        return device;
    }

    /// <summary>
    /// True when the image holds data at an address inside [first, last]; the code names the check
    /// (for the log).
    /// </summary>
    internal bool HasDataInRange(int code, int first, int last)
    {
        foreach (KeyValuePair<uint, byte[]> segment in segments)
        {
            if (segment.Key <= (uint)last && segment.Key + (uint)segment.Value.Length > (uint)first)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Writes the image as Intel HEX records (16 data bytes each).
    /// </summary>
    internal void SerialCopyTo(Stream target)
    {
        var writer = new StreamWriter(target, Encoding.ASCII);
        uint upper = 0;
        foreach (KeyValuePair<uint, byte[]> segment in segments)
        {
            for (int offset = 0; offset < segment.Value.Length; offset += 16)
            {
                uint address = segment.Key + (uint)offset;
                if ((address & 0xFFFF0000) != upper)
                {
                    upper = address & 0xFFFF0000;
                    WriteRecord(writer, 0, 4, new[] { (byte)(upper >> 24), (byte)(upper >> 16) });
                }
                int count = Math.Min(16, segment.Value.Length - offset);
                byte[] data = new byte[count];
                Buffer.BlockCopy(segment.Value, offset, data, 0, count);
                WriteRecord(writer, (ushort)address, 0, data);
            }
        }
        WriteRecord(writer, 0, 1, new byte[0]);
        writer.Flush();
    }

    private static void WriteRecord(TextWriter writer, ushort address, byte type, byte[] data)
    {
        byte[] record = new byte[data.Length + 5];
        record[0] = (byte)data.Length;
        record[1] = (byte)(address >> 8);
        record[2] = (byte)address;
        record[3] = type;
        Buffer.BlockCopy(data, 0, record, 4, data.Length);
        byte sum = 0;
        for (int index = 0; index < record.Length - 1; index++) sum += record[index];
        record[record.Length - 1] = (byte)-sum;
        writer.Write(':');
        foreach (byte value in record) writer.Write(value.ToString("X2", CultureInfo.InvariantCulture));
        writer.Write("\r\n");
    }
}

/// <summary>
/// Reads blocks of a firmware image (FormatSerializer.ReadHardwareInfo): a block is read when the
/// image holds every byte of it.
/// </summary>
internal sealed class DeviceAdapter : IFrameTransport
{
    private readonly Device device;

    internal DeviceAdapter(Device device)
    {
        this.device = device;
    }

    public bool WriteBlock(int channel, uint address, byte[] buffer, uint offset, uint count)
    {
        uint done = 0;
        while (done < count)
        {
            bool found = false;
            foreach (KeyValuePair<uint, byte[]> segment in device.Segments)
            {
                uint at = address + done;
                if (at >= segment.Key && at < segment.Key + (uint)segment.Value.Length)
                {
                    uint length = Math.Min(count - done, segment.Key + (uint)segment.Value.Length - at);
                    Buffer.BlockCopy(segment.Value, (int)(at - segment.Key), buffer, (int)(offset + done), (int)length);
                    done += length;
                    found = true;
                    break;
                }
            }
            if (!found) return false;
        }
        return true;
    }
}
