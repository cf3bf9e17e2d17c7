/*
 * Turns one live event record into read-only string properties that a table can bind to, each
 * tagged with a localized column name. The raw numbers are stored as given and turned into text
 * only when a property is read. That uses the static Types for time zone, enum and detail lookups,
 * so Types must be set before any display property is read.
 */
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using System;

using System.Linq;

namespace ZENBEZA.CommandControl
{
    /// <summary>
    /// Wraps EventLogUtils so that certain UD tables can bind to it
    /// </summary>
    public class LiveEventLogItem
    {
        private readonly DateTime eventDateTime;
        private readonly int uniqueId;
        private readonly int category;
        private readonly int eventId;
        private readonly int eventSource;
        private readonly int sourceId;
        private readonly int? area;
        /// <summary>
        /// May be null; EventSrcName and Detail then return null instead of text.
        /// </summary>
        private readonly EventLogUtils eventDetails;

        public LiveEventLogItem(DateTime timeStamp,

            int uniqueId,
            int category,
            int eventId,
            int eventSource,
            int sourceId,
            int? area,

            EventLogUtils details)
        {
            eventDateTime = timeStamp;


            this.uniqueId = uniqueId;
            this.category = category;
            this.eventId = eventId;
            this.eventSource = eventSource;
            this.sourceId = sourceId;
            this.area = area;
            eventDetails = details;
        }


        public int EventId { get { return (eventId); } }

        /// <summary>
        /// Static and shared by every item, so one assignment changes how all instances format
        /// their values.
        /// </summary>
        public static Types Types { get; set; }

        /// <summary>
        /// SpecifyKind only relabels the stored ticks as UTC without shifting them, so the
        /// timestamp given to the constructor must already be UTC before it is converted to local
        /// time.
        /// </summary>
        [LocalizedDisplayName("s_dateTime")]
        public string DataTime => Types.AtsTimeZone.ConvertToLocal(DateTime.SpecifyKind(eventDateTime, DateTimeKind.Utc)).ToString();

        /// <summary>
        /// Enum.GetName returns null when eventId matches no member of the configured enum type,
        /// which leaves the cell empty.
        /// </summary>
        [LocalizedDisplayName("s_eventType")]
        public string EventType => Enum.GetName(Types.EventTypeEnum, eventId);

        [LocalizedDisplayName("s_eventSrc")]
        public string EventSrc => Enum.GetName(Types.EventSourceEnum, eventSource);

        [LocalizedDisplayName("s_eventSrcId")]
        public string SrcId => sourceId.ToString();

        /// <summary>
        /// The reference name of a controller if this even was sourced from one
        /// </summary>
        [LocalizedDisplayName("EVENT_SRC_NAME")]
        public string EventSrcName => eventDetails == null ? null : eventDetails.EventText;

        [LocalizedDisplayName("s_evCategory")]
        public string Category => Enum.GetName(Types.EventCategoryEnum, category);

        /// <summary>
        /// A missing area gives an empty string rather than null. For example, area null gives ""
        /// and area 4 gives "4".
        /// </summary>
        [LocalizedDisplayName("AREA_NAME")]
        public string Area
        {
            get
            {
                if (area.HasValue == false)
                    return string.Empty;

                return area.ToString();
            }
        }

        /// <summary>
        /// Without a details object this is null; otherwise formatting is passed on with the shared
        /// detail types and a null second argument.
        /// </summary>
        [LocalizedDisplayName("s_eventDetails")]
        public string Detail => eventDetails?.GetDetails(Types.EventDetailTypes, null);
    }
}
