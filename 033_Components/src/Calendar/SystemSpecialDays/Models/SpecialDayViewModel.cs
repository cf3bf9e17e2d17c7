/*
 * Holds one special day for the list: its index, its name, the schedules and dates that use it,
 * and two count labels. The labels are plain strings, so whoever changes Schedules or Dates must
 * set them again, as SystemSpecialDaysViewModel does.
 */
using System.Collections.ObjectModel;
using Components.Framework.Mvvm;

namespace Components.Calendar.SystemSpecialDays.Models
{
	public class SpecialDayViewModel : ViewModelBase
	{
		private string schedulesCountLabel;
		private string datesCountLabel;
		private string name;

		public int Index { get; set; }

		public string Name
		{
			get => name;
			set => Set(ref name, value);
		}

		public ObservableCollection<SpecialDayScheduleViewModel> Schedules { get; set; }
		public ObservableCollection<DateViewModel> Dates { get; set; }

		public string SchedulesCountLabel
		{
			get => schedulesCountLabel;
			set => Set(ref schedulesCountLabel, value);
		}

		public string DatesCountLabel
		{
			get => datesCountLabel;
			set => Set(ref datesCountLabel, value);
		}
	}
}
