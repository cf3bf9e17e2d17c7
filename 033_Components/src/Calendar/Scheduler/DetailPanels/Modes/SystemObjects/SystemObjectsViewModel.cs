/*
 * Drives the scheduler's objects panel. It loads the object groups once, keeps their usage flags
 * in step with the calendar selection, the active filter and schedule changes, and creates a new
 * schedule from the objects the user ticks. Region messages and the schedule event only store
 * state and call MarkObjectFromTimeSpan. That method does nothing while the screen is inactive, so
 * OnActivateScreen re-marks every time the screen comes back. The subscriptions made in the
 * constructor are released in OnDisposeScreen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.Api.Models;
using Components.Calendar.ModifySchedule;
using Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects.Data;
using Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects.Models;
using Components.Calendar.Scheduler.Filters.Models;
using Components.Calendar.Scheduler.Messages;
using Components.Framework.AtsApiIntegration.Notifications;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Notifications;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects
{
    using Res = CalendarRes;

    internal sealed class SystemObjectsViewModel : ScreenBase, ISystemObjectsViewModel,
        IRegionMessageHandler<CalendarSelectionChangedMassage>,
        IEventHandler<ScheduleAddedOrModifiedEvent>,
        IRegionMessageHandler<FilterApplied>
    {
        private readonly bool readOnly;
        private readonly IRegionService regionService;
        private readonly IInteractionService interactionService;
        private readonly IEventAggregator eventAggregator;
        private readonly ISystemObjectsService systemObjectsService;
        private IList<SystemObjectGroup> items;
        private bool isAvailable;
        private bool firstActivationExecuted;
        private bool nothingSelected;
        private bool oneDaySelected;
        /// <summary>
        /// MinValue marks that no calendar selection has arrived yet; RequestNewSchedule prefills
        /// dates only once this has changed.
        /// </summary>
        private DateTime schedulesFromDate = DateTime.MinValue;
        private DateTime schedulesToDate = DateTime.MaxValue;
        private ScheduleFilter filter;

        public SystemObjectsViewModel(bool readOnly,
            IRegionService regionService,
            IInteractionService interactionService,
            IEventAggregator eventAggregator,
            ISystemObjectsService systemObjectsService)
        {
            this.readOnly = readOnly;
            this.regionService = regionService;
            this.interactionService = interactionService;
            this.eventAggregator = eventAggregator;
            this.systemObjectsService = systemObjectsService;

            DisplayName = Res.Objects;
            IsAvailable = true;
            this.regionService.SubscribeToRegion(this);
            this.eventAggregator.Subscribe(this);

            CreateScheduleCommand = new DelegateCommand(CreateSchedule, CanCreateSchedule);
            ExpandAllCommand = new DelegateCommand(ExpandAll, CanExpandAll);
            HideAllCommand = new DelegateCommand(HideAll, CanHideAll);
        }

        public DelegateCommand HideAllCommand { get; set; }
        public DelegateCommand CreateScheduleCommand { get; private set; }
        public DelegateCommand ExpandAllCommand { get; private set; }

        public bool IsAvailable
        {
            get => isAvailable;
            private set => Set(ref isAvailable, value);
        }

        public IList<SystemObjectGroup> Items
        {
            get => items;
            private set => Set(ref items, value);
        }

        public void HandleRegionMessage(CalendarSelectionChangedMassage message)
        {
            // The range and flags are stored before marking because MarkObjectFromTimeSpan reads
            // only these fields.
            schedulesFromDate = message.From;
            schedulesToDate = message.To;
            nothingSelected = message.NothingSelected;
            oneDaySelected = message.OneDaySelected;

            MarkObjectFromTimeSpan();
        }

        public void HandleEvent(ScheduleAddedOrModifiedEvent @event)
        {
            MarkObjectFromTimeSpan();
        }

        public void HandleRegionMessage(FilterApplied message)
        {
            filter = message.Filter;

            MarkObjectFromTimeSpan();
        }

        /// <summary>
        /// CanCreateSchedule reads SelectedCount, so this must run after selection changes for the
        /// create command to enable or disable correctly.
        /// </summary>
        public void RecalculateSelectionCount()
        {
            foreach (var item in Items)
            {
                var captureItem = item;

                captureItem.SelectedCount = captureItem.Items.Count(c => c.IsSelected);
                captureItem.Count = captureItem.Items.Count;
            }

            CreateScheduleCommand.NotifyCanExecuteChanged();
        }

        public void NotifyCanExecuteChanged()
        {
            ExpandAllCommand.NotifyCanExecuteChanged();
            HideAllCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Items load only on the first activation. Later activations only refresh usage flags,
        /// because messages received while inactive were not applied.
        /// </summary>
        protected override void OnActivateScreen()
        {
            if (firstActivationExecuted)
            {
                MarkObjectFromTimeSpan();
                return;
            }

            Items = systemObjectsService.GetObjectGroups();

            MarkObjectFromTimeSpan();
            RecalculateSelectionCount();
            NotifyCanExecuteChanged();

            firstActivationExecuted = true;
        }

        protected override void OnDeactivateScreen()
        {
            // NOOP
        }

        protected override void OnDisposeScreen()
        {
            regionService.UnsubscribeFromRegion(this);
            eventAggregator.Unsubscribe(this);
        }

        /// <summary>
        /// When nothing is selected, every flag is cleared. A one-day selection uses the start date
        /// as both ends of the range, so a selection from the 3rd to the 4th flagged as one day is
        /// checked for the 3rd only.
        /// </summary>
        private void MarkObjectFromTimeSpan()
        {
            if (!IsActive)
            {
                return;
            }

            if (Items == null && !IsActive)
            {
                return;
            }

            if (nothingSelected)
            {
                UnmarkAll();
                return;
            }

            var from = schedulesFromDate;
            var to = schedulesToDate;

            if (oneDaySelected)
            {
                to = schedulesFromDate;
            }

            systemObjectsService.MarkObjectsFromTimeSpan(from, to, items, filter);
        }

        private void UnmarkAll()
        {
            foreach (var objectGroup in Items)
            {
                foreach (var item in objectGroup.Items)
                {
                    item.UsedInSelectedTimeSpan = false;
                }
            }
        }

        /// <summary>
        /// Requires a writable panel and at least one group with a selected object, as counted by
        /// RecalculateSelectionCount.
        /// </summary>
        private bool CanCreateSchedule()
        {
            if (!readOnly && Items.Count > 0)
            {
                return Items.Any(a => a.SelectedCount > 0);
            }

            return false;
        }

        private void CreateSchedule()
        {
            // An empty message means the schedule was built in full and opens for editing. Any
            // message, whether from the schedule limit or from running out of actions, is shown
            // instead and no schedule opens.
            CreateNewScheduleFromSelectedObjectsResult result = systemObjectsService.CreateNewScheduleFromSelectedObjects(Items);

            if (string.IsNullOrEmpty(result.Message))
            {
                RequestNewSchedule(result.Schedule);
                return;
            }

            interactionService.ConfirmationMessage(this, result.Message, null, ConfirmationInteraction.ConfirmationType.Ok, MessageBoxInteraction.MessageBoxType.Information); 
        }

        /// <summary>
        /// Dates from the last calendar selection are prefilled when one exists, and ticked objects
        /// are cleared only if the user does not cancel the editor.
        /// </summary>
        private void RequestNewSchedule(Schedule apiSchedule)
        {
            if (apiSchedule is null)
            {
                return;
            }

            var interactionArgs = new ModifyScheduleInteraction(apiSchedule, true);

            if (schedulesFromDate != DateTime.MinValue)
            {
                interactionArgs.StartDate = schedulesFromDate;
                interactionArgs.EndDate = schedulesToDate;
            }

            interactionService
                .Interact(this, interactionArgs)
                .Continuation(result =>
                {
                    if (!result.IsCancelled)
                    {
                        ResetSelection();
                    }
                });
        }

        /// <summary>
        /// Enabled while any group is collapsed; CanHideAll mirrors this for expanded groups.
        /// </summary>
        private bool CanExpandAll()
        {
            var areAllNotExpanded = Items.Any(x => !x.IsExpanded);
            return Items.Count > 0 & areAllNotExpanded;
        }

        private bool CanHideAll()
        {
            var areAllExpanded = Items.Any(x => x.IsExpanded);
            return Items.Count > 0 & areAllExpanded;
        }

        /// <summary>
        /// Command states are refreshed after the change because they depend on IsExpanded.
        /// </summary>
        private void ExpandAll()
        {
            foreach (var item in Items)
            {
                item.IsExpanded = true;
            }
            NotifyCanExecuteChanged();
        }

        private void HideAll()
        {
            foreach (var item in Items)
            {
                item.IsExpanded = false;
            }
            NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Clears every object's tick across all groups.
        /// </summary>
        private void ResetSelection()
        {
            foreach (var item in Items.SelectMany(s => s.Items))
            {
                item.IsSelected = false;
            }
        }
    }
}
