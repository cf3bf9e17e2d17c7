using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ace;
using Ace.Ats;
using Ace.Communication;
using Xunit;

namespace Tests.Ace
{
    /// <summary>
    /// A panel link over TCP on 127.0.0.1 against a scripted panel that reads and writes the wire
    /// frames byte by byte.
    /// </summary>
    public class AtsLinkTests
    {
        private const int PanelAddress = 5;

        /// <summary>
        /// Messages as raw tag data, stored in the factory form (0xAC 0xE2, protocol, length, data).
        /// </summary>
        private sealed class RawFactory : IMessageFactory, IMessageDriver
        {
            public System.Text.Encoding Encoding { get; set; }
            public IMessageDriver Driver { get { return this; } }
            public int ProtocolType { get { return AtsClassicPanel.ProtocolType; } }
            public IAttributeCollection Attributes { get { return null; } }
            public IMessageInfoCollection Messages { get { return null; } }
            public IPropertyInfoCollection Properties { get { return null; } }
            public IMessageFactory CreateFactory() { return this; }
            public IMessage CreateMessage(string id) { throw new NotSupportedException(); }
            public object GetProperty(string id, int index, object aux) { return null; }
            public void SetProperty(string id, int index, object value) { }

            public IMessage LoadMessage(Stream inputStream)
            {
                var header = new byte[8];
                inputStream.Read(header, 0, 8);
                var data = new byte[(header[6] << 8) | header[7]];
                inputStream.Read(data, 0, data.Length);
                return new RawMessage(this, data);
            }

            public void StoreMessage(Stream outputStream, IMessage message)
            {
                var data = ((RawMessage)message).Data;
                outputStream.Write(new byte[] { 0xAC, 0xE2, 0x41, 0x54, 0x53, 0x34, (byte)(data.Length >> 8), (byte)data.Length }, 0, 8);
                outputStream.Write(data, 0, data.Length);
            }
        }

        private sealed class RawMessage : IMessage
        {
            public RawMessage(IMessageFactory factory, byte[] data) { Factory = factory; Data = data; }
            public byte[] Data { get; private set; }
            public IMessageFactory Factory { get; private set; }
            public int Count { get; set; }
            public IMessageInfo Info { get { return null; } }
            public bool Valid { get { return true; } }
            public object GetProperty(string id, int index, object aux) { return null; }
            public void SetProperty(string id, int index, object value) { }
            public PropertyStatus GetPropertyStatus(string id, int index) { return PropertyStatus.Ok; }
        }

        private sealed class EventCollector : IEventListener
        {
            public readonly List<byte[]> Messages = new List<byte[]>();
            public readonly SemaphoreSlim Signal = new SemaphoreSlim(0);

            public bool Received(ISender device, IMessage message)
            {
                lock (Messages) Messages.Add(((RawMessage)message).Data);
                Signal.Release();
                return true;
            }
        }

        /// <summary>
        /// The scripted panel: unescapes frames starting with 0x5E and builds its own frames
        /// (panel direction: bit 5 of byte 0 clear, bit 7 of byte 1 set).
        /// </summary>
        private sealed class ScriptedPanel : IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private TcpClient client;
            private Stream stream;

            public ScriptedPanel() { listener.Start(); }

            public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

            public void Accept()
            {
                client = listener.AcceptTcpClient();
                stream = client.GetStream();
                stream.ReadTimeout = 5000;
            }

            /// <summary>
            /// Reads count raw bytes from the wire.
            /// </summary>
            public byte[] ReadRaw(int count)
            {
                var data = new byte[count];
                for (int read = 0; read < count; )
                    read += stream.Read(data, read, count - read);
                return data;
            }

            /// <summary>
            /// Reads one plain frame: 0x5E, then header, payload and CRC with 0x5E 0xFF unescaped.
            /// </summary>
            public byte[] ReadFrame(int length)
            {
                Assert.Equal(0x5E, ReadRaw(1)[0]);
                var frame = new List<byte>();
                while (frame.Count < length)
                {
                    byte value = ReadRaw(1)[0];
                    frame.Add(value);
                    if (value == 0x5E) Assert.Equal(0xFF, ReadRaw(1)[0]);
                }
                return frame.ToArray();
            }

            public void Write(byte[] data) { stream.Write(data, 0, data.Length); }

            public void Dispose()
            {
                client?.Close();
                listener.Stop();
            }

