namespace Ace.Communication
{
    public partial class ModemChannel
    {
        private sealed partial class ReceiveBuffer
        {
            internal void Reset()
            {
                m_tail = 0;
                m_line = 0;
            }

            /// <summary>
            /// Gathers one line up to CR or LF (or a full buffer); returns the index just past the
            /// end of the line, or -1 when the line is not complete yet.
            /// </summary>
            internal int Write(byte[] buffer, int offset, int count)
            {
                int end = offset + count;

                for (m_head = offset; m_head < end; m_head++)
                {
                    byte b = buffer[m_head];

                    if (b == 13 || b == 10)
                    {
                        m_line = m_tail;
                        m_tail = 0;
                        return m_head + 1;
                    }

                    m_buffer[m_tail++] = b;

                    if (m_tail == m_buffer.Length)
                    {
                        m_line = m_tail;
                        m_tail = 0;
                        return m_head + 1;
                    }
                }

                return -1;
            }

            internal byte[] CommitLine()
            {
                var line = new byte[m_line];
                System.Buffer.BlockCopy(m_buffer, 0, line, 0, m_line);
                m_line = 0;
                return line;
            }
        }

        private sealed partial class NoCarrierMatcher
        {
            internal void Reset()
            {
                m_lineOffset = 0;
            }

            /// <summary>
            /// Returns the index just past the CR or LF that follows NO CARRIER, or -1. The match
            /// state is kept across calls, so a match split over buffers is still found.
            /// </summary>
            internal int Write(byte[] buffer, int offset, int count)
            {
                int end = offset + count;

                while (offset < end)
                {
                    if (m_lineOffset == NoCarrierBytes.Length)
                    {
                        m_lineOffset = 0;

                        if (buffer[offset] == 13 || buffer[offset] == 10)
                        {
                            return offset + 1;
                        }
                    }
                    else if (buffer[offset] == NoCarrierBytes[m_lineOffset])
                    {
                        offset++;
                        m_lineOffset++;
                    }
                    else if (m_lineOffset == 0)
                    {
                        offset++;
                    }
                    else
                    {
                        m_lineOffset = 0;
                    }
                }

                return -1;
            }
        }
    }
}
