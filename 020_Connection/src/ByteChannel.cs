using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Ace;

namespace SYTELOR.Panel.Connection
{
    /// <summary>
    /// An in-memory channel (written from CDC4Connection's use): what is handed to TransactAsync is
    /// received by the channel's listeners, and what they write back is its result.
    /// </summary>
    internal sealed class ByteChannel : ICommunicationChannel
    {
        private readonly List<ICommunicationChannelListener> listeners = new List<ICommunicationChannelListener>();
        private readonly MemoryStream written = new MemoryStream();

        public void Write(byte[] buffer, int offset, int count)
        {
            lock (written)
                written.Write(buffer, offset, count);
        }

        public bool AddListener(ICommunicationChannelListener listener)
        {
            lock (listeners)
            {
                if (listeners.Contains(listener))
                    return false;
                listeners.Add(listener);
                return true;
            }
        }

        public bool RemoveListener(ICommunicationChannelListener listener)
        {
            lock (listeners)
                return listeners.Remove(listener);
        }

        internal async Task<byte[]> TransactAsync(byte[] data)
        {
            lock (written)
                written.SetLength(0);
            ICommunicationChannelListener[] targets;
            lock (listeners)
                targets = listeners.ToArray();
            if (data != null)
                foreach (var listener in targets)
                    listener.OnData(this, new CommunicationChannelDataReceivedEventArgs(data, 0, data.Length));
            await Task.Delay(100);
            lock (written)
                return written.ToArray();
        }
    }

    /// <summary>
    /// The listener of the local panel CDC4Connection opens on a ByteChannel; it takes no part.
    /// </summary>
    internal sealed class ChannelListener : IListener
    {
    }

    public partial class CDC4Connection
    {
        private sealed partial class ProbeContext
        {
            internal ProbeSettings CreateSettings()
            {
                return new ProbeSettings(owner);
            }

            /// <summary>
            /// Called by the password probe when a try timed out.
            /// </summary>
            internal void OnPasswordProbe()
            {
                if (owner.GetFailureLog() != null && owner.GetFailureLog().LogOn)
                    owner.GetFailureLog().Write("Password probe timed out.");
            }
        }

        private sealed partial class ImageUploadContext
        {
            /// <summary>
            /// Sends the image data over the host connection's channel and completes the waiting open.
            /// </summary>
            internal void UploadImage(object state)
            {
                try
                {
                    ((ICommunicationChannel)context.connection.Channel).Write(imageData, 0, imageData.Length);
                    completion.SetResult(true);
                }
                catch (Exception e)
                {
                    completion.SetException(e);
                }
            }
        }

        private sealed partial class ProbeSettings
        {
            internal sealed partial class ProbeSettingsCapture
            {
                internal string LoadPassword()
                {
                    return owner.events.GetConnectionPassword();
                }
            }
        }
    }
}

namespace SYTELOR.Panel.Connection
{
    /// <summary>
    /// The task form of a sender's BeginSend/EndSend, as CDC4Connection.SendWithTimeout calls it on any sender.
    /// </summary>
    internal static class SenderExtensions
    {
        internal static System.Threading.Tasks.Task<IMessage> SendAsync(this ISender sender, IMessage message, int timeout, int retries)
        {
            return System.Threading.Tasks.Task<IMessage>.Factory.FromAsync(
                (callback, state) => sender.BeginSend(message, timeout, retries, callback, state), sender.EndSend, null);
        }
    }
}
