// Stands in for an alarm panel (a device): listens on 127.0.0.1 and answers the frames the Ace.Ats
// link (063) sends, plain or encrypted (Twofish or AES in CBC behind a 16-byte prefix).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace AcePanel
{
    /// <summary>
    /// A panel on the Ace.Ats wire: frames start with 0x5E (a data 0x5E is sent as 0x5E 0xFF), have a
    /// 4-byte header (direction, type, multidrop address, sequence) and end with a CRC-16 (0xA001),
    /// low byte first. Requests are answered with the reply set for their first byte (or by
    /// Responder), and polls are answered.
    /// </summary>
    public sealed class PanelStandIn : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly int address;
        private readonly Dictionary<byte, Queue<byte[]>> answers = new Dictionary<byte, Queue<byte[]>>();
        private readonly List<byte[]> requests = new List<byte[]>();
        private readonly Thread thread;
        private volatile Stream stream;
        private volatile bool stopped;
        private List<byte> frame;
        private bool escape;
        private volatile Func<IBlockCipher> engine;
        private volatile byte[] key;
        private volatile Func<IBlockCipher> pendingEngine;
        private volatile byte[] pendingKey;

        public PanelStandIn(int address)
        {
            this.address = address;
            listener.Start();
            thread = new Thread(Run) { IsBackground = true, Name = "PanelStandIn" };
            thread.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Answers a request that has no reply set; null sends nothing.
        /// </summary>
        public Func<byte[], byte[]> Responder { get; set; }

        /// <summary>
        /// The data of each request received so far.
        /// </summary>
        public IList<byte[]> Requests
        {
            get { lock (requests) return requests.ToArray(); }
        }

        /// <summary>
        /// Replies, in turn, to requests whose data starts with <paramref name="code"/>; the last
        /// one keeps answering.
        /// </summary>
        public void Answer(byte code, params byte[][] replies)
        {
            lock (answers) answers[code] = new Queue<byte[]>(replies);
        }

        /// <summary>
        /// Encrypts the link from now on, or after the reply being sent when called from Responder
        /// (as a panel confirms a new key in clear); null goes back to plain.
        /// </summary>
        public void SetEncryption(byte[] cipherKey, bool aes)
        {
            pendingEngine = aes ? (Func<IBlockCipher>)(() => new AesEngine()) : () => new TwofishEngine();
            pendingKey = cipherKey;
        }

        public void Dispose()
        {
            stopped = true;
            listener.Stop();
            Stream current = stream;
            if (current != null)
                current.Dispose();
        }

        private void Run()
        {
            try {
                while (!stopped) {
                    using (TcpClient client = listener.AcceptTcpClient()) {
                        stream = client.GetStream();
                        frame = null;
                        Serve(stream);
                    }
                }
            }
            catch (SocketException) {
            }
            catch (ObjectDisposedException) {
            }
            catch (IOException) {
            }
        }

        /// <summary>
        /// Plain: byte by byte. Encrypted: packets of a 16-byte prefix, the 2-byte plain length and
        /// whole 16-byte blocks.
        /// </summary>
        private void Serve(Stream input)
        {
            for (;;) {
                ApplyPendingKey();
                if (key == null) {
                    int value = input.ReadByte();
                    if (value == -1)
                        return;
                    Feed((byte)value);
                    continue;
                }
                byte[] head = ReadExactly(input, 18);
                if (head == null)
                    return;
                int length = (head[16] << 8) | head[17];
                byte[] blocks = ReadExactly(input, (length + 15) / 16 * 16);
                if (blocks == null)
                    return;
                byte[] plain = Crypt(false, head, blocks);
                for (int i = 0; i < length; i++)
                    Feed(plain[i]);
            }
        }

        private void ApplyPendingKey()
        {
            if (pendingEngine == null)
                return;
            engine = pendingEngine;
            key = pendingKey;
            pendingEngine = null;
        }

        private static byte[] ReadExactly(Stream input, int count)
        {
            byte[] data = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = input.Read(data, read, count - read)) <= 0)
                    return null;
            return data;
        }

        private byte[] Crypt(bool encrypt, byte[] prefix, byte[] blocks)
        {
            CbcBlockCipher mode = new CbcBlockCipher(engine());
            byte[] iv = new byte[16];
            Buffer.BlockCopy(prefix, 0, iv, 0, 16);
            mode.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
            byte[] output = new byte[blocks.Length];
            for (int done = 0; done < blocks.Length; done += 16)
                mode.ProcessBlock(blocks, done, output, done);
            return output;
        }

        /// <summary>
        /// Collects the bytes after each 0x5E until they end in a matching CRC.
        /// </summary>
        private void Feed(byte value)
        {
            if (escape) {
                escape = false;
                if (value == 0xFF) {
                    if (frame != null) frame.Add(0x5E);
                    if (IsComplete(frame)) { byte[] done = frame.ToArray(); frame = null; Handle(done); }
                    return;
                }
                frame = new List<byte>();
            }
            if (value == 0x5E) {
                escape = true;
                return;
            }
            if (frame == null)
                return;
            frame.Add(value);
            if (IsComplete(frame)) { byte[] done = frame.ToArray(); frame = null; Handle(done); }
        }

        private static bool IsComplete(List<byte> frame)
        {
            if (frame == null || frame.Count < 6)
                return false;
            byte[] bytes = frame.ToArray();
            int crc = Crc16(bytes, bytes.Length - 2);
            return bytes[bytes.Length - 2] == (byte)crc && bytes[bytes.Length - 1] == (byte)(crc >> 8);
        }

        private void Handle(byte[] frame)
        {
            // Only PC frames (bit 5 of byte 0) count.
            if ((frame[0] & 0x20) == 0)
                return;
            int type = frame[0] & 0x0F;
            int sequence = frame[3];
            if (type == 0x04) {
                // A poll: answer with the same type and sequence.
                Send(sequence, 0x04, new byte[0]);
                return;
            }
            if (type != 0)
                return;
            byte[] data = new byte[frame.Length - 6];
            Buffer.BlockCopy(frame, 4, data, 0, data.Length);
            lock (requests) requests.Add(data);
            byte[] reply = null;
            lock (answers) {
                Queue<byte[]> queue;
                if (data.Length > 0 && answers.TryGetValue(data[0], out queue) && queue.Count > 0)
                    reply = queue.Count > 1 ? queue.Dequeue() : queue.Peek();
            }
            if (reply == null && Responder != null)
                reply = Responder(data);
            if (reply != null)
                Send(sequence, 0, reply);
        }

        /// <summary>
        /// A panel frame: bit 5 of byte 0 clear, bit 7 of byte 1 set, the address over bits 6-7 of
        /// byte 0, bits 0-6 of byte 1 and byte 2.
        /// </summary>
        private void Send(int sequence, int type, byte[] data)
        {
            byte[] frame = new byte[4 + data.Length + 2];
            frame[0] = (byte)((address << 6) | type);
            frame[1] = (byte)(0x80 | ((address >> 2) & 0x7F));
            frame[2] = (byte)(address >> 9);
            frame[3] = (byte)sequence;
            Buffer.BlockCopy(data, 0, frame, 4, data.Length);
            int crc = Crc16(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);
            List<byte> wire = new List<byte> { 0x5E };
            foreach (byte value in frame) {
                wire.Add(value);
                if (value == 0x5E) wire.Add(0xFF);
            }
            byte[] packet = wire.ToArray();
            if (key != null) {
                byte[] prefix = Guid.NewGuid().ToByteArray();
                byte[] padded = new byte[(packet.Length + 15) / 16 * 16];
                Buffer.BlockCopy(packet, 0, padded, 0, packet.Length);
                byte[] blocks = Crypt(true, prefix, padded);
                byte[] encrypted = new byte[18 + blocks.Length];
                Buffer.BlockCopy(prefix, 0, encrypted, 0, 16);
                encrypted[16] = (byte)(packet.Length >> 8);
                encrypted[17] = (byte)packet.Length;
                Buffer.BlockCopy(blocks, 0, encrypted, 18, blocks.Length);
                packet = encrypted;
            }
            Stream output = stream;
            if (output == null)
                throw new InvalidOperationException("No PC is connected.");
            lock (this) output.Write(packet, 0, packet.Length);
        }

        private static int Crc16(byte[] data, int count)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < count; i++) {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }
    }
}
