/*
 * One entry of the special-day menu. MonthViewModel fills Name and SpecialDayIndex once; only
 * State notifies, and it takes NotSet, Set or SetMany.
 */
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Month.Models
{
	internal sealed class SpecialDayViewModel : ViewModelBase
	{
		private SpecialDayState state;

		public string Name { get; set; }
		public int SpecialDayIndex { get; set; }

		public SpecialDayState State
		{
			get { return state; }
			set { Set(ref state, value, nameof(State)); }
		}

		public enum SpecialDayState
		{
			NotSet,
			Set,
			SetMany
		}
	}
}
