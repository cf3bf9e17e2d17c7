/*
 * Hosts three child screens (scheduler, details panel and filters) and offers commands that open
 * the new-schedule, system-data and system-special-days windows through the interaction service.
 * Each activation first reads whether the API service is configured; only then are the scheduler
 * and details panel activated. Deactivation deactivates both of them without that check. The
 * constructor subscribes to the event aggregator and container disposal unsubscribes. The
 * new-schedule command is disabled when the screen was built read-only.
 */
using System.Windows.Input;

using Components.Calendar.ModifySchedule;
using Components.Calendar.Scheduler.CalendarScheduler;
using Components.Calendar.Scheduler.DetailPanels;
using Components.Calendar.Scheduler.Filters;
using Components.Calendar.SystemData;
using Components.Calendar.SystemSpecialDays;
using Components.Framework.AtsApiIntegration;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Notifications;

namespace Components.Calendar.Scheduler
{
    internal sealed class CalendarSchedulerScreenViewModel : ScreenContainerBase, ICalendarSchedulerScreenViewModel
    {
        /// <summary>
        /// Fixed at construction; its only use is to gate the new-schedule command.
        /// </summary>
        private readonly bool readOnly;
        private readonly IInteractionService interactionService;
        private readonly IMinetecApiService apiService;
        private readonly IEventAggregator eventAggregator;

        private bool isConfigured;

        public CalendarSchedulerScreenViewModel(bool readOnly, IEventAggregator eventAggregator,
            IInteractionService interactionService, ICalendarSchedulerViewModel calendarSchedulerViewModel,
            IDetailsPanelViewModel detailsPanelViewModel, IFiltersViewModel filtersViewModel,
            IMinetecApiService apiService)
        {
            this.readOnly = readOnly;
            this.eventAggregator = eventAggregator;
            this.interactionService = interactionService;
            this.apiService = apiService;
            // Paired with the Unsubscribe in OnDisposeScreenContainer.
            this.eventAggregator.Subscribe(this);

            // Each child is registered with the container through AddScreen, and the value it
            // returns is what the properties expose.
            this.SchedulerViewModel = this.AddScreen(calendarSchedulerViewModel);
            this.DetailsPanelViewModel = this.AddScreen(detailsPanelViewModel);
            this.FiltersViewModel = this.AddScreen(filtersViewModel);

            // Only the new-schedule command gets a can-execute check; the system-data and
            // special-days commands can always run.
            this.ShowNewScheduleWindowCommand = new DelegateCommand(this.ShowNewScheduleWindow, this.CanShowNewScheduleWindow);
            this.ShowSystemDataWindowCommand = new DelegateCommand(this.ShowSystemDataWindow);
            this.ShowSystemSpecialDaysWindowCommand = new DelegateCommand(this.ShowSystemSpecialDaysWindow);
        }

        public IFiltersViewModel FiltersViewModel { get; set; }
        public ICalendarSchedulerViewModel SchedulerViewModel { get; private set; }
        public IDetailsPanelViewModel DetailsPanelViewModel { get; private set; }
        public ICommand ShowNewScheduleWindowCommand { get; set; }
        public ICommand ShowSystemDataWindowCommand { get; set; }
        public ICommand ShowSystemSpecialDaysWindowCommand { get; private set; }

        public bool IsConfigured
        {
            get => this.isConfigured;
            private set => this.Set(ref this.isConfigured, value);
        }

        protected override void OnActivateScreen()
        {
            // Configuration is read again on every activation rather than cached. When it is false
            // the method returns early, so the children stay inactive.
            this.IsConfigured = this.apiService.IsConfigured;
            if (!this.IsConfigured)
            {
                return;
            }

            this.SchedulerViewModel.Activate();
            this.DetailsPanelViewModel.Activate();
        }

        protected override void OnDeactivateScreen()
        {
            // Both children are deactivated even when activation returned early and never
            // activated them.
            this.SchedulerViewModel.Deactivate();
            this.DetailsPanelViewModel.Deactivate();
        }

        protected override void OnDisposeScreenContainer()
        {
            this.eventAggregator.Unsubscribe(this);
        }

        /// <summary>
        /// readOnly never changes after construction, so this result stays the same for the
        /// lifetime of the instance.
        /// </summary>
        private bool CanShowNewScheduleWindow()
        {
            return !this.readOnly;
        }

        private void ShowNewScheduleWindow()
        {
            // Each window is requested with this screen as the source and a new interaction
            // object.
            this.interactionService.Interact(this, new ModifyScheduleInteraction());
        }

        private void ShowSystemDataWindow()
        {
            this.interactionService.Interact(this, new SystemDataInteraction());
        }

        private void ShowSystemSpecialDaysWindow()
        {
            this.interactionService.Interact(this, new SystemSpecialDaysInteraction());
        }
    }
}
