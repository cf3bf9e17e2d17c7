/*
 * Base for a protocol endpoint that listens on one ICommunicationChannel, writes frames through it
 * and pairs replies with a single pending RetryTimer. Attach registers the listener and claims the
 * channel slot. Detach undoes both, disposes the channel if it was attached as owned, and hands
 * any pending timer to the thread pool. Received bytes go to the subclass through ReceiveData,
 * HandleResponse completes the pending timer with a reply, and channel errors fail that timer or,
 * with none pending, go to the dispatcher. The channel, pending timer and message factory sit in
 * atomic slots shared by callers, listener callbacks and timers.
 */
using System;
using System.IO;
using System.Threading;
using Ace;
using Ace.Ats;

internal abstract partial class CommunicationChannelBase : ICommunicationChannelListener
{
    private MessageDispatcher _dispatcher;
    private int? _lastWriteTick;
    /// <summary>
    /// Set by Attach and read by Detach to decide whether the channel is disposed along with this
    /// endpoint.
    /// </summary>
    private bool _ownsChannel;
    private int _protocolType;

    internal abstract ClassicPollingMode PollingMode { get; set; }

    internal abstract void SetCipherKey(byte[] key);

    internal abstract void SetCipher(CipherType cipherType, byte[] key);

    internal abstract byte[] GetHandshakeToken();

    internal abstract void ReceiveData(byte[] buffer, int offset, int count);

    internal abstract byte[] BuildPollFrame();

    internal abstract byte[] CreateResponse(byte[] data);

    internal abstract byte[] Encrypt(byte[] data);

    internal abstract int Address { get; }

    internal abstract void SubscribeCallback(byte[] data, CompletionCallback callback);

    internal abstract void CloseSession(byte[] data, byte[] response, CompletionCallback callback);

    internal abstract void RegisterSubscriber(Action<IDisposable> subscriber);

    protected internal abstract void ReleaseResources(byte[] data, bool disposing);

    protected internal abstract void Initialize();

    private readonly AtomicSlot<ICommunicationChannel> _channel = new AtomicSlot<ICommunicationChannel>();
    /// <summary>
    /// Holds at most one outstanding request; whichever of HandleResponse, OnError or Detach
    /// exchanges it out first is the one that ends it.
    /// </summary>
    private readonly AtomicSlot<RetryTimer> _pendingTimer = new AtomicSlot<RetryTimer>();
    private readonly AtomicSlot<IMessageFactory> _messageFactory = new AtomicSlot<IMessageFactory>();
    private readonly SequenceCounter _pingSettings = new SequenceCounter();

    internal CommunicationChannelBase(int protocolType)
    {
        SetProtocolType(protocolType);
    }

    internal PingSettings GetPingSettings()
    {
        return new PingSettings(_pingSettings.Get());
    }

    internal void SetPingSettings(PingSettings settings)
    {
        lock (_pingSettings)
        {
            // Swap and comparison run under the lock so concurrent setters compare against the
            // value they actually replaced; only a change of period calls Initialize, so changing
            // just the timeout or retries does not.
            var previous = new PingSettings(_pingSettings.Exchange(settings.GetCompressedValue()));
            if (previous.PeriodMilliseconds != settings.PeriodMilliseconds)
            {
                Initialize();
            }
        }
    }

    internal IMessageFactory GetMessageFactory()
    {
        return _messageFactory.Get();
    }

    internal void SetMessageFactory(IMessageFactory factory)
    {
        // A factory is accepted only when its driver reports the same protocol type this endpoint
        // was built with.
        if (!IsCompatible(factory))
        {
            throw new ArgumentException(ExceptionMessages.InvalidArgument(), Resources.GetString(-2025383098));
        }

        _messageFactory.Set(factory);
    }

    internal ICommunicationChannel GetChannel()
    {
        return _channel.Get();
    }

    internal MessageDispatcher GetDispatcher()
    {
        return _dispatcher ?? MessageDispatcher.GetDefault();
    }

    internal int GetProtocolType()
    {
        return _protocolType;
    }

    private void SetProtocolType(int protocolType)
    {
        _protocolType = protocolType;
    }

    void ICommunicationChannelListener.OnData(object sender, CommunicationChannelDataReceivedEventArgs e)
    {
        ReceiveData(e.Buffer, e.Offset, e.Count);
    }

    void ICommunicationChannelListener.OnError(object sender, UnhandledExceptionEventArgs e)
    {
        var timer = _pendingTimer.Exchange(null);
        if (timer != null)
        {
            timer.Fail(e.ExceptionObject as Exception);
            return;
        }

        GetDispatcher().ReportError(e.ExceptionObject as Exception);
    }

    internal static bool IsHandshakeFrame(byte[] data)
    {
        // A handshake frame is exactly eight bytes beginning 1, 6, 1; any other length fails the
        // test.
        return data.Length == 8 && data[0] == 1 && data[1] == 6 && data[2] == 1;
    }

