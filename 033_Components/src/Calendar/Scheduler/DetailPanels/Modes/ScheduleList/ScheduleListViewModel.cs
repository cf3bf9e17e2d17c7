/*
 * Lists the schedules that fall within the date range selected in the calendar, split into rows
 * that match the current filter and rows the filter hides. Date-selection and filter region
 * messages, schedule-change events and screen activation all go through RequireFetchSchedules,
 * which reloads only while the screen is active. FetchSchedules queries the schedule service and
 * maps each schedule to a ScheduleListItem with a colour and a tooltip. It marks rows whose index
 * is outside the filter's result, then replaces both collections and the status flags. Commands
 * open the add-schedule interaction or tell the region which schedule was chosen.
 */
namespace Components.Calendar.Scheduler.DetailPanels.Modes.ScheduleList
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using Components.Api.Models;
    using Components.Calendar.ModifySchedule;
    using Components.Calendar.Scheduler.DetailPanels.Modes.ScheduleList.Messages;
    using Components.Calendar.Scheduler.DetailPanels.Modes.ScheduleList.Models;
    using Components.Calendar.Scheduler.Filters.Models;
    using Components.Calendar.Scheduler.Messages;
    using Components.Calendar.Scheduler.Services;
    using Components.Framework;
    using Components.Framework.AtsApiIntegration.Extensions;
    using Components.Framework.AtsApiIntegration.Notifications;
    using Components.Framework.Infrastructure;
    using Components.Framework.Mvvm;
    using Components.Framework.Mvvm.Commands;
    using Components.Framework.Mvvm.Interactions;
    using Components.Framework.Notifications;

    internal sealed class ScheduleListViewModel :
        ScreenBase,
        IScheduleListViewModel
    {
        private readonly IRegionService regionService;
        private readonly IEventAggregator eventAggregator;
        private readonly IScheduleService scheduleService;
        private readonly ISchedulerColorService schedulerColorService;
        private readonly IInteractionService interactionService;
        /// <summary>
        /// The range starts as MinValue to MaxValue, so a fetch before any calendar selection asks
        /// the service for the widest possible span.
        /// </summary>
        private DateTime schedulesFromDate = DateTime.MinValue;
        private DateTime schedulesToDate = DateTime.MaxValue;
        private bool isAvailable;
        private bool noSchedulesFound;
        /// <summary>
        /// Null until a FilterApplied message arrives; while it is null, no row is marked Filtered
        /// and every schedule lands in Schedules.
        /// </summary>
        private ScheduleFilter filter;
        private bool filtersApplied;
        private bool noMatchingSchedules;
        /// <summary>
        /// Indexes of the schedules that pass the filter. They are refreshed from the service on
        /// each fetch made with a filter, and ApplyFilters reads them.
        /// </summary>
        private List<int> selectedScheduleIndexes;

        public ScheduleListViewModel(
            IRegionService regionService,
            IEventAggregator eventAggregator,
            IScheduleService scheduleService,
            ISchedulerColorService schedulerColorService,
            IInteractionService interactionService)
        {
            this.Schedules = new ObservableRangeCollection<ScheduleListItem>();
            this.FilteredSchedules = new ObservableRangeCollection<ScheduleListItem>();

            this.regionService = regionService;
            this.eventAggregator = eventAggregator;
            this.scheduleService = scheduleService;
            // Both subscriptions are undone in OnDisposeScreen, so the handlers below stop
            // receiving messages once the screen is disposed.
            this.regionService.SubscribeToRegion(this);
            this.eventAggregator.Subscribe(this);
            this.schedulerColorService = schedulerColorService;
            this.interactionService = interactionService;

            this.IsAvailable = true;
            this.DisplayName = CalendarRes.Schedules;
            this.AddNewScheduleCommand = new DelegateCommand(this.AddNewSchedule);
            this.ChooseScheduleCommand = new DelegateCommand<ScheduleListItem>(this.ChooseSchedule);
        }

        public ObservableRangeCollection<ScheduleListItem> Schedules { get; private set; }

        public ObservableRangeCollection<ScheduleListItem> FilteredSchedules { get; private set; }

        public ICommand AddNewScheduleCommand { get; private set; }

        public ICommand ChooseScheduleCommand { get; private set; }

        public bool IsAvailable
        {
            get => this.isAvailable;
            private set => this.Set(ref this.isAvailable, value, nameof(IsAvailable));
        }

        public bool NoSchedulesFound
        {
            get => this.noSchedulesFound;
            private set => this.Set(ref this.noSchedulesFound, value, nameof(NoSchedulesFound));
        }

        public bool NoMatchingSchedules
        {
            get => this.noMatchingSchedules;
            private set => this.Set(ref this.noMatchingSchedules, value, nameof(NoMatchingSchedules));
        }

        public bool FiltersApplied
        {
            get => this.filtersApplied;
            set => this.Set(ref this.filtersApplied, value, nameof(FiltersApplied));
        }

        /// <summary>
        /// A new calendar selection reloads only if its range differs from the stored one.
        /// </summary>
        public void HandleRegionMessage(CalendarSelectionChangedMassage message)
            => this.RequestDateRangeChange(message.From, message.To);

        /// <summary>
        /// Any added or modified schedule triggers a reload, whichever schedule it is, because it
        /// may now fall inside the range.
        /// </summary>
        public void HandleEvent(ScheduleAddedOrModifiedEvent @event)
        {
            this.RequireFetchSchedules();
        }

        public void HandleRegionMessage(FilterApplied message)
        {
            this.filter = message.Filter;
            this.RequireFetchSchedules();
        }

        /// <summary>
        /// Messages that arrive while the screen is inactive update state but skip fetching, so
        /// activation always reloads to catch up.
        /// </summary>
        protected override void OnActivateScreen()
        {
            this.RequireFetchSchedules();
        }

        protected override void OnDeactivateScreen()
        {
        }

        protected override void OnDisposeScreen()
        {
            this.regionService.UnsubscribeFromRegion(this);
            this.eventAggregator.Unsubscribe(this);
        }

        private void RequestDateRangeChange(DateTime fromDate, DateTime toDate)
        {
            // For example, selecting the same From and To twice returns on the second call without
            // querying the service again.
            if (this.schedulesFromDate == fromDate && this.schedulesToDate == toDate)
            {
                return;
            }

            this.schedulesFromDate = fromDate;
            this.schedulesToDate = toDate;

            this.RequireFetchSchedules();
        }

        private void RequireFetchSchedules()
        {
            // While the screen is inactive, nothing is fetched; OnActivateScreen performs the
            // deferred load.
            if (this.IsActive)
            {
                this.FetchSchedules();
            }
        }

        private void FetchSchedules()
        {
            var schedulesFromDate = this.scheduleService.GetSchedulesFromTimeSpan(this.schedulesFromDate, this.schedulesToDate).ToList();
            // Schedules is cleared before the empty check, so an empty result leaves the list
            // empty and sets NoSchedulesFound.
            this.Schedules.Clear();

            if (schedulesFromDate.Count == 0)
            {
                this.NoSchedulesFound = true;
                return;
            }

            // This Select is lazy, and the single ToArray below materialises it once, so the split
            // by Filtered sees the same instances that ApplyFilters marked.
            var models = schedulesFromDate.Select(this.MapToScheduleListItem);

            if (this.filter != null)
            {
                // Rows whose Id is not in this index list become Filtered. For example, indexes
                // [2, 5] with schedules 2, 3 and 5 hide schedule 3.
                this.selectedScheduleIndexes = this.scheduleService.GetScheduleIndexesWithFilterApplied(this.filter);
                models = models.Select(this.ApplyFilters);
            }

            var modelsArray = models.ToArray();
            var scheduleListItems = modelsArray.Where(x => x.Filtered == false).ToArray();
            var scheduleFilteredItems = modelsArray.Where(x => x.Filtered == true).ToArray();

            // Visible rows are ordered by Id; hidden rows keep the order the service returned.
            this.Schedules.ReplaceWith(scheduleListItems.OrderBy(s => s.Id));
            this.FilteredSchedules.ReplaceWith(scheduleFilteredItems);
            // True only when at least one row was hidden, so a filter that matches every schedule
            // leaves it false.
            this.FiltersApplied = scheduleFilteredItems.Any();
            // For example, if the filter hides all three schedules, Schedules is empty,
            // NoMatchingSchedules is true and NoSchedulesFound is false.
            this.NoMatchingSchedules = !scheduleListItems.Any();
            this.NoSchedulesFound = false;
        }

        /// <summary>
        /// The row's Id and its colour are both keyed on schedule.Index. The tooltip joins the
        /// recurrence text and the active text with a comma.
        /// </summary>
        private ScheduleListItem MapToScheduleListItem(Schedule schedule)
        {
            var isNonRecurrent = schedule.IsNonRecurrent();
            var isNonRecurrentTooltip = isNonRecurrent ? CalendarRes.NonRecurrentTooltip : CalendarRes.RecurrentTooltip;
            var activeTooltip = schedule.Active ? CalendarRes.ActiveTooltip : CalendarRes.InActiveTooltip;
            var model = new ScheduleListItem
                            {
                                Name = schedule.Name,
                                Color = this.schedulerColorService.GetColor(schedule.Index),
                                Id = schedule.Index,
                                IsActive = schedule.Active,
                                IsNonRecurrent = isNonRecurrent,
                                Tooltip = $"{isNonRecurrentTooltip}, {activeTooltip}",
                            };

            return model;
        }

        private ScheduleListItem ApplyFilters(ScheduleListItem scheduleListItem)
        {
            // List.Contains is a linear scan, so this costs one pass over the selected indexes per
            // row.
            scheduleListItem.Filtered = !this.selectedScheduleIndexes.Contains(scheduleListItem.Id);
            return scheduleListItem;
        }

        private void AddNewSchedule()
        {
            // No continuation is attached; the list reloads when a ScheduleAddedOrModifiedEvent
            // arrives.
            this.interactionService.Interact(this, new ModifyScheduleInteraction());
        }

        /// <summary>
        /// The row's Id is the schedule index, so that index is what the region receives.
        /// </summary>
        private void ChooseSchedule(ScheduleListItem item) => this.regionService.NotifyRegion(new SelectSchedule(item.Id));
    }
}
