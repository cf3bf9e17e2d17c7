using System;
using System.Threading;

/// <summary>
/// Communication channel that polls the device with ping frames and
/// optionally encrypts the exchanged data.
/// </summary>
internal sealed class PingChannel
    : CommunicationChannelBase
{
    private readonly int m_address;
    private readonly FrameBuffer m_frameBuffer;
    private IDisposable m_pollLock;
    private IDisposable m_session;
    private readonly SequenceCounter m_counter = new SequenceCounter(255L);
    private readonly AtomicSlot<CipherContext> m_cipher = new AtomicSlot<CipherContext>();
    private readonly AtomicSlot<Timer> m_pollTimer = new AtomicSlot<Timer>();
    private readonly SerialExecutor m_executor = new SerialExecutor();

    /// <summary>
    /// Constructor.
    /// </summary>
    internal PingChannel(int channel, int address, int capacity)
        : base(channel)
    {
        m_address = address;
        m_frameBuffer = new FrameBuffer(4, capacity);
    }

    /// <summary>
    /// Fills the byte array with random data.
    /// </summary>
    /// <param name="buffer">The byte array to fill.</param>
    public static void FillRandomBytes(byte[] buffer)
    {
        // One generator is shared by every call.
        ms_random.GetBytes(buffer);
    }
    private static readonly System.Security.Cryptography.RandomNumberGenerator ms_random
        = System.Security.Cryptography.RandomNumberGenerator.Create();


    #region Override
    /// <summary>
    /// Gets or sets the polling mode. Only ping polling is supported.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    internal override Ace.Ats.ClassicPollingMode PollingMode
    {
        get
        {
            return Ace.Ats.ClassicPollingMode.Ping;
        }
        set
        {
            switch (value)
            {
                // Ping is the only accepted mode; any other value throws.
                case Ace.Ats.ClassicPollingMode.Ping: break;
                default:
                    {
                        throw new ArgumentOutOfRangeException(Resources.gz(-2025383079), value, ExceptionMessages.ValueNotSupported());
                    }
            }
        }
    }


    /// <summary>
    /// Returns the device address.
    /// </summary>
    internal override int Address
    {
        get { return m_address; }
    }

    /// <summary>
    /// Sets a Twofish key, or removes the cipher when the key is null.
    /// </summary>
    /// <param name="value"></param>
    internal override void SetCipherKey(byte[] value)
    {
        SetCipher(value == null ? Ace.Ats.CipherType.None : Ace.Ats.CipherType.TwoFish, value);
    }

    /// <summary>
    /// Sets the cipher used for encryption and decryption.
    /// </summary>
    /// <param name="type">Cipher type.</param>
    /// <param name="key">Key material.</param>
    internal override void SetCipher(Ace.Ats.CipherType type, byte[] key)
    {
        switch (type)
        {
            case Ace.Ats.CipherType.TwoFish:
                {
                    m_cipher.Set(new TwoFishCipher(key));
                    break;
                }
            case Ace.Ats.CipherType.AES:
                {
                    switch (key.Length)
                    {
                        // AES accepts only 16-, 24- and 32-byte keys, that is 128, 192 and 256
                        // bits.
                        case 16:
                        case 24:
                        case 32:
                            break;
                        default:
                            {
                                throw new System.ArgumentException(ExceptionMessages.ValueNotSupported());
                            }
                    }
                    m_cipher.Set(new AesCipher(key));
                    break;
                }
            // None and any other type clear the cipher, so later data is sent and read
            // unencrypted.
            default:
                {
                    m_cipher.Set(null);
                    break;
                }
        }
    }

    /// <summary>
    /// Returns the handshake token.
    /// </summary>
    /// <returns>Null when no cipher is set, otherwise an empty token.</returns>
    internal override byte[] GetHandshakeToken()
    {
        if (m_cipher.Get() == null)
        {
            return null;
        }

        // An empty array, unlike null, signals that a cipher is set.
        return new byte[0];
    }

    /// <summary>
    /// Queues the callback on the serial executor.
    /// </summary>
    internal override void SubscribeCallback(byte[] material, CompletionCallback callback)
    {
        Action<System.IDisposable> connectionAttacher = delegate(System.IDisposable listener)
            {
                callback(null);
            };

        m_executor.Enqueue(connectionAttacher);
    }

    /// <summary>
    /// Ends the session, restarting the poll timer when a response was given.
    /// </summary>
    internal override void CloseSession(byte[] request, byte[] response, CompletionCallback callback)
    {
        // Only a given response restarts polling. The session is closed and the callback is run
        // either way.
        if (response != null)
        {
            StartPollTimer();
        }
        // The field is cleared before Dispose, so the session is disposed at most once.
        System.IDisposable session = m_session;
        m_session = null;
        if (session != null)
        {
            session.Dispose();
        }
        callback(null);
    }

    /// <summary>
    /// Queues the subscriber on the serial executor.
    /// </summary>
    internal override void RegisterSubscriber(System.Action<System.IDisposable> callback)
    {
        m_executor.Enqueue(callback);
    }

    internal override void ReceiveData(byte[] response, int streamOffset, int streamSize)
    {
        CipherContext material = m_cipher.Get();
        if (material != null)
        {
            // An encrypted packet is a 16-byte prefix, a 2-byte big-endian plain length and at
            // least one 16-byte cipher block, so anything under 34 bytes is dropped.
            if (streamSize < 18 + 16)
            {
                return;
            }
            // After the 2 length bytes the rest must be whole 16-byte blocks. For example, 50
            // bytes give (50 - 2) / 16 = 3 blocks: the prefix plus 32 bytes of ciphertext.
            if ((streamSize - 2) % 16 != 0)
            {
                return;
            }
            // Ciphertext starts at byte 18. The received array, whose first 16 bytes carry the
            // prefix, goes to the cipher mode just as Encrypt passes its prefix.
            int synthSize = streamSize - 16 - 2;
            byte[] synthBuffer = new byte[synthSize];
            ((IBlockCipher)new CipherModeAdapter(material, response)).Decrypt(synthSize, response, 18, synthBuffer, 0);
            int plainSize = (response[16] * 256) + response[17];
            // The stated length may not exceed the decrypted size. Padding bytes after it are
            // never fed to the frame buffer.
            if (plainSize > synthSize)
            {
                return;
            }
            streamSize = plainSize;
            response = synthBuffer;
            streamOffset = 0;
        }
        for (int index = streamOffset; index < streamOffset + streamSize; ++index)
        {
            m_frameBuffer.Stuff(response[index]);

            if (!m_frameBuffer.IsComplete())
            {
                continue;
            }

            if (m_frameBuffer.IsQuoted())
            {
                string exceptionText = m_frameBuffer.GetQuotedText();
                // The buffer is reset right after its content is read, so the following bytes
                // start a new frame.
                m_frameBuffer.Reset();

                // The fixed two-byte reply is sent only when the sink accepts the quoted text.
                if (GetDispatcher().DispatchText(exceptionText))
                {
                    byte[] output = new byte[2] { 79, 75 };
                    Write(output, 0, output.Length);
                }
            }
            else
            {
                byte[] message = m_frameBuffer.GetPayload();
                m_frameBuffer.Reset();
                HandleFrame(message);
            }
        }
    }

    /// <summary>
    /// Builds a poll frame with the next sequence number.
    /// </summary>
    internal override byte[] BuildPollFrame()
    {
        return FrameEncoder.CreateMessageTagDataEOT(m_address, NextSequence());
    }

    /// <summary>
    /// Builds the response frame for the client's encryption material.
    /// </summary>
    internal override byte[] CreateResponse(byte[] clientEncryptionMaterial)
    {
        if (GetProtocolType() == 1096045367 &&
            IsKnownClientVersion(ref clientEncryptionMaterial))
        {
            // Setting the counter to -1 makes HandleFrame adopt whatever sequence number the next
            // frame carries. This response itself goes out with sequence 1.
            m_counter.Set(-1L);
            return FrameEncoder.CreateReaderStateIndication(m_address, 1, clientEncryptionMaterial);
        }
        return FrameEncoder.CreateReaderStateIndication(m_address, NextSequence(), clientEncryptionMaterial);
    }

    /// <summary>
    /// Pads the data to the block size and encrypts it behind a random
    /// 16-byte prefix and the original length.
    /// </summary>
    internal override byte[] Encrypt(byte[] metadata)
    {
        CipherContext cipher = m_cipher.Get();
        if (cipher == null)
        {
            return metadata;
        }

        const int headerSize = 2 + 16;

        // The length field keeps the unpadded size so the receiver can strip the padding. For
        // example, 20 bytes get 12 padding bytes and a 50-byte result (18 + 32).
        int sourceLength = metadata.Length;
        int remainder = sourceLength % 16;
        int suffixSize = remainder > 0 ? (16 - remainder) : 0;
        // Input that is already a multiple of 16 is encrypted without padding.
        if (suffixSize > 0)
        {
            byte[] source = metadata;

            metadata = new byte[sourceLength + suffixSize];
            System.Buffer.BlockCopy(source, 0, metadata, 0, sourceLength);
        }

        byte[] encrypt = new byte[headerSize + sourceLength + suffixSize];

        byte[] prefix = new byte[16];
        // Each call uses a fresh random prefix. The cipher mode gets the same prefix, and it is
        // sent in clear ahead of the length.
        SecureUtil.FillRandom(prefix);
        System.Buffer.BlockCopy(prefix, 0, encrypt, 0, prefix.Length);
        encrypt[prefix.Length + 0] = (byte)(sourceLength >> 8);
        encrypt[prefix.Length + 1] = (byte)sourceLength;

        ((IBlockCipher)new CipherModeAdapter(cipher, prefix)).Encrypt(sourceLength + suffixSize, metadata, 0, encrypt, headerSize);

        return encrypt;
    }
    #endregion


    #region Overwritten
    /// <summary>
    /// Restarts the poll timer while holding the executor.
    /// </summary>
    protected internal override void Initialize()
    {
        System.IDisposable listener = null;
        try
        {
            listener = m_executor.Acquire();
            // The timer is cleared and restarted only when the executor is acquired. The finally
            // releases it either way.
            if (listener != null)
            {
                ResetPollingTimer();
                StartPollTimer();
            }
        }
        finally
        {
            if (listener != null)
            {
                listener.Dispose();
            }
        }
    }

    /// <summary>
    /// Releases the poll lock and restarts the poll timer.
    /// </summary>
    protected internal override void ReleaseResources(byte[] response, bool value)
    {
        // Expects the lock taken in OnPollTimer. The field is cleared before disposal so the lock
        // is released once.
        System.IDisposable listener = m_pollLock;
        m_pollLock = null;
        listener.Dispose();

        StartPollTimer();
    }
    #endregion


    /// <summary>
    /// Clears the poll timer.
    /// </summary>
    private void ResetPollingTimer()
    {
        m_pollTimer.Set(null);
    }

    /// <summary>
    /// Starts the poll timer so that it fires one period after the last sent data.
    /// </summary>
    private void StartPollTimer()
    {
        Ace.PingSettings timerInfo = GetPingSettings();
        if (timerInfo.IsDisabled)
        {
            return;
        }

        int periodMilliseconds = timerInfo.PeriodMilliseconds;

        int period;
        System.Nullable<int> lastSentTicks = GetLastWriteTick();
        if (lastSentTicks == null)
        {
            // With nothing sent yet, the poll fires immediately.
            period = 0;
        }
        else
        {
            // TickCount wraps, and the int difference still gives the elapsed time across a wrap.
            // A 1000 ms period with data sent 300 ms ago fires in 700 ms; data sent 1200 ms ago
            // gives 0, which fires at once.
            int milliseconds = System.Environment.TickCount - lastSentTicks.Value;
            period = System.Math.Max(0, periodMilliseconds - milliseconds);
        }

        // The one-argument Timer constructor passes the timer itself as state, and OnPollTimer
        // checks that state against the slot.
        System.Threading.Timer timer = new System.Threading.Timer(OnPollTimer);
        // The timer is stored before Change arms it, so even a zero delay cannot fire before the
        // slot holds this timer.
        m_pollTimer.Set(timer);
        // A period of -1 makes the timer one-shot. Each poll is rescheduled through
        // StartPollTimer.
        timer.Change(period, -1);
    }

    /// <summary>
    /// Poll timer callback.
    /// </summary>
    private void OnPollTimer(object state)
    {
        if (!m_pollTimer.CompareAndSet((System.Threading.Timer)state, null))
        {
            return;
        }

        if (GetChannel() == null)
        {
            return;
        }

        try
        {
            // After a successful poll the lock stays held until ReleaseResources disposes it.
            m_pollLock = m_executor.Acquire();
            if (m_pollLock != null)
            {
                StartPing();
            }
        }
        catch (System.Exception error)
        {
            // On failure the lock is released and the timer restarted before the error is passed
            // on, so polling continues.
            if (m_pollLock != null)
            {
                m_pollLock.Dispose();
                m_pollLock = null;
            }
            StartPollTimer();

            GetDispatcher().ReportError(error);
        }
    }

    /// <summary>
    /// Checks a received frame and dispatches its body.
    /// </summary>
    /// <param name="message"></param>
    private void HandleFrame(byte[] message)
    {
        // The smallest frame is a 4-byte header and a 2-byte checksum.
        if (message.Length < 6)
        {
            return;
        }
        // A frame with bit 5 of byte 0 set, or bit 7 of byte 1 clear, is dropped.
        if ((message[0] & 32) != 0)
        {
            return;
        }
        if ((message[1] & 0x80) == 0)
        {
            return;
        }

        // The checksum covers all but the last two bytes, which hold it low byte first.
        int checksum1 = Crc32.Compute(40961, message, 0, message.Length - 2);
        int checksum2 = (message[message.Length - 1] * 256) + message[message.Length - 2];
        if (checksum1 != checksum2)
        {
            return;
        }

        // The address spans bits 6-7 of byte 0, bits 0-6 of byte 1 and all of byte 2. Address 5,
        // for example, needs 1 in the top bits of byte 0 and 1 in the low bits of byte 1 (1 + 1 *
        // 4).
        if (((message[0] >> 6) + ((message[1] & 0x7F) << 2) + (message[2] << 9)) != m_address)
        {
            return;
        }

        byte length = message[3];
        byte[] body;

        // A nonzero low nibble in byte 0 is a one-byte body by itself. Otherwise the body is
        // everything between the 4-byte header and the checksum.
        if ((message[0] & 15) != 0)
        {
            body = new byte[1];
            body[0] = (byte)(message[0] & 15);
        }
        else
        {
            body = new byte[message.Length - 6];
            System.Buffer.BlockCopy(message, 4, body, 0, body.Length);
        }

        if (CommunicationChannelBase.IsControlFrame(body))
        {
            if (DispatchMessage(body))
            {
                byte[] request = FrameEncoder.EncodeSpecialHeader(m_address, length);
                byte[] encrypt = Encrypt(request);

                Write(encrypt, 0, encrypt.Length);
            }
        }
        else if (length == (byte)m_counter.Get())
        {
            // Byte 3 must equal the current sequence number. Frames with any other number are
            // ignored unless the counter is -1.
            HandleResponse(body);
        }
        else if (m_counter.Get() == -1L)
        {
            // After a -1 reset the first frame's sequence number is adopted, and later frames must
            // match it.
            m_counter.Set((long)length);

            HandleResponse(body);
        }
    }

    /// <summary>
    /// Returns the next sequence number.
    /// </summary>
    private byte NextSequence()
    {
        return (byte)m_counter.Next();
    }

    /// <summary>
    /// Checks whether the client's material names a known client version.
    /// </summary>
    /// <param name="metadata"></param>
    /// <returns></returns>
    private static bool IsKnownClientVersion(ref byte[] metadata)
    {
        // Material shorter than 8 bytes is rejected before any index is read, so it never throws.
        return
            metadata.Length >= 8 &&
            metadata[0] == 1 &&
            metadata[1] >= 6 &&
            metadata[2] == 11;
    }
}