    internal static bool IsControlFrame(byte[] data)
    {
        return data[0] == 15 && data.Length > 1;
    }

    internal void SetDispatcher(MessageDispatcher dispatcher)
    {
        _dispatcher = dispatcher;
    }

    internal virtual void Attach(ICommunicationChannel channel, bool ownsChannel)
    {
        // Tracks success so the finally block removes the listener whenever either step fails, for
        // example when a channel is already attached.
        var attached = false;
        try
        {
            if (!channel.AddListener(this))
            {
                throw new ArgumentException(ExceptionMessages.ListenerNotAdded());
            }

            // The slot must be empty; a second Attach without Detach throws and leaves the first
            // channel in place.
            if (!_channel.CompareAndSet(null, channel))
            {
                throw new InvalidOperationException(ExceptionMessages.ChannelAlreadySet());
            }

            _ownsChannel = ownsChannel;
            attached = true;
        }
        finally
        {
            if (!attached)
            {
                channel.RemoveListener(this);
            }
        }
    }

    internal virtual void Detach()
    {
        var ownsChannel = _ownsChannel;
        ICommunicationChannel channel = null;
        try
        {
            channel = _channel.Exchange(null);
        }
        finally
        {
            if (channel != null)
            {
                channel.RemoveListener(this);
            }
        }

        // When nothing was attached, channel is null and the cast yields null, so a repeated
        // Detach disposes nothing.
        if (ownsChannel)
        {
            var disposable = channel as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        var timer = _pendingTimer.Exchange(null);
        if (timer != null)
        {
            // The removed timer is released on a pool thread so Detach does not run that work
            // inline.
            ThreadPool.QueueUserWorkItem(ReleaseDetachedTimer, timer);
        }
    }

    internal void HandleResponse(byte[] response)
    {
        // With no pending timer the response is dropped; the exchange means a reply completes a
        // given timer at most once.
        var timer = _pendingTimer.Exchange(null);
        if (timer != null)
        {
            timer.Complete(response);
        }
    }

    internal void SetPendingTimer(RetryTimer timer)
    {
        // Installs the timer only if none is pending; an existing one is kept and the new one is
        // not tracked.
        _pendingTimer.CompareAndSet(null, timer);
    }

    internal void ClearPendingTimer(RetryTimer timer)
    {
        // Clears the slot only while it still holds this timer, so a newer timer installed
        // afterwards is untouched.
        _pendingTimer.CompareExchange(timer, null);
    }

    internal void StartPing()
    {
        var state = new PingState();
        state.owner = this;
        // The poll frame is built and encrypted once, before the timer starts.
        state.payload = Encrypt(BuildPollFrame());
        state.retriesEnabled = false;
        var send = new SendHandler(state.Send);
        state.pingSession = null;
        var completed = new ResponseHandler(state.OnCompleted);
        var settings = GetPingSettings();
        state.pingSession = new RetryTimer(settings.TimeoutMilliseconds, settings.Retries, send, completed, this);
        // If another request is already pending the ping still starts but is not tracked, so
        // responses and errors from this endpoint do not reach it.
        _pendingTimer.CompareAndSet(null, state.pingSession);
        state.pingSession.Start();
    }

    internal int? GetLastWriteTick()
    {
        return _lastWriteTick;
    }

    internal void SendBreak(CompletionCallback callback)
    {
        var data = new byte[] { 0x5E, 0x5E, 0x5E };
        Write(data, 0, data.Length);
        new DelayedCallback(callback).Start(200);
    }

    internal bool DispatchMessage(byte[] data)
    {
        // Returns false when no factory is set or the data yields no message; otherwise returns
        // the dispatcher's result.
        var factory = GetMessageFactory();
        if (factory != null)
        {
            var message = SecureUtil.CreateMessage(factory, data);
            if (message != null)
            {
                return GetDispatcher().Dispatch(message);
            }
        }

        return false;
    }

    internal bool IsCompatible(IMessageFactory factory)
    {
        return factory.Driver.ProtocolType == GetProtocolType();
    }

    protected internal virtual void Write(byte[] buffer, int offset, int count)
    {
        try
        {
            GetChannel().Write(buffer, offset, count);
            // The tick is recorded only after the channel write returns without throwing.
            UpdateLastWriteTick();
        }
        catch (ObjectDisposedException e)
        {
            // A disposed channel surfaces to callers as IOException, with the original kept as
            // inner exception.
            throw new IOException(ExceptionMessages.ChannelClosed(), e);
        }
    }

    private void UpdateLastWriteTick()
    {
        _lastWriteTick = Environment.TickCount;
    }

    private sealed partial class PingState
    {
        public byte[] payload;
        public bool retriesEnabled;
        public CommunicationChannelBase owner;
        public RetryTimer pingSession;
    }
}
