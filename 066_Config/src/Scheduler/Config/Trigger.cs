/*
 * Describes when a scheduled task fires: a recurrence type, a UTC start and end, and lists of days
 * of the month, days of the week and months. A trigger is built from an XmlNode whose children are
 * matched against the DataFormat element names, from a single timestamp, or by XmlSerializer
 * through the parameterless constructor. All of these chain into the private constructor, which
 * sets the defaults: enabled, OneTime, and empty lists. Both date setters relabel their values as
 * UTC, and Identifier, TaskIdentifier and EnabledEndDate are never serialized.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using RalroLin.Api;
using UdPluginApi.Plugin;
using ZalvaRel.IoC;

namespace Scheduler.Config
{
	#region Enums

	/// <summary>
	/// The XmlEnum attributes make the XML carry the numbers 0 to 4 rather than the member names.
	/// </summary>
	[Serializable]
	public enum TriggerType
	{
		[XmlEnum("0")]
		None = 0,//There could be trigger without type
		[XmlEnum("1")]
		OneTime = 1,
		[XmlEnum("2")]
		Daily = 2,
		[XmlEnum("3")]
		Weekly = 3,
		[XmlEnum("4")]
		Monthly = 4
	}

	#endregion Enums

	public class Trigger
	{
		#region Variables

		private DateTime endDate;

		private bool enabled;

		private bool enabledEndDate;

		private long identifier;

		private List<int> scheduleByDaysOfMonth;

		private List<int> scheduleByDaysOfWeek;
		private List<int> scheduleByMonths;
		private DateTime startDate;
		private long taskIdentifier;
		private TriggerType type;

		#endregion Variables

		#region Constructors 

		public Trigger(XmlNode node, PluginData plugin): this(DateTime.MinValue, DateTime.MinValue)
		{
			// Parsing happens only when the plugin resolves a non-null IUdSchedulerInfo and the
			// node carries the trigger root name, compared case-insensitively. Otherwise the
			// trigger keeps its defaults, with both dates at MinValue. Unrecognised children are
			// skipped, and a repeated scalar element overwrites the earlier value, while a
			// repeated list element appends to the list.
			if (plugin.TryResolve<IUdSchedulerInfo>(out var PluginInfo) &&
				PluginInfo != null &&
				node.Name.Equals(DataFormat.TriggerRootElement, StringComparison.InvariantCultureIgnoreCase))
			{
				foreach (XmlNode subNode in node.ChildNodes)
				{
					if (subNode.Name.Equals(DataFormat.TriggerElementEnabled, StringComparison.InvariantCultureIgnoreCase))
					{
						Enabled = Convert.ToBoolean(subNode.InnerText);
						continue;
					}

					if (subNode.Name.Equals(DataFormat.TriggerElementEndDate, StringComparison.InvariantCultureIgnoreCase))
					{
						// Convert.ToDateTime parses with the current culture, and ToUniversalTime
						// treats an unspecified value as local time. For example, 10:00 read on a
						// machine at UTC+2 is stored as 08:00 UTC.
						var toLocalDateTime = Convert.ToDateTime(subNode.InnerText);
						EndDate = toLocalDateTime.ToUniversalTime();
						continue;
					}

					if (subNode.Name.Equals(DataFormat.TriggerElementStartDate, StringComparison.InvariantCultureIgnoreCase))
					{
						var toLocalDateTime = Convert.ToDateTime(subNode.InnerText);
						StartDate = toLocalDateTime.ToUniversalTime();
						continue;
					}

					if (subNode.Name.Equals(DataFormat.TriggerElementType, StringComparison.InvariantCultureIgnoreCase))
					{
						// The cast does not validate its input, so a number outside 0 to 4 is
						// stored as an undefined TriggerType.
						Type = (TriggerType)Convert.ToInt32(subNode.InnerText);
						continue;
					}

					if (subNode.Name.Equals(DataFormat.TriggerElementDaysOfMonth, StringComparison.InvariantCultureIgnoreCase))
					{
						foreach (XmlNode daysNode in subNode.ChildNodes)
						{
							// The child element names are not checked: the inner text of every
							// child is parsed as an integer and appended to the list.
							ScheduleByDaysOfMonth.Add(Convert.ToInt32(daysNode.InnerText));
						}

						continue;
					}

					if (subNode.Name.Equals(DataFormat.TriggerElementDaysOfWeek, StringComparison.InvariantCultureIgnoreCase))
					{
						foreach (XmlNode daysNode in subNode.ChildNodes)
						{
							ScheduleByDaysOfWeek.Add(Convert.ToInt32(daysNode.InnerText));
						}

						continue;
					}

					if (subNode.Name.Equals(DataFormat.TriggerELementMonth, StringComparison.InvariantCultureIgnoreCase))
					{
						foreach (XmlNode daysNode in subNode.ChildNodes)
						{
							ScheduleByMonths.Add(Convert.ToInt32(daysNode.InnerText));
						}
					}
				}
				
				// EnabledEndDate is derived here rather than read from the XML. It is set only
				// when the end is strictly later than the start, so a missing end date, which
				// stays at MinValue, or an end equal to the start leaves it false.
				if (EndDate > StartDate)
				{
					EnabledEndDate = true;
				}
			}
		}

		/// <summary>
		/// Start and end are both set to the same moment, so EnabledEndDate remains false.
		/// </summary>
		public Trigger(DateTime now) : this(now, now)
		{ }

		[Obsolete("This default constructor is left only for serialization purposes")]
		public Trigger() : this(DateTime.UtcNow)
		{ }

		/// <summary>
		/// The lists are created first because the XML constructor adds to them. SpecifyKind only
		/// relabels the value as UTC and does not shift the clock time.
		/// </summary>
		private Trigger(DateTime start, DateTime end)
		{
			ScheduleByDaysOfMonth = new List<int>();
			ScheduleByMonths = new List<int>();
			ScheduleByDaysOfWeek = new List<int>();
			Enabled = true;
			Type = TriggerType.OneTime;
			StartDate = DateTime.SpecifyKind(start, DateTimeKind.Utc);
			EndDate = DateTime.SpecifyKind(end, DateTimeKind.Utc);
			Identifier = TaskIdentifier = 0;
		}

		#endregion Constructors

		#region Properties 

		[XmlElement("Enabled", IsNullable = false)]
		public Boolean Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		/// <summary>
		/// Because this property is ignored by XmlSerializer and never set by the private
		/// constructor, a deserialized trigger always has it false, whatever its dates are.
		/// </summary>
		[XmlIgnore]
		public Boolean EnabledEndDate
		{
			get
			{
				return enabledEndDate;
			}
			set
			{
				enabledEndDate = value;
			}
		}

		[XmlElement("EndDate")]
		public DateTime EndDate
		{
			get
			{
				return endDate;
			}
			set
			{
				// Assigning a local time keeps its clock digits and marks them as UTC; callers
				// have to convert the value themselves, as the XML constructor does.
				endDate = DateTime.SpecifyKind(value, DateTimeKind.Utc);
			}
		}

		/// <summary>
		/// Identifier and TaskIdentifier are not written to XML, and every constructor leaves them
		/// at 0.
		/// </summary>
		[XmlIgnore]
		public Int64 Identifier
		{
			get
			{
				return identifier;
			}
			set
			{
				identifier = value;
			}
		}

		/// <summary>
		/// This serializes as a ScheduleByDaysOfMonth element containing one DayOfMonth element per
		/// integer; the two lists below follow the same pattern.
		/// </summary>
		[XmlArray("ScheduleByDaysOfMonth")]
		[XmlArrayItem("DayOfMonth", typeof(Int32))]
		public List<Int32> ScheduleByDaysOfMonth
		{
			get
			{
				return scheduleByDaysOfMonth;
			}
			set
			{
				scheduleByDaysOfMonth = value;
			}
		}

		[XmlArray("ScheduleByDaysOfWeek")]
		[XmlArrayItem("DayOfWeek", typeof(Int32))]
		public List<Int32> ScheduleByDaysOfWeek
		{
			get
			{
				return scheduleByDaysOfWeek;
			}
			set
			{
				scheduleByDaysOfWeek = value;
			}
		}

		[XmlArray("ScheduleByMonths")]
		[XmlArrayItem("Month", typeof(Int32))]
		public List<Int32> ScheduleByMonths
		{
			get
			{
				return scheduleByMonths;
			}
			set
			{
				scheduleByMonths = value;
			}
		}

		[XmlElement("StartDate")]
		public DateTime StartDate
		{
			get
			{
				return startDate;
			}
			set
			{
				startDate = DateTime.SpecifyKind(value, DateTimeKind.Utc);
			}
		}

		[XmlIgnore]
		public Int64 TaskIdentifier
		{
			get
			{
				return taskIdentifier;
			}
			set
			{
				taskIdentifier = value;
			}
		}


		[XmlElement("TriggerType")]
		public TriggerType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		#endregion Properties
	}
}
