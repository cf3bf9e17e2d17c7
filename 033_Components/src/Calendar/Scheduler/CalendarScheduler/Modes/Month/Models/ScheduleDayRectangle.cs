/*
 * Holds a MonthViewSchedule reference, fixed by the constructor, plus IsStart and IsEnd flags that
 * raise no change notifications.
 */
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Month.Models
{
	internal sealed class ScheduleDayRectangle : ViewModelBase
	{
		public ScheduleDayRectangle(MonthViewSchedule monthViewSchedule)
		{
			MonthViewSchedule = monthViewSchedule;
		}

		public MonthViewSchedule MonthViewSchedule { get; private set; }
		public bool IsStart { get; set; }
		public bool IsEnd { get; set; }
	}
}
