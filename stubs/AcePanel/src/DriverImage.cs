// Writes message driver files in Ace.Messages' (065) format: the families' driver files are not in
// the tree, so their messages are written with the names the code shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace AcePanel
{
    /// <summary>
    /// Kinds of property value, with the codec tag and record the driver format gives them.
    /// </summary>
    public enum DriverValue
    {
        /// <summary>Whole number 0 .. 2^bits - 1, big-endian.</summary>
        Unsigned,
        /// <summary>Hex digits, two a byte, low nibble first.</summary>
        Hex,
        /// <summary>Decimal digits, two a byte, low nibble first.</summary>
        Digits,
        /// <summary>Bytes or text behind a one-byte length.</summary>
        Bytes,
        /// <summary>A date (year-2000, month, day in 7, 4 and 5 bits), big-endian.</summary>
        PackedDate
    }

    /// <summary>
    /// A driver file: messages by name, each with a size and properties at byte offsets. A message
    /// is tag data as the Ace.Ats link sends it: its code (tag), the count of the bytes after it, then
    /// the properties from offset 2 on.
    /// </summary>
    public sealed class DriverImage
    {
        private sealed class Property
        {
            public string Name;
            public DriverValue Kind;
            public int Offset;
            public int Length;
        }

        private sealed class Message
        {
            public string Name;
            public int Code;
            public int Size;
            public byte[] Data;
            public readonly List<Property> Properties = new List<Property>();
        }

        private readonly int protocolType;
        private readonly List<Message> messages = new List<Message>();
        private List<byte> bytes;
        private int? maxDataTagSize;

        public DriverImage(int protocolType)
        {
            this.protocolType = protocolType;
        }

        /// <summary>
        /// Adds a message; the properties added next belong to it.
        /// </summary>
        public DriverImage Add(string name, int code, int size)
        {
            if (size < 2 || size > 257)
                throw new ArgumentOutOfRangeException("size");
            byte[] data = new byte[size];
            data[0] = (byte)code;
            data[1] = (byte)(size - 2);
            messages.Add(new Message { Name = name, Code = code, Size = size, Data = data });
            return this;
        }

        /// <summary>
        /// Starts the factory's own record (IMessageFactory.GetProperty/SetProperty): a block of
        /// <paramref name="size"/> bytes whose properties are added next, from offset 0 on.
        /// </summary>
        public DriverImage Factory(int size)
        {
            messages.Add(new Message { Size = size, Data = new byte[size] });
            return this;
        }

        /// <summary>
        /// Sets bytes of the current message's (or the factory record's) initial content.
        /// </summary>
        public DriverImage Bytes(int offset, params byte[] value)
        {
            value.CopyTo(messages[messages.Count - 1].Data, offset);
            return this;
        }

        public DriverImage With(string name, DriverValue kind, int offset, int length)
        {
            Message message = messages[messages.Count - 1];
            if (offset < (message.Name == null ? 0 : 2) || length < 1 || length > 255 || offset + length > message.Size)
                throw new ArgumentOutOfRangeException("offset");
            message.Properties.Add(new Property { Name = name, Kind = kind, Offset = offset, Length = length });
            return this;
        }

        /// <summary>
        /// The largest data tag a packed request may make (byte 28, the driver's Label attribute, which the
        /// Ace.Ats header-tag builder reads); when it is not set, the message count is written there.
        /// </summary>
        public DriverImage MaxDataTagSize(int size)
        {
            maxDataTagSize = size;
            return this;
        }

        public void Save(string path)
        {
            File.WriteAllBytes(path, ToArray());
        }

        public byte[] ToArray()
        {
            bytes = new List<byte>(new byte[31]);
            Dictionary<string, int> labels = new Dictionary<string, int>();
            foreach (string name in messages.Where(m => m.Name != null).Select(m => m.Name).Concat(messages.SelectMany(m => m.Properties.Select(p => p.Name))))
                if (!labels.ContainsKey(name))
                    labels[name] = Raw(Encoding.UTF8.GetBytes(name + "\0"));
            int[] codecs = { Numbers(19, 0), Numbers(4, 0, 0), Numbers(4, 1, 0), Numbers(12), Numbers(17, 0) };

            List<int[]> types = new List<int[]>();
            foreach (Message message in messages) {
                List<int[]> entries = new List<int[]>();
                foreach (Property property in message.Properties) {
                    int layout = Numbers((property.Offset << 8) | property.Length, 0);
                    entries.Add(new[] { labels[property.Name], Numbers(codecs[(int)property.Kind], layout, 0) });
                }
                List<int> list = new List<int> { entries.Count };
                foreach (int[] entry in entries.OrderBy(e => e[0]))
                    list.AddRange(entry);
                int properties = Numbers(list.ToArray());
                int template = Numbers(1, 0, 0, 0, message.Size);
                Raw(message.Data);
                int label = message.Name == null ? 0 : labels[message.Name];
                int type = Numbers(label, 0, 0, template, properties, 0, 0);
                types.Add(new[] { label, type, message.Code });
            }

            Set(16, Numbers(1, 0, 0));
            List<int> names = new List<int> { labels.Count };
            names.AddRange(labels.OrderBy(l => Encoding.UTF8.GetBytes(l.Key), ByteOrder.Instance).Select(l => l.Value));
            Set(19, Numbers(names.ToArray()));
            List<int> keys = new List<int> { types.Count };
            keys.AddRange(types.OrderBy(t => t[0]).Select(t => t[1]));
            Set(22, Numbers(keys.ToArray()));
            List<int> codes = new List<int> { types.Count(t => t[0] != 0) };
            foreach (int[] type in types.Where(t => t[0] != 0).OrderBy(t => t[2]))
                codes.AddRange(new[] { type[2], type[1] });
            Set(25, Numbers(codes.ToArray()));
            Set(28, maxDataTagSize ?? types.Count(t => t[0] != 0));

            byte[] image = bytes.ToArray();
            new byte[] { 0xAC, 0xE2, 0x4D, 0x44, (byte)(protocolType >> 24), (byte)(protocolType >> 16), (byte)(protocolType >> 8), (byte)protocolType,
                (byte)(image.Length >> 24), (byte)(image.Length >> 16), (byte)(image.Length >> 8), (byte)image.Length }.CopyTo(image, 0);
            return image;
        }

        private int Raw(byte[] raw)
        {
            int at = bytes.Count;
            bytes.AddRange(raw);
            return at;
        }

        private int Numbers(params int[] numbers)
        {
            int at = bytes.Count;
            foreach (int n in numbers) {
                bytes.Add((byte)(n >> 16));
                bytes.Add((byte)(n >> 8));
                bytes.Add((byte)n);
            }
            return at;
        }

        private void Set(int offset, int value)
        {
            bytes[offset] = (byte)(value >> 16);
            bytes[offset + 1] = (byte)(value >> 8);
            bytes[offset + 2] = (byte)value;
        }

        private sealed class ByteOrder : IComparer<byte[]>
        {
            public static readonly ByteOrder Instance = new ByteOrder();

            public int Compare(byte[] x, byte[] y)
            {
                for (int i = 0; i < x.Length && i < y.Length; i++)
                    if (x[i] != y[i]) return x[i] - y[i];
                return x.Length - y.Length;
            }
        }
    }
}
