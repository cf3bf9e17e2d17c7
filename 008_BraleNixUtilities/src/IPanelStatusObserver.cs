using System;
using System.Collections.Generic;
using UdPluginApi.Utilities;

namespace BraleNix.Utilities
{
    public interface IPanelStatusObserver
    {
        void UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags);
        void UpdateAlarms(PanelStatusEvent[] alarms);
        void UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc);
        /// <summary>
        /// The bool result is returned to the caller; area and details are null when an event
        /// carries none.
        /// </summary>
        bool LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText,
          int? area, long? details);
        /// <summary>
        /// Reason is the exception that ended observation.
        /// </summary>
        void Cancelled(Exception reason);
        /// <summary>
        /// Unlike Cancelled, a warning does not end observation.
        /// </summary>
        void Warn(Exception warning);
        void Restarted();
    }
}
