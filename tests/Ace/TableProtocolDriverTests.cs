using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ace;
using Ace.Ats;
using Ace.Communication;
using Ace.Messages;
using AcePanel;
using Xunit;

namespace Tests.Ace
{
    /// <summary>
    /// 065's table-protocol driver (the loader's second format; its layout is described at the top of
    /// 065_Messages/src/TableProtocol.cs), over a driver file written here: no file of that format is in the tree.
    /// Its messages: "Ats:Test" (key 0x21: a 16-bit "Zone" and an 8-bit "Code") and "Ats:Reply" (key 0x22: "Zone" and
    /// "Zones", an array of zones whose length is 2, or 4 when the factory's "Extended" is set), each after a "Length"
    /// (the Ace.Ats link frames a message as its tag, the count of the bytes after it, then those bytes).
    /// </summary>
    public class TableProtocolDriverTests
    {
        /// <summary>
        /// Writes a driver image: numbers in the driver's variable-length form, slots of 3 bytes.
        /// </summary>
        private sealed class TableImage
        {
            private readonly List<byte> bytes = new List<byte>(new byte[16]);
            private readonly Dictionary<string, int> names = new Dictionary<string, int>();

            public int Name(string name)
            {
                if (!names.ContainsKey(name))
                {
                    names[name] = bytes.Count;
                    bytes.AddRange(Encoding.UTF8.GetBytes(name + "\0"));
                }
                return names[name];
            }

            public int Record(params decimal[] numbers)
            {
                int at = bytes.Count;
                foreach (decimal number in numbers)
                    bytes.AddRange(Number(number));
                return at;
            }

            public int Slots(IEnumerable<int> values)
            {
                int at = bytes.Count;
                foreach (int value in values)
                {
                    byte[] number = Number(value);
                    bytes.AddRange(number);
                    bytes.AddRange(new byte[3 - number.Length]);
                }
                return at;
            }

            /// <summary>The element of a kind: its kind record and, for a record, the message it is.</summary>
            public int Element(int kind, int record, int message = 0) => Record(kind, record, message);

            /// <summary>A record kind's fields, sorted by name.</summary>
            public int Fields(params KeyValuePair<string, int>[] fields) =>
                Record(new decimal[] { fields.Length }.Concat(fields.OrderBy(f => Name(f.Key)).SelectMany(f => new decimal[] { Name(f.Key), f.Value })).ToArray());

            public byte[] ToArray(int protocolType, int factoryRecord, params KeyValuePair<string, int>[] messages)
            {
                var headers = messages.Select(m => new { Name = Name(m.Key), Key = (int)m.Value >> 16, At = Record(Name(m.Key), m.Value >> 16, m.Value & 0xFFFF, 0, 0, 0) }).ToList();
                int header = Record(1);
                bytes.AddRange(Encoding.UTF8.GetBytes("1\0"));
                Record(factoryRecord);
                int labels = Record(names.Count);
                Slots(names.OrderBy(n => Encoding.UTF8.GetBytes(n.Key), ByteOrder.Instance).Select(n => n.Value));
                int index = Record(0);
                int byName = Slots(headers.OrderBy(h => h.Name).Select(h => h.At));
                var byKey = headers.OrderBy(h => h.Key).ToList();
                int ranges = Record(byKey.SelectMany(h => new decimal[] { h.Key, h.Key }).Concat(new decimal[] { 0 }).ToArray());
                int values = Slots(byKey.Select(h => h.At));
                int messageSection = Record(headers.Count, byName, ranges, values);
                int directory = Slots(new[] { 4, header, labels, index, messageSection });
                byte[] image = bytes.ToArray();
                new byte[] { 0xAC, 0xE2, 0x54, 0x50, (byte)(protocolType >> 24), (byte)(protocolType >> 16), (byte)(protocolType >> 8), (byte)protocolType,
                    (byte)(image.Length >> 24), (byte)(image.Length >> 16), (byte)(image.Length >> 8), (byte)image.Length, (byte)(directory >> 8), (byte)directory }.CopyTo(image, 0);
                return image;
            }

