/*
 * Drives the schedule details panel, which holds the timetable, actions and special-days screens
 * with one active at a time. A SelectSchedule message stores the id, loads the schedule, sets name
 * and colour, and rebroadcasts the schedule as ProcessedSchedule, which TimetableViewModel
 * handles. Schedule change events are handled as described on HandleEvent. The edit command hands
 * the held schedule to the interaction service unless the panel is read-only. Both subscriptions
 * taken in the constructor are dropped in OnDisposeScreenContainer.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using Components.Api.Models;
using Components.Calendar.ModifySchedule;
using Components.Calendar.Scheduler.DetailPanels.Modes.Actions;
using Components.Calendar.Scheduler.DetailPanels.Modes.ScheduleList.Messages;
using Components.Calendar.Scheduler.DetailPanels.Modes.SpecialDays;
using Components.Calendar.Scheduler.DetailPanels.Modes.Timetable;
using Components.Calendar.Scheduler.Services;
using Components.Framework.AtsApiIntegration;
using Components.Framework.AtsApiIntegration.Extensions;
using Components.Framework.AtsApiIntegration.Notifications;
using Components.Framework.Extensions;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Notifications;

namespace Components.Calendar.Scheduler.DetailPanels
{
    internal sealed class ScheduleDetailsViewModel 
        : SingleActiveScreenBase, 
          IScheduleDetailsViewModel,
          IRegionMessageHandler<SelectSchedule>, IEventHandler<ScheduleAddedOrModifiedEvent>
    {
        /// <summary>
        /// Fixed at construction and read by CanEditSchedule, so edit availability never changes
        /// for an instance.
        /// </summary>
        private readonly bool readOnly;
        private readonly IInteractionService interactionService;
        private readonly IMinetecApiService minetecApiService;
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionService regionService;
        private readonly ISchedulerColorService colorService;
        private readonly ITimetableViewModel timetableViewModel;
        private readonly IMinetecApiService apiService;
        public ICommand BackCommand { get; private set; }
        public ICommand EditScheduleCommand { get; private set; }

        private Schedule schedule;

        private string scheduleName;
        public string ScheduleName
        {
            get { return this.scheduleName; }
            set { this.Set(ref this.scheduleName, value); }
        }

        /// <summary>
        /// Null until the first SelectSchedule message; UpdateSchedule and HandleEvent both depend
        /// on it.
        /// </summary>
        private int? scheduleId;
        private Brush color;

        public Brush Color
        {
            get { return this.color; }
            set { this.Set(ref this.color, value); }
        }

        public ScheduleDetailsViewModel(
            bool readOnly,
            IInteractionService interactionService,
            IMinetecApiService minetecApiService,
            IEventAggregator eventAggregator,
            IRegionService regionService,
            IActionsViewModel actionListViewModel,
            ISpecialDaysViewModel specialDaysViewModel,
            ITimetableViewModel timetableViewModel,
            ISchedulerColorService colorService,
            IMinetecApiService apiService)
        {
            this.readOnly = readOnly;
            this.interactionService = interactionService;
            this.minetecApiService = minetecApiService;
            this.regionService = regionService;
            this.eventAggregator = eventAggregator;
            this.eventAggregator.Subscribe(this);
            this.regionService.SubscribeToRegion(this);
            this.timetableViewModel = timetableViewModel;
            this.colorService = colorService;
            this.apiService = apiService;

            this.AddScreen(timetableViewModel);
            this.AddScreen(actionListViewModel);
            this.AddScreen(specialDaysViewModel);

            this.BackCommand = new DelegateCommand(this.Back);
            this.EditScheduleCommand = new DelegateCommand(this.EditSchedule, this.CanEditSchedule);
        }

        public void HandleRegionMessage(SelectSchedule message)
        {
            this.scheduleId = message.ScheduleId;
            this.UpdateSchedule();
        }

        /// <summary>
        /// A newly added schedule closes an open details panel. A removed schedule keeps the last
        /// loaded data. Any other change reloads name and colour only when it concerns the shown
        /// schedule.
        /// </summary>
        public void HandleEvent(ScheduleAddedOrModifiedEvent @event)
        {
            // Deactivating does not end processing. If the added id equals scheduleId, the lines
            // below still reload name and colour.
            if (@event.ModificationType == ScheduleAddedOrModifiedEvent.ScheduleModificationType.Added
                    && this.IsActive)
            {
                this.Deactivate();
            }

            // scheduleId is nullable, so with no selection the comparison is always unequal and
            // nothing is reloaded.
            if (@event.ModificationType == ScheduleAddedOrModifiedEvent.ScheduleModificationType.Removed
                    || this.scheduleId != @event.ScheduleId)
            {
                return;
            }

            // Two fetches for the same id: this one refreshes the schedule used by EditSchedule,
            // and the next one supplies the name. No ProcessedSchedule is posted here.
            this.schedule = this.apiService.GetSchedule(@event.ScheduleId);
            this.ScheduleName = this.minetecApiService.GetSchedule(@event.ScheduleId).Name;
            this.Color = this.colorService.GetColor(@event.ScheduleId);
        }

        protected override void OnActivateScreen()
        {
            // The timetable is the default on first activation; a screen chosen earlier stays
            // active.
            if (this.ActiveScreen == null)
            {
                this.ActiveScreen = this.timetableViewModel;
            }

            base.OnActivateScreen();
        }

        protected override void OnDisposeScreenContainer()
        {
            this.regionService.UnsubscribeFromRegion(this);
            this.eventAggregator.Unsubscribe(this);
        }

        private void UpdateSchedule()
        {
            if (!this.scheduleId.HasValue)
            {
                return;
            }

            // Because TimetableViewModel ignores a ProcessedSchedule whose Index it already holds,
            // selecting the same schedule again refreshes name and colour here but does not reload
            // the timetable.
            this.schedule = this.minetecApiService.GetSchedule(this.scheduleId.Value);
            this.ScheduleName = this.schedule.Name;
            this.Color = this.colorService.GetColor(this.scheduleId.Value);

            this.regionService.NotifyRegion(new ProcessedSchedule(this.schedule));
        }

        private bool CanEditSchedule()
        {
            return !this.readOnly;
        }

        private void EditSchedule()
        {
            // There is nothing to edit until a schedule has been loaded.
            if (this.schedule == null)
            {
                return;
            }

            this.interactionService.Interact(this,
                new ModifyScheduleInteraction(this.schedule));
        }

        private void Back()
        {
            // Back only deactivates this panel; the selected id and schedule remain held.
            this.Deactivate();
        }
    }
}
