/*
 * Wraps a Schedule for the month grid with its display span, brush and recurrence flag. Only
 * IsVisible raises a change notification, so only it updates bindings live; MonthViewModel toggles
 * it when filters or a single schedule selection change.
 */
using Components.Api.Models;
using Components.Framework.Mvvm;
using System;
using System.Windows.Media;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Month.Models
{
	internal sealed class MonthViewSchedule : ViewModelBase
	{
		public MonthViewSchedule(Schedule schedule)
		{
			Schedule = schedule;
		}

		public Schedule Schedule { get; private set; }
		public DateTime DisplayStart { get; set; }
		public DateTime DisplayEnd { get; set; }
		public SolidColorBrush Brush { get; set; }
		public bool IsNonRecurrent { get; set; }

		private bool isVisible;
		public bool IsVisible
		{
			get
			{
				return isVisible;
			}
			set
			{
				Set(ref isVisible, value, nameof(IsVisible));
			}
		}
	}
}
