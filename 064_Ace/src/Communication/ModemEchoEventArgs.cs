/*
 * Carries one modem response line as text; the internal constructor decodes raw bytes with code
 * page 28591, one character per byte.
 */
using System;
using System.Text;

namespace Ace.Communication
{
    public class ModemEchoEventArgs
        : EventArgs
    {
        private string m_echo;

        public ModemEchoEventArgs(string echo)
        {
            m_echo = echo;
        }

        internal ModemEchoEventArgs(byte[] bytes)
            : this(Encoding.GetEncoding(28591).GetString(bytes))
        {
        }

        public string Echo
        {
            get
            {
                return m_echo;
            }
        }
    }
}
