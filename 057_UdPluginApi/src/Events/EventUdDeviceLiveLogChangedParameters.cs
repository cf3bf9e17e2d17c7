/*
 * Carries one live log entry from a device: timestamp, ids, category, event and source data, plus
 * an optional area and details.
 */
using System;

namespace UdPluginApi.Events
{
    public class EventUdDeviceLiveLogChangedParameters : EventArgs
    {
        public readonly int DeviceIdentifier;
        public readonly DateTime TimeStamp;
        public readonly int UniqueId;
        public readonly int Category;
        public readonly int EventId;
        public readonly int EventSource;
        public readonly int SourceId;
        /// <summary>
        /// Area and Details are nullable, so an entry may omit them.
        /// </summary>
        public readonly int? Area;
        public readonly string EventSrcName;
        public readonly long? Details;
        /// <summary>
        /// sourceName is the eighth argument, before area, though its field is declared after Area.
        /// </summary>
        public EventUdDeviceLiveLogChangedParameters(int deviceIdentifier, DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string sourceName, int? area, long? details)
        {
            DeviceIdentifier = deviceIdentifier;
            TimeStamp = timeStamp;
            UniqueId = uniqueId;
            Category = category;
            EventId = eventId;
            EventSource = eventSource;
            SourceId = sourceId;
            Area = area;
            Details = details;
            EventSrcName = sourceName;

        }
        /// <summary>
        /// This yields the type's full name,
        /// "UdPluginApi.Events.EventUdDeviceLiveLogChangedParameters", without any entry data.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }
    }
}
