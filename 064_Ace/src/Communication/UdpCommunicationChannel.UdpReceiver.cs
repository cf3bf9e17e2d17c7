using System;
using System.Net;
using System.Net.Sockets;

namespace Ace.Communication
{
    public partial class UdpCommunicationChannel
    {
        private sealed partial class UdpReceiver
        {
            ~UdpReceiver()
            {
                Release(false);
            }

            /// <summary>
            /// Links the channel to the receiver of its local port, creating the receiver for the
            /// first channel. Datagrams are routed to channels by the sender's address.
            /// </summary>
            internal static UdpReceiver Acquire(int port, UdpCommunicationChannel channel)
            {
                lock (s_leases)
                {
                    UdpReceiver receiver;

                    if (!s_leases.TryGetValue(port, out receiver))
                    {
                        receiver = new UdpReceiver(port);
                        s_leases.Add(port, receiver);
                    }

                    lock (receiver.m_syncObject)
                    {
                        receiver.m_weakListeners[channel.GetRemoteAddress()] = new WeakReference(channel);
                    }

                    return receiver;
                }
            }

            /// <summary>
            /// Unlinks the channel; the last channel of the port closes the receiver.
            /// </summary>
            internal void Release(UdpCommunicationChannel channel)
            {
                lock (s_leases)
                {
                    lock (m_syncObject)
                    {
                        IPAddress address = channel.GetRemoteAddress();
                        WeakReference reference;

                        if (m_weakListeners.TryGetValue(address, out reference) && reference.Target == channel)
                        {
                            m_weakListeners.Remove(address);
                        }

                        if (m_weakListeners.Count != 0)
                        {
                            return;
                        }
                    }

                    s_leases.Remove(m_port);
                }

                Dispose();
            }

            internal void Write(byte[] data, IPEndPoint destination)
            {
                m_client.Send(data, data.Length, destination);
            }

            private void Release(bool explicitRelease)
            {
                if (explicitRelease)
                {
                    m_client.Close();
                }
            }

            private static void OnReceive(IAsyncResult ar)
            {
                var receiver = ((WeakReference)ar.AsyncState).Target as UdpReceiver;

                if (receiver == null)
                {
                    return;
                }

                byte[] payload;
                IPEndPoint remote = null;

                try
                {
                    payload = receiver.m_client.EndReceive(ar, ref remote);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    payload = null;
                }

                if (payload != null)
                {
                    UdpCommunicationChannel channel = null;

                    lock (receiver.m_syncObject)
                    {
                        WeakReference reference;

                        if (receiver.m_weakListeners.TryGetValue(remote.Address, out reference))
                        {
                            channel = reference.Target as UdpCommunicationChannel;
                        }
                    }

                    channel?.OnDatagramReceived(payload);
                }

                try
                {
                    receiver.m_client.BeginReceive(OnReceive, receiver.m_weakReference);
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }
    }
}
