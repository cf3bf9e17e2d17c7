/*
 * Wraps a connected TCP socket. Each constructor ends by posting an asynchronous receive, and each
 * completion delivers the bytes to DataReceived before posting the next receive, so one receive is
 * pending at a time. A zero-byte receive means the peer closed; the socket is then disposed and an
 * EndOfStreamException is forwarded. Any other failure is forwarded and stops the loop.
 */
using System;
using System.Net;
using System.IO;
using System.Net.Sockets;

namespace Ace.Communication
{
    public class TcpCommunicationChannel : AbstractCommunicationChannel
    {
        public TcpCommunicationChannel(IPAddress address, int port)
        {
            m_socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            m_socket.Connect(address, port);
            ExpectData();
        }

        public TcpCommunicationChannel(string host, int port)
        {
            // Always creates an IPv4 socket, whatever addresses the host resolves to.
            m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_socket.Connect(host, port);
            ExpectData();
        }

        public TcpCommunicationChannel(Socket socket)
        {
            // The socket must already be connected, since receiving starts at once.
            m_socket = socket;
            ExpectData();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Blocking send on the caller's thread; errors propagate to the caller rather than
            // through ForwardException.
            m_socket.Send(buffer, offset, count, SocketFlags.None);
        }

        protected override void Dispose(bool explicitDispose)
        {
            try
            {
                if (explicitDispose)
                {
                    m_socket.Dispose();
                }
            }
            finally
            {
                base.Dispose(explicitDispose);
            }
        }
        #region Private Helper Methods
        private void WaitForData(IAsyncResult ar)
        {
            try
            {
                int count = m_socket.EndReceive(ar);

                if (count == 0)
                {
                    // remote host closed the connection (FIN)
                    m_socket.Dispose();
                    ForwardException(new EndOfStreamException(ErrorMessages.EndOfStream()));
                    return;
                }

                if (count > 0)
                {
                    DataReceived(m_buffer, 0, count);
                }

                // Reposted only after DataReceived returns, so the shared m_buffer is not
                // overwritten while listeners read it.
                ExpectData();
            }
            catch (Exception exception)
            {
                ForwardException(exception);
            }
        }
        private void ExpectData()
        {
            m_socket.BeginReceive(m_buffer, 0, m_buffer.Length, SocketFlags.None, WaitForData, m_socket);
        }
        #endregion
        #region Private Member Variables
        private readonly Socket m_socket;
        private readonly byte[] m_buffer = new byte[4096];
        #endregion
    }
}
