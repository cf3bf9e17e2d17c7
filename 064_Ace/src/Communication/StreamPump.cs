using System;
using System.IO;

namespace Ace.Communication
{
    /// <summary>
    /// Channel over a stream: a read loop delivers the blocks read to the listeners, writes go
    /// straight to the stream. End of stream and read errors end the loop and go to the listeners.
    /// </summary>
    internal sealed class StreamPump : AbstractCommunicationChannel
    {
        public StreamPump(Stream stream, bool ownsStream, int bufferSize)
        {
            m_stream = stream;
            m_ownsStream = ownsStream;
            m_buffer = new byte[bufferSize];
            ExpectData();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            m_stream.Write(buffer, offset, count);
        }

        protected override void Dispose(bool explicitDispose)
        {
            try
            {
                m_disposed = true;

                if (explicitDispose && m_ownsStream)
                {
                    m_stream.Dispose();
                }
            }
            finally
            {
                base.Dispose(explicitDispose);
            }
        }

        private void ExpectData()
        {
            m_stream.BeginRead(m_buffer, 0, m_buffer.Length, WaitForData, null);
        }

        private void WaitForData(IAsyncResult ar)
        {
            try
            {
                int count = m_stream.EndRead(ar);

                if (count == 0)
                {
                    if (!m_disposed)
                    {
                        ForwardException(new EndOfStreamException(ErrorMessages.EndOfStream()));
                    }

                    return;
                }

                DataReceived(m_buffer, 0, count);

                if (!m_disposed)
                {
                    ExpectData();
                }
            }
            catch (Exception exception)
            {
                if (!m_disposed)
                {
                    ForwardException(exception);
                }
            }
        }

        private readonly Stream m_stream;
        private readonly bool m_ownsStream;
        private readonly byte[] m_buffer;
        private volatile bool m_disposed;
    }
}
