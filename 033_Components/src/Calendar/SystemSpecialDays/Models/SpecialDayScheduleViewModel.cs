/*
 * Holds one schedule's use of a special day and builds its time text from the start and end values
 * in minutes.
 */
using Components.Framework.Extensions;
using Components.Framework.Mvvm;

namespace Components.Calendar.SystemSpecialDays.Models
{
	public class SpecialDayScheduleViewModel : ViewModelBase
	{
		private const int MidnightInternal = 1440;

		public int Index { get; set; }
		public int SpecialDayIndex { get; set; }
		public string Name { get; set; }
		public int StartTime { get; set; }
		public int EndTime { get; set; }

		public string Time => CreateTimeString(StartTime, EndTime);

		private string CreateTimeString(int? startMinutes, int? endMinutes)
		{
			// The pair start 1440 with end 0 is passed to ToTimeString as two nulls. Any other
			// pair, for example 480 and 1020, is formatted as given.
			if (startMinutes == MidnightInternal && endMinutes == 0)
			{
				startMinutes = null;
				endMinutes = null;
			}

			return $"{startMinutes.ToTimeString(false)} - {endMinutes.ToTimeString(true)}";
		}
	}
}
