using System;
using System.Linq;
using Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan.Data;
using Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan.Models;
using Components.Calendar.Scheduler.Filters.Models;
using Components.Calendar.Scheduler.Messages;
using Components.Framework.AtsApiIntegration.Notifications;
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Notifications;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan
{
    /// <summary>
    /// Daily plan of the one selected day for the objects chosen in the filters; without chosen
    /// objects, or with nothing planned, it shows an information text instead.
    /// </summary>
    internal sealed class DailyPlanViewModel : ScreenBase, IDailyPlanViewModel,
        IRegionMessageHandler<CalendarSelectionChangedMassage>,
        IRegionMessageHandler<FilterApplied>,
        IEventHandler<ScheduleAddedOrModifiedEvent>
    {
        private readonly IRegionService regionService;
        private readonly IDailyPlanService dailyPlanService;
        private readonly IInteractionService interactionService;
        private readonly IEventAggregator eventAggregator;
        private DateTime? day;
        private ScheduleFilter filter;
        private TimeFrameDetail selectedItem;
        private string information;

        public DailyPlanViewModel(IRegionService regionService, IDailyPlanService dailyPlanService,
            IInteractionService interactionService, IEventAggregator eventAggregator)
        {
            this.regionService = regionService;
            this.dailyPlanService = dailyPlanService;
            this.interactionService = interactionService;
            this.eventAggregator = eventAggregator;
            this.regionService.SubscribeToRegion(this);
            this.eventAggregator.Subscribe(this);
            Items = new ObservableRangeCollection<TimeFrameDetail>();
            DisplayName = CalendarRes.DailyPlan;
        }

        public ObservableRangeCollection<TimeFrameDetail> Items { get; private set; }

        public TimeFrameDetail SelectedItem
        {
            get { return selectedItem; }
            set { Set(ref selectedItem, value); }
        }

        public string Information
        {
            get { return information; }
            private set { Set(ref information, value); }
        }

        public void RequestResettingSelection()
        {
            SelectedItem = null;
        }

        public void HandleRegionMessage(CalendarSelectionChangedMassage message)
        {
            day = message.OneDaySelected ? message.From : (DateTime?)null;
            Reload();
        }

        public void HandleRegionMessage(FilterApplied message)
        {
            filter = message.Filter;
            Reload();
        }

        public void HandleEvent(ScheduleAddedOrModifiedEvent @event)
        {
            Reload();
        }

        protected override void OnActivateScreen()
        {
            Reload();
        }

        protected override void OnDisposeScreen()
        {
            regionService.UnsubscribeFromRegion(this);
            eventAggregator.Unsubscribe(this);
        }

        private void Reload()
        {
            if (!IsActive)
            {
                return;
            }
            SelectedItem = null;
            if (filter == null || filter.SelectedParameters.Count == 0 || day == null)
            {
                Items.Clear();
                Information = CalendarRes.Information_ChooseParametersFirst;
                return;
            }
            Items.ReplaceWith(dailyPlanService.GetDailyPlan(day.Value, filter));
            Information = Items.Any() ? null : CalendarRes.Information_DailyPlanNotAvaliable;
        }
    }
}
