using System;

namespace Classic.Utilities
{
	/// <summary>
	/// The minimal time zone information.
	/// </summary>
	public class AtsTimeZoneInfo
	{
		/// <summary>
		/// Indexed by the UTC offset index; entries 0 to 16 are east of UTC in rising order, then
		/// 17 to 29 run from -11 hours back toward UTC.
		/// </summary>
		private static readonly TimeSpan[] OffsetTable = CreateOffsetTable();

		private readonly int utc;
		private readonly int startDaylightMonth;
		private readonly int startDaylightWeek;
		private readonly int endDaylightMonth;
		private readonly int endDaylightWeek;

		private static TimeSpan[] CreateOffsetTable()
		{
			return new TimeSpan[]{
				new TimeSpan(0, 0, 0, 0, 0),
				new TimeSpan(0, 1, 0, 0, 0),
				new TimeSpan(0, 2, 0, 0, 0),
				new TimeSpan(0, 3, 0, 0, 0),
				new TimeSpan(0, 3, 30, 0, 0),
				new TimeSpan(0, 4, 0, 0, 0),
				new TimeSpan(0, 5, 0, 0, 0),
				new TimeSpan(0, 5, 30, 0, 0),
				new TimeSpan(0, 6, 0, 0, 0),
				new TimeSpan(0, 7, 0, 0, 0),
				new TimeSpan(0, 8, 0, 0, 0),
				new TimeSpan(0, 9, 0, 0, 0),
				new TimeSpan(0, 9, 30, 0, 0),
				new TimeSpan(0, 10, 0, 0, 0),
				new TimeSpan(0, 10, 30, 0, 0),
				new TimeSpan(0, 11, 0, 0, 0),
				new TimeSpan(0, 12, 0, 0, 0),
				new TimeSpan(0, -11, 0, 0, 0),
				new TimeSpan(0, -10, 0, 0, 0),
				new TimeSpan(0, -9, 0, 0, 0),
				new TimeSpan(0, -8, 0, 0, 0),
				new TimeSpan(0, -7, 0, 0, 0),
				new TimeSpan(0, -6, 0, 0, 0),
				new TimeSpan(0, -5, 0, 0, 0),
				new TimeSpan(0, -4, 0, 0, 0),
				new TimeSpan(0, -3, -30, 0, 0),
				new TimeSpan(0, -3, 0, 0, 0),
				new TimeSpan(0, -2, -30, 0, 0),
				new TimeSpan(0, -2, 0, 0, 0),
				new TimeSpan(0, -1, 0, 0, 0),
			};
		}

		/// <summary>
		/// Constructs.
		/// </summary>
		/// <param name="utc">UTC offset index.</param>
		/// <param name="startDaylightMonth">Start daylight month.</param>
		/// <param name="startDaylightWeek">Start daylight week.</param>
		/// <param name="endDaylightMonth">End daylight month.</param>
		/// <param name="endDaylightWeek">End daylight week.</param>
		public AtsTimeZoneInfo(int utc, int startDaylightMonth, int startDaylightWeek, int endDaylightMonth, int endDaylightWeek)
		{
			// The offset index must fall inside the offset table; months arrive zero based (0 to
			// 11) and weeks 1 to 5.
			if (utc < 0 || utc >= OffsetTable.Length)
				throw new ArgumentOutOfRangeException("utc");
			if (startDaylightMonth < 0 || startDaylightMonth > 11)
				throw new ArgumentOutOfRangeException("startDaylightMonth");
			if (endDaylightMonth < 0 || endDaylightMonth > 11)
				throw new ArgumentOutOfRangeException("endDaylightMonth");
			if (startDaylightWeek < 1 || startDaylightWeek > 5)
				throw new ArgumentOutOfRangeException("startDaylightWeek");
			if (endDaylightWeek < 1 || endDaylightWeek > 5)
				throw new ArgumentOutOfRangeException("endDaylightWeek");

			this.utc = utc;
			// Stored one based so it can go straight into the DateTime constructor; input 2
			// becomes March.
			this.startDaylightMonth = startDaylightMonth + 1;
			this.startDaylightWeek = startDaylightWeek;
			this.endDaylightMonth = endDaylightMonth + 1;
			this.endDaylightWeek = endDaylightWeek;
		}

