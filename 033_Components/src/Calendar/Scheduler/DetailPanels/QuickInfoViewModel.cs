/*
 * Drives the quick-info detail panel, which hosts the schedule list, daily plan and system objects
 * screens with one of them active at a time. Calendar selection messages change its title and
 * Mode. Filter messages set whether the clear-filter command is enabled. The back and clear-filter
 * commands only post region messages for other handlers. Activation announces itself to the region
 * and falls back to the schedule list when no screen is active.
 */
using System;
using System.Windows.Input;
using Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan;
using Components.Calendar.Scheduler.DetailPanels.Modes.ScheduleList;
using Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects;
using Components.Calendar.Scheduler.Messages;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Mvvm.Interactions;

namespace Components.Calendar.Scheduler.DetailPanels
{
    internal sealed class QuickInfoViewModel : SingleActiveScreenBase,
        IQuickInfoViewModel,
        IRegionMessageHandler<CalendarSelectionChangedMassage>,
        IRegionMessageHandler<FilterApplied>
    {
        private readonly IRegionService regionService;
        public DelegateCommand ClearFilterCommand { get; private set; }

        private readonly IInteractionService interactionService;
        private readonly IScheduleListViewModel scheduleListViewModel;
        public ICommand BackCommand { get; private set; }

        private DetailsPanelMode mode;
        public DetailsPanelMode Mode
        {
            get { return this.mode; }
            private set { this.Set(ref this.mode, value); }
        }

        private string headerActionName;
        private bool isHeaderActionAvailable;
        private bool isBackButtonAvailable;
        /// <summary>
        /// Set only from FilterApplied messages and read by CanClearFilters.
        /// </summary>
        private bool filtersApplied;

        public QuickInfoViewModel(
            IRegionService regionService,
            IDailyPlanViewModel dailyPlanViewModel,
            IScheduleListViewModel scheduleListViewModel,
            ISystemObjectsViewModel systemObjectsViewModel)
        {
            this.regionService = regionService;
            this.regionService.SubscribeToRegion(this);

            this.scheduleListViewModel = scheduleListViewModel;

            this.AddScreen(scheduleListViewModel);
            this.AddScreen(dailyPlanViewModel);
            this.AddScreen(systemObjectsViewModel);

            // The schedule list is the first screen shown.
            this.ActiveScreen = scheduleListViewModel;

            this.BackCommand = new DelegateCommand(this.Back);
            this.ClearFilterCommand = new DelegateCommand(this.ClearFilter, this.CanClearFilters);

            // The panel starts in system view until a selection message arrives.
            this.SetSystemView();
        }

        public void HandleRegionMessage(CalendarSelectionChangedMassage message)
        {
            // OneDaySelected is checked first, so a one-day selection never reaches the range
            // branch even if From and To are both set.
            if (message.OneDaySelected)
            {
                this.SetOneDayView(message.From);
            }
            else if (!message.NothingSelected)
            {
                this.SetDayRangeView(message.From, message.To);
            }
            else
            {
                this.SetSystemView();
            }
        }

        public void HandleRegionMessage(FilterApplied message)
        {
            this.filtersApplied = message.FiltersApplied;
            // Makes bound controls query CanClearFilters again with the new flag.
            this.ClearFilterCommand.NotifyCanExecuteChanged();
        }

        protected override void OnDisposeScreenContainer()
        {
            this.regionService.UnsubscribeFromRegion(this);
        }

        protected override void OnActivateScreen()
        {
            // The region is notified before the active screen is chosen. The base activation runs
            // only when a screen already exists.
            this.regionService.NotifyRegion(new QuickInfoViewActivated());
            if (this.ActiveScreen == null)
            {
                this.ActiveScreen = this.scheduleListViewModel;
            }
            else
            {
                base.OnActivateScreen();
            }
        }

        private void SetSystemView()
        {
            this.DisplayName = CalendarRes.SystemDetails;
            this.Mode = DetailsPanelMode.SystemView;
            // The existing active screen is kept; the schedule list is assigned only when none is
            // set.
            if (ActiveScreen == null)
            {
                this.ActiveScreen = this.scheduleListViewModel;
            }
        }

        private void Back()
        {
            // Changes nothing locally; it only posts CalendarRemoveSelection to the region.
            this.regionService.NotifyRegion(new CalendarRemoveSelection());
        }

        private bool CanClearFilters()
        {
            return this.filtersApplied;
        }
        private void ClearFilter()
        {
            this.regionService.NotifyRegion(new RequestFiltersViewClearFilters());
        }

        private void SetOneDayView(DateTime day)
        {
            // "D" is the current culture's long date pattern.
            this.DisplayName = day.ToString("D");
            this.Mode = DetailsPanelMode.DayView;
        }

        private void SetDayRangeView(DateTime from, DateTime to)
        {
            // Both ends use the short date pattern "d", joined by " - ".
            this.DisplayName = string.Format("{0:d} - {1:d}", from, to);
            this.Mode = DetailsPanelMode.DayRangeView;
        }
    }
}
