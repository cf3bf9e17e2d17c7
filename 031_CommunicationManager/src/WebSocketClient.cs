/*
 * Implements a WebSocket client channel over a TcpClient, optionally wrapped in an SslStream.
 * OpenAsync connects directly or through the system proxy, performs the HTTP upgrade handshake and
 * only then constructs the instance, whose constructor starts a background read loop. Outgoing
 * data is split by Write into masked frames, control frames go through SendFrameAsync, and both
 * serialize stream writes with m_writeLock. The read loop parses frames in the shared m_buffer,
 * passes data payloads to DataReceived and answers ping and close frames. When the loop ends it
 * marks the client disposed, closes stream and socket and raises the closed handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ace.Communication;

internal sealed class WebSocketClient : AbstractCommunicationChannel
{
    /// <summary>
    /// Thumbprints accepted by ValidateRemoteCertificate, but only when a chain error is the sole
    /// policy error.
    /// </summary>
    private static readonly HashSet<string> ms_trustedCertificateFingerprints = new HashSet<string>
    {
        StringLookup.GetString(282936742),
    };
    /// <summary>
    /// One generator shared by every frame mask and by the handshake key.
    /// </summary>
    private static readonly System.Security.Cryptography.RandomNumberGenerator ms_random = System.Security.Cryptography.RandomNumberGenerator.Create();

    /// <summary>
    /// Used first by the handshake and then by the read loop for incoming frames. Its size is
    /// 65539, which holds the largest unmasked frame with a 16-bit length: 4 header bytes plus
    /// 65535 payload bytes.
    /// </summary>
    private readonly byte[] m_buffer;
    /// <summary>
    /// Opcode for outgoing data frames: 2 in binary mode, 1 in text mode.
    /// </summary>
    private readonly byte m_command;
    private readonly TcpClient m_tcpClient;
    private readonly Stream m_stream;
    private bool m_disposed;
    /// <summary>
    /// Opcode of an unfinished fragmented message, or 0 after a final frame; continuation frames
    /// (opcode 0) borrow it.
    /// </summary>
    private int m_lastOpcode;
    /// <summary>
    /// Changed only through the compare-exchange loops below and invoked once when the read loop
    /// ends.
    /// </summary>
    private EventHandler m_closed;
    /// <summary>
    /// Keeps frames from Write and SendFrameAsync from interleaving byte-wise on the stream.
    /// </summary>
    private readonly SemaphoreSlim m_writeLock = new SemaphoreSlim(1, 1);

    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter is never null.")]
    public override void Write(byte[] buffer, int offset, int count)
    {
        if (m_disposed)
            throw new InvalidOperationException();

        using (var frame = new MemoryStream())
        {
            byte[] maskBuffer = null;

            do
            {
                // Chunks are at most 1016 bytes, so a 2500-byte write becomes frames of 1016, 1016
                // and 468. Each chunk carries the FIN bit and the data opcode, so the peer sees
                // separate messages. With count 0 the do-while still sends one empty frame.
                int dataCount = Math.Min(count, 1016);

                if (maskBuffer == null)
                    maskBuffer = new byte[4];
                // Each frame gets a fresh mask, but the 4-byte array is reused.
                ms_random.GetBytes(maskBuffer);

                WriteWebSocketFrame(frame, m_command, maskBuffer, buffer, offset, dataCount);
                // GetBuffer can be longer than the written data, so the length comes from
                // Position.
                var frameData = frame.GetBuffer();
                var frameLength = (int)frame.Position;
                // Once the client is disposed mid-loop, the remaining chunks are still built but
                // no longer written.
                if (!m_disposed)
                {
                    // The lock covers one frame only, so pong or close frames from the read loop
                    // may land between chunks.
                    m_writeLock.Wait();
                    try
                    {
                        m_stream.Write(frameData, 0, frameLength);
                    }
                    finally
                    {
                        m_writeLock.Release();
                    }
                }
                // Rewinding and truncating lets the next chunk reuse the same MemoryStream.
                frame.Seek(0, SeekOrigin.Begin);
                frame.SetLength(0);

                count -= dataCount;
                offset += dataCount;
            }
            while (count > 0);
        }
    }

    internal void AddClosedHandler(EventHandler eh)
    {
        // Lock-free add: combine with a snapshot and publish it only if m_closed still equals that
        // snapshot; otherwise retry with the value another thread stored.
        EventHandler oldEventHandler = m_closed;
        while (true)
        {
            EventHandler newEventHandler = (EventHandler) Delegate.Combine(oldEventHandler, eh);
            EventHandler observedEventHandler = Interlocked.CompareExchange(ref m_closed, newEventHandler, oldEventHandler);
            if (observedEventHandler == oldEventHandler)
                break;
            oldEventHandler = observedEventHandler;
        }
    }

    internal void RemoveClosedHandler(EventHandler eh)
    {
        // Same retry pattern as AddClosedHandler; removing a handler that is not present leaves
        // the delegate unchanged.
        EventHandler oldEventHandler = m_closed;
        while (true)
        {
            EventHandler newEventHandler = (EventHandler) Delegate.Remove(oldEventHandler, eh);
            EventHandler observedEventHandler = Interlocked.CompareExchange(ref m_closed, newEventHandler, oldEventHandler);
            if (observedEventHandler == oldEventHandler)
                break;
            oldEventHandler = observedEventHandler;
        }
    }

    [SuppressMessage(
        "Microsoft.Design",
        "CA1062:Validate arguments of public methods",
        MessageId = "0",
        Justification = "Method is internal and non-null arguments are guaranteed.")]
    [SuppressMessage(
        "Microsoft.Usage",
        "CA2202:Do not dispose objects multiple times",
        Justification = "All methods used to close streams/sockets are safe to call multiple times.")]
    internal static async Task<WebSocketClient> OpenAsync(Uri uri, bool tls, bool binaryMode)
    {
        var buffer = new byte[65539];
        // Only host and port of the caller's URI are kept, rebuilt with an http or https scheme
        // for the proxy lookup in GetClientAsync.
        var endpoint = new System.UriBuilder((tls ? System.Uri.UriSchemeHttps : System.Uri.UriSchemeHttp), uri.DnsSafeHost, uri.Port).Uri;
        var client = await GetClientAsync(buffer, endpoint);
        Stream stream = null;

        try
        {
            if (tls)
            {
                // The server certificate is checked by ValidateRemoteCertificate against
                // DnsSafeHost, and the call blocks until TLS authentication completes.
                var sslStream = new SslStream(client.GetStream(), false, ValidateRemoteCertificate, null, EncryptionPolicy.RequireEncryption);
                sslStream.AuthenticateAsClientAsync(uri.DnsSafeHost, null, System.Security.Authentication.SslProtocols.None, false).Wait();
                stream = sslStream;
            }
            else
            {
                stream = client.GetStream();
            }

            // The handshake gets 20 seconds; a timeout or refusal throws SocketException.
            await PerformHandshakeAsync(buffer, stream, uri.DnsSafeHost, uri.PathAndQuery, TimeSpan.FromSeconds(20));

            var result = new WebSocketClient(binaryMode, buffer, client, stream);
            // Nulling the locals hands ownership to the new instance, so the finally block only
            // cleans up when an exception occurred.
            client = null;
            stream = null;
            return result;
        }
        finally
        {
            if (stream != null)
                stream.Dispose();
            if (client != null)
                client.Close();
        }
    }

    private WebSocketClient(bool binaryMode, byte[] buffer, TcpClient tcpClient, Stream stream)
    {
        m_command = binaryMode ? (byte) 2 : (byte) 1;
        m_buffer = buffer;
        m_tcpClient = tcpClient;
        m_stream = stream;
        // The read loop starts at once and reads into the same buffer the handshake used.
        ThreadPool.QueueUserWorkItem(ReadLoop);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            // Only the first dispose sends a close frame with status 0x03E8 (1000, normal
            // closure). m_disposed is set before it so Write stops sending, and the call waits
            // synchronously for the send. Stream and socket are closed on every disposing call.
            if (!m_disposed)
            {
                m_disposed = true;
                SendFrameAsync(8, new byte[] { 0x03, 0xE8 }, 0, 2).Wait();
            }
            m_stream?.Dispose();
            m_tcpClient.Close();
        }
    }

    private static bool ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        // Clean validation passes. If the chain error is the only error, any chain element whose
        // thumbprint is in the set makes it pass; any other error or combination is rejected.
        if (sslPolicyErrors == SslPolicyErrors.None)
            return true;

        if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors && chain != null)
        {
            foreach (X509ChainElement element in chain.ChainElements)
            {
                if (ms_trustedCertificateFingerprints.Contains(element.Certificate.Thumbprint))
                    return true;
            }
        }

        return false;
    }

    [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "It is safe to dispose the client socket multiple times.")]
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Fall-back on NOT using the proxy.")]
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "It is safe to dispose the client socket multiple times.")]
    private static async Task<TcpClient> GetClientAsync(byte[] buffer, Uri endpoint)
    {
        TcpClient client = new TcpClient();
        // With no system proxy, or when the proxy bypasses the endpoint, the client connects
        // directly.
        IWebProxy proxy = WebRequest.GetSystemWebProxy();
        if (proxy == null)
        {
            await client.ConnectAsync(endpoint.DnsSafeHost, endpoint.Port);
            return client;
        }

        if (proxy.IsBypassed(endpoint))
        {
            await client.ConnectAsync(endpoint.DnsSafeHost, endpoint.Port);
            return client;
        }

        try
        {
            // Connects to the proxy, sends a request naming the target host and port, and waits 5
            // seconds for a reply.
            Uri proxyEndpoint = proxy.GetProxy(endpoint);
            await client.ConnectAsync(proxyEndpoint.DnsSafeHost, proxyEndpoint.Port);

            // can we send traffic to the proxy and get a response?
            string firstLine = string.Format(StringLookup.GetString(282937163), endpoint.DnsSafeHost, endpoint.Port);
            string line = await SendRequestAsync(buffer, client.GetStream(), firstLine, TimeSpan.FromSeconds(5));

            // A null reply (timeout or unterminated) becomes an empty string and fails the prefix
            // check.
            if ((line ?? "").StartsWith(StringLookup.GetString(282937194)))
                return client;

            client.Close();
        }
        catch (Exception)
        {
            client.Close();
        }

        // Fallback after a refused or failed proxy attempt: a new TcpClient connects directly,
        // because the closed one cannot be reused.
        TcpClient tcpClient = new TcpClient();
        await tcpClient.ConnectAsync(endpoint.DnsSafeHost, endpoint.Port);
        return tcpClient;
    }

    private static KeyValuePair<string, string> CreateWebSocketKey()
    {
        // Key is 16 random bytes as Base64 (24 characters). Value is Base64 of the SHA-1 of the
        // key plus a fixed suffix, which PerformHandshakeAsync expects in the response.
        byte[] keyBytes = new byte[16];
        ms_random.GetBytes(keyBytes);
        string key = Convert.ToBase64String(keyBytes);
        using (var sha1 = new SHA1Managed())
        {
            string accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(key + StringLookup.GetString(282936823))));
            return new KeyValuePair<string, string>(key, accept);
        }
    }

    private static void WriteWebSocketFrame(Stream frame, byte opcode, byte[] mask, byte[] data, int offset, int count)
    {
        // First byte: FIN bit 0x80 plus the opcode.
        frame.WriteByte((byte)(0x80 | opcode));
        // Only the 7-bit and 16-bit length forms are written, so 65536 bytes or more are rejected.
        if (count >= 65536)
            throw new ArgumentException(StringLookup.GetString(282936600));

        if (count >= 126)
        {
            // 0xFE is the mask bit plus the marker 126, followed by a big-endian length; 1016
            // gives FE 03 F8.
            frame.WriteByte(0xFE);
            frame.WriteByte((byte)(count >> 8));
            frame.WriteByte((byte)count);
        }
        else
        {
            // Short payloads put the length beside the mask bit; 5 gives 0x85.
            frame.WriteByte((byte)(0x80 | count));
        }

        // The 4-byte mask follows, then each payload byte XORed with mask[i % 4].
        frame.Write(mask, 0, mask.Length);
        for (int i = 0; i < count; i++)
            frame.WriteByte((byte)(data[offset + i] ^ mask[i % 4]));
    }

    private static async Task PerformHandshakeAsync(byte[] buffer, Stream stream, string host, string pathAndQuery, TimeSpan timeout)
    {
        var key = CreateWebSocketKey();
        string request = new StringBuilder(StringLookup.GetString(282936453))
            .Append(pathAndQuery)
            .Append(StringLookup.GetString(282936462))
            .Append(StringLookup.GetString(282936504))
            .Append(host)
            .Append(StringLookup.GetString(282936495))
            .Append(StringLookup.GetString(282936534))
            .Append(StringLookup.GetString(282936550))
            .Append(key.Key)
            .Append(StringLookup.GetString(282936495))
            .Append(StringLookup.GetString(282936344))
            .Append(StringLookup.GetString(282936378))
            .Append(host)
            .Append(StringLookup.GetString(282936495))
            .Append(StringLookup.GetString(282936495))
            .ToString();

        // A null response means the header terminator was not received.
        string response = await SendRequestAsync(buffer, stream, request, timeout);
        if (response == null)
            throw new SocketException((int)SocketError.TimedOut);

        // Accepted only if the response starts with the expected prefix and all three fragments
        // appear at index 32 or later. The last fragment is the computed accept value between
        // fixed strings.
        bool accepted = response.StartsWith(StringLookup.GetString(282936400), StringComparison.Ordinal)
            && response.IndexOf(StringLookup.GetString(282936396), 32, StringComparison.OrdinalIgnoreCase) > 0
            && response.IndexOf(StringLookup.GetString(282936419), 32, StringComparison.OrdinalIgnoreCase) > 0
            && response.IndexOf(StringLookup.GetString(282936705) + key.Value + StringLookup.GetString(282936495), 32, StringComparison.Ordinal) > 0;
        if (!accepted)
            throw new SocketException((int)SocketError.ConnectionRefused);
    }

    private static async Task<string> SendRequestAsync(byte[] buffer, Stream stream, string text, TimeSpan timeout)
    {
        // The request is encoded into the shared buffer at index 0, so it must fit there.
        int length = Encoding.UTF8.GetBytes(text, 0, text.Length, buffer, 0);
        await stream.WriteAsync(buffer, 0, length);

        int received = 0;
        bool complete = false;
        int start = Environment.TickCount;
        do
        {
            // Reads append to the buffer; completion requires the last four bytes received to be
            // CR LF CR LF.
            int read = await stream.ReadAsync(buffer, received, buffer.Length - received);
            if (read == 0)
                break;
            received += read;
            // Elapsed time is checked only after each read returns; the loop also stops at end of
            // stream or a full buffer.
            complete = received > 3
                && buffer[received - 4] == '\r'
                && buffer[received - 3] == '\n'
                && buffer[received - 2] == '\r'
                && buffer[received - 1] == '\n';
        }
        while (!complete && received < buffer.Length && TimeSpan.FromMilliseconds(Environment.TickCount - start) < timeout);

        return complete ? Encoding.UTF8.GetString(buffer, 0, received) : null;
    }

    private async Task SendFrameAsync(byte opcode, byte[] data, int offset, int count)
    {
        // Control frames get their own mask and wait asynchronously on the same lock as Write.
        byte[] maskBuffer = new byte[4];
        ms_random.GetBytes(maskBuffer);
        using (var frame = new MemoryStream())
        {
            WriteWebSocketFrame(frame, opcode, maskBuffer, data, offset, count);
            int frameLength = (int)frame.Position;
            await m_writeLock.WaitAsync();
            try
            {
                await m_stream.WriteAsync(frame.GetBuffer(), 0, frameLength);
            }
            finally
            {
                m_writeLock.Release();
            }
        }
    }

    private async void ReadLoop(object state)
    {
        try
        {
            int offset = 0;
            while (true)
            {
                // New bytes go after any partial frame carried over at the front of the buffer.
                int received = await m_stream.ReadAsync(m_buffer, offset, m_buffer.Length - offset);
                if (received == 0)
                    break;
                // From here received counts all unprocessed bytes, starting at index 0.
                received += offset;
                offset = 0;

                while (received > 0)
                {
                    // Key is the header length and Value the payload length; -1 means incomplete
                    // and -2 a 64-bit length.
                    KeyValuePair<int, int> header = ParseFrameHeader(offset, received);
                    if (header.Key == -1)
                    {
                        // The partial frame moves to the buffer start; 10 bytes left at offset 500
                        // become bytes 0 to 9, and the next read appends at 10.
                        for (int i = 0; i < received; i++)
                            m_buffer[i] = m_buffer[offset + i];
                        offset = received;
                        break;
                    }

                    // A -2 result throws here, and the catch then ends the loop.
                    if (header.Key <= 0)
                        throw new InvalidOperationException();

                    int frameLength = header.Key + header.Value;
                    received -= frameLength;
                    // Masked frames and frames with reserved bits are skipped, but their bytes are
                    // still consumed.
                    if (!IsMasked(offset) && !HasReservedBits(offset))
                        await ProcessFrameAsync(offset, header.Key, header.Value);

                    // Moves past the frame, or back to 0 once the buffer is fully consumed.
                    offset = received > 0 ? offset + frameLength : 0;
                }
            }
        }
        catch (Exception ex)
        {
            ForwardException(ex);
        }
        finally
        {
            // Runs after end of stream or an error: Write stops sending, the connection closes and
            // the closed handlers run once.
            m_disposed = true;
            m_stream.Close();
            m_tcpClient.Close();
            m_closed?.Invoke(this, EventArgs.Empty);
        }
    }

    private bool IsFinalFrame(int offset)
    {
        // FIN is the high bit of the first byte.
        return m_buffer[offset] >= 0x80;
    }

    private bool IsMasked(int offset)
    {
        // The mask flag is the high bit of the second byte.
        return m_buffer[offset + 1] > 0x7F;
    }

    private bool HasReservedBits(int offset)
    {
        // Bits 4 to 6 of the first byte are RSV1 to RSV3.
        return ((m_buffer[offset] >> 4) & 7) != 0;
    }

    private KeyValuePair<int, int> ParseFrameHeader(int offset, int count)
    {
        // At least two bytes are needed to read the length field.
        if (count <= 1)
            return new KeyValuePair<int, int>(-1, 0);

        int end = offset + count;
        int payloadLength = m_buffer[offset + 1] & 0x7F;
        // A masked frame carries a 4-byte key after the 2 fixed bytes.
        int headerLength = IsMasked(offset) ? 6 : 2;
        if (payloadLength == 126)
        {
            headerLength += 2;
            if (offset + headerLength > end)
                return new KeyValuePair<int, int>(-1, 0);
            // Marker 126 means a 16-bit big-endian length follows; bytes 7E 01 00 give header 4
            // and payload 256.
            payloadLength = (m_buffer[offset + 2] << 8) | m_buffer[offset + 3];
        }
        else if (payloadLength == 127)
        {
            return new KeyValuePair<int, int>(-2, 0);
        }

        // The whole frame must already be in the buffer, otherwise the caller waits for more
        // bytes.
        if (offset + headerLength + payloadLength > end)
            return new KeyValuePair<int, int>(-1, 0);

        return new KeyValuePair<int, int>(headerLength, payloadLength);
    }

    private async Task ProcessFrameAsync(int offset, int headerLength, int payloadLength)
    {
        // Continuation frames take the remembered opcode. A non-final data frame remembers its
        // opcode and a final one clears it; control frames (8 and up) leave it unchanged.
        int opcode = m_buffer[offset] & 0x0F;
        if (opcode == 0)
            opcode = m_lastOpcode;
        else if (opcode < 8)
            m_lastOpcode = IsFinalFrame(offset) ? 0 : opcode;

        switch (opcode)
        {
            case 1:
            case 2:
                // Each frame, fragment or not, is delivered separately; empty payloads are
                // skipped.
                if (payloadLength > 0)
                    DataReceived(m_buffer, offset + headerLength, payloadLength);
                break;
            // The first close frame marks the client disposed and echoes the peer's 2-byte status
            // code if there is one; reading continues until the peer closes.
            case 8:
                if (m_disposed)
                    break;
                m_disposed = true;
                if (payloadLength < 2)
                    break;
                await SendFrameAsync(8, m_buffer, offset + headerLength, 2);
                break;
            // A ping is answered with a pong (opcode 10) carrying the same payload, unless the
            // client is already disposed.
            case 9:
                if (m_disposed)
                    break;
                await SendFrameAsync(10, m_buffer, offset + headerLength, payloadLength);
                break;
        }
    }
}
