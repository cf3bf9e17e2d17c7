/*
 * Carries one status event's category, device type, device index, event type and per-area flags as
 * read-only fields. The constructor clones areas, so later changes to the caller's array do not
 * show here.
 */
using System;

namespace ZENBEZA.Utilities
{
    public struct PanelStatusEvent
    {
        public readonly Int32 Category;
        public readonly Int32 DeviceType;
        public readonly Int32 DeviceIndex;
        public readonly Int32 EventType;
        public readonly Boolean[] Areas;

        public PanelStatusEvent(Int32 category, Int32 deviceType, Int32 deviceIndex, Int32 eventType, Boolean[] areas)
        {
            Category = category;
            DeviceType = deviceType;
            DeviceIndex = deviceIndex;
            EventType = eventType;
            Areas = (Boolean[])areas.Clone();
        }
    }
}
