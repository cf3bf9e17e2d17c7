/*
 * Detail-panel screen that lists the actions of the currently selected schedule and lets the user
 * add, edit or remove them unless it was built read-only. The schedule arrives through a
 * ProcessedSchedule region message, and ScheduleAddedOrModifiedEvent events for that schedule mark
 * it for reload. Loading is lazy: a forced request only clears the loaded flag, and the actual
 * fetch runs only while the screen is active. A change that arrives while the screen is inactive
 * is therefore fetched on the next activation. Edits work on a copy of the schedule inside an
 * interaction, and only a confirmed result is sent to the API service.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Components.Api.Models;
using Components.Calendar.Scheduler.Actions;
using Components.Calendar.Scheduler.DetailPanels.Modes.Actions.Data;
using Components.Calendar.Scheduler.DetailPanels.Modes.Actions.Models;
using Components.Calendar.Scheduler.Messages;
using Components.Framework.AtsApiIntegration;
using Components.Framework.AtsApiIntegration.Extensions;
using Components.Framework.AtsApiIntegration.Notifications;
using Components.Framework.Extensions;
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Notifications;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.Actions
{
    internal sealed class ActionsViewModel : ScreenBase, IActionsViewModel, IRegionMessageHandler<ProcessedSchedule>, IEventHandler<ScheduleAddedOrModifiedEvent>
    {
        /// <summary>
        /// When true, the can-execute checks of all three commands return false.
        /// </summary>
        private readonly bool readOnly;
        private readonly IRegionService regionService;
        private readonly IActionsService actionsService;
        private readonly IInteractionService interactionService;
        private readonly IMinetecApiService apiService;
        private readonly IEventAggregator eventAggregator;
        private bool isAvailable;
        /// <summary>
        /// True once Actions reflects the current schedule. Forced reload requests clear it, and a
        /// successful load sets it again.
        /// </summary>
        private bool scheduleLoaded;
        /// <summary>
        /// Current schedule. It is first set by a region message and then replaced by a fresh fetch
        /// from the API on each load.
        /// </summary>
        private Api.Models.Schedule schedule;
        private bool hasActions;

        public ActionsViewModel(bool readOnly, IRegionService regionService, IActionsService actionsService,
                                IInteractionService interactionService, IMinetecApiService apiService, IEventAggregator eventAggregator)
        {
            this.readOnly = readOnly;
            this.regionService = regionService;
            this.actionsService = actionsService;
            this.interactionService = interactionService;
            this.apiService = apiService;
            this.eventAggregator = eventAggregator;

            // Both subscriptions stay in place until OnDisposeScreen releases them.
            this.eventAggregator.Subscribe(this);
            this.regionService.SubscribeToRegion(this);

            IsAvailable = true;
            DisplayName = CalendarRes.Actions;
            Actions = new ObservableRangeCollection<ActionItem>();

            RemoveActionCommand = new DelegateCommand<ActionItem>(RemoveAction, CanEditAction);
            EditActionCommand = new DelegateCommand<ActionItem>(EditAction, CanEditAction);

            AddNewActionCommand = new DelegateCommand(AddNewAction, CanAddAction);
        }

        public ICommand RemoveActionCommand { get; }
        public ICommand EditActionCommand { get; }
        public ICommand AddNewActionCommand { get; }

        public bool IsAvailable
        {
            get => isAvailable;
            set => Set(ref isAvailable, value);
        }

        public bool HasActions
        {
            get => hasActions;
            private set => Set(ref hasActions, value);
        }

        public ObservableRangeCollection<ActionItem> Actions { get; private set; }

        /// <summary>
        /// Index of the action most recently added or edited through a confirmed interaction. It is
        /// set to -1 each time the screen is activated.
        /// </summary>
        public int NavigateToAction { get; set; }

        public void HandleRegionMessage(ProcessedSchedule message)
        {
            // Only a schedule with a different index replaces the current one and forces a reload,
            // so repeated messages for the same schedule are ignored. The first message always
            // passes because schedule is still null.
            if (schedule == null || schedule.Index != message.Schedule.Index)
            {
                schedule = message.Schedule;
                RequestScheduleReload(true);
            }
        }

        public void HandleEvent(ScheduleAddedOrModifiedEvent @event)
        {
            // Events that arrive before any schedule is selected are ignored, and so are removal
            // events. Only add or modify events for the current schedule's index force a reload.
            if (schedule == null || @event.ModificationType == ScheduleAddedOrModifiedEvent.ScheduleModificationType.Removed)
            {
                return;
            }

            if (schedule.Index == @event.ScheduleId)
            {
                RequestScheduleReload(true);
            }
        }

        protected override void OnActivateScreen()
        {
            NavigateToAction = -1;

            // A non-forced request loads only if nothing is loaded yet, so reactivating the screen
            // on an already loaded schedule does not fetch again.
            RequestScheduleReload(false);
        }

        protected override void OnDeactivateScreen()
        {
        }

        protected override void OnDisposeScreen()
        {
            regionService.UnsubscribeFromRegion(this);
            eventAggregator.Unsubscribe(this);
        }

        private bool CanEditAction(ActionItem actionItem)
        {
            return !readOnly;
        }

        private void RemoveAction(ActionItem actionItem)
        {
            // Nothing is removed here; the removal happens only in the callback, and only after
            // the user answers Yes.
            interactionService.ConfirmationMessage(this, CalendarRes.Question_RemoveAction,
                                                   x => RemoveActionConfirmationResult(x, actionItem),
                                                   ConfirmationInteraction.ConfirmationType.Yes | ConfirmationInteraction.ConfirmationType.No,
                                                   MessageBoxInteraction.MessageBoxType.Default);
        }

        private void RemoveActionConfirmationResult(MessageBoxInteraction interaction, ActionItem actionItem)
        {
            if (interaction.Result == ConfirmationInteraction.ConfirmationType.Yes)
            {
                apiService.RemoveActionFromSchedule(schedule.Index, actionItem.Index);
            }
        }

        private void EditAction(ActionItem actionItem)
        {
            // The edit runs on a copy, so cancelling leaves the current schedule untouched. The
            // action to edit is looked up by index inside that copy, so the interaction changes
            // the copy's own action.
            var towingProvider = schedule.Copy();
            var action = towingProvider.Actions.FirstOrDefault(x => x.Index == actionItem.RelatedAction.Index);
            interactionService.Interact(this, new AddEditActionScreenInteraction(towingProvider, action, true))
                              .Continuation(EditSchedule);
        }

        private bool CanAddAction()
        {
            return !readOnly;
        }

        private void AddNewAction()
        {
            // A null action asks the same interaction to add a new action to a copy of the
            // schedule.
            interactionService.Interact(this, new AddEditActionScreenInteraction(schedule.Copy(), null, true))
                              .Continuation(EditSchedule);
        }

        private void EditSchedule(AddEditActionScreenInteraction interaction)
        {
            // Cancelled interactions change nothing. A confirmed one records the resulting
            // action's index and sends the copied schedule to the API.
            if (interaction.IsConfirmed)
            {
                NavigateToAction = interaction.Result.Index;
                apiService.EditSchedule(interaction.RelatedSchedule);
            }
        }

        private void RequestScheduleReload(bool force)
        {
            if (force)
            {
                scheduleLoaded = false;
            }

            // Returning while inactive leaves scheduleLoaded false, which is what makes the next
            // OnActivateScreen perform the load.
            if (scheduleLoaded || !IsActive)
            {
                return;
            }

            // Nothing is loaded until a region message has set schedule; its index is read here
            // before it is replaced by the fresh copy.
            if (schedule == null)
            {
                return;
            }

            var scheduleIndex = schedule.Index;
            schedule = apiService.GetSchedule(scheduleIndex);

            // GetActionsList returns null both for a missing schedule and for one without actions.
            // EmptyWhenNull turns that into an empty sequence, so the list is cleared and
            // HasActions becomes false.
            var actions = actionsService.GetActionsList(scheduleIndex).EmptyWhenNull();
            Actions.ReplaceWith(actions);

            HasActions = Actions.Any();
            scheduleLoaded = true;
        }
    }
}
