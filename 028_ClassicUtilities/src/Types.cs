/*
 * Bundles a time-zone object with four System.Type references for event type, source, category and
 * detail. All are plain settable properties; the constructor sets none, so each stays null until
 * assigned and callers must check.
 */
using System;

namespace Classic.Utilities
{
    public class Types
    {
        private AtsTimeZoneInfo _atsTimeZone;
        /// <summary>
        /// Stored as Type values, not instances; nothing here checks that an assigned type is an
        /// enum.
        /// </summary>
        private Type _eventTypeEnum;
        private Type _eventSourceEnum;
        private Type _eventCategoryEnum;
        private Type _eventDetailEnum;

        public Types() { }

        public AtsTimeZoneInfo AtsTimeZone
        {
            get { return _atsTimeZone; }
            set { this._atsTimeZone = value; }
        }

        public Type EventTypeEnum
        {
            get
            {
                return _eventTypeEnum;
            }
            set { _eventTypeEnum = value; }
        }

        public Type EventSourceEnum
        {
            get
            {
                return _eventSourceEnum;
            }
            set { _eventSourceEnum = value; }
        }


        public Type EventCategoryEnum
        {
            get
            {
                return _eventCategoryEnum;
            }
            set { _eventCategoryEnum = value; }
        }

        public Type EventDetailEnum
        {
            get
            {
                return _eventDetailEnum;
            }
            set { _eventDetailEnum = value; }
        }
    }
}
