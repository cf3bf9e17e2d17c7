using System;
using System.Security;
using System.Security.Permissions;

namespace BraleNix.Utilities
{
    /// <summary>
    /// A panel event (operation progress or independent state change) notification.
    /// </summary>
    public struct PanelStatusEvent
    {
        /// <summary>
        /// Gets the event purpose code.
        /// </summary>
        public readonly int Category;

        /// <summary>
        /// Gets the device type code.
        /// </summary>
        public readonly int DeviceType;

        /// <summary>
        /// Gets the device index
        /// </summary>
        public readonly int DeviceIndex;

        /// <summary>
        /// Gets the ID of the top-level database table handler layer status.
        /// </summary>
        public readonly int EventType;

        /// <summary>
        /// Comparison result of combined arrays of Key / Data fields of unique database indexes
        /// where all false values indicate full update.
        /// </summary>
        public readonly bool[] Areas;

        /// <summary>
        /// Initializes a new instance of the value holding class.
        /// </summary>
        public PanelStatusEvent(int category, int deviceType, int deviceIndex, int eventType,
                    bool[] areas)
        {
            this.Category = category;
            this.DeviceType = deviceType;
            this.DeviceIndex = deviceIndex;
            this.EventType = eventType;
            // The array is cloned, so later changes to the caller's array do not reach the event.
            // A null areas throws NullReferenceException.
            this.Areas = (bool[])areas.Clone();
        }
    }
}
