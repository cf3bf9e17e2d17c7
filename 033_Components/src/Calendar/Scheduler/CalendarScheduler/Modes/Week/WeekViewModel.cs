/*
 * Drives a seven-day calendar screen that shows schedules and special days for one week and lets
 * the user select days, move between weeks and edit special days. Region messages and aggregator
 * events feed in changes from other calendar views and from schedule edits, while the view
 * notifies the region when its week or day selection changes. Day tiles are rebuilt only while the
 * screen is active, then schedule visibility is recomputed from either a single selected schedule
 * or the current filter. Shared state such as the selected day range, the selected schedule and a
 * cached day selection ties these handlers together, so many steps must run in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Linq;
using System.Windows.Input;

using Components.Api.Models;
using Components.Calendar.ModifySchedule;
using Components.Calendar.ModifySchedule.Services;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Month.Models;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Week.Models;
using Components.Calendar.Scheduler.DetailPanels;
using Components.Calendar.Scheduler.DetailPanels.Modes.ScheduleList.Messages;
using Components.Calendar.Scheduler.Filters.Models;
using Components.Calendar.Scheduler.Messages;
using Components.Calendar.Scheduler.Services;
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

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Week
{
	internal sealed class WeekViewModel : ScreenBase, IWeekViewModel,
		IRegionMessageHandler<CalendarRemoveSelection>,
		IEventHandler<ScheduleAddedOrModifiedEvent>,
		IRegionMessageHandler<SelectSchedule>,
		IRegionMessageHandler<QuickInfoViewActivated>,
		IRegionMessageHandler<FilterApplied>,
		IRegionMessageHandler<CalendarDateRangeChanged>,
		IRegionMessageHandler<CalendarSelectionChangedMassage>,
		IRegionMessageHandler<SelectTodayMessage>,
		IEventHandler<SpecialDayAddedOrModifiedEvent>
	{
		/// <summary>
		/// When true, the schedule and special-day commands report that they cannot execute.
		/// </summary>
		private readonly bool readOnly;
		private readonly IRegionService regionService;
		private readonly ITimeService timeService;
		private readonly ISchedulerColorService schedulerColorService;
		private readonly IMinetecApiService apiService;
		private readonly IEventAggregator eventAggregator;
		private readonly IInteractionService interactionService;
		private readonly IScheduleService scheduleService;
		private readonly IModifyScheduleService modifyScheduleService;

		/// <summary>
		/// Bounds of the current day selection used by the special-day and add-schedule actions;
		/// once SelectedDays has been assigned they fall back to the week bounds when nothing is
		/// selected.
		/// </summary>
		private DateTime? selectedDayMin;
		private DateTime? selectedDayMax;
		/// <summary>
		/// Last range sent in CalendarSelectionChangedMassage; null means an empty selection was
		/// announced. Kept apart from selectedDayMin/Max so the week-bound fallback is never
		/// broadcast.
		/// </summary>
		private DateTime? notifiedDayMin;
		private DateTime? notifiedDayMax;

		private ObservableCollection<DayOfTheWeekViewModel> days;

		private IList selectedDays;

		private DateTime firstDayOfSelectedWeek;

		private DateTime lastDayOfSelectedWeek;

		private bool specialDaysSelected;

		/// <summary>
		/// Zero means no single schedule is picked and the filter decides visibility; any other
		/// value shows only that schedule.
		/// </summary>
		private int selectedScheduleId;
		/// <summary>
		/// Indexes that pass the current filter; null means no filter, so every active schedule may
		/// show.
		/// </summary>
		private List<int> selectedScheduleIndexes;
		/// <summary>
		/// Dates of the day selection saved before the day tiles are replaced or a single schedule
		/// is picked, so the selection can be reapplied by date.
		/// </summary>
		private List<DateTime> selectionCache;
		private List<ScheduleViewModel> weekViewSchedules;
		private ScheduleFilter filter;
		private bool allSpecialDaysRecurrent;
		private bool allSpecialDaysNonRecurrent;
		private List<DayOfTheWeekViewModel> selectedDayOfTheMonthViewModel;
		private bool canSetNonRecurrentSpecialDay;

		public WeekViewModel(
			bool readOnly,
			IRegionService regionService,
			ITimeService timeService,
			ISchedulerColorService schedulerColorService,
			IMinetecApiService apiService,
			IInteractionService interactionService,
			IEventAggregator eventAggregator,
			IScheduleService scheduleService,
			IModifyScheduleService modifyScheduleService)
		{
			this.readOnly = readOnly;
			this.regionService = regionService;
			this.eventAggregator = eventAggregator;
			this.timeService = timeService;
			this.schedulerColorService = schedulerColorService;
			this.apiService = apiService;
			this.interactionService = interactionService;
			this.scheduleService = scheduleService;
			this.modifyScheduleService = modifyScheduleService;

			regionService.SubscribeToRegion(this);
			eventAggregator.Subscribe(this);

			this.PreviousWeekCommand = new DelegateCommand(this.PreviousWeek);
			this.NextWeekCommand = new DelegateCommand(this.NextWeek);
			// Commands that take no parameter for their can-execute check still return false in
			// read-only mode.
			this.SetSpecialDayCommand = new DelegateCommand<SpecialDayViewModel>(this.SetSpecialDay, this.CanSetSpecialDay);
			this.ChangeSpecialDayRecurrencyCommand = new DelegateCommand<bool>(this.ChangeSpecialDayRecurrency, this.CanEditSpecialDay);
			this.RemoveSpecialDayCommand = new DelegateCommand(this.RemoveSpecialDay, this.CanRemoveSpecialDay);
			this.AddScheduleCommand = new DelegateCommand(this.AddSchedule, this.CanAddSchedule);

			Days = new ObservableCollection<DayOfTheWeekViewModel>();
			this.SpecialDays = new ObservableCollection<SpecialDayViewModel>();
			this.weekViewSchedules = new List<ScheduleViewModel>();

			// Assigned last because the setter also derives LastDayOfSelectedWeek, and both bounds
			// are needed before the first CreateDayList.
			this.FirstDayOfSelectedWeek = this.timeService.CurrentDay.GetLastMonday();
		}

		public ICommand PreviousWeekCommand { get; private set; }

		public ICommand NextWeekCommand { get; private set; }

		public ICommand AddScheduleCommand { get; private set; }

		public ICommand SetSpecialDayCommand { get; private set; }

		public DelegateCommand RemoveSpecialDayCommand { get; private set; }

		public DelegateCommand<bool> ChangeSpecialDayRecurrencyCommand { get; private set; }

		public DateTime FirstDayOfSelectedWeek
		{
			get
			{
				return this.firstDayOfSelectedWeek;
			}

			set
			{
				// LastDayOfSelectedWeek changes only when the first day actually changes, and it
				// is always six days later, so a Monday gives the following Sunday.
				if (this.Set(ref this.firstDayOfSelectedWeek, value))
				{
					this.LastDayOfSelectedWeek = this.FirstDayOfSelectedWeek.AddDays(6);
				}
			}
		}

		public DateTime LastDayOfSelectedWeek
		{
			get
			{
				return this.lastDayOfSelectedWeek;
			}

			set
			{
				this.Set(ref this.lastDayOfSelectedWeek, value);
			}
		}

		public ObservableCollection<DayOfTheWeekViewModel> Days
		{
			get
			{
				return this.days;
			}

			set
			{
				this.Set(ref this.days, value);
			}
		}

		public bool AllSpecialDaysRecurrent
		{
			get
			{
				return this.allSpecialDaysRecurrent;
			}
			set
			{
				this.Set(ref this.allSpecialDaysRecurrent, value);
			}
		}

		public bool AllSpecialDaysNonRecurrent
		{
			get
			{
				return this.allSpecialDaysNonRecurrent;
			}
			set
			{
				this.Set(ref this.allSpecialDaysNonRecurrent, value);
			}
		}

		public bool CanSetNonRecurrentSpecialDay
		{
			get
			{
				return this.canSetNonRecurrentSpecialDay;
			}
			set
			{
				this.Set(ref this.canSetNonRecurrentSpecialDay, value);
			}
		}

		public ObservableCollection<SpecialDayViewModel> SpecialDays{ get; private set; }

		public IList SelectedDays
		{
			get
			{
				return this.selectedDays;
			}

			set
			{
				// Recomputes the range and the notification only when a new list is assigned;
				// changes made inside the same list instance are not seen here.
				if (this.Set(ref this.selectedDays, value))
				{
					selectedDayOfTheMonthViewModel = SelectedDays.OfTypeOrEmptyWhenNull<DayOfTheWeekViewModel>().ToList();

					var dates = selectedDayOfTheMonthViewModel.Select(s => s.Date).ToList();
					// Casting to nullable makes Max and Min return null for an empty or null
					// selection instead of throwing. For example, picking Tuesday and Thursday
					// gives min Tuesday and max Thursday, and Wednesday is inside that range even
					// if it is not selected.
					DateTime? newMax = dates.Select(s => (DateTime?)s).Max();
					DateTime? newMin = dates.Select(s => (DateTime?)s).Min();

					selectedDayMax = newMax ?? LastDayOfSelectedWeek;
					selectedDayMin = newMin ?? FirstDayOfSelectedWeek;

					// Only a change of the range is broadcast, so reselecting the same days in
					// another order sends no message.
					if (newMin != notifiedDayMin || newMax != notifiedDayMax)
					{
						notifiedDayMin = newMin;
						notifiedDayMax = newMax;

						this.regionService.NotifyRegion<CalendarSelectionChangedMassage>(new CalendarSelectionChangedMassage(newMin, newMax));
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the special-day menu from the selection; it does nothing but refresh the
		/// commands until SelectedDays has been assigned at least once.
		/// </summary>
		public void RecalculateSpecialDaysMenu()
		{
			this.SpecialDays.Clear();
			this.specialDaysSelected = false;

			if (this.selectedDayMin.HasValue && this.selectedDayMax.HasValue)
			{
				List<int> specialDaysNumberInSelection =
					this.apiService.SpecialDaysInDates(this.selectedDayMin.Value, this.selectedDayMax.Value).ToList();

				var specialDaysInSelection = selectedDayOfTheMonthViewModel.Where(x => !string.IsNullOrEmpty(x.SpecialDayName)).ToList();

				DateTime today = timeService.CurrentDay;
				// CanSetNonRecurrentSpecialDay also gates the non-recurrent branch of
				// CanEditSpecialDay.
				CanSetNonRecurrentSpecialDay = specialDaysInSelection.All(x => x.Date.CanSetNonRecurrentSpecialDay(today));

				// All returns true on an empty set, so the count check keeps both flags false when
				// the selection holds no special day.
				AllSpecialDaysRecurrent = specialDaysInSelection.All(x => x.IsSpecialDayRecurrent) && specialDaysNumberInSelection.Count != 0;
				AllSpecialDaysNonRecurrent = specialDaysInSelection.All(x => !x.IsSpecialDayRecurrent) && specialDaysNumberInSelection.Count != 0;

				foreach (var specialDay in this.apiService.ExistingSpecialDays)
				{
					var specialDayItem = new SpecialDayViewModel
					{
						SpecialDayIndex = specialDay.Key,
						Name = specialDay.Value
					};

					if (specialDaysNumberInSelection.Contains(specialDay.Key))
					{
						// An entry found in the selection is marked SetMany when the API reports
						// more than one entry for the range, otherwise Set; SetSpecialDay asks for
						// confirmation when any item is SetMany.
						specialDayItem.State = specialDaysNumberInSelection.Count > 1
							? SpecialDayViewModel.SpecialDayState.SetMany
							: SpecialDayViewModel.SpecialDayState.Set;
					}
					else
					{
						specialDayItem.State = SpecialDayViewModel.SpecialDayState.NotSet;
					}

					this.SpecialDays.Add(specialDayItem);
				}

				this.specialDaysSelected = specialDaysNumberInSelection.Count > 0;
			}

			// The can-execute state depends on specialDaysSelected, which has just changed, so
			// bound controls must requery it.
			this.RemoveSpecialDayCommand.NotifyCanExecuteChanged();
			this.ChangeSpecialDayRecurrencyCommand.NotifyCanExecuteChanged();
		}

		public void HandleRegionMessage(CalendarRemoveSelection message)
		{
			this.SelectedDays = null;
		}

		public void HandleRegionMessage(SelectSchedule message)
		{
			// Before the day list exists the id is also kept, so the schedule is shown alone once
			// the days are built.
			if (Days == null || Days.Count == 0)
			{
				selectedScheduleId = message.ScheduleId;
			}

			SelectOneSchedule(message.ScheduleId);
		}

		public void HandleRegionMessage(QuickInfoViewActivated message)
		{
			// Leaving single-schedule mode: the saved day selection comes back and the filter
			// decides visibility again.
			selectedScheduleId = 0;

			RestoreSelection();
			ApplyFilters();
		}

		public void HandleEvent(ScheduleAddedOrModifiedEvent @event)
		{
			if (!IsActive)
			{
				return;
			}

			// Order matters: the selection is saved by date before the tiles are replaced, filter
			// indexes are refreshed because the schedules may have changed, and only then are
			// visibility and selection reapplied.
			RememberSelection();
			CreateDayList();

			UpdateFilter();
			SetScheduleVisibility();
			RestoreSelection();
		}

		public void HandleRegionMessage(FilterApplied message)
		{
			filter = message.Filter;
			UpdateFilter();
			ApplyFilters();
		}

		public void HandleRegionMessage(CalendarDateRangeChanged message)
		{
			// An active view ignores this message; only an inactive week view follows the date
			// range set elsewhere, so the right week is ready when it is activated.
			if (IsActive)
			{
				return;
			}

			this.FirstDayOfSelectedWeek = message.FirstDayOfDayRange.GetLastMonday();
		}

		public void HandleRegionMessage(CalendarSelectionChangedMassage message)
		{
			// As with the date range, only an inactive view follows selections made in other
			// views; an empty selection leaves the week where it is.
			if (IsActive || message.NothingSelected)
			{
				return;
			}

			this.FirstDayOfSelectedWeek = message.From.GetLastMonday();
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

		protected override void OnActivateScreen()
		{
			CreateDayList();
			SetScheduleVisibility();
		}

		protected override void OnDeactivateScreen()
		{
		}

		protected override void OnDisposeScreen()
		{
			this.regionService.UnsubscribeFromRegion(this);
			this.eventAggregator.Unsubscribe(this);
		}

		private void SelectToday()
		{
			DateTime today = this.timeService.CurrentDay;

			// The week moves only when today lies outside it; the cached selection is dropped so
			// the restore logic cannot bring back older days.
			if (today < FirstDayOfSelectedWeek || today > LastDayOfSelectedWeek)
			{
				GoToWeek(today.GetLastMonday());
			}

			this.selectionCache = null;
			this.SelectedDays = this.Days.Where(x => x.Date == today).ToList();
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

		private void SetScheduleVisibility()
		{
			// No single schedule is selected, so the filter decides visibility.
			if (selectedScheduleId == 0)
			{
				ApplyFilters();

				return;
			}

			SelectOneSchedule(selectedScheduleId);
		}

		private void SelectOneSchedule(int scheduleId)
		{
			// Runs before the id is changed, because RememberSelection saves the day selection
			// only while no single schedule is selected.
			RememberSelection();
			selectedScheduleId = scheduleId;

			foreach (var schedule in this.weekViewSchedules)
			{
				// The filter and the Active flag are ignored here; only the chosen schedule with
				// time frames on that day is shown.
				schedule.IsVisible = selectedScheduleId == schedule.ScheduleId && schedule.TimeFrames.Count > 0;
			}

			// Clearing the day selection broadcasts an empty range to the region.
			this.SelectedDays = null;
		}

		private void ApplyFilters()
		{
			bool showAllSchedules = selectedScheduleIndexes == null;

			foreach (var schedule in weekViewSchedules)
			{
				if (schedule.TimeFrames.Count == 0)
				{
					schedule.IsVisible = false;
					continue;
				}

				// A schedule shows when it has time frames that day, passes the filter (or no
				// filter is set) and is active.
				schedule.IsVisible = (showAllSchedules || selectedScheduleIndexes.Contains(schedule.ScheduleId)) &&
					schedule.Schedule.Active;
			}
		}

		private void CreateDayList()
		{
			// An inactive view only tracks the week dates; tiles are built when the screen is
			// activated.
			if (!IsActive)
			{
				return;
			}

			this.Days.Clear();
			IEnumerable<Schedule> schedulesInTimeSpan =
				scheduleService.GetSchedulesFromTimeSpan(this.FirstDayOfSelectedWeek, this.LastDayOfSelectedWeek);

			// Index i is the offset from the first day and also picks the abbreviation, so the
			// abbreviation list needs at least seven entries in the same order as the days.
			for (int i = 0; i < 7; i++)
			{
				DateTime day = this.FirstDayOfSelectedWeek.AddDays(i);
				var schedules = schedulesInTimeSpan
					.Where(s => day.DayIsInTimeSpan(s.Start, s.End))
					.Select(s => MapToSchedule(s, day))
					.ToList();

				weekViewSchedules.AddRange(schedules);

				var dayOfWeek = new DayOfTheWeekViewModel
				{
					Date = day,
					DisplayName = modifyScheduleService.GetDayOfWeekAbbreviations()[i].Name,
					Schedules = schedules
				};

				this.Days.Add(dayOfWeek);
			}

			this.SetSpecialDayInfo();
		}

		private ScheduleViewModel MapToSchedule(Schedule schedule, DateTime dayDate)
		{
			var timeFrames = new List<TimeFrameViewModel>();
			timeFrames = MapToTimeFrames(schedule, dayDate).ToList();
			var color = schedulerColorService.GetColor(schedule.Index);
			var nonRecurrent = schedule.IsNonRecurrent();
			// Initial visibility only; SetScheduleVisibility recomputes it with the filter after
			// the list is built.
			bool visible = (selectedScheduleId == 0 || selectedScheduleId == schedule.Index) && timeFrames.Count > 0;

			return new ScheduleViewModel
			{
				ScheduleColor = color,
				Date = dayDate,
				Schedule = schedule,
				ScheduleId = schedule.Index,
				IsNonRecurrent = nonRecurrent,
				IsVisible = visible,
				TimeFrames = timeFrames
			};
		}

		private IEnumerable<TimeFrameViewModel> MapToTimeFrames(Schedule schedule, DateTime dayDate)
		{
			// Time frames are minute offsets within a day; when every frame starts at
			// MinutesInADay, or the schedule has none, nothing is yielded for that day.
			var timeFrames = schedule.TimeFrames?.
				Where(x => x.StartTime != TimeService.MinutesInADay);
			if (schedule.TimeFrames == null || !timeFrames.Any())
			{
				yield break;
			}

			bool isNonRecurrent = schedule.IsNonRecurrent();

			foreach (TimeFrame timeFrame in schedule.TimeFrames)
			{
				// A recurrent schedule yields a frame only on weekdays listed in the frame's Days;
				// a non-recurrent one only on its start or end date.
				if (timeFrame.Days == null ||
						(!isNonRecurrent && !timeFrame.Days.Contains(dayDate.DayOfWeek.ToApiDayOfWeek())) ||
						(isNonRecurrent && (schedule.Start.Date != dayDate && schedule.End.Date != dayDate)))
				{
					continue;
				}

				// Recurrent frames and single-day non-recurrent frames are drawn as given; Length
				// is EndTime minus StartTime, and an EndTime of 0 marks a point in time.
				if (!isNonRecurrent || (schedule.Start.Date == dayDate && schedule.End.Date == dayDate))
				{
					yield return new TimeFrameViewModel
					{
						ActionStart = timeFrame.StartTime,
						Length = timeFrame.EndTime - timeFrame.StartTime,
						ActionEnd = timeFrame.EndTime,
						IsStart = timeFrame.StartTime != TimeService.MinutesInADay,
						IsEnd = timeFrame.EndTime != 0,
						PointInTime = timeFrame.EndTime == 0
					};
				}
				else
				{
					// A non-recurrent schedule spanning several days is split: on the start date
					// the bar runs from StartTime to the end of the day, so Length is
					// MinutesInADay minus StartTime.
					if (schedule.Start.Date == dayDate)
					{
						yield return new TimeFrameViewModel
						{
							IsStart = true,
							IsEnd = false,
							Length = TimeService.MinutesInADay - timeFrame.StartTime,
							ActionStart = timeFrame.StartTime,
							PointInTime = false
						};
					}

					// On the end date the bar runs from midnight to EndTime; for example, an
					// EndTime of 120 gives ActionStart 0 and Length 120.
					if (schedule.End.Date == dayDate)
					{
						yield return new TimeFrameViewModel
						{
							IsStart = false,
							IsEnd = true,
							Length = timeFrame.EndTime,
							ActionStart = 0,
							ActionEnd = timeFrame.EndTime,
							PointInTime = false
						};
					}
				}
			}
		}

		private void GoToWeek(DateTime date)
		{
			// Setting the first day updates the last day before the tiles are rebuilt, and the
			// region is told about the new range only after visibility is recomputed.
			this.FirstDayOfSelectedWeek = date;
			this.CreateDayList();
			SetScheduleVisibility();

			this.regionService.NotifyRegion(new CalendarDateRangeChanged(this.FirstDayOfSelectedWeek));
		}

		private void NextWeek()
		{
			GoToWeek(this.FirstDayOfSelectedWeek.AddDays(7));
		}

		private void PreviousWeek()
		{
			GoToWeek(this.FirstDayOfSelectedWeek.AddDays(-7));
		}

		private bool CanAddSchedule()
		{
			return !readOnly;
		}

		private void AddSchedule()
		{
			// The interaction opens on the selected range, or on the whole week when no day is
			// selected.
			var interaction = new ModifyScheduleInteraction(selectedDayMin, selectedDayMax);
			this.interactionService.Interact(this, interaction);
		}

		private void SetSpecialDayInfo()
		{
			foreach (DayOfTheWeekViewModel day in this.Days)
			{
				SpecialDayInSingleDay specialDay = this.apiService.GetSpecialDayInCalendar(day.Date);
				// When a day has no special day only the name is cleared; id and recurrence keep
				// older values, and RecalculateSpecialDaysMenu ignores them because it filters on
				// a non-empty name.
				if (specialDay != null)
				{
					day.SpecialDayName = specialDay.Name;
					day.SpecialDayId = specialDay.Index;
					day.IsSpecialDayRecurrent = specialDay.IsRecurrent;
				}
				else
				{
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
			// Any SetMany item means the range already holds several special days, so a Yes/No
			// warning comes first; ConfirmSetSpecialDay applies the change only on Yes.
			if (this.SpecialDays.Any(a=>a.State == SpecialDayViewModel.SpecialDayState.SetMany))
			{
				this.interactionService.ConfirmationMessage(this, CalendarRes.Question_SpecialDaysChange,
						interaction => ConfirmSetSpecialDay(interaction, selectedSpecialDay),
					ConfirmationInteraction.ConfirmationType.Yes | ConfirmationInteraction.ConfirmationType.No, MessageBoxInteraction.MessageBoxType.Warning);
			}
			else
			{
				this.ConfirmedSpecialDayChange(selectedSpecialDay);
			}
		}

		private void ConfirmSetSpecialDay(MessageBoxInteraction interaction, SpecialDayViewModel specialDayViewModel)
		{
			if (interaction.Result == ConfirmationInteraction.ConfirmationType.Yes)
			{
				this.ConfirmedSpecialDayChange(specialDayViewModel);
			}
		}

		private void ConfirmedSpecialDayChange(SpecialDayViewModel selectedSpecialDay)
		{
			if (this.selectedDayMin.HasValue && this.selectedDayMax.HasValue)
			{
				// The whole range from min to max is sent, including unselected days between
				// selected ones.
				this.apiService.SetSpecialDayInCalendar(selectedSpecialDay.SpecialDayIndex, this.selectedDayMin.Value, this.selectedDayMax.Value);
				this.SetSpecialDayInfo();
			}
		}

		private bool CanEditSpecialDay(bool recurrency)
		{
			if (readOnly)
			{
				return false;
			}

			if (!specialDaysSelected)
			{
				return false;
			}

			// Making days recurrent needs only a selected special day; making them non-recurrent
			// also needs every selected special day to allow it.
			if (!recurrency && !canSetNonRecurrentSpecialDay)
			{
				return false;
			}

			return true;
		}

		private bool CanRemoveSpecialDay()
		{
			return !readOnly && this.specialDaysSelected;
		}

		private void RemoveSpecialDay()
		{
			// Checked again because the command can be run without the UI first querying
			// CanExecute.
			if (this.CanRemoveSpecialDay())
			{
				if (this.selectedDayMin.HasValue && this.selectedDayMax.HasValue)
				{
					this.apiService.RemoveSpecialDaysFromCalendar(this.selectedDayMin.Value, this.selectedDayMax.Value);
					this.SetSpecialDayInfo();
				}
			}
		}

		private void RememberSelection()
		{
			// While a single schedule is shown the day selection is already cleared, so the
			// earlier cache is kept rather than overwritten.
			if (selectedScheduleId != 0)
			{
				return;
			}

			if (SelectedDays == null)
			{
				selectionCache = null;
				return;
			}

			this.selectionCache = this.SelectedDays.OfType<DayOfTheWeekViewModel>().Select(s => s.Date).ToList();
		}

		private void ChangeSpecialDayRecurrency(bool recurrency)
		{
			if (selectedDayMin.HasValue && selectedDayMax.HasValue)
			{
				// Tiles are refreshed only when the API reports that the recurrence changed.
				if (apiService.ChangeRecurrencyOfSpecialDaysInCalendar(
					recurrency,
					this.selectedDayMin.Value,
					this.selectedDayMax.Value))
				{
					SetSpecialDayInfo();
				}
			}
		}

		private void RestoreSelection()
		{
			// Restores nothing when days are already selected or a single schedule is shown; the
			// cache is used at most once, and days no longer in the week are dropped.
			if (this.SelectedDays != null)
			{
				return;
			}

			if (selectedScheduleId != 0)
			{
				return;
			}

			if (this.selectionCache == null)
			{
				return;
			}

			List<DayOfTheWeekViewModel> viewModels = this.Days.Where(x => this.selectionCache.Contains(x.Date)).ToList();
			this.selectionCache = null;
			this.SelectedDays = viewModels;
		}
	}
}
