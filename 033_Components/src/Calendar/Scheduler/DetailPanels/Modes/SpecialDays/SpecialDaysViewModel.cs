/*
 * Shows the special days of the schedule named by the latest ProcessedSchedule region message, and
 * lets the user add, edit or remove them unless the view model was built read-only. The current
 * schedule and the scheduleLoaded flag are shared state. Messages and events clear the flag, and
 * RequestScheduleReload refetches the schedule from the API only while the screen is active;
 * otherwise the reload waits for OnActivateScreen. Add and edit work on a copy of the schedule
 * passed to a ModifySpecialDayInteraction, and a confirmed dialog saves the whole copy via the
 * API. Removal calls the API directly after a Yes/No prompt.
 */
namespace Components.Calendar.Scheduler.DetailPanels.Modes.SpecialDays
{
    using System;
    using System.Linq;
    using System.Windows.Input;

    using Components.Api.Models;
    using Components.Calendar.ModifySchedule.SpecialDays;
    using Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay;
    using Components.Framework;
    using Components.Framework.AtsApiIntegration;
    using Components.Framework.AtsApiIntegration.Extensions;
    using Components.Framework.AtsApiIntegration.Notifications;
    using Components.Framework.Extensions;
    using Components.Framework.Infrastructure;
    using Components.Framework.Mvvm;
    using Components.Framework.Mvvm.Commands;
    using Components.Framework.Mvvm.Interactions;
    using Components.Framework.Notifications;

