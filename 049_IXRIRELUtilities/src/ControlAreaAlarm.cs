using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using IXRIREL.Config;

namespace IXRIREL.Utilities
{
	/// <summary>
	/// ControlAreaAlarm.
	/// </summary>
	public class ControlAreaAlarm
	{
		private readonly Kind kind;
		private readonly Details details;

		/// <summary>
		/// Constructs.
		/// </summary>
		/// <param name="kind">Kind.</param>
		/// <param name="details">Details.</param>
		public ControlAreaAlarm(Kind kind, Details details)
		{
			this.kind = kind;
			this.details = details;
		}

		/// <summary>
		/// Key.
		/// </summary>
		public Kind Key
		{
			get { return kind; }
		}
		/// <summary>
		/// Value.
		/// </summary>
		public Details Value
		{
			get { return details; }
		}

		/// <summary>
		/// Converts to a ListViewItem instance with <see cref="Tag"/> property set.
		/// </summary>
		/// <param name="imageIndexes">List of image indexes mapped to the first sub-item for <see cref="ListView"/> to display.</param>
		public ListViewItem AsListViewItem(params ClassID[] imageIndexes)
		{
			return new ListViewItem(this.Key.ToString())
			{
				ImageIndex = Array.FindIndex(imageIndexes, x => x == Key.ClassId),
				Tag = this,
			};
		}

		/// <summary>
		/// Alarm details.
		/// </summary>
		public struct Details
		{
			private readonly short eventId;
			private readonly int[]? areas;
			private readonly EventCategory eventCategory;

			/// <summary>
			/// Constructs.
			/// </summary>
			/// <param name="eventId">Event Id.</param>
			/// <param name="areas">Controlled areas.</param>
			/// <param name="eventCategory">Category.</param>
			public Details(short eventId, int[]? areas, EventCategory eventCategory)
			{
				this.eventId = eventId;
				// The array is copied in and copied again on every read so the struct stays
				// immutable; null reads back as an empty array.
				this.areas = areas != null ? (int[])areas.Clone() : null;
				this.eventCategory = eventCategory;
			}
			/// <summary>
			/// Event Id.
			/// </summary>
			public short EventId
			{
				get { return eventId; }
			}
			/// <summary>
			/// Controlled areas.
			/// </summary>
			public int[] Areas
			{
				get
				{
					return this.areas == null ? new int[0] : (int[])this.areas.Clone();
				}
			}
			/// <summary>
			/// Category.
			/// </summary>
			public EventCategory EventCategory
			{
				get { return this.eventCategory; }
			}
		}
		/// <summary>
		/// Alarm kind.
		/// </summary>
		public struct Kind
		{
			private readonly EventType eventType;
			private readonly ClassID classId;
			private readonly short objectNumber;

			/// <summary>
			/// Constructs.
			/// </summary>
			/// <param name="eventType">EventType.</param>
			/// <param name="classId">ClassID.</param>
			/// <param name="objectNumber">ObjectNumber.</param>
			public Kind(EventType eventType, ClassID classId, short objectNumber)
			{
				this.eventType = eventType;
				this.classId = classId;
				this.objectNumber = objectNumber;
			}

			/// <summary>
			/// EventType.
			/// </summary>
			public EventType EventType
			{
				get { return eventType; }
			}
			/// <summary>
			/// ClassID.
			/// </summary>
			public ClassID ClassId
			{
				get { return classId; }
			}
			/// <summary>
			/// ObjectNumber.
			/// </summary>
			public short ObjectNumber
			{
				get { return objectNumber; }
			}

			/// <summary>
			/// Serves as a hash function.
			/// </summary>
			/// <returns><see cref="int"/>; A hash code of this object.</returns>
			public override int GetHashCode()
			{
				// Packs the event type into the high byte and the class id into the next; the
				// object number is sign extended, so negative numbers spread into the upper bits.
				return ((int)this.eventType << 24) ^ ((int)this.classId << 16) ^ this.objectNumber;
			}
			/// <summary>
			/// Determines whether the specified System.Object is equal to the current <see cref="Kind"/>.
			/// </summary>
			/// <param name="obj"><see cref="object"/>; The object to compare with the current object.</param>
			/// <returns><c>true</c> if the specified System.Object is equal to the current <see cref="Kind"/>; otherwise, <c>false</c>.</returns>
			public override bool Equals(object? obj)
			{
				if (obj == null)
					return false;
				// An exact type check, so a boxed Kind matches only another Kind.
				if (obj.GetType() != typeof(Kind))
					return false;
				var n = (Kind)obj;
				return this.eventType == n.eventType
					&& this.classId == n.classId
					&& this.objectNumber == n.objectNumber;
			}
			/// <summary>
			/// Returns a <see cref="string"/> that represents the current <see cref="Kind"/>.
			/// </summary>
			/// <returns><see cref="string"/>; A <see cref="string"/> that represents the current <see cref="Kind"/>.</returns>
			public override string ToString()
			{
				return this.ToString(null);
			}
			/// <summary>
			/// Returns a <see cref="string"/> that represents the current <see cref="Kind"/> with a <see cref="IControlGeneric"/>.
			/// </summary>
			/// <param name="model">The <see cref="IControlGeneric"/>; An object includes an object name indexed by the <see cref="Kind"/>.</param>
			public string ToString(IControlGeneric? model)
			{
				var event_ = CultureResources.GetString(Dl500Resources.EventType2String + this.EventType.ToString());
				// The resource key is built from the numeric class id, so every ClassID used needs
				// a matching NumberString resource.
				var number_ = CultureResources.Format(Dl500Resources.NumberString + ((int)ClassId).ToString(), ObjectNumber);
				var objectName_ = (model != null) ? model.GetObjectName(EventLogUtils.ClassID2ATSDevices(ClassId), ObjectNumber) : null;
				if (!string.IsNullOrEmpty(objectName_))
					return string.Format("{0} {1}: {2}", number_, event_!, objectName_);
				return string.Format("{0}:{1}", number_, event_);
			}
		}
	}
}
