/*
 * A mutable holder, filled in by its caller, for an AtsTimeZoneInfo, the System.Type objects of
 * the event, source, category and detail enums, and an EventDetailsEnumTypes value. Each property
 * is a plain get and set with no checks, so every value stays at its default until it is assigned;
 * the Type properties start as null.
 */
using System;
using ZalvaRel;
using IXRIREL.Utilities;

namespace IXRIREL.Utilities
{
	public class Types
	{
		AtsTimeZoneInfo _atsTimeZone;
		Type _eventType;
		Type _eventSourceType;
		Type _eventCategoryType;
		Type _eventDetailsType;
		EventDetailsEnumTypes _eventDetails;

		public Types()
		{			
		}		

		public AtsTimeZoneInfo AtsTimeZone 
		{
			get { return _atsTimeZone; }
			set { _atsTimeZone = value; }
		}

		public Type EventTypeEnum
		{
			get { return _eventType; }
			set { _eventType = value; }
		}

		public Type EventSourceEnum
		{
			get { return _eventSourceType; }
			set { _eventSourceType = value; }
		}

		public Type EventCategoryEnum
		{
			get { return _eventCategoryType; }
			set { _eventCategoryType = value; }
		}

		public Type EventDetailEnum
		{
			get { return _eventDetailsType; }
			set { _eventDetailsType = value; }
		}
		
		public EventDetailsEnumTypes EventDetailTypes
		{
			get { return _eventDetails; }
			set { _eventDetails = value; }
		}
	}
}
