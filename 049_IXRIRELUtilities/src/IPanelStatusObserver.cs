/*
 * Receives session updates: device flags as name-to-bool maps, alarm arrays, a time with month,
 * week and UTC fields, logged events, and cancellation and warnings as Exceptions. Only LogEvent
 * returns a value.
 */
using System;
using System.Collections.Generic;

namespace IXRIREL.Utilities
{
    public interface IPanelStatusObserver
    {
        void UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags);
        void UpdateAlarms(PanelStatusEvent[] alarms);
        void UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc);
        bool LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details);
        void Cancelled(Exception reason);
        void Warn(Exception warning);
    }
}
