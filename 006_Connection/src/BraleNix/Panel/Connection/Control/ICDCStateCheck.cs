using BraleNix.Utilities;
using UdPluginApi.Controls;

namespace BraleNix.Panel.Connection.Control
{
    /// <summary>
    /// Door control commands; each takes a door id in the range 1-8 and reports success as a bool.
    /// </summary>
    public interface ICDCStateCheck : IPanelControl, System.IDisposable
    {
        /// <summary>
        /// Opens Lock State for a Door. Relay CDC to be Off
        /// </summary>
        /// <param name="doorId">The door identifier (1-8)</param>
        bool Open(short doorId);

        /// <summary>
        /// Opens Lock State for a Door for the time Specified. Relay CDC to be On
        /// </summary>
        /// <param name="doorId">The door identifier (1-8)</param>
        /// <param name="timeOpen">time to open in seconds(1-60)</param>
        bool TimeOpen(short doorId, byte timeOpen);

        /// <summary>
        /// Lock a Door. Relay CDC to be Off
        /// </summary>
        /// <param name="doorId">The door identifier (1-8)</param>
        bool Lock(short doorId);

        /// <summary>
        /// UnLock Door. Relay CDC to be On
        /// </summary>
        /// <param name="doorId">The door identifier (1-8)</param>
        bool Unlock(short doorId);

        /// <summary>
        /// Disable Door.
        /// </summary>
        /// <param name="doorId">The door identifier (1-8)</param>
        bool Disable(short doorId);

        /// <summary>
        /// Enables Door.
        /// </summary>
        /// <param name="doorId">The door identifier (1-8)</param>
        bool Enable(short doorId);
    }
}
