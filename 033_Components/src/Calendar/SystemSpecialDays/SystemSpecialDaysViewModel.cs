/*
 * Lists the system special days, each with the schedules that use it and its calendar dates, and
 * lets the user add, rename and remove them. Calendar entries are loaded once at construction.
 * Schedules and special day names are fetched again on every activation and mapped into
 * SpecialDayViewModel items. Every edit goes through the API first and changes the observable
 * items only when the call returns true. Date edits also write into the cached calendar entry
 * before the call and undo that write on failure. A read-only flag turns off every editing
 * command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Components.Api.Models;
using Components.Calendar.SystemSpecialDays.AddEditSpecialDay;
using Components.Calendar.SystemSpecialDays.Models;
using Components.Framework.AtsApiIntegration;
using Components.Framework.AtsApiIntegration.Extensions;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Mvvm.Interactions;

namespace Components.Calendar.SystemSpecialDays
{
	internal class SystemSpecialDaysViewModel : ScreenBase, ISystemSpecialDaysViewModel
	{
		/// <summary>
		/// Fixed at construction; every Can* predicate returns false when it is true.
		/// </summary>
		private readonly bool readOnly;
		private readonly IMinetecApiService apiService;
		private readonly IInteractionService interactionService;
		private readonly Framework.Notifications.IEventAggregator eventAggregator;
		private readonly IRegionService regionService;

		/// <summary>
		/// Reloaded by FetchSpecialDays and read by MapToSpecialDay, so it must be filled before
		/// the mapping runs.
		/// </summary>
		private List<Schedule> schedules;
		/// <summary>
		/// Loaded only in the constructor. RemoveDate and ChangeSpecialDayRecurrency change its
		/// entries in place and send the whole entry to the API, so it must stay in step with the
		/// Dates rows.
		/// </summary>
		private List<SpecialDayCalendar> specialDayCalendar;

		public DelegateCommand<SpecialDayViewModel> RemoveSpecialDayCommand { get; private set; }
		public DelegateCommand<SpecialDayViewModel> EditSpecialDayCommand { get; private set; }
		public DelegateCommand<SpecialDayScheduleViewModel> RemoveSpecialDayFromScheduleCommand { get; private set; }
		public DelegateCommand<DateViewModel> RemoveDateCommand { get; private set; }
		public DelegateCommand<DateViewModel> ChangeSpecialDayRecurrencyCommand { get; private set; }
		public DelegateCommand AddSpecialDayCommand { get; private set; }

		private ObservableCollection<SpecialDayViewModel> systemSpecialDays;
		public ObservableCollection<SpecialDayViewModel> SystemSpecialDays
		{
			get => systemSpecialDays;
			set => Set(ref systemSpecialDays, value);
		}

		private int specialDayMax;
		/// <summary>
		/// Upper bound on the number of special days; CanAddSpecialDay compares the list count
		/// against it.
		/// </summary>
		public int SpecialDayMax
		{
			get => specialDayMax;
			private set => Set(ref specialDayMax, value);
		}

		public SystemSpecialDaysViewModel(bool readOnly, IMinetecApiService apiService, IInteractionService interactionService)
		{
			this.readOnly = readOnly;
			this.apiService = apiService;
			this.interactionService = interactionService;

			DisplayName = CalendarRes.SystemSpecialDays;
			SpecialDayMax = apiService.SpecialDaysMax;
			specialDayCalendar = apiService.GetSpecialDayCalendar().ToList();

			SystemSpecialDays = new ObservableCollection<SpecialDayViewModel>();

			// Removing and editing special days, schedule links and dates depend only on readOnly.
			// Adding also depends on the list size, so it is re-queried after the list grows.
			AddSpecialDayCommand = new DelegateCommand(AddSpecialDay, CanAddSpecialDay);
			RemoveSpecialDayCommand = new DelegateCommand<SpecialDayViewModel>(RemoveSpecialDay, CanEditSpecialDay);
			EditSpecialDayCommand = new DelegateCommand<SpecialDayViewModel>(EditSpecialDay, CanEditSpecialDay);

			RemoveSpecialDayFromScheduleCommand = new DelegateCommand<SpecialDayScheduleViewModel>(RemoveSpecialDayFromSchedule, CanRemoveSpecialDay);
			RemoveDateCommand = new DelegateCommand<DateViewModel>(RemoveDate, CanEditDate);
			ChangeSpecialDayRecurrencyCommand = new DelegateCommand<DateViewModel>(ChangeSpecialDayRecurrency, CanEditDate);
		}

		/// <summary>
		/// The list is rebuilt on every activation, which throws away local items and reloads them
		/// from the API.
		/// </summary>
		protected override void OnActivateScreen()
		{
			FetchSpecialDays();
		}

		protected override void OnDeactivateScreen()
		{
		}

		protected override void OnDisposeScreen()
		{
			SystemSpecialDays = null;
		}

		/// <summary>
		/// The old collection is emptied before a new one replaces it, so anything still holding
		/// the old instance sees it empty. The schedules must load before the Select, because
		/// MapToSpecialDay reads them.
		/// </summary>
		private void FetchSpecialDays()
		{
			SystemSpecialDays.Clear();
			schedules = apiService.GetSchedules().ToList();
			SystemSpecialDays = new ObservableCollection<SpecialDayViewModel>(
				apiService.ExistingSpecialDays.Select(MapToSpecialDay));
		}

		/// <summary>
		/// For key 3, every schedule whose SpecialDays contains index 3 becomes a row. The calendar
		/// entry with Index 3 supplies the dates. Without such an entry the dates stay empty, and
		/// the labels are formatted with a count of 0.
		/// </summary>
		private SpecialDayViewModel MapToSpecialDay(KeyValuePair<int, string> specialDay)
		{
			// The local variable shadows the field, hence this.schedules.
			var schedules = this.schedules
				.Where(s => s.SpecialDays != null && s.SpecialDays.Any(sd => sd.Index == specialDay.Key))
				.Select(s => MapToSpecialDaySchedule(s, specialDay.Key)).ToList();

			var dates = new List<DateViewModel>();
			var dayRecurrenceOfSpecialDay = specialDayCalendar.FirstOrDefault(sd => sd.Index == specialDay.Key);
			if (dayRecurrenceOfSpecialDay != null)
			{
				// Days are sorted by their day-of-year key, so keys 45 and 3 appear as 3, then 45.
				dates = dayRecurrenceOfSpecialDay.DaysRecurrent.OrderBy(x => x.Key).Select(d => MapToDate(d, specialDay.Key)).ToList();
			}

			return new SpecialDayViewModel
			{
				Index = specialDay.Key,
				Name = specialDay.Value,
				Schedules = new ObservableCollection<SpecialDayScheduleViewModel>(schedules),
				Dates = new ObservableCollection<DateViewModel>(dates),
				SchedulesCountLabel = string.Format(CalendarRes.SchedulesCount, schedules.Count),
				DatesCountLabel = string.Format(CalendarRes.DatesCount, dates.Count)
			};
		}

		private DateViewModel MapToDate(KeyValuePair<int, bool> dayRecurrent, int specialDayIndex)
		{
			// DisplayDate converts the key with the current year and shows it as day.month, for
			// example "05.03".
			var result = new DateViewModel
			{
				SpecialDayIndex = specialDayIndex,
				DayOfTheYear = dayRecurrent.Key,
				IsRecurrent = dayRecurrent.Value,
				DisplayDate = dayRecurrent.Key.ToDate(DateTime.Now.Year).ToString("dd.MM"),
			};

			// Must follow the IsRecurrent assignment, because the tooltip is chosen from it.
			SetReccurencyTooltip(result);
			return result;
		}

		private SpecialDayScheduleViewModel MapToSpecialDaySchedule(Schedule schedule, int specialDayIndex)
		{
			// Cannot fail here: MapToSpecialDay passes only schedules whose SpecialDays already
			// matched this index.
			var specialDay = schedule.SpecialDays.First(sd => sd.Index == specialDayIndex);

			return new SpecialDayScheduleViewModel
			{
				Index = schedule.Index,
				SpecialDayIndex = specialDayIndex,
				Name = schedule.Name,
				StartTime = specialDay.StartTime,
				EndTime = specialDay.EndTime,
			};
		}

		/// <summary>
		/// Ignores its argument; only readOnly decides.
		/// </summary>
		private bool CanEditSpecialDay(SpecialDayViewModel specialDay)
			=> !readOnly;

		private void RemoveSpecialDay(SpecialDayViewModel specialDay)
		{
			// The removal itself happens in RemoveSpecialDayConfirmationResult, which runs with
			// the user's answer.
			interactionService.ConfirmationMessage(this, CalendarRes.Question_RemoveSystemSpecialDay,
				x => RemoveSpecialDayConfirmationResult(x, specialDay), ConfirmationInteraction.ConfirmationType.Yes | ConfirmationInteraction.ConfirmationType.No,
				MessageBoxInteraction.MessageBoxType.Warning);

			// Runs in the method that opens the confirmation. Whether the count has already
			// dropped at this point depends on when interactionService invokes the callback.
			AddSpecialDayCommand.NotifyCanExecuteChanged();
		}

		private void EditSpecialDay(SpecialDayViewModel specialDay)
		{
			interactionService.Interact(this, new AddEditSpecialDayInteraction(specialDay.Index))
				.Continuation(x => SpecialDayEdited(x, specialDay));
		}

		/// <summary>
		/// Only the name is copied back; the id in the result is not read.
		/// </summary>
		private void SpecialDayEdited(AddEditSpecialDayInteraction interaction, SpecialDayViewModel specialDay)
		{
			if (interaction.IsConfirmed)
			{
				specialDay.Name = interaction.Result.SpecialDayName;
			}
		}

		private void RemoveSpecialDayConfirmationResult(MessageBoxInteraction messageBoxInteraction, SpecialDayViewModel specialDay)
		{
			// Any answer other than Yes, including one with No, leaves everything unchanged.
			if (messageBoxInteraction.Result != ConfirmationInteraction.ConfirmationType.Yes)
			{
				return;
			}

			// If the API returns false, the item stays in the list.
			if (apiService.RemoveSpecialDay(specialDay.Index))
			{
				SystemSpecialDays.Remove(specialDay);
			}
		}

		private void AddSpecialDay()
		{
			interactionService.Interact(this, new AddEditSpecialDayInteraction())
				.Continuation(SpecialDayAdded);
		}

		/// <summary>
		/// With a maximum of 10, ten items already listed makes this false.
		/// </summary>
		private bool CanAddSpecialDay() => !readOnly && SystemSpecialDays.Count < SpecialDayMax;

		private void SpecialDayAdded(AddEditSpecialDayInteraction interaction)
		{
			if (interaction.IsConfirmed)
			{
				// A new special day has no schedules or dates yet, so both labels are formatted
				// with 0.
				SystemSpecialDays.Add(new SpecialDayViewModel
				{
					Index = interaction.Result.SpecialDayId,
					Name = interaction.Result.SpecialDayName,
					Dates = new ObservableCollection<DateViewModel>(),
					Schedules = new ObservableCollection<SpecialDayScheduleViewModel>(),
					SchedulesCountLabel = string.Format(CalendarRes.SchedulesCount, 0),
					DatesCountLabel = string.Format(CalendarRes.DatesCount, 0)
				});

				// Re-queried so that adding switches off once the list reaches SpecialDayMax.
				AddSpecialDayCommand.NotifyCanExecuteChanged();
			}
		}

		private bool CanRemoveSpecialDay(SpecialDayScheduleViewModel schedule) => !readOnly;

		private void RemoveSpecialDayFromSchedule(SpecialDayScheduleViewModel schedule)
		{
			interactionService.ConfirmationMessage(this, CalendarRes.Question_RemoveSpecialDay,
				x => RemoveSpecialDayFromScheduleConfirmationResult(x, schedule), ConfirmationInteraction.ConfirmationType.Yes | ConfirmationInteraction.ConfirmationType.No,
				MessageBoxInteraction.MessageBoxType.Default);
		}

		/// <summary>
		/// Only Yes proceeds, and the API must succeed before the row is touched.
		/// </summary>
		private void RemoveSpecialDayFromScheduleConfirmationResult(MessageBoxInteraction messageBoxInteraction, SpecialDayScheduleViewModel schedule)
		{
			if (messageBoxInteraction.Result != ConfirmationInteraction.ConfirmationType.Yes)
			{
				return;
			}

			if (apiService.RemoveSpecialDayFromSchedule(schedule.Index, schedule.SpecialDayIndex))
			{
				// The parent is found by SpecialDayIndex. First assumes the parent is still in the
				// list.
				var specialDay = SystemSpecialDays.First(sd => sd.Index == schedule.SpecialDayIndex);
				specialDay.Schedules.Remove(schedule);
				// The label is recomputed from the collection after removal, because it does not
				// follow the collection by itself.
				RecalculateSpecialDaysScheduleCount(specialDay);
			}
		}

		private bool CanEditDate(DateViewModel date) => !readOnly;

		private void RemoveDate(DateViewModel date)
		{
			// A date whose special day has no cached calendar entry is ignored.
			var recurenceOfSpecialDay = specialDayCalendar.FirstOrDefault(sd => sd.Index == date.SpecialDayIndex);
			if (recurenceOfSpecialDay == null)
			{
				return;
			}

			// The date is removed from the shared calendar object before the API call, and put
			// back if the call fails so the cached calendar matches the screen.
			var hadDate = recurenceOfSpecialDay.DaysRecurrent.TryGetValue(date.DayOfTheYear, out var wasRecurrent);
			recurenceOfSpecialDay.DaysRecurrent.Remove(date.DayOfTheYear);

			// On success the row is removed and the label is recomputed from Dates.Count.
			if (apiService.ModifySpecialDayCalendar(recurenceOfSpecialDay))
			{
				var specialDay = SystemSpecialDays.First(sd => sd.Index == date.SpecialDayIndex);
				specialDay.Dates.Remove(date);
				RecalculateSpecialDayDatesCount(specialDay);
			}
			else if (hadDate)
			{
				recurenceOfSpecialDay.DaysRecurrent[date.DayOfTheYear] = wasRecurrent;
			}
		}

		/// <summary>
		/// Writes the flipped value into the cached entry, then calls the API. On success the row
		/// flips and its tooltip is updated. On failure the cached value is restored and the row
		/// stays as it was.
		/// </summary>
		private void ChangeSpecialDayRecurrency(DateViewModel date)
		{
			var recurenceOfSpecialDay = specialDayCalendar.FirstOrDefault(sd => sd.Index == date.SpecialDayIndex);
			if (recurenceOfSpecialDay == null)
			{
				return;
			}

			// Days missing from the cached calendar cannot be toggled, so the row is left
			// unchanged.
			if (!recurenceOfSpecialDay.DaysRecurrent.ContainsKey(date.DayOfTheYear))
			{
				return;
			}

			var previousRecurrent = recurenceOfSpecialDay.DaysRecurrent[date.DayOfTheYear];
			// The flipped row value is written, for example false becomes true, before the row
			// itself changes.
			recurenceOfSpecialDay.DaysRecurrent[date.DayOfTheYear] = !date.IsRecurrent;

			if (apiService.ModifySpecialDayCalendar(recurenceOfSpecialDay))
			{
				date.IsRecurrent = !date.IsRecurrent;
				SetReccurencyTooltip(date);
			}
			else
			{
				recurenceOfSpecialDay.DaysRecurrent[date.DayOfTheYear] = previousRecurrent;
			}
		}

		/// <summary>
		/// The tooltip does not follow IsRecurrent on its own, so this must be called after every
		/// change to it.
		/// </summary>
		private void SetReccurencyTooltip(DateViewModel date)
		{
			var reccurencyTooltip = date.IsRecurrent ? CalendarRes.RecurrentTooltip : CalendarRes.NonRecurrentTooltip;
			date.RecurrencyTooltip = reccurencyTooltip;
		}

		/// <summary>
		/// Call after every change to Dates; the label is only a stored string.
		/// </summary>
		private void RecalculateSpecialDayDatesCount(SpecialDayViewModel specialDay)
		{
			specialDay.DatesCountLabel = string.Format(CalendarRes.DatesCount, specialDay.Dates.Count);
		}

		/// <summary>
		/// Call after every change to Schedules, for the same reason.
		/// </summary>
		private void RecalculateSpecialDaysScheduleCount(SpecialDayViewModel specialDay)
		{
			specialDay.SchedulesCountLabel = string.Format(CalendarRes.SchedulesCount, specialDay.Schedules.Count);
		}
	}
}
