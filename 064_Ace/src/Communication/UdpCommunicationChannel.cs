/*
 * Sends datagrams to one resolved destination and receives through a UdpReceiver acquired for the
 * receive port. Open resolves the host, records the destination and acquires the receiver; Close
 * releases it. Write copies the requested slice into its own array and hands it to the receiver
 * with the destination. OnDatagramReceived passes each payload unchanged to DataReceived.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;

namespace Ace.Communication
{
    public partial class UdpCommunicationChannel : AbstractCommunicationChannel
    {
        internal IPAddress GetRemoteAddress()
        {
            return m_destination.Address;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            lock (m_channelSyncObject)
            {
                if (m_lease == null)
                {
                    throw new IOException(ErrorMessages.CloseWithoutOpen());
                }

                // The copy makes the datagram exactly count bytes taken from offset, independent
                // of later changes to the caller's buffer.
                var data = new byte[count];
                Buffer.BlockCopy(buffer, offset, data, 0, count);
                m_lease.Write(data, m_destination);
            }
        }

        public void Open(string hostName, int destinationPort, int receivePort)
        {
            // Uses the first address that DNS returns.
            IPAddress destinationAddress = Dns.GetHostAddresses(hostName)[0];
            m_destination = new IPEndPoint(destinationAddress, destinationPort);

            // ref-count and link m_lease to appropriate UDP port
            lock (m_channelSyncObject)
            {
                // A second Open without Close throws.
                if (m_lease != null)
                {
                    throw new InvalidOperationException(ErrorMessages.CanNotReOpen());
                }

                m_lease = UdpReceiver.Acquire(receivePort, this);
            }
        }

        public void Close()
        {
            lock (m_channelSyncObject)
            {
                UdpReceiver lease = m_lease;

                // Clearing m_lease before Release makes repeated Close calls, including the one
                // from Dispose, do nothing.
                if (lease != null)
                {
                    m_lease = null;
                    lease.Release(this);
                }
            }
        }
        #region Private Member Methods
        internal void OnDatagramReceived(byte[] payload)
        {
            DataReceived(payload, 0, payload.Length);
        }
        #endregion
        protected override void Dispose(bool explicitDispose)
        {
            try
            {
                if (explicitDispose)
                {
                    Close();
                }
            }
            finally
            {
                base.Dispose(explicitDispose);
            }
        }
        #region Private Member Variables
        private UdpReceiver m_lease;
        private IPEndPoint m_destination;
        private object m_channelSyncObject = new object();
        #endregion

        private sealed partial class UdpReceiver : IDisposable
        {
            public UdpReceiver(int port)
            {
                m_syncObject = new object();
                m_port = port;
                m_weakListeners = new Dictionary<IPAddress, WeakReference>();
                // The pending receive holds only a weak reference to this receiver as its state,
                // and the callback is static, so the outstanding receive alone does not keep the
                // receiver reachable.
                m_weakReference = new WeakReference(this);
                // Binding the UdpClient throws if the port is already in use.
                m_client = new UdpClient(m_port);
                m_client.BeginReceive(UdpReceiver.OnReceive, m_weakReference);
            }
            public void Dispose()
            {
                Release(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Receivers keyed by local port, static so they are shared across the process.
            /// </summary>
            private static readonly IDictionary<int, UdpReceiver> s_leases = new Dictionary<int, UdpReceiver>();
            /// <summary>
            /// Channels held weakly and keyed by IP address.
            /// </summary>
            private readonly IDictionary<IPAddress, WeakReference> m_weakListeners;
            private readonly int m_port;
            private readonly WeakReference m_weakReference;
            private readonly UdpClient m_client;
            private readonly object m_syncObject;
        }
    }
}
