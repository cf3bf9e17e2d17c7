/*
 * Carries a device time change: a time offset, start and end months and weeks, and a utc integer.
 */
using System;

namespace UdPluginApi.Events
{
    public class EventUdDeviceTimeChangedParameters : EventArgs
    {
        public readonly int DeviceIdentifier;
        public readonly TimeSpan TimeSpan;
        public readonly int StartMonth;
        public readonly int StartWeek;
        public readonly int EndMonth;
        public readonly int EndWeek;
        public readonly int Utc;
        public EventUdDeviceTimeChangedParameters(int deviceIdentifier, TimeSpan timeSpan,
            int startMonth, int startWeek, int endMonth, int endWeek, int utc)
        {
            DeviceIdentifier = deviceIdentifier;
            TimeSpan = timeSpan;
            StartMonth = startMonth;
            StartWeek = startWeek;
            EndMonth = endMonth;
            EndWeek = endWeek;
            Utc = utc;
        }
        /// <summary>
        /// Example: device 3, TimeSpan.FromHours(1), 3, 5, 10, 5, 0 prints "device id: 3, timespan:
        /// 01:00:00, start month: 3, start week: 5, end month: 10, end week: 5, utc: 0".
        /// </summary>
        public override string ToString()
        {
            return string.Format("device id: {0}, timespan: {1}, start month: {2}, start week: {3}, end month: {4}, end week: {5}, utc: {6}", DeviceIdentifier, TimeSpan, StartMonth, StartWeek, EndMonth, EndWeek, Utc);
        }
    }
}