    internal sealed class SpecialDaysViewModel : ScreenBase, ISpecialDaysViewModel, IRegionMessageHandler<ProcessedSchedule>,
        IEventHandler<ScheduleAddedOrModifiedEvent>, IEventHandler<SpecialDayAddedOrModifiedEvent>
    {
        /// <summary>
        /// When true, the can-execute predicates disable all three commands.
        /// </summary>
        private readonly bool readOnly;
        private readonly IInteractionService interactionService;
        private readonly IMinetecApiService apiService;
        private readonly IRegionService regionService;
        private readonly IEventAggregator eventAggregator;
        private bool isNonRecurrent;
        private bool isAvailable;
        /// <summary>
        /// Null until the first ProcessedSchedule message. Its Index selects what to fetch, and
        /// each reload replaces it with the fetched version.
        /// </summary>
        private Schedule schedule;
        /// <summary>
        /// True once Items reflect the current schedule; forced reloads clear it so the next
        /// eligible call refetches.
        /// </summary>
        private bool scheduleLoaded;
        private bool specialDaysFound;

        public SpecialDaysViewModel(
            bool readOnly,
            IInteractionService interactionService,
            IMinetecApiService apiService,
            IRegionService regionService,
            IEventAggregator eventAggregator)
        {
            this.readOnly = readOnly;
            this.interactionService = interactionService;
            this.apiService = apiService;
            this.regionService = regionService;
            this.eventAggregator = eventAggregator;

            this.regionService.SubscribeToRegion(this);
            this.eventAggregator.Subscribe(this);

            this.RemoveSpecialDayCommand =
                new DelegateCommand<SpecialDayViewModel>(this.RemoveSpecialDay, this.CanEditSpecialDay);
            this.EditSpecialDayCommand =
                new DelegateCommand<SpecialDayViewModel>(this.EditSpecialDay, this.CanEditSpecialDay);
            this.AddNewSpecialDayCommand = new DelegateCommand(this.AddNewSpecialDay, this.CanAddSpecialDay);
            this.Items = new ObservableRangeCollection<SpecialDayViewModel>();

            this.IsAvailable = true;
            this.DisplayName = CalendarRes.SpecialDays;
        }

        public bool IsAvailable
        {
            get => this.isAvailable;
            set => this.Set(ref this.isAvailable, value, nameof(IsAvailable));
        }

        public bool IsNonRecurrent
        {
            get => this.isNonRecurrent;
            set => this.Set(ref this.isNonRecurrent, value, nameof(IsNonRecurrent));
        }

        public bool SpecialDaysFound
        {
            get => this.specialDaysFound;
            set => this.Set(ref this.specialDaysFound, value, nameof(SpecialDaysFound));
        }

        public ICommand AddNewSpecialDayCommand { get; set; }

        public ICommand RemoveSpecialDayCommand { get; set; }

        public ICommand EditSpecialDayCommand { get; set; }

        /// <summary>
        /// Reset to -1 on activation, then set to the index of the special day just confirmed in
        /// the dialog.
        /// </summary>
        public int NavigateToSpecialDay { get; set; }

        public ObservableRangeCollection<SpecialDayViewModel> Items { get; private set; }

        public void HandleRegionMessage(ProcessedSchedule message)
        {
            // Only a different schedule index triggers a reload; a message naming the same
            // schedule is ignored.
            if (this.schedule == null || this.schedule.Index != message.Schedule.Index)
            {
                this.schedule = message.Schedule;
                // The schedule is assigned before the reload because RequestScheduleReload fetches
                // by this.schedule.Index.
                this.RequestScheduleReload(true);
            }
        }

        public void HandleEvent(ScheduleAddedOrModifiedEvent @event)
        {
            // Events before any schedule is shown, and removal events, are ignored; other events
            // reload only when they name the displayed schedule.
            if (this.schedule == null ||
                @event.ModificationType == ScheduleAddedOrModifiedEvent.ScheduleModificationType.Removed)
            {
                return;
            }

            if (this.schedule.Index == @event.ScheduleId)
            {
                this.RequestScheduleReload(true);
            }
        }

        public void HandleEvent(SpecialDayAddedOrModifiedEvent @event)
        {
            if (this.schedule == null)
            {
                return;
            }

            // Only special days already listed trigger a reload; an event for a day not in Items
            // is ignored.
            if (this.Items.Any(x => x.Index == @event.SpecialDayId))
            {
                this.RequestScheduleReload(true);
            }
        }

        protected override void OnActivateScreen()
        {
            // The reload is not forced, so if the data is still marked loaded nothing is
            // refetched.
            this.NavigateToSpecialDay = -1;
            this.RequestScheduleReload(false);
        }

        protected override void OnDeactivateScreen()
        {
        }

        protected override void OnDisposeScreen()
        {
            this.regionService.UnsubscribeFromRegion(this);
            this.eventAggregator.Unsubscribe(this);
        }

        private bool CanEditSpecialDay(SpecialDayViewModel specialDayViewModel) => !this.readOnly;

        private void EditSpecialDay(SpecialDayViewModel specialDayViewModel)
        {
            // The dialog edits a copy, so this.schedule stays untouched unless the user confirms.
            // The edited day is looked up in the copy by index, so the dialog changes the copy's
            // own instance.
            var copy = this.schedule.Copy();
            var existing =
                copy.SpecialDays.FirstOrDefault(x => x.Index == specialDayViewModel.SpecialDay.Index);

            this.interactionService
                .Interact(this, new ModifySpecialDayInteraction(copy, existing))
                .Continuation(this.EditSchedule);
        }

        private bool CanAddSpecialDay() => !this.readOnly;

        private void AddNewSpecialDay()
        {
            this.interactionService
                .Interact(this, new ModifySpecialDayInteraction(this.schedule.Copy()))
                .Continuation(this.EditSchedule);
        }

        private void EditSchedule(ModifySpecialDayInteraction interaction)
        {
            if (interaction.IsConfirmed)
            {
                // The related schedule is the copy handed to the dialog, now holding the added or
                // edited special day.
                this.NavigateToSpecialDay = interaction.Result.Index;
                this.apiService.EditSchedule(interaction.RelatedSchedule);
            }
        }

        private void RemoveSpecialDay(SpecialDayViewModel specialDayViewModel)
        {
            // The callback receives the closed dialog and the special day captured from the row.
            this.interactionService.ConfirmationMessage(
                this,
                CalendarRes.Question_RemoveSpecialDay,
                x => this.RemoveSpecialDayConfirmationResult(x, specialDayViewModel.SpecialDay),
                ConfirmationInteraction.ConfirmationType.Yes | ConfirmationInteraction.ConfirmationType.No);
        }

        private void RemoveSpecialDayConfirmationResult(
            MessageBoxInteraction interaction,
            SpecialDay specialDay)
        {
            // Any answer other than Yes leaves the schedule unchanged.
            if (interaction.Result == ConfirmationInteraction.ConfirmationType.Yes)
            {
                // Items are not changed here; they refresh when a matching event triggers a
                // reload.
                this.apiService.RemoveSpecialDayFromSchedule(this.schedule.Index, specialDay.Index);
            }
        }

        private void RequestScheduleReload(bool force)
        {
            // For example, a schedule event while inactive clears the flag and returns below.
            // Later, OnActivateScreen calls with force false, finds the flag still false, and
            // fetches.
            if (force)
            {
                this.scheduleLoaded = false;
            }

            // Returning while inactive leaves scheduleLoaded false, so the load is deferred rather
            // than lost.
            if (this.scheduleLoaded || !this.IsActive)
            {
                return;
            }

            this.schedule = this.apiService.GetSchedule(this.schedule.Index);
            this.IsNonRecurrent = this.schedule.IsNonRecurrent();

            // EmptyWhenNull turns a null SpecialDays into an empty sequence, so the list empties
            // and SpecialDaysFound becomes false. Days are ordered by index.
            var items =
                this.schedule.SpecialDays.EmptyWhenNull().OrderBy(x => x.Index).Select(this.MapToSpecialDayViewModel);

            // ReplaceWith enumerates the lazy Select, so MapToSpecialDayViewModel runs once per
            // day here.
            this.Items.ReplaceWith(items);
            this.SpecialDaysFound = this.Items.Any();
            this.scheduleLoaded = true;
        }

        private SpecialDayViewModel MapToSpecialDayViewModel(SpecialDay specialDay)
        {
            // The display name comes from the API's ExistingSpecialDays pairs keyed by index.
            // First throws if no pair has this day's index.
            var name = this.apiService.ExistingSpecialDays.First(x => x.Key == specialDay.Index).Value;
            return new SpecialDayViewModel(specialDay, name);
        }
    }
}
