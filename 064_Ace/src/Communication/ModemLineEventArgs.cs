/*
 * Tells OnLine handlers whether the modem channel is now in data mode (true) or back in command
 * mode (false).
 */
using System;

namespace Ace.Communication
{
    public class ModemLineEventArgs
        : EventArgs
    {
        /// <summary>
        /// Reused for every event; the flag is assigned only in the constructor, so these instances
        /// never change.
        /// </summary>
        public static readonly ModemLineEventArgs Online = new ModemLineEventArgs(true);
        public static readonly ModemLineEventArgs Offline = new ModemLineEventArgs(false);

        private bool m_dataMode;

        public ModemLineEventArgs(bool dataMode)
        {
            Assign(dataMode);
        }

        public bool DataMode
        {
            get
            {
                return m_dataMode;
            }
        }

        private void Assign(bool dataMode)
        {
            m_dataMode = dataMode;
        }
    }
}