            public static byte[] BuildFrame(int address, int sequence, byte[] payload, bool corruptCrc)
            {
                var frame = new byte[4 + payload.Length + 2];
                frame[0] = (byte)(address << 6);
                frame[1] = (byte)(0x80 | ((address >> 2) & 0x7F));
                frame[2] = (byte)(address >> 9);
                frame[3] = (byte)sequence;
                Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
                int crc = Crc32.Compute(0xA001, frame, 0, frame.Length - 2) ^ (corruptCrc ? 1 : 0);
                frame[frame.Length - 2] = (byte)crc;
                frame[frame.Length - 1] = (byte)(crc >> 8);
                return Escape(frame);
            }

            public static byte[] Escape(byte[] frame)
            {
                var wire = new List<byte> { 0x5E };
                foreach (var value in frame)
                {
                    wire.Add(value);
                    if (value == 0x5E) wire.Add(0xFF);
                }
                return wire.ToArray();
            }
        }

        private static AtsClassicPanel OpenPanel(ScriptedPanel peer, RawFactory factory)
        {
            var panel = new AtsClassicPanel(ClassicAddressingMode.Multidrop, PanelAddress);
            panel.EventMessageFactory = factory;
            panel.Open(new TcpCommunicationChannel("127.0.0.1", peer.Port), true);
            peer.Accept();
            return panel;
        }

        private static void CheckRequestFrame(byte[] frame, byte[] payload)
        {
            // PC direction: bit 5 set; address 5 = 1 in the top bits of byte 0 and 1 in byte 1.
            Assert.Equal(0x20 | (1 << 6), frame[0]);
            Assert.Equal(0x80 | 1, frame[1]);
            Assert.Equal(payload, frame.Skip(4).Take(payload.Length).ToArray());
            int crc = Crc32.Compute(0xA001, frame, 0, frame.Length - 2);
            Assert.Equal(crc, frame[frame.Length - 2] | (frame[frame.Length - 1] << 8));
        }

        [Fact]
        public void RequestAndReplyAreFramedWithAddressSequenceEscapeAndCrc()
        {
            var factory = new RawFactory();
            using (var peer = new ScriptedPanel())
            using (var panel = OpenPanel(peer, factory))
            {
                var request = new byte[] { 0x21, 0x02, 0x5E, 0x07 };
                var result = panel.BeginSend(new RawMessage(factory, request), 5000, 0, null, null);

                var frame = peer.ReadFrame(4 + request.Length + 2);
                CheckRequestFrame(frame, request);

                var reply = new byte[] { 0x22, 0x01, 0x5E };
                peer.Write(ScriptedPanel.BuildFrame(PanelAddress, frame[3], reply, false));
                Assert.Equal(reply, ((RawMessage)panel.EndSend(result)).Data);
            }
        }

        [Fact]
        public void UnansweredRequestIsSentAgainWithNextSequence()
        {
            var factory = new RawFactory();
            using (var peer = new ScriptedPanel())
            using (var panel = OpenPanel(peer, factory))
            {
                var request = new byte[] { 0x21, 0x01, 0x07 };
                var result = panel.BeginSend(new RawMessage(factory, request), 300, 1, null, null);

                var first = peer.ReadFrame(4 + request.Length + 2);
                var second = peer.ReadFrame(4 + request.Length + 2);
                CheckRequestFrame(second, request);
                Assert.Equal((byte)(first[3] + 1), second[3]);

                peer.Write(ScriptedPanel.BuildFrame(PanelAddress, second[3], new byte[] { 0x22, 0x01, 0x01 }, false));
                Assert.Equal(new byte[] { 0x22, 0x01, 0x01 }, ((RawMessage)panel.EndSend(result)).Data);
            }
        }

        [Fact]
        public void PanelEventIsDispatchedAndAcknowledged()
        {
            var factory = new RawFactory();
            var events = new EventCollector();
            using (var peer = new ScriptedPanel())
            using (var panel = OpenPanel(peer, factory))
            {
                panel.AddListener(events);
                var payload = new byte[] { 0x0F, 0x02, 0x10, 0x20 };
                peer.Write(ScriptedPanel.BuildFrame(PanelAddress, 9, payload, false));

                Assert.True(events.Signal.Wait(5000));
                Assert.Equal(payload, events.Messages[0]);

                // The acknowledgement: control type 3 with the extension bit, same address and sequence.
                var ack = peer.ReadFrame(6);
                Assert.Equal(0x20 | 0x10 | 0x03 | (1 << 6), ack[0]);
                Assert.Equal(0x80 | 1, ack[1]);
                Assert.Equal(9, ack[3]);
            }
        }

