// Joined from IXRIREL's LiveEventLogItem (044) into BraleNix's namespace.
using BraleNix.Utilities;
using System;

namespace BraleNix.CommandControl
{
    /// <summary>
    /// One row of the live event log, shown through display-named properties; names come from the
    /// enum types held in the static Types.
    /// </summary>
    public class LiveEventLogItem
    {
        private readonly DateTime eventTimestampUtc;
        private readonly int uniqueId;
        private readonly int category;
        private readonly int eventId;
        private readonly int eventSource;
        private readonly int sourceId;
        private readonly int? area;
        private readonly string sourceName;
        private readonly long? details;
        /// <summary>
        /// Shared by every item; must be set before any display property is read, or they throw.
        /// </summary>
        private static Types eventLogTypes;

        public LiveEventLogItem(DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string sourceName, int? area, long? details)
        {
            // Taken as UTC regardless of its Kind; DataTime forces the Kind before converting.
            this.eventTimestampUtc = timeStamp;
            this.uniqueId = uniqueId;
            this.category = category;
            this.eventId = eventId;
            this.eventSource = eventSource;
            this.sourceId = sourceId;
            this.area = area;
            this.details = details;
            this.sourceName = sourceName;
        }

        public int EventId => eventId;

        public static Types Types
        {
            get => LiveEventLogItem.eventLogTypes;
            set => LiveEventLogItem.eventLogTypes = value;
        }

        [LocalizedDisplayName("s_dateTime")]
        public string DataTime
        {
            get
            {
                // SpecifyKind relabels without shifting the value, so a Local or Unspecified stamp
                // is still read as UTC.
                var dateTimeUtc = DateTime.SpecifyKind(eventTimestampUtc, DateTimeKind.Utc);
                return Types.AtsTimeZone.ConvertToLocal(dateTimeUtc).ToString();
            }
        }

        [LocalizedDisplayName("s_eventType")]
        public string EventType => Enum.GetName(Types.EventTypeEnum, this.eventId);

        [LocalizedDisplayName("s_eventSrc")]
        public string EventSrc => Enum.GetName(Types.EventSourceEnum, this.eventSource);

        [LocalizedDisplayName("s_eventSrcId")]
        public string SrcId { get => this.sourceId.ToString(); }

        [LocalizedDisplayName("EVENT_SRC_NAME")]
        public string EventSrcName { get => this.sourceName; }

        [LocalizedDisplayName("s_evCategory")]
        public string Category => Enum.GetName(Types.EventCategoryEnum, this.category);

        /// <summary>
        /// Null area shows as an empty string, while a null Detail stays null.
        /// </summary>
        [LocalizedDisplayName("AREA_NAME")]
        public string Area => this.area == null ? string.Empty : this.area.ToString();

        [LocalizedDisplayName("s_eventDetails")]
        public string Detail
        {
            get
            {
                // No details at all yields null rather than a name for zero.
                if (this.details == null) return null;
                var det = this.details.GetValueOrDefault();
                return EventLogUtils.GetName(this.eventId, det, Types.EventDetailTypes, null);
            }
        }
    }
}
