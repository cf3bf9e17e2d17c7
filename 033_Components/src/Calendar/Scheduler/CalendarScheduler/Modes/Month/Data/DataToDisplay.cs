/*
 * Carries one month's day view models and schedule view models together, as returned by the month
 * view service.
 */
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Month.Models;
using System.Collections.Generic;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Month.Data
{
	internal sealed class DataToDisplay
	{
		public List<DayOfTheMonthViewModel> DayOfTheMonthViewModels { get; set; }
		public List<MonthViewSchedule> MonthViewSchedules { get; set; }
	}
}