        [Fact]
        public void FrameWithBadCrcIsDropped()
        {
            var factory = new RawFactory();
            var events = new EventCollector();
            using (var peer = new ScriptedPanel())
            using (var panel = OpenPanel(peer, factory))
            {
                panel.AddListener(events);
                peer.Write(ScriptedPanel.BuildFrame(PanelAddress, 1, new byte[] { 0x0F, 0x01, 0xAA }, true));
                peer.Write(ScriptedPanel.BuildFrame(PanelAddress, 2, new byte[] { 0x0F, 0x01, 0xBB }, false));

                Assert.True(events.Signal.Wait(5000));
                Thread.Sleep(100);
                Assert.Single(events.Messages);
                Assert.Equal(0xBB, events.Messages[0][2]);
            }
        }

        /// <summary>
        /// A polling change goes to the link, which polls with pings only: the log polling Classic's
        /// live event log asks for is refused, and Default sets the link's pings, as does NONE, which
        /// CDC4's open sets.
        /// </summary>
        [Fact]
        public void PollingModeIsTheLinks()
        {
            using (var peer = new global::AcePanel.PanelStandIn(PanelAddress))
            using (var panel = new AtsClassicPanel(ClassicAddressingMode.Multidrop, PanelAddress))
            {
                panel.Open(new TcpCommunicationChannel("127.0.0.1", peer.Port), true);

                Assert.Throws<ArgumentOutOfRangeException>(() => panel.Polling = ClassicPollingMode.Log);
                panel.Polling = ClassicPollingMode.NONE;
                panel.Polling = ClassicPollingMode.Default;
                Assert.Equal(ClassicPollingMode.Ping, panel.Polling);
            }
        }

        [Theory]
        [InlineData(CipherType.TwoFish)]
        [InlineData(CipherType.AES256)]
        public void EncryptedRequestAndReplyReadBack(CipherType cipherType)
        {
            var key = Enumerable.Range(1, cipherType == CipherType.TwoFish ? 16 : 32).Select(i => (byte)i).ToArray();
            CipherContext cipher = cipherType == CipherType.TwoFish ? (CipherContext)new TwoFishCipher(key) : new AesCipher(key);
            var factory = new RawFactory();
            using (var peer = new ScriptedPanel())
            using (var panel = OpenPanel(peer, factory))
            {
                panel.SetEncryptionKey(cipherType, key);
                var request = new byte[] { 0x21, 0x03, 0x01, 0x02, 0x03 };
                var result = panel.BeginSend(new RawMessage(factory, request), 5000, 0, null, null);

                // Packet: 16-byte random prefix, 2-byte plain length, whole 16-byte blocks.
                var head = peer.ReadRaw(18);
                int plainLength = (head[16] << 8) | head[17];
                var blocks = peer.ReadRaw((plainLength + 15) / 16 * 16);
                var plain = new byte[blocks.Length];
                ((IBlockCipher)new CipherModeAdapter(cipher, head)).Decrypt(blocks.Length, blocks, 0, plain, 0);
                Assert.NotEqual(plain, blocks);
                Assert.Equal(0x5E, plain[0]);
                var frame = plain.Skip(1).Take(plainLength - 1).ToArray();
                CheckRequestFrame(frame, request);

                var reply = ScriptedPanel.BuildFrame(PanelAddress, frame[3], new byte[] { 0x22, 0x01, 0x33 }, false);
                var padded = new byte[(reply.Length + 15) / 16 * 16];
                Buffer.BlockCopy(reply, 0, padded, 0, reply.Length);
                var prefix = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();
                var packet = new byte[18 + padded.Length];
                Buffer.BlockCopy(prefix, 0, packet, 0, 16);
                packet[16] = (byte)(reply.Length >> 8);
                packet[17] = (byte)reply.Length;
                ((IBlockCipher)new CipherModeAdapter(cipher, prefix)).Encrypt(padded.Length, padded, 0, packet, 18);
                peer.Write(packet);

                Assert.Equal(new byte[] { 0x22, 0x01, 0x33 }, ((RawMessage)panel.EndSend(result)).Data);
            }
        }
    }
}
