using System;
using System.Collections.Generic;

namespace Ace.Ats
{
    /// <summary>
    /// Link driver of a panel: frames, sequence numbers, acknowledgements, resends, polling and the
    /// cipher of the link run in the ping channel; this class sends messages and hands what the
    /// panel reports to the listeners.
    /// </summary>
    public abstract class AtsPanel : ISender, INotifier, IDisposable
    {
        private readonly PingChannel link;
        private readonly MessageDispatcher dispatcher;
        private readonly ClassicAddressingMode addressingMode;

        protected AtsPanel(int protocolType, ClassicAddressingMode addressingMode, int address)
        {
            this.addressingMode = addressingMode;
            link = new PingChannel(protocolType, address, 256);
            dispatcher = new MessageDispatcher(this);
            link.SetDispatcher(dispatcher);
        }

        public ICommunicationChannel Channel
        {
            get { return link.GetChannel(); }
        }

        public int Address
        {
            get { return link.Address; }
        }

        public ClassicAddressingMode AddressingMode
        {
            get { return addressingMode; }
        }

        /// <summary>
        /// Factory of the messages the panel sends by itself; its driver must be of the panel's
        /// protocol type.
        /// </summary>
        public IMessageFactory EventMessageFactory
        {
            get { return link.GetMessageFactory(); }
            set { link.SetMessageFactory(value); }
        }

        public PingSettings PingSettings
        {
            get { return link.GetPingSettings(); }
            set { link.SetPingSettings(value); }
        }

        /// <summary>
        /// The link's polling mode; Default is the link's own, pings (see PingSettings), the only
        /// polling the link has, and so is NONE (no polling beyond the pings): it refuses the other modes.
        /// </summary>
        public ClassicPollingMode Polling
        {
            get { return link.PollingMode; }
            set { link.PollingMode = value == ClassicPollingMode.Default || value == ClassicPollingMode.NONE ? ClassicPollingMode.Ping : value; }
        }

        public void Open(ICommunicationChannel channel, bool ownsChannel)
        {
            link.Attach(channel, ownsChannel);
            link.Initialize();
        }

        public void Close()
        {
            link.Detach();
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Sets the Twofish key of the link; null switches encryption off.
        /// </summary>
        public void SetEncryptionKey(byte[] key)
        {
            link.SetCipherKey(key);
        }

        public void SetEncryptionKey(CipherType cipherType, byte[] key)
        {
            link.SetCipher(cipherType == CipherType.AES256 ? CipherType.AES : cipherType, key);
        }

        public void AddListener(IListener listener)
        {
            dispatcher.AddListener(listener);
        }

        public void RemoveListener(IListener listener)
        {
            dispatcher.RemoveListener(listener);
        }

        public IAsyncResult BeginSend(IMessage message, int timeout, int retries, AsyncCallback callback, object state)
        {
            var data = SecureUtil.GetTagData(message, FrameFactory.IsDataTagId);
            var operation = new SendOperation(link, message.Factory, data, timeout, retries, callback, state);
            operation.Start();
            return operation;
        }

        public IMessage EndSend(IAsyncResult asyncResult)
        {
            var operation = (SendOperation)asyncResult;
            operation.WaitAndThrow();
            return operation.Result();
        }

        /// <summary>
        /// BeginSend/EndSend as a task.
        /// </summary>
        public System.Threading.Tasks.Task<IMessage> SendAsync(IMessage message, int timeout, int retries)
        {
            return System.Threading.Tasks.Task<IMessage>.Factory.FromAsync(BeginSend(message, timeout, retries, null, null), EndSend);
        }

        /// <summary>
        /// Sends tag data already encoded (for a device behind the panel); the reply is read with
        /// the factory.
        /// </summary>
        internal IAsyncResult BeginSend(IMessageFactory factory, byte[] data, int timeout, int retries, AsyncCallback callback, object state)
        {
            var operation = new SendOperation(link, factory, data, timeout, retries, callback, state);
            operation.Start();
            return operation;
        }

        /// <summary>
        /// Splits a message holding compound tags (0x7D, 0x7F) into single-tag messages.
        /// </summary>
        public static IEnumerable<IMessage> Split(IMessage message)
        {
            var messages = new List<IMessage>();
            FrameEncoder.SpliceExtMessage(message.Factory, SecureUtil.GetTagData(message, FrameFactory.IsDataTagId), messages);
            return messages;
        }

        /// <summary>
        /// One request: waits its turn on the link (polls and other requests), sends, resends on
        /// timeout, and reads the reply.
        /// </summary>
        private sealed class SendOperation : AsyncResult<IMessage>
        {
            private readonly PingChannel link;
            private readonly IMessageFactory factory;
            private readonly byte[] data;
            private readonly int timeout;
            private readonly int retries;
            private IDisposable turn;
            private RetryTimer timer;

            internal SendOperation(PingChannel link, IMessageFactory factory, byte[] data, int timeout, int retries, AsyncCallback callback, object state)
                : base(callback, state)
            {
                this.link = link;
                this.factory = factory;
                this.data = data;
                this.timeout = timeout;
                this.retries = retries;
            }

            internal void Start()
            {
                link.RegisterSubscriber(OnTurn);
            }

            private void OnTurn(IDisposable turn)
            {
                this.turn = turn;
                timer = new RetryTimer(timeout, retries, Send, Completed, null);
                link.SetPendingTimer(timer);
                timer.Start();
            }

            private void Send(object state, Action<object> sent, object sentState)
            {
                var frame = link.Encrypt(link.CreateResponse(data));
                link.Write(frame, 0, frame.Length);
                sent(sentState);
            }

            private void Completed(object state, byte[] response, Exception error)
            {
                link.ClearPendingTimer(timer);
                link.CloseSession(null, response, ignored => { });
                turn.Dispose();

                if (error != null)
                {
                    Complete(error);
                    return;
                }

                if (response == null)
                {
                    Complete(new TimeoutException());
                    return;
                }

                var reply = SecureUtil.CreateMessage(factory, response);
                if (reply == null)
                {
                    Complete(new AtsFaultException(ExceptionMessages.InvalidMessage()));
                    return;
                }

                SetResult(reply);
            }
        }
    }
}
