/*
 * Holds one date row of a special day: the owning special day index, the day-of-year key, whether
 * the day recurs, and ready-made display and tooltip text.
 */
using Components.Framework.Mvvm;

namespace Components.Calendar.SystemSpecialDays.Models
{
	public class DateViewModel : ViewModelBase
	{
		public int SpecialDayIndex { get; set; }
		public int DayOfTheYear { get; set; }

		private bool isRecurrent;

		public bool IsRecurrent
		{
			get => isRecurrent;
			set => Set(ref isRecurrent, value);
		}

		private string recurrencyTooltip;

		public string RecurrencyTooltip
		{
			get => recurrencyTooltip;
			set => Set(ref recurrencyTooltip, value);
		}

		public string DisplayDate { get; set; }
	}
}
