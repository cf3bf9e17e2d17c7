/*
 * A mutable holder for a time zone value and four System.Type references naming the event type,
 * source, category and detail enums. Each property just reads or writes its backing field with no
 * checks, so all of them keep their default until a caller sets them.
 */
namespace SYTELOR.Utilities
{
	using System;

	public class Types
	{
		private AtsTimeZoneInfo atsTimeZone;
		private Type eventTypeEnum;
		private Type eventSourceEnum;
		private Type eventCategoryEnum;
		private Type eventDetailEnum;

		public Types()
		{
		}

		public AtsTimeZoneInfo AtsTimeZone
		{
			get
			{
				return this.atsTimeZone;
			}

			set
			{
				this.atsTimeZone = value;
			}
		}

		/// <summary>
		/// Any Type may be assigned; nothing here checks that it is an enum.
		/// </summary>
		public Type EventTypeEnum
		{
			get
			{
				return this.eventTypeEnum;
			}

			set
			{
				this.eventTypeEnum = value;
			}
		}

		public Type EventSourceEnum
		{
			get
			{
				return this.eventSourceEnum;
			}

			set
			{
				this.eventSourceEnum = value;
			}
		}

		public Type EventCategoryEnum
		{
			get
			{
				return this.eventCategoryEnum;
			}

			set
			{
				this.eventCategoryEnum = value;
			}
		}

		public Type EventDetailEnum
		{
			get
			{
				return this.eventDetailEnum;
			}

			set
			{
				this.eventDetailEnum = value;
			}
		}
	}
}
