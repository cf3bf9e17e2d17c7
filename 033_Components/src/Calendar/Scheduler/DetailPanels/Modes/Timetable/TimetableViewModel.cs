/*
 * Shows the timetable for the schedule selected in the region, refetching it from the API service
 * and showing either the non-recurrent calendar or the recurrent day-bar panel, together with
 * formatted start and end text. A ProcessedSchedule message for a different schedule, or a
 * modification event for the held schedule, forces a reload. Activation reloads only if nothing
 * has been loaded since the last forced request. Reloads run only while the screen is active, so a
 * forced request made while inactive is carried out at the next activation. The constructor's
 * subscriptions are released in OnDisposeScreen.
 */
using System;
using System.Linq;
using Components.Calendar.ModifySchedule.NonRecurrentCalendar;
using Components.Calendar.ModifySchedule.Timetable;
using Components.Framework.AtsApiIntegration;
using Components.Framework.AtsApiIntegration.Extensions;
using Components.Framework.AtsApiIntegration.Notifications;
using Components.Framework.Extensions;
using Components.Framework.Mvvm;
using Components.Framework.Notifications;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.Timetable
{
    internal sealed class TimetableViewModel
        : ScreenBase, ITimetableViewModel,
        IRegionMessageHandler<ProcessedSchedule>, IEventHandler<ScheduleAddedOrModifiedEvent>
    {
        private readonly IRegionService regionService;
        private readonly INonRecurrentCalendarViewModel nonRecurrentCalendarViewModel;
        private readonly IRecurrentTimetableViewModel recurrentTimetableViewModel;
        private readonly IEventAggregator eventAggregator;
        private readonly IMinetecApiService apiService;
        private bool isAvailable;

        public bool IsAvailable
        {
            get { return this.isAvailable; }
            set { this.Set(ref this.isAvailable, value); }
        }

        private Components.Api.Models.Schedule schedule;

        private IScreen timetablePanel;

        public IScreen TimetablePanel
        {
            get { return this.timetablePanel; }
            private set
            {
                // The old panel is captured before Set replaces it so it can be deactivated.
                // Assigning the same panel again changes nothing and activates nothing.
                var oldPanel = this.timetablePanel;
                if (this.Set(ref this.timetablePanel, value))
                {
                    oldPanel?.Deactivate();
                    this.timetablePanel.Activate();
                }
            }
        }

        public TimetableViewModel(
            IRegionService regionService,
            INonRecurrentCalendarViewModel nonRecurrentCalendarViewModel,
            IRecurrentTimetableViewModel recurrentTimetableViewModel,
            IEventAggregator eventAggregator,
            IMinetecApiService apiService)
        {
            this.regionService = regionService;
            this.nonRecurrentCalendarViewModel = nonRecurrentCalendarViewModel;
            this.recurrentTimetableViewModel = recurrentTimetableViewModel;
            this.eventAggregator = eventAggregator;
            this.regionService.SubscribeToRegion(this);
            this.eventAggregator.Subscribe(this);
            this.apiService = apiService;
            this.IsAvailable = true;
            this.DisplayName = CalendarRes.Timetable;
        }

        public bool IsNonRecurrent { get; set; }
        
        private string startTime;
        public string StartTime
        {
            get { return this.startTime; }
            set { this.Set(ref this.startTime, value); }
        }

        private string endTime;
        public string EndTime
        {
            get { return this.endTime; }
            set { this.Set(ref this.endTime, value); }
        }

        public void HandleRegionMessage(ProcessedSchedule message)
        {
            // The held schedule is replaced only when the Index differs; a repeated message for
            // the same schedule is ignored.
            if (this.schedule == null || this.schedule.Index != message.Schedule.Index)
            {
                this.schedule = message.Schedule;
                this.RequestScheduleReload(true);
            }
        }

        public void HandleEvent(ScheduleAddedOrModifiedEvent @event)
        {
            // Removed events are ignored, so a deleted schedule keeps its last loaded values.
            if (this.schedule == null || @event.ModificationType == ScheduleAddedOrModifiedEvent.ScheduleModificationType.Removed)
            {
                return;
            }

            if (this.schedule.Index == @event.ScheduleId)
            {
                this.RequestScheduleReload(true);
            }
        }

        protected override void OnActivateScreen()
        {
            // Without a schedule from a region message there is nothing to load.
            if (this.schedule == null)
            {
                return;
            }

            // force false keeps an already loaded schedule from being fetched again on every
            // activation.
            this.RequestScheduleReload(false);
        }

        protected override void OnDeactivateScreen()
        {
        }

        protected override void OnDisposeScreen()
        {
            // Releases both subscriptions taken in the constructor.
            this.regionService.UnsubscribeFromRegion(this);
            this.eventAggregator.Unsubscribe(this);
        }

        /// <summary>
        /// Formats only the date part, using the current culture's short date pattern. Recurrent
        /// schedules use it.
        /// </summary>
        private string ToTimeString(DateTime date)
        {
            return date.ToShortDateString();
        }

        /// <summary>
        /// The minutes value and isEnd go to the ToTimeString extension, and the result is joined
        /// with the short date as "time, date".
        /// </summary>
        private string ToDateAndTimeString(DateTime date, int? minutes, bool isEnd)
        {
            return $"{minutes.ToTimeString(isEnd)}, {date.ToShortDateString()}";
        }

        /// <summary>
        /// True once the held schedule has been fetched since the last forced request.
        /// </summary>
        private bool scheduleLoaded;
        private bool endDateSpecified;
        /// <summary>
        /// Example: HandleEvent while inactive sets scheduleLoaded to false and returns, and the
        /// later OnActivateScreen call with force false then performs the fetch.
        /// </summary>
        private void RequestScheduleReload(bool force)
        {
            if (force)
            {
                this.scheduleLoaded = false;
            }

            if (this.scheduleLoaded || !this.IsActive)
            {
                return;
            }

            // The held schedule's Index is used to fetch a fresh copy, which replaces the held
            // object.
            this.schedule = this.apiService.GetSchedule(this.schedule.Index);
            this.SetValues();

            this.scheduleLoaded = true;
        }

        private void SetValues()
        {
            this.IsNonRecurrent = this.schedule.IsNonRecurrent();

            if (this.IsNonRecurrent)
            {
                // Non-recurrent text takes its times from the first time frame only; First throws
                // if TimeFrames is empty.
                int startTime = this.schedule.TimeFrames.First().StartTime;
                int endTime = this.schedule.TimeFrames.First().EndTime;
                this.StartTime = this.ToDateAndTimeString(this.schedule.Start, startTime, false);
                this.EndTime = this.ToDateAndTimeString(this.schedule.End, endTime, true);
            }
            else
            {
                this.StartTime = this.ToTimeString(this.schedule.Start);
                this.EndTime = this.ToTimeString(this.schedule.End);
            }

            if (this.IsNonRecurrent)
            {
                // Setting TimetablePanel deactivates the previous panel and activates this one
                // before its dates are assigned.
                this.TimetablePanel = this.nonRecurrentCalendarViewModel;
                this.nonRecurrentCalendarViewModel.StartDate = this.schedule.Start;
                this.nonRecurrentCalendarViewModel.EndDate = this.schedule.End;
            }
            else
            {
                this.TimetablePanel = this.recurrentTimetableViewModel;

                // The recurrent panel builds its day bars from every time frame of the schedule.
                this.recurrentTimetableViewModel.CreateDayBars(this.schedule.TimeFrames);
            }
        }
    }
}
