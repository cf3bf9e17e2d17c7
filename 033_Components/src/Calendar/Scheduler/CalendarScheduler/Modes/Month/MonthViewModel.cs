/*
 * Drives the month grid. It loads Days and monthViewSchedules from the month view service for
 * FirstDayOfSelectedMonth, then sets each schedule's visibility from the active filter or from a
 * single selected schedule. The SelectedDays setter turns the chosen days into a min–max date
 * range, caches it for the special-day and add-schedule actions, and announces real changes to the
 * region. Region messages and events re-enter this flow, and RememberSelection/RestoreSelection
 * carry the day selection across rebuilds by date, because rebuilding replaces the day objects.
 * Special-day commands send the cached range to the API service and then refresh each day's
 * special-day fields.
 */
using Components.Api.Models;
using Components.Calendar.ModifySchedule;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Month.Data;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Month.Models;
using Components.Calendar.Scheduler.DetailPanels;
using Components.Calendar.Scheduler.DetailPanels.Modes.ScheduleList.Messages;
using Components.Calendar.Scheduler.Filters.Models;
using Components.Calendar.Scheduler.Messages;
using Components.Calendar.Scheduler.Services;
using Components.Framework;
using Components.Framework.AtsApiIntegration;
using Components.Framework.AtsApiIntegration.Extensions;
using Components.Framework.AtsApiIntegration.Models;
using Components.Framework.AtsApiIntegration.Notifications;
using Components.Framework.Extensions;
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Notifications;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Month
{
	internal sealed class MonthViewModel : ScreenBase, IMonthViewModel, IScreen, IViewModel, IRegionMessageHandler<CalendarRemoveSelection>, IEventHandler<ScheduleAddedOrModifiedEvent>, IRegionMessageHandler<SelectSchedule>, IRegionMessageHandler<QuickInfoViewActivated>, IRegionMessageHandler<FilterApplied>, IRegionMessageHandler<CalendarDateRangeChanged>, IRegionMessageHandler<CalendarSelectionChangedMassage>, IRegionMessageHandler<SelectTodayMessage>, IEventHandler<SpecialDayAddedOrModifiedEvent>
	{
		private readonly bool readOnly;

		private readonly IInteractionService interactionService;

		private readonly ITimeService timeService;

		private readonly IRegionService regionService;

		private readonly IEventAggregator eventAggregator;

		private readonly IMonthViewService monthViewService;

		private readonly IScheduleService scheduleService;

		private readonly IMinetecApiService apiService;

		private ObservableRangeCollection<DayOfTheMonthViewModel> days = new ObservableRangeCollection<DayOfTheMonthViewModel>();

		/// <summary>
		/// Lower bound of the range used by the special-day commands and AddSchedule; once
		/// SelectedDays has been set it is never null, as an empty selection falls back to the
		/// month bounds.
		/// </summary>
		private DateTime? selectedDayMin;

		private DateTime? selectedDayMax;
		/// <summary>
		/// Raw range last sent in CalendarSelectionChangedMassage, kept with its nulls so an
		/// unchanged selection is not re-announced.
		/// </summary>
		private DateTime? notifiedDayMin;
		private DateTime? notifiedDayMax;

		#region select day logic
		/// <summary>
		/// Zero means no single schedule is selected and filters govern visibility; nonzero shows
		/// only the schedule with that index.
		/// </summary>
		private int selectedScheduleId;

		/// <summary>
		/// Replaced on every CreateDayList; ApplyFilters and SelectOneSchedule set visibility on
		/// these objects.
		/// </summary>
		private List<MonthViewSchedule> monthViewSchedules = new List<MonthViewSchedule>();

		/// <summary>
		/// Distinguishes first activation, which jumps to today, from later ones, which reload the
		/// remembered month.
		/// </summary>
		private bool firstActivationExecuted;

		private DateTime firstDayOfSelectedMonth;

		public DateTime FirstDayOfSelectedMonth
		{
			get
			{
				return firstDayOfSelectedMonth;
			}
			set
			{
				// Set returns true only on a real change. Values are expected on day 1: for
				// 2024-02-01, AddMonths(1) gives 2024-03-01 and AddDays(-1) gives 2024-02-29.
				if (Set(ref firstDayOfSelectedMonth, value, nameof(FirstDayOfSelectedMonth)))
				{
					LastDayOfSelectedMonth = (FirstDayOfSelectedMonth.AddMonths(1)).AddDays(-1);
				}
			}
		}

		private DateTime lastDayOfSelectedMonth;

		public DateTime LastDayOfSelectedMonth
		{
			get
			{
				return lastDayOfSelectedMonth;
			}
			set
			{
				Set(ref lastDayOfSelectedMonth, value, nameof(LastDayOfSelectedMonth));
			}
		}

		private IList selectedDays;

		/// <summary>
		/// Dates to re-select after a rebuild or after a schedule selection is cleared; null means
		/// there is nothing to restore.
		/// </summary>
		private List<DateTime> selectionCache;

		#endregion

		#region Special day
		/// <summary>
		/// True when the API reports at least one special day in the cached range; the remove and
		/// recurrency commands read it.
		/// </summary>
		private bool specialDaysSelected;
		public ObservableRangeCollection<DayOfTheMonthViewModel> Days
		{
			get { return days; }
			private set { Set(ref days, value, nameof(Days)); }
		}

		private bool allSpecialDaysRecurrent;
		public bool AllSpecialDaysRecurrent
		{
			get { return allSpecialDaysRecurrent; }
			set { Set(ref allSpecialDaysRecurrent, value, nameof(AllSpecialDaysRecurrent)); }
		}
		private bool allSpecialDaysNonRecurrent;
		public bool AllSpecialDaysNonRecurrent
		{
			get { return allSpecialDaysNonRecurrent; }
			set { Set(ref allSpecialDaysNonRecurrent, value, nameof(AllSpecialDaysNonRecurrent)); }
		}

		private bool canSetNonRecurrentSpecialDay;
		public bool CanSetNonRecurrentSpecialDay
		{
			get { return canSetNonRecurrentSpecialDay; }
			set { Set(ref canSetNonRecurrentSpecialDay, value, nameof(CanSetNonRecurrentSpecialDay)); }
		}


		public ObservableCollection<SpecialDayViewModel> SpecialDays { get; private set; }

		public ICommand PreviousMonthCommand { get; private set; }
		public DelegateCommand<bool> ChangeSpecialDayRecurrencyCommand { get; private set; }
		public ICommand NextMonthCommand { get; private set; }
		public ICommand AddScheduleCommand { get; private set; }
		public ICommand SetSpecialDayCommand { get; private set; }
		public DelegateCommand RemoveSpecialDayCommand { get; private set; }

		#endregion

		#region Filter
		/// <summary>
		/// Null means no filter, so every active schedule is shown.
		/// </summary>
		private List<int> selectedScheduleIndexes;
		private ScheduleFilter filter;
		#endregion

		private List<DayOfTheMonthViewModel> selectedDayOfTheMonthViewModel;
		public IList SelectedDays
		{
			get
			{
				return selectedDays;
			}
			set
			{
				if (Set(ref selectedDays, value, nameof(SelectedDays)))
				{
					selectedDayOfTheMonthViewModel = SelectedDays.OfTypeOrEmptyWhenNull<DayOfTheMonthViewModel>().ToList();

					List<DateTime> allDates = selectedDayOfTheMonthViewModel.Select(s => s.Date).ToList();

					// Casting to DateTime? makes Min and Max return null for an empty selection
					// instead of throwing.
					DateTime? min = allDates.Select(s => (DateTime?)s).Min();
					DateTime? max = allDates.Select(s => (DateTime?)s).Max();

					//update time cache
					selectedDayMax = max ?? LastDayOfSelectedMonth;
					selectedDayMin = min ?? FirstDayOfSelectedMonth;

					// Nullable comparison, so a change from a range to nothing is also announced.
					if ((min != this.notifiedDayMin) || (max != this.notifiedDayMax))
					{
						notifiedDayMin = min;
						notifiedDayMax = max;

						regionService.NotifyRegion(new CalendarSelectionChangedMassage(min, max));
					}
				}
			}
		}

		public MonthViewModel(bool readOnly, IRegionService regionService, IEventAggregator eventAggregator, IMonthViewService monthViewService,
			IScheduleService scheduleService, IInteractionService interactionService, ITimeService timeService, IMinetecApiService apiService)
		{
			this.readOnly = readOnly;
			this.regionService = regionService;
			this.eventAggregator = eventAggregator;
			this.monthViewService = monthViewService;
			this.scheduleService = scheduleService;
			this.interactionService = interactionService;
			this.timeService = timeService;
			this.apiService = apiService;

			// Both subscriptions are removed again in OnDisposeScreen.
			this.regionService.SubscribeToRegion(this);
			this.eventAggregator.Subscribe(this);

			PreviousMonthCommand = new DelegateCommand(PreviousMonth);
			NextMonthCommand = new DelegateCommand(NextMonth);
			AddScheduleCommand = new DelegateCommand(AddSchedule, CanAddSchedule);
			SetSpecialDayCommand = new DelegateCommand<SpecialDayViewModel>(SetSpecialDay, CanSetSpecialDay);
			ChangeSpecialDayRecurrencyCommand = new DelegateCommand<bool>(ChangeSpecialDayRecurrency, CanChangeRecurrencyOfSpecialDay);
			RemoveSpecialDayCommand = new DelegateCommand(RemoveSpecialDay, CanRemoveSpecialDay);

			Days = new ObservableRangeCollection<DayOfTheMonthViewModel>();
			SpecialDays = new ObservableCollection<SpecialDayViewModel>();
		}

		/// <summary>
		/// Rebuilds the menu from every known special day. For example, if the range holds index 3
		/// only, entry 3 is Set; if it holds 3 and 5, both are SetMany; the rest are NotSet.
		/// Without a cached range, the menu stays empty and specialDaysSelected stays false.
		/// </summary>
		public void RecalculateSpecialDaysMenu()
		{
			SpecialDays.Clear();
			specialDaysSelected = false;

			if (selectedDayMin.HasValue && selectedDayMax.HasValue)
			{
				List<int> specialDaysIndexes = apiService.SpecialDaysInDates(selectedDayMin.Value, selectedDayMax.Value)
					.ToList();
				// All() is true on an empty list, so the two "all" flags also require at least one
				// special day in the range.
				var specialDays = selectedDayOfTheMonthViewModel.Where(x => !string.IsNullOrEmpty(x.SpecialDayName)).ToList();
				var today = timeService.CurrentDay;

				CanSetNonRecurrentSpecialDay = specialDays
					.All(x => x.Date.CanSetNonRecurrentSpecialDay(today));
				AllSpecialDaysRecurrent = specialDays.All(x => x.IsSpecialDayRecurrent) && specialDaysIndexes.Count > 0;
				AllSpecialDaysNonRecurrent = specialDays.All(x => x.IsSpecialDayRecurrent == false) && specialDaysIndexes.Count > 0;

				foreach (KeyValuePair<int, String> specialDay in apiService.ExistingSpecialDays)
				{
					SpecialDayViewModel specialDayItem = new SpecialDayViewModel
					{
						SpecialDayIndex = specialDay.Key,
						Name = specialDay.Value
					};

					if (specialDaysIndexes.Contains(specialDay.Key))
					{
						if (specialDaysIndexes.Count > 1)
						{
							specialDayItem.State = SpecialDayViewModel.SpecialDayState.SetMany;
						}
						else
						{
							specialDayItem.State = SpecialDayViewModel.SpecialDayState.Set;
						}
					}
					else
					{
						specialDayItem.State = SpecialDayViewModel.SpecialDayState.NotSet;
					}

					SpecialDays.Add(specialDayItem);
				}

				specialDaysSelected = specialDaysIndexes.Count > 0;
			}
			// Raised after specialDaysSelected and the flags are updated, so the buttons re-query
			// the new state.
			RemoveSpecialDayCommand.NotifyCanExecuteChanged();
			ChangeSpecialDayRecurrencyCommand.NotifyCanExecuteChanged();
		}

		#region Handle Messages

		public void HandleRegionMessage(CalendarRemoveSelection message)
		{
			// Clearing the selection makes the setter cache the whole month and announce a null
			// range.
			SelectedDays = null;
			// Re-sends the month so listeners refresh their range.
			regionService.NotifyRegion(new CalendarDateRangeChanged(FirstDayOfSelectedMonth)); //force to update calendar heder info
		}

		public void HandleRegionMessage(SelectSchedule message)
		{
			if (Days == null || Days.Count == 0)
			{
				return;
			}

			SelectOneSchedule(message.ScheduleId);
		}

		public void HandleRegionMessage(QuickInfoViewActivated message)
		{
			// Must be cleared first: RestoreSelection does nothing while a schedule is selected,
			// and ApplyFilters then brings back filter-based visibility.
			selectedScheduleId = 0;

			RestoreSelection();
			ApplyFilters();
		}

		public void HandleEvent(ScheduleAddedOrModifiedEvent message)
		{
			if (!IsActive)
			{
				return;
			}

			// Order matters: remember dates while the old day objects exist, rebuild, recompute
			// filter indexes, apply visibility, then re-select the new objects by date.
			RememberSelection();

			CreateDayList();
			UpdateFilter();
			SetScheduleVisibility();
			RestoreSelection();
		}

		public void HandleRegionMessage(FilterApplied message)
		{
			// A null filter clears the indexes, showing all active schedules.
			filter = message.Filter;
			UpdateFilter();
			ApplyFilters();
		}

		// full calendar selection has changed
		public void HandleRegionMessage(CalendarDateRangeChanged message)
		{
			// Ignored while active; an inactive view only records the month, and
			// OnActivateScreen's GoToMonth loads it.
			if (IsActive)
			{
				return;
			}
			// Normalised to day 1, as the FirstDayOfSelectedMonth setter expects.
			FirstDayOfSelectedMonth = new DateTime(message.FirstDayOfDayRange.Year, message.FirstDayOfDayRange.Month, 1);
		}

		// week selection has changed
		public void HandleRegionMessage(CalendarSelectionChangedMassage message)
		{
			if (IsActive)
			{
				return;
			}

			if (message.NothingSelected)
			{
				return;
			}

			// A range other than the current month bounds, such as a week, is cached date by date
			// so a later RestoreSelection can re-select it.
			if (FirstDayOfSelectedMonth != message.From || LastDayOfSelectedMonth != message.To)
			{
				RememberSelection(message.From, message.To);
			}

			// From may be mid-month; only its month is kept.
			FirstDayOfSelectedMonth = new DateTime(message.From.Year, message.From.Month, 1);
		}

		public void HandleRegionMessage(SelectTodayMessage message)
		{
			if (IsActive)
			{
				SelectToday();
			}
		}

		public void HandleEvent(SpecialDayAddedOrModifiedEvent @event)
		{
			SetSpecialDayInfo();
		}

		#endregion

		#region Screen Handling
		protected override void OnActivateScreen()
		{
			if (firstActivationExecuted)
			{
				// Reloads the data, because an inactive view skips CreateDayList.
				GoToMonth(FirstDayOfSelectedMonth);
				return;
			}

			firstActivationExecuted = true;
			SelectToday();
		}

		protected override void OnDeactivateScreen()
		{
		}

		protected override void OnDisposeScreen()
		{
			regionService.UnsubscribeFromRegion(this);
			eventAggregator.Unsubscribe(this);
		}

		#endregion

		#region Special day

		/// <summary>
		/// Acts on the cached bounds; day info is refreshed only when the API reports success.
		/// </summary>
		private void ChangeSpecialDayRecurrency(bool recurrency)
		{
			if (!(selectedDayMin.HasValue && selectedDayMax.HasValue))
			{
				return;
			}

			if (apiService.ChangeRecurrencyOfSpecialDaysInCalendar(recurrency, selectedDayMin.Value, selectedDayMax.Value))
			{
				SetSpecialDayInfo();
			}
		}

		#endregion

		#region Handle Filter

		private void SelectToday()
		{
			var today = timeService.CurrentDay;
			// Navigates when nothing is loaded yet or today lies outside the shown month, so that
			// today's day object exists before selecting it.
			if (Days.Count == 0 || today < FirstDayOfSelectedMonth || today > LastDayOfSelectedMonth)
			{
				GoToMonth(new DateTime(today.Year, today.Month, 1));
			}

			// Dropped so an older remembered range cannot override today's selection later.
			selectionCache = null;
			SelectedDays = Days.Where(x => x.Date == today).ToList();
		}

		private void UpdateFilter()
		{
			if (filter == null)
			{
				selectedScheduleIndexes = null;
				return;
			}

			selectedScheduleIndexes = scheduleService.GetScheduleIndexesWithFilterApplied(filter);
		}

		#endregion

		#region Create day List

		private void CreateDayList()
		{
			// Inactive views fetch nothing; Days keeps its old content until the next GoToMonth
			// while active.
			if (!IsActive)
			{
				return;
			}

			DataToDisplay rangeData = monthViewService.GetDataToDisplay(FirstDayOfSelectedMonth);
			monthViewSchedules = rangeData.MonthViewSchedules;
			// Replaces the contents in place, so bindings to Days stay attached.
			Days.ReplaceWith(rangeData.DayOfTheMonthViewModels);

			// Fills the special-day fields on the freshly loaded day models.
			SetSpecialDayInfo();
		}

		private void PreviousMonth()
		{
			GoToMonth(FirstDayOfSelectedMonth.AddMonths(-1));
		}

		private void NextMonth()
		{
			GoToMonth(FirstDayOfSelectedMonth.AddMonths(1));
		}

		private void GoToMonth(DateTime date)
		{
			FirstDayOfSelectedMonth = date;
			// Does nothing while inactive, but the month and the notification below still go
			// through.
			CreateDayList();

			// Re-applies visibility to the schedule objects that were just loaded.
			SetScheduleVisibility();

			regionService.NotifyRegion(new CalendarDateRangeChanged(FirstDayOfSelectedMonth));
		}

		private void SetScheduleVisibility()
		{
			if (selectedScheduleId == 0)
			{
				ApplyFilters();
				return;
			}

			SelectOneSchedule(selectedScheduleId);

		}
		#endregion

		#region Handle Commands

		private bool CanAddSchedule()
		{
			return !readOnly;
		}

		private void AddSchedule()
		{
			// Passes the cached bounds, which are null only before any selection was made.
			var interaction = new ModifyScheduleInteraction(selectedDayMin, selectedDayMax);
			interactionService.Interact(this, interaction);
		}

		#endregion

		private void SelectOneSchedule(int scheduleId)
		{
			// Runs before selectedScheduleId changes, so the day selection is saved only when
			// moving from days to a schedule; switching between schedules keeps the first save.
			RememberSelection();

			selectedScheduleId = scheduleId;
			foreach (MonthViewSchedule schedule in monthViewSchedules)
			{
				// Ignores both the filter and the Active flag: only the matching index is shown.
				schedule.IsVisible = (selectedScheduleId == schedule.Schedule.Index);
			}

			// Clears the day selection, which also announces a null range and caches the month
			// bounds.
			SelectedDays = null;
		}

		private void ApplyFilters()
		{
			bool allSchedulesVisible = (selectedScheduleIndexes == null);

			foreach (MonthViewSchedule t in monthViewSchedules)
			{
				// Needs both conditions: with indexes [2, 5], schedule 5 is hidden if inactive and
				// schedule 7 is always hidden.
				t.IsVisible = (allSchedulesVisible || selectedScheduleIndexes.Contains(t.Schedule.Index)) && t.Schedule.Active;
			}
		}

		private void SetSpecialDayInfo()
		{
			foreach (DayOfTheMonthViewModel day in Days)
			{
				// One API call per displayed day.
				SpecialDayInSingleDay specialDayInCalendar = apiService.GetSpecialDayInCalendar(day.Date);

				if (specialDayInCalendar != null)
				{
					day.SpecialDayId = specialDayInCalendar.Index;
					day.SpecialDayName = apiService.GetSpecialDayName(specialDayInCalendar.Index);
					day.IsSpecialDayRecurrent = specialDayInCalendar.IsRecurrent;
				}
				else
				{
					// IsSpecialDayRecurrent keeps its old value here; RecalculateSpecialDaysMenu
					// only reads it for days that have a name.
					day.SpecialDayId = 0;
					day.SpecialDayName = null;
				}
			}
		}

		private bool CanSetSpecialDay(SpecialDayViewModel selectedSpecialDay)
		{
			return !readOnly;
		}

		private void SetSpecialDay(SpecialDayViewModel selectedSpecialDay)
		{
			// When the range already holds several different special days, the user must confirm;
			// the callback applies the change only on Yes.
			if (SpecialDays.Any(a => a.State == SpecialDayViewModel.SpecialDayState.SetMany))
			{
				interactionService.ConfirmationMessage(this, CalendarRes.Question_SpecialDaysChange,
					x => ConfirmSetSpecialDay(x, selectedSpecialDay),
							ConfirmationInteraction.ConfirmationType.Yes | ConfirmationInteraction.ConfirmationType.No,
							MessageBoxInteraction.MessageBoxType.Warning);

				return;
			}

			ConfirmedSpecialDayChange(selectedSpecialDay);
		}

		private void ConfirmSetSpecialDay(MessageBoxInteraction interaction, SpecialDayViewModel specialDayViewModel)
		{
			if (interaction.Result == ConfirmationInteraction.ConfirmationType.Yes)
			{
				ConfirmedSpecialDayChange(specialDayViewModel);
			}
		}

		private void ConfirmedSpecialDayChange(SpecialDayViewModel selectedSpecialDay)
		{
			if (selectedDayMin.HasValue && selectedDayMax.HasValue)
			{
				// Only the bounds are passed, so selecting the 3rd and the 10th passes 3 to 10 as
				// the range.
				apiService.SetSpecialDayInCalendar(selectedSpecialDay.SpecialDayIndex, selectedDayMin.Value, selectedDayMax.Value);
				SetSpecialDayInfo();
			}
		}

		private bool CanRemoveSpecialDay()
		{
			return !readOnly && specialDaysSelected;
		}

		private bool CanChangeRecurrencyOfSpecialDay(bool recurrency)
		{
			if (readOnly)
			{
				return false;
			}

			if (!specialDaysSelected)
			{
				return false;
			}

			// Making days non-recurrent also needs every selected special day to pass the
			// today-based check stored by RecalculateSpecialDaysMenu.
			if (!recurrency && !canSetNonRecurrentSpecialDay)
			{
				return false;
			}

			return true;
		}

		private void RemoveSpecialDay()
		{
			// Repeats the command's CanExecute check before calling the API.
			if (CanRemoveSpecialDay() && selectedDayMin.HasValue && selectedDayMax.HasValue)
			{
				apiService.RemoveSpecialDaysFromCalendar(selectedDayMin.Value, selectedDayMax.Value);
				SetSpecialDayInfo();
			}
		}

		#region Remember - restore selection
		// model schedule was selected
		private void RememberSelection()
		{
			// While a schedule is selected, SelectedDays is null, and overwriting the cache would
			// lose the days saved before that selection.
			if (selectedScheduleId != 0)
			{
				return;
			}

			if (SelectedDays == null)
			{
				selectionCache = null;
				return;
			}

			selectionCache = SelectedDays
				.OfType<DayOfTheMonthViewModel>()
				.Select(s => s.Date)
				.ToList();
		}

		// selection from calendar
		private void RememberSelection(DateTime from, DateTime to)
		{
			// Inclusive day list: 4 to 10 March gives Subtract(...).Days of 6 and Range(0, 7), so
			// seven dates. A "to" one day before "from" yields an empty list, and an earlier one
			// makes Enumerable.Range throw.
			selectionCache = Enumerable.Range(0, to.Subtract(from).Days + 1)
				.Select(d => from.AddDays(d))
				.ToList();
		}

		// nothing was selected from calendar
		private void RestoreSelection()
		{
			// restore selection only when user remove schedule selection - select None
			if (SelectedDays != null)
			{
				return;
			}

			if (selectedScheduleId != 0)
			{
				return;
			}

			if (selectionCache == null)
			{
				return;
			}

			// Matches by date against the current Days objects; the cache is cleared so each saved
			// selection is restored once.
			List<DayOfTheMonthViewModel> dayModels = Days
				.Where(x => selectionCache.Contains(x.Date))
				.ToList();

			selectionCache = null;

			// Goes through the setter, so the restored range is cached and announced.
			SelectedDays = dayModels;
		}
		#endregion
	}
}
