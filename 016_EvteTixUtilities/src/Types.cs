/*
 * Holds time zone information, the System.Type objects of the enums used for event types, sources,
 * categories and details, and an EventDetailsEnumTypes value, each in its own field behind a plain
 * get/set property. A second namespace block adds the TableType enum.
 */
using System;


namespace EvteTix.Utilities
{
    public class Types
    {
        /// <summary>
        /// m_System is the backing field of AtsTimeZone.
        /// </summary>
        AtsTimeZoneInfo m_System;
        /// <summary>
        /// These fields hold System.Type objects, not enum values, and they stay null until a
        /// caller sets them.
        /// </summary>
        Type m_EventTypeEnum;
        Type m_EventSourceEnum;
        Type m_EventCategoryEnum;
        Type m_EventDetailEnum;
        EventDetailsEnumTypes m_eventDetailTypes;
        public Types()
        {
        }

        public AtsTimeZoneInfo AtsTimeZone
        {
            get
            {
                return m_System;
            }
            set
            {
                m_System = value;
            }
        }

        public Type EventTypeEnum
        {
            get
            {
                return m_EventTypeEnum;
            }
            set
            {
                m_EventTypeEnum = value;
            }
        }

        public Type EventSourceEnum
        {
            get
            {
                return m_EventSourceEnum;
            }
            set
            {
                m_EventSourceEnum = value;
            }
        }

        public Type EventCategoryEnum
        {
            get
            {
                return m_EventCategoryEnum;
            }
            set
            {
                m_EventCategoryEnum = value;
            }
        }

        public Type EventDetailEnum
        {
            get
            {
                return m_EventDetailEnum;
            }
            set
            {
                m_EventDetailEnum = value;
            }
        }

        public EventDetailsEnumTypes EventDetailTypes
        {
            get
            {
                return m_eventDetailTypes;
            }
            set
            {
                m_eventDetailTypes = value;
            }
        }  
    }
}

namespace EvteTix.Utilities
{
    /// <summary>
    /// Tables the configuration editor (012) names by TypeMaker.GetName.
    /// </summary>
    public enum TableType
    {
        /// <summary>
        /// TABLE_RELAY_MAP is 0 and TABLE_FUNCTION is 1, since neither has an explicit value.
        /// </summary>
        TABLE_RELAY_MAP,
        TABLE_FUNCTION
    }
}
