using System;
using System.Threading;

namespace Ace.Communication
{
    /// <summary>
    /// Base of the communication channels: keeps the registered listeners and hands them the
    /// received data and the errors of the derived channel.
    /// </summary>
    public abstract class AbstractCommunicationChannel : ICommunicationChannel, IDisposable
    {
        public abstract void Write(byte[] buffer, int offset, int count);

        public bool AddListener(ICommunicationChannelListener listener)
        {
            ICommunicationChannelListener[] current = m_listeners, original;

            do
            {
                original = current;

                if (Array.IndexOf(original, listener) >= 0)
                {
                    return false;
                }

                var updated = new ICommunicationChannelListener[original.Length + 1];
                original.CopyTo(updated, 0);
                updated[original.Length] = listener;
                current = Interlocked.CompareExchange(ref m_listeners, updated, original);
            }
            while (current != original);

            return true;
        }

        public bool RemoveListener(ICommunicationChannelListener listener)
        {
            ICommunicationChannelListener[] current = m_listeners, original;

            do
            {
                original = current;
                int index = Array.IndexOf(original, listener);

                if (index < 0)
                {
                    return false;
                }

                var updated = new ICommunicationChannelListener[original.Length - 1];
                Array.Copy(original, 0, updated, 0, index);
                Array.Copy(original, index + 1, updated, index, original.Length - index - 1);
                current = Interlocked.CompareExchange(ref m_listeners, updated, original);
            }
            while (current != original);

            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~AbstractCommunicationChannel()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool explicitDispose)
        {
            if (explicitDispose)
            {
                m_listeners = new ICommunicationChannelListener[0];
            }
        }

        /// <summary>
        /// Passes received data to every registered listener.
        /// </summary>
        protected void DataReceived(byte[] buffer, int offset, int count)
        {
            var eventArgs = new CommunicationChannelDataReceivedEventArgs(buffer, offset, count);

            foreach (var listener in m_listeners)
            {
                listener.OnData(this, eventArgs);
            }
        }

        /// <summary>
        /// Passes an error of the channel to every registered listener.
        /// </summary>
        protected void ForwardException(Exception exception)
        {
            var eventArgs = new UnhandledExceptionEventArgs(exception, false);

            foreach (var listener in m_listeners)
            {
                listener.OnError(this, eventArgs);
            }
        }

        private ICommunicationChannelListener[] m_listeners = new ICommunicationChannelListener[0];
    }
}