            private static byte[] Number(decimal value)
            {
                var groups = new Stack<byte>();
                while (value < -64 || value > 63)
                {
                    groups.Push((byte)(value - Math.Floor(value / 128) * 128));
                    value = Math.Floor(value / 128);
                }
                var number = new List<byte> { value < 0 ? (byte)(64 | (int)(value + 64)) : (byte)value };
                number.AddRange(groups);
                for (int i = 0; i < number.Count - 1; i++)
                    number[i] |= 128;
                return number.ToArray();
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

        private static KeyValuePair<string, int> Pair(string name, int value) => new KeyValuePair<string, int>(name, value);

        private static IMessageFactory CreateFactory()
        {
            const int Number = 1, Record = 2, Array = 3;
            var image = new TableImage();
            int zone = image.Element(Number, image.Record(65535));
            int code = image.Element(Number, image.Record(255));
            int length = image.Element(Number, image.Record(255));
            image.Name("Length");
            int flag = image.Element(Number, image.Record(1));
            int extended = image.Name("Extended");
            int lengths = image.Record(image.Record(extended, image.Record(4)), image.Record(0, image.Record(2)), 0);
            int zones = image.Element(Array, image.Record(zone, lengths));
            int test = image.Element(Record, image.Fields(Pair("Length", length), Pair("Zone", zone), Pair("Code", code)), image.Name("Ats:Test"));
            int reply = image.Element(Record, image.Fields(Pair("Length", length), Pair("Zone", zone), Pair("Zones", zones)), image.Name("Ats:Reply"));
            int factory = image.Element(Record, image.Fields(Pair("Extended", flag)));
            byte[] driver = image.ToArray(AtsClassicPanel.ProtocolType, factory, Pair("Ats:Test", 0x21 << 16 | test), Pair("Ats:Reply", 0x22 << 16 | reply));
            return MessageDriverLoader.LoadDriver(new MemoryStream(driver)).CreateFactory();
        }

        /// <summary>
        /// A message of the table-protocol driver is built by name, sent over the link to the panel as its key and
        /// values (300 in two bytes), and the panel's reply is read by its key, with its array.
        /// </summary>
        [Fact]
        public void MessageGoesOverTheLinkAndTheReplyDecodes()
        {
            IMessageFactory factory = CreateFactory();
            using (var panel = new PanelStandIn(5))
            using (var link = new AtsClassicPanel(ClassicAddressingMode.Multidrop, 5))
            {
                panel.Answer(0x21, new byte[] { 0x22, 4, 0x05, 0x02, 0x07, 0x08 });
                link.EventMessageFactory = factory;
                link.Open(new TcpCommunicationChannel("127.0.0.1", panel.Port), true);

                IMessage request = factory.CreateMessage("Ats:Test");
                request.SetProperty("Length", 0, 3);
                request.SetProperty("Zone", 0, 300);
                request.SetProperty("Code", 0, 7);
                IMessage reply = link.EndSend(link.BeginSend(request, 5000, 0, null, null));

                Assert.Equal(new byte[] { 0x21, 3, 0x82, 0x2C, 0x07 }, panel.Requests[0]);
                Assert.Equal("Ats:Reply", reply.Info.Id);
                Assert.Equal(5L, reply.GetProperty("Zone", 0, null));
                Assert.Equal(new[] { 7, 8 }, new[] { 0, 1 }.Select(i => (int)reply.GetProperty("Zones", i, typeof(int))));
            }
        }

        /// <summary>
        /// The array's length follows the factory's record (2; 4 once "Extended" is set), a value beyond its element's
        /// largest is refused (stopping at its error text, a missing resource), and a stored message is read back only
        /// whole (a trailing byte is refused).
        /// </summary>
        [Fact]
        public void CountsFollowTheFactoryAndValuesTheirLimits()
        {
            IMessageFactory factory = CreateFactory();
            IMessage reply = factory.CreateMessage("Ats:Reply");
            var stored = new MemoryStream();

            factory.StoreMessage(stored, reply);
            Assert.Equal(new byte[] { 0x22, 0, 0, 2, 0, 0 }, stored.ToArray().Skip(8));
            factory.SetProperty("Extended", 0, 1);
            stored = new MemoryStream();
            factory.StoreMessage(stored, reply);
            Assert.Equal(new byte[] { 0x22, 0, 0, 4, 0, 0, 0, 0 }, stored.ToArray().Skip(8));

            // Refused: the refusal's text is one of 065's error-message resources, which are not in the tree.
            Assert.Throws<System.Resources.MissingManifestResourceException>(() => factory.CreateMessage("Ats:Test").SetProperty("Code", 0, 256));
            byte[] frame = stored.ToArray().Concat(new byte[] { 9 }).ToArray();
            frame[7]++;
            Exception error = Record.Exception(() => factory.LoadMessage(new MemoryStream(frame)));
            Assert.Equal("InternalErrorException", error.GetType().Name);
        }
    }
}
