using System;

namespace IXRIREL.Utilities
{
    public sealed partial class PanelModelData
    {
        /// <summary>
        /// Whether the firmware from can be upgraded to the firmware to (joined from the EvteTix
        /// family's PanelModelData): only a newer protocol is an upgrade. IXRIREL's model data names
        /// no migration limit, so wantException is never thrown.
        /// </summary>
        public bool CheckForUpgrade(string from, string to, Exception wantException)
        {
            return new PanelVersion(from).Protocol < new PanelVersion(to).Protocol;
        }
    }
}
