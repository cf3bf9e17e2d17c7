using Components.Calendar.Scheduler.DetailPanels.Modes.ScheduleList.Messages;
using Components.Calendar.Scheduler.Messages;
using Components.Framework.AtsApiIntegration.Notifications;
using Components.Framework.Mvvm;
using Components.Framework.Notifications;

namespace Components.Calendar.Scheduler.DetailPanels
{
    /// <summary>
    /// Side panel showing either the quick info of the selected days or the details of a chosen
    /// schedule; leaving the details (Back, or the schedule removed) returns to the quick info.
    /// </summary>
    internal sealed class DetailsPanelViewModel : SingleActiveScreenBase, IDetailsPanelViewModel,
        IRegionMessageHandler<SelectSchedule>,
        IRegionMessageHandler<CalendarSelectionChangedMassage>,
        IEventHandler<ScheduleAddedOrModifiedEvent>
    {
        private readonly IRegionService regionService;
        private readonly IEventAggregator eventAggregator;
        private readonly IQuickInfoViewModel quickInfoViewModel;
        private readonly IScheduleDetailsViewModel scheduleDetailsViewModel;

        public DetailsPanelViewModel(IRegionService regionService, IQuickInfoViewModel quickInfoViewModel,
            IScheduleDetailsViewModel scheduleDetailsViewModel, IEventAggregator eventAggregator)
        {
            this.regionService = regionService;
            this.eventAggregator = eventAggregator;
            this.quickInfoViewModel = AddScreen(quickInfoViewModel);
            this.scheduleDetailsViewModel = AddScreen(scheduleDetailsViewModel);
            this.scheduleDetailsViewModel.ScreenStateChanged += ScheduleDetailsStateChanged;
            this.regionService.SubscribeToRegion(this);
            this.eventAggregator.Subscribe(this);
            ActiveScreen = quickInfoViewModel;
        }

        public void HandleRegionMessage(SelectSchedule message)
        {
            ActiveScreen = scheduleDetailsViewModel;
        }

        public void HandleRegionMessage(CalendarSelectionChangedMassage message)
        {
            ActiveScreen = quickInfoViewModel;
        }

        public void HandleEvent(ScheduleAddedOrModifiedEvent @event)
        {
            if (@event.ModificationType == ScheduleAddedOrModifiedEvent.ScheduleModificationType.Removed)
            {
                ActiveScreen = quickInfoViewModel;
            }
        }

        protected override void OnDisposeScreenContainer()
        {
            scheduleDetailsViewModel.ScreenStateChanged -= ScheduleDetailsStateChanged;
            regionService.UnsubscribeFromRegion(this);
            eventAggregator.Unsubscribe(this);
        }

        private void ScheduleDetailsStateChanged(object sender, ScreenStateChangedEventArgs e)
        {
            // The details screen deactivates itself on Back; the panel then shows the quick info.
            if (e.NewState == ScreenState.Deactivated && IsActive && ActiveScreen == scheduleDetailsViewModel)
            {
                ActiveScreen = quickInfoViewModel;
            }
        }
    }
}