		/// <summary>
		/// UTC offset index.
		/// </summary>
		public int Utc
		{
			get { return utc; }
		}
		/// <summary>
		/// Start month of daylight saving time.
		/// </summary>
		public int StartDaylightMonth
		{
			get { return startDaylightMonth; }
		}
		/// <summary>
		/// Start week of daylight saving time.
		/// </summary>
		public int StartDaylightWeek
		{
			get { return startDaylightWeek; }
		}
		/// <summary>
		/// End month of daylight saving time.
		/// </summary>
		public int EndDaylightMonth
		{
			get { return endDaylightMonth; }
		}
		/// <summary>
		/// End week of daylight saving time.
		/// </summary>
		public int EndDaylightWeek
		{
			get { return endDaylightWeek; }
		}

		/// <summary>
		/// Converts the specified UTC time to local time.
		/// </summary>
		/// <param name="utcTime">UTC time.</param>
		/// <remarks>
		/// The property <see cref="DateTime.Kind"/> must be <see cref="DateTimeKind.Utc"/>.
		/// </remarks>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="utcTime"/> is not UTC time.</exception>
		public DateTime ConvertToLocal(DateTime utcTime)
		{
			if (utcTime.Kind != DateTimeKind.Utc)
				throw new ArgumentOutOfRangeException("utcTime");

			// Daylight saving adds exactly one hour on top of the base offset.
			var localTime = utcTime.Add(OffsetTable[utc]);
			if (IsDaylightSaving(utcTime))
				localTime = localTime.AddHours(1);
			// The result is marked Unspecified because it is panel local time, not the machine's
			// local time.
			return DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified);
		}

		/// <summary>
		/// Returns the day of the month of the first Sunday, for example 7 when the 1st is a
		/// Monday.
		/// </summary>
		private static int GetWeekday(int year, int month)
		{
			switch (new DateTime(year, month, 1).DayOfWeek)
			{
			case DayOfWeek.Monday: return 7;
			case DayOfWeek.Tuesday: return 6;
			case DayOfWeek.Wednesday: return 5;
			case DayOfWeek.Thursday: return 4;
			case DayOfWeek.Friday: return 3;
			case DayOfWeek.Saturday: return 2;
			case DayOfWeek.Sunday: return 1;
			default: return 0;
			}
		}
		/// <summary>
		/// Returns the day of the month of the last Sunday; week 5 always means the last Sunday,
		/// even in months with only four.
		/// </summary>
		private static int GetWeekdayEnd(int year, int month)
		{
			var days = DateTime.DaysInMonth(year, month);
			switch (new DateTime(year, month, days).DayOfWeek)
			{
			case DayOfWeek.Sunday: return days;
			case DayOfWeek.Monday: return days - 1;
			case DayOfWeek.Tuesday: return days - 2;
			case DayOfWeek.Wednesday: return days - 3;
			case DayOfWeek.Thursday: return days - 4;
			case DayOfWeek.Friday: return days - 5;
			case DayOfWeek.Saturday: return days - 6;
			default: return 0;
			}
		}
		private static int GetDay(int year, int month, int week)
		{
			switch (week)
			{
			case 1: return GetWeekday(year, month);
			case 2: return GetWeekday(year, month) + 7;
			case 3: return GetWeekday(year, month) + 14;
			case 4: return GetWeekday(year, month) + 21;
			case 5: return GetWeekdayEnd(year, month);
			default: return 0;
			}
		}
		private bool IsDaylightSaving(DateTime utc)
		{
			// The rule year is taken from local time, so an instant near New Year is checked
			// against the rules of the local year.
			var year = utc.Add(OffsetTable[this.utc]).Year;

			var start = StartTime(year);
			var end = EndTime(year);
			// When the start comes after the end, as in the southern hemisphere, daylight time
			// spans the turn of the year. Equal start and end means no daylight time.
			if (start < end)
				return utc >= start && utc < end;
			else
				return start > end && (utc >= start || utc < end);
		}
		private DateTime StartTime(int year)
		{
			var time = GetDay(year, startDaylightMonth, startDaylightWeek);
			// Transitions happen at 02:00 standard local time; the value is marked Utc only so
			// that subtracting the offset gives a UTC instant.
			var local = new DateTime(year, startDaylightMonth, time, 2, 0, 0, 0, DateTimeKind.Utc);
			return local.Add(-OffsetTable[this.utc]);
		}
		private DateTime EndTime(int year)
		{
			var time = GetDay(year, endDaylightMonth, endDaylightWeek);
			var local = new DateTime(year, endDaylightMonth, time, 2, 0, 0, 0, DateTimeKind.Utc);
			return local.Add(-OffsetTable[this.utc]);
		}
	}
}
