/*
 * Edits one calendar schedule in a dialog built from child screens: general info, timeframes, a
 * recurrent timetable, actions, a non-recurrent calendar and special days. HandleInteraction turns
 * the incoming request into a SchedulePackage, and LoadFrom passes it to every child that
 * implements IApiScheduleModifier. While the user edits, the children send region messages that
 * swap the left panel, push dates into the package and trigger revalidation. Save validates, may
 * ask whether the end date should become the start date, and then has each child write into the
 * package through SaveTo. The package is then sent to the API service as an add or an edit, and
 * the interaction is confirmed and the dialog closed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Components.Api.Models;
using Components.Calendar.ModifySchedule.Actions;
using Components.Calendar.ModifySchedule.GeneralInfo;
using Components.Calendar.ModifySchedule.Messages;
using Components.Calendar.ModifySchedule.NonRecurrentCalendar;
using Components.Calendar.ModifySchedule.Services;
using Components.Calendar.ModifySchedule.SpecialDays;
using Components.Calendar.ModifySchedule.Timetable;
using Components.Calendar.ModifySchedule.TimeFrames;
using Components.Framework;
using Components.Framework.AtsApiIntegration;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Notifications;
using Components.Framework.Validation;
using Components.Framework.Validation.Extensions;

namespace Components.Calendar.ModifySchedule
{
    internal class ModifyScheduleViewModel : ScreenContainerBase, IModifyScheduleViewModel, IApiScheduleModifier, IDataErrorInfo,
        IInteractionHandler<ModifyScheduleInteraction>,
        IRegionMessageHandler<TimeframesModified>,
        IRegionMessageHandler<ActionsModified>,
        IRegionMessageHandler<IsRecurrentValueChanged>,
        IRegionMessageHandler<StartOrEndDateChanged>
    {
        /// <summary>
        /// Used as the can-execute check for both Save and Delete.
        /// </summary>
        private readonly bool readOnly;
        private readonly IRegionService regionService;
        private readonly IEventAggregator eventAggregator;
        private readonly IInteractionService interactionService;
        private readonly ISchedulePackageService schedulePackageService;
        private readonly DataErrorInfoAdapter dataErrorInfoAdapter;
        /// <summary>
        /// Set by HandleInteraction and cleared after confirm, cancel or dispose, which is why Save
        /// and Cancel check it for null.
        /// </summary>
        private ModifyScheduleInteraction interaction;
        private IValidator validator;
        private IMinetecApiService apiService;
        private IScreen leftPanel;
        /// <summary>
        /// Built from the interaction and filled by the children through LoadFrom.
        /// StartOrEndDateChanged writes Start and End into it directly, and SaveTo writes the
        /// children's edits into it before the API call.
        /// </summary>
        private SchedulePackage schedulePackage;

        public ModifyScheduleViewModel(bool readOnly,
            IRegionService regionService,
            IEventAggregator eventAggregator,
            IInteractionService interactionService,
            IGeneralInfoViewModel generalInfoViewModel,
            ITimeframeListViewModel timeframeListViewModel,
            IRecurrentTimetableViewModel recurrentTimetableViewModel,
            IActionListViewModel actionListViewModel,
            INonRecurrentCalendarViewModel nonRecurrentCalendarViewModel,
            ISpecialDayListViewModel specialDayListViewModel,
            IValidator validator,
            IMinetecApiService apiService,
            ISchedulePackageService schedulePackageService)
        {
            this.readOnly = readOnly;
            this.regionService = regionService;
            this.eventAggregator = eventAggregator;
            // This subscription and the region subscription below deliver the HandleRegionMessage
            // calls, and OnDisposeScreenContainer removes both.
            this.eventAggregator.Subscribe(this);
            this.regionService.SubscribeToRegion(this);
            this.interactionService = interactionService;
            this.validator = validator;
            GeneralInfoViewModel = generalInfoViewModel;
            TimeframeListViewModel = timeframeListViewModel;
            RecurrentTimetableViewModel = recurrentTimetableViewModel;
            ActionListViewModel = actionListViewModel;
            NonRecurrentCalendarViewModel = nonRecurrentCalendarViewModel;
            SpecialDayListViewModel = specialDayListViewModel;
            this.apiService = apiService;
            this.schedulePackageService = schedulePackageService;
            NonRecurrentCalendarViewModel.ShowLabels = true;
            
            // Registered screens make up AvailableScreens, which LoadFrom, SaveTo and activation
            // iterate in this order.
            AddScreen(timeframeListViewModel);
            AddScreen(generalInfoViewModel);
            AddScreen(recurrentTimetableViewModel);
            AddScreen(actionListViewModel);
            AddScreen(nonRecurrentCalendarViewModel);
            AddScreen(specialDayListViewModel);
            // The recurrent timetable is the starting left panel, and IsRecurrentValueChanged
            // swaps it for the non-recurrent calendar.
            LeftPanel = recurrentTimetableViewModel;
            SaveCommand = new DelegateCommand(Save, CanEdit);
            CancelCommand = new DelegateCommand(Cancel);
            DeleteCommand = new DelegateCommand(Delete, CanDelete);
            // The adapter answers the IDataErrorInfo indexer from the validator's results.
            dataErrorInfoAdapter = new DataErrorInfoAdapter(this.validator, NotifyPropertyChanged);
        }

        /// <summary>
        /// No object-level error is reported, so errors reach the view only per property through
        /// the indexer.
        /// </summary>
        public string Error => null;

        public ICommand DeleteCommand { get; private set; }

        public ICommand SaveCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public IScreen LeftPanel
        {
            get => leftPanel;
            private set
            {
                // The old screen is kept so it can be deactivated, and the new one is activated
                // only when Set reports an actual change.
                var oldScreen = leftPanel;
                if(Set(ref leftPanel, value))
                {
                    if (oldScreen != null)
                    {
                        oldScreen.Deactivate();
                    }
                    leftPanel.Activate();
                }
            }
        }

        public ITimeframeListViewModel TimeframeListViewModel { get; private set; }

        public IGeneralInfoViewModel GeneralInfoViewModel { get; private set; }

        public IRecurrentTimetableViewModel RecurrentTimetableViewModel { get; private set; }

        public IActionListViewModel ActionListViewModel { get; private set; }

        public ISpecialDayListViewModel SpecialDayListViewModel { get; private set; }

        public INonRecurrentCalendarViewModel NonRecurrentCalendarViewModel { get; private set; }

        /// <summary>
        /// The validator uses this to leave the current schedule out of cross-schedule checks, and
        /// it needs a package from HandleInteraction.
        /// </summary>
        public int ScheduleIndex => schedulePackage.Schedule.Index;

        public string this[string columnName] => dataErrorInfoAdapter[columnName];

        public void HandleInteraction(ModifyScheduleInteraction modifyScheduleInteraction)
        {
            interaction = modifyScheduleInteraction;
            DisplayName = interaction.IsNew ? CalendarRes.AddNewSchedule : CalendarRes.EditSchedule;
            // A null package means the schedule could not be prepared. For a new schedule a
            // limit-reached message is shown; otherwise the dialog just closes.
            schedulePackage = schedulePackageService.FromInteraction(interaction);
            if (schedulePackage == null)
            {
                if (interaction.IsNew)
                {
                    DisplayScheduleLimitReachedMessage();
                }
                else
                {
                    Close();
                }
                return;
            }
            // The children are loaded before activation, so they already hold the schedule's data
            // when they activate.
            LoadFrom(schedulePackage);
            Activate();
        }

        public void HandleRegionMessage(IsRecurrentValueChanged message)
        {
            if (!message.IsRecurrent)
            {
                LeftPanel = NonRecurrentCalendarViewModel;
            }
            else
            {
                LeftPanel = RecurrentTimetableViewModel;
            }
            // The panel switch changes which rules apply, so validation is rerun.
            validator.RevalidateAllInvalid(this);
        }

        public void HandleRegionMessage(TimeframesModified message)
        {
            // The timetable day bars are rebuilt from the new timeframe list.
            RecurrentTimetableViewModel.CreateDayBars(message.TimeFrames);
            // An empty list forces a detailed check of the timeframe property, so its error shows
            // at once instead of waiting for Save.
            if (message.TimeFrames.Count == 0)
            {
                ValidateTimeframes();
            }
            validator.RevalidateAllInvalid(this);
        }

        public void HandleRegionMessage(ActionsModified message)
        {
            validator.RevalidateAllInvalid(this);
        }

        public void HandleRegionMessage(StartOrEndDateChanged message)
        {
            NonRecurrentCalendarViewModel.StartDate = message.StartDate;
            NonRecurrentCalendarViewModel.EndDate = message.EndDate;
            RecurrentTimetableViewModel.IsCorrectTimeSpan = message.IsValid;
            // The package dates are copied only when the range is valid. An invalid range still
            // reaches the calendar and the timetable flag but leaves the previous Start and End in
            // the package.
            if (message.IsValid)
            {
                schedulePackage.Schedule.Start = message.StartDate.Value;
                schedulePackage.Schedule.End = message.EndDate.Value;
            }
            validator.RevalidateAllInvalid(this);
        }

        public void LoadFrom(SchedulePackage requestedSchedulePackage)
        {
            // The same package instance is handed to every child in registration order.
            foreach (var iApiScheduleModifier in AvailableScreens.OfType<IApiScheduleModifier>())
            {
                iApiScheduleModifier.LoadFrom(requestedSchedulePackage);
            }
        }

        public void SaveTo(SchedulePackage schedulePackage)
        {
            foreach (var iApiScheduleModifier in AvailableScreens.OfType<IApiScheduleModifier>())
            {
                iApiScheduleModifier.SaveTo(schedulePackage);
            }
        }

        public void ValidateTimeframes()
        {
            validator.ValidateTarget(nameof(TimeframeListViewModel), this, ValidationMode.Detailed);
        }

        /// <summary>
        /// Activation reaches every child, not only the screen in the left panel.
        /// </summary>
        protected override void OnActivateScreen()
        {
            foreach (var screen in AvailableScreens)
            {
                screen.Activate();
            }
        }

        protected override void OnDeactivateScreen()
        {
            foreach (var screen in AvailableScreens)
            {
                screen.Deactivate();
            }
        }

        protected override void OnDisposeScreenContainer()
        {
            // Mirrors the two subscriptions made in the constructor.
            regionService.UnsubscribeFromRegion(this);
            eventAggregator.Unsubscribe(this);
            interaction = null;
        }

        private bool CanDelete()
        {
            // Deleting is offered only for an existing schedule in an editable dialog.
            return !readOnly && !(interaction.IsNew);
        }

        private void Delete()
        {
            // The schedule with index 1 is never removed here, and the user gets only an
            // information box.
            if (interaction.Schedule.Index == 1)
            {
                interactionService.ConfirmationMessage(this, CalendarRes.Information_ScheduleCantBeRemoved, null,
                    ConfirmationInteraction.ConfirmationType.Ok, MessageBoxInteraction.MessageBoxType.Information);
                return;
            }

            // The Yes/No answer is handled by RemoveScheduleConfirmationResult.
            interactionService.ConfirmationMessage(this, CalendarRes.Question_RemoveSchedule,
                RemoveScheduleConfirmationResult, ConfirmationInteraction.ConfirmationType.Yes | ConfirmationInteraction.ConfirmationType.No,
                MessageBoxInteraction.MessageBoxType.Warning);
        }

        private void RemoveScheduleConfirmationResult(MessageBoxInteraction messageBoxInteraction)
        {
            // Any answer other than Yes leaves the schedule and the dialog untouched.
            if (messageBoxInteraction.Result != ConfirmationInteraction.ConfirmationType.Yes)
            {
                return;
            }

            int reindexIndex = interaction.Schedule.Index;
            // Removal goes by schedule index, and the dialog closes without confirming or
            // cancelling the interaction.
            apiService.RemoveSchedule(reindexIndex);
            Close();
        }

        private bool CanEdit()
        {
            return !readOnly;
        }

        private void Save()
        {
            // A full detailed validation runs first, and any failure is displayed and stops the
            // save.
            var validationResult = validator.Validate(this, ValidationMode.Detailed);
            if (!validationResult.IsValid)
            {
                validationResult.DisplayValidationResult(this, interactionService);
                return;
            }
            // Applies only to a non-recurrent schedule with a start time but no end time. For
            // example, start date the 3rd, end date the 5th and a start time set leads to the
            // question, and Ok sets the end date to the 3rd and saves.
            if(!GeneralInfoViewModel.IsRecurrent && GeneralInfoViewModel.StartTime != null && GeneralInfoViewModel.EndTime == null)
            {
                if(GeneralInfoViewModel.StartDate != GeneralInfoViewModel.EndDate)
                {
                    DisplaySetToSameDateQuestion();
                    return;
                }
            }
            SendChangesToApiAndClose();
        }

        private void SendChangesToApiAndClose()
        {
            // The children write their edits into the package first, so the add or edit below
            // sends the current values.
            SaveTo(schedulePackage);

            bool isSaved;
            // The package decides between adding and editing.
            if (schedulePackage.IsNew)
            {
                isSaved = apiService.AddSchedule(schedulePackage.Schedule);
            }
            else
            {
                isSaved = apiService.EditSchedule(schedulePackage.Schedule);
            }
            if (isSaved)
            {
                // The interaction is confirmed once and then cleared, so a later Cancel does not
                // also cancel it.
                if (interaction != null)
                {
                    interaction.Confirm();
                    interaction = null;
                }
                Close();
            }
            else
            {
                // On failure an error message is shown and the dialog stays open with the user's
                // edits.
                interactionService.ConfirmationMessage(this, CalendarRes.Error_OnSaving);
            }
        }

        private void DisplaySetToSameDateQuestion()
        {
            interactionService.ConfirmationMessage(this, CalendarRes.Information_EndDateBeChangedToStartDate,
                SetToSameDate, ConfirmationInteraction.ConfirmationType.Ok | ConfirmationInteraction.ConfirmationType.Cancel);
        }

        private void SetToSameDate(MessageBoxInteraction messageBoxInteraction)
        {
            if (messageBoxInteraction.Result == ConfirmationInteraction.ConfirmationType.Ok)
            {
                // The end date is changed on the general info screen before saving, so SaveTo
                // picks up the new value.
                GeneralInfoViewModel.EndDate = GeneralInfoViewModel.StartDate;
                SendChangesToApiAndClose();
            }
        }

        private void Cancel()
        {
            if (interaction != null)
            {
                // The requester is told of the cancellation before the reference is dropped and
                // the dialog closes.
                interaction.Cancel();
                interaction = null;
            }
            Close();
        }

        private void DisplayScheduleLimitReachedMessage()
        {
            interactionService.ConfirmationMessage(this, CalendarRes.Information_ScheduleLimitReached,
                x =>
                {
                    // Acknowledging the limit message cancels the interaction and closes the
                    // dialog; the message result itself is ignored.
                    Cancel();
                },
                ConfirmationInteraction.ConfirmationType.Ok, MessageBoxInteraction.MessageBoxType.Warning);
        }
    }
}
