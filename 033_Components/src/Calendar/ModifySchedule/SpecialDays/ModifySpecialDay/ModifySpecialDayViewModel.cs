/*
 * Drives the dialog for choosing, adding or renaming a special day that belongs to a schedule.
 * HandleInteraction stores the incoming interaction and activates the screen. OnActivateScreen
 * then loads the existing special days and sets the starting mode, and Save or Cancel resolves the
 * interaction and closes the dialog. CurrentSelectionMode switches between choosing an existing
 * day, naming a new one and renaming the selected one. Changes to the mode or the selection
 * refresh the three mode commands' enabled state, and changes to any editable field revalidate.
 * The interaction is cleared once it is answered, so it is answered at most once.
 */
namespace Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay
{
    using System.Linq;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Input;

    using Components.Api.Models;
    using Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay.Models;
    using Components.Framework.AtsApiIntegration;
    using Components.Framework.AtsApiIntegration.Extensions;
    using Components.Framework.Extensions;
    using Components.Framework.Mvvm;
    using Components.Framework.Mvvm.Commands;
    using Components.Framework.Mvvm.Interactions;
    using Components.Framework.Validation;
    using Components.Framework.Validation.Extensions;

    internal class ModifySpecialDayViewModel
        : ScreenBase, IModifySpecialDayViewModel, IInteractionHandler<ModifySpecialDayInteraction>
    {
        #region Members

        private readonly IInteractionService interactionService;
        private readonly IValidator validator;
        private readonly IMinetecApiService apiService;
        private readonly DataErrorInfoAdapter dataErrorInfoAdapter;

        /// <summary>
        /// Set by HandleInteraction and cleared after Confirm or Cancel. Null means there is
        /// nothing to answer, and in that case OnActivateScreen closes at once.
        /// </summary>
        private ModifySpecialDayInteraction interaction;

        private int? startTime;
        private int? endTime;
        private string specialDayName;
        private IList<SpecialDayItem> specialDays;
        private SpecialDayItem selectedSpecialDay;
        private SpecialDaySelectionMode currentSelectionMode;
        /// <summary>
        /// Plain flags fixed in OnActivateScreen for each kind of interaction. They raise no
        /// notification, so NotifyCommandChanges must run after they change.
        /// </summary>
        private bool canEditSpecialDay;
        private bool canSelectSpecialDay;
        private bool canAddNewSpecialDay;
        
        private string nameStringLenghtInfo;

        #endregion

        #region Properties

        public ICommand SaveCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public DelegateCommand AddNewSpecialDayCommand { get; private set; }

        public DelegateCommand SelectSpecialDayCommand { get; private set; }

        public DelegateCommand EditSpecialDayCommand { get; private set; }

        public SpecialDaySelectionMode CurrentSelectionMode
        {
            get
            {
                return this.currentSelectionMode;
            }

            private set
            {
                // Set returns true only when the value actually changes, so commands and
                // validation are refreshed only then.
                if (this.Set(ref this.currentSelectionMode, value))
                {
                    this.NotifyCommandChanges();

                    this.Revalidate();
                }
            }
        }

        public SpecialDayItem SelectedSpecialDay
        {
            get
            {
                return this.selectedSpecialDay;
            }

            set
            {
                // The selection feeds CanEditSpecialDay, which is why the commands are refreshed
                // here.
                if (this.Set(ref this.selectedSpecialDay, value))
                {
                    this.NotifyCommandChanges();

                    this.Revalidate();
                }
            }
        }

        public IList<SpecialDayItem> SpecialDays
        {
            get
            {
                return this.specialDays;
            }

            private set
            {
                this.Set(ref this.specialDays, value);
            }
        }

        public bool CanSelectSpecialDay
        {
            get
            {
                return this.canSelectSpecialDay;
            }

            private set
            {
                this.Set(ref this.canSelectSpecialDay, value);
            }
        }

        public string SpecialDayName
        {
            get
            {
                return this.specialDayName;
            }

            set
            {
                // Updates the length counter and validates the name on its own, then rechecks any
                // other fields that were invalid.
                if (this.Set(ref this.specialDayName, value))
                {
                    this.SetNameStringLenghtInfo();

                    this.validator.ValidateTarget(nameof(this.SpecialDayName), this, ValidationMode.Normal);

                    this.Revalidate();
                }
            }
        }

        public int? StartTime
        {
            get
            {
                return this.startTime;
            }

            set
            {
                // Each time is validated on its own first, then the remaining invalid fields are
                // rechecked.
                if (this.Set(ref this.startTime, value))
                {
                    this.validator.ValidateTarget(nameof(this.StartTime), this, ValidationMode.Normal);

                    this.Revalidate();
                }
            }
        }

        public int? EndTime
        {
            get
            {
                return this.endTime;
            }

            set
            {
                if (this.Set(ref this.endTime, value))
                {
                    this.validator.ValidateTarget(nameof(this.EndTime), this, ValidationMode.Normal);

                    this.Revalidate();
                }
            }
        }

        public string NameStringLenghtInfo
        {
            get
            {
                return this.nameStringLenghtInfo;
            }

            set
            {
                this.Set(ref this.nameStringLenghtInfo, value);
            }
        }

        /// <summary>
        /// Always null: errors are reported per property through the indexer, which defers to the
        /// adapter built from the validator.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get { return this.dataErrorInfoAdapter[columnName]; }
        }

        #endregion

        #region Methods

        private void Save()
        {
            // There is nothing to save once the interaction has been answered.
            if (this.interaction == null)
            {
                return;
            }

            // Detailed validation covers the whole form; any failure is shown to the user and
            // nothing is saved.
            var validationResult = this.validator.Validate(this, ValidationMode.Detailed);
            if (!validationResult.IsValid)
            {
                validationResult.DisplayValidationResult(this, this.interactionService);

                return;
            }

            // An existing special day is updated in place; a new one is created only when the
            // interaction carries none.
            var specialDay = this.interaction.SpecialDay ?? new SpecialDay();

            // In Add mode the name is first created through the API and the returned index is
            // used. A null index means the call failed, and the dialog stays open.
            if (this.CurrentSelectionMode == SpecialDaySelectionMode.Add)
            {
                var specialDayId = this.apiService.AddSpecialDay(this.SpecialDayName);
                if (!specialDayId.HasValue)
                {
                    this.interactionService.ConfirmationMessage(this, CalendarRes.Error_OnSaving);

                    return;
                }

                specialDay.Index = specialDayId.Value;
            }
            else if (this.CurrentSelectionMode == SpecialDaySelectionMode.Edit)
            {
                // Edit mode renames the selected special day through the API before taking its id.
                if (!this.apiService.ModifySpecialDay(this.SelectedSpecialDay.Id, this.SpecialDayName))
                {
                    this.interactionService.ConfirmationMessage(this, CalendarRes.Error_OnSaving);

                    return;
                }

                specialDay.Index = this.SelectedSpecialDay.Id;
            }
            else
            {
                // Any other mode only references the selected day, so SelectedSpecialDay must be
                // set here.
                specialDay.Index = this.SelectedSpecialDay.Id;
            }

            // If only one time is given, the other becomes 0; for example, StartTime 8 with no
            // EndTime stores 8 and 0. With neither time given, the day is marked empty.
            if (this.StartTime != null || this.EndTime != null)
            {
                specialDay.StartTime = this.StartTime ?? 0;
                specialDay.EndTime = this.EndTime ?? 0;
            }
            else
            {
                specialDay.SetEmpty();
            }

            // Only a new special day is appended to the schedule, and the list is created if it is
            // null; an edited day is already in the list.
            if (this.interaction.IsNew)
            {
                if (this.interaction.RelatedSchedule.SpecialDays == null)
                {
                    this.interaction.RelatedSchedule.SpecialDays = new List<SpecialDay>();
                }

                this.interaction.RelatedSchedule.SpecialDays.Add(specialDay);
            }

            // The interaction is cleared after Confirm so that a later Cancel does not answer it a
            // second time.
            this.interaction.Confirm(specialDay);
            this.interaction = null;

            this.Close();
        }

        private void Cancel()
        {
            if (this.interaction != null)
            {
                this.interaction.Cancel();
                this.interaction = null;
            }

            this.Close();
        }

        private void SetNameStringLenghtInfo()
        {
            var nameLength = 0;
            if (this.specialDayName != null)
            {
                nameLength = this.specialDayName.Length;
            }

            // Shows the current length against 16; for example, a 5-character name gives 5/16, and
            // a null name counts as 0.
            this.NameStringLenghtInfo = string.Format("{0}/{1}", nameLength, 16);
        }

        /// <summary>
        /// Editing needs an interaction for an existing day, a chosen day and Select mode, so it
        /// cannot start while adding or while already editing.
        /// </summary>
        private bool CanEditSpecialDay()
        {
            return this.canEditSpecialDay && this.SelectedSpecialDay != null
                && this.CurrentSelectionMode == SpecialDaySelectionMode.Select;
        }

        private void EditSpecialDay()
        {
            this.CurrentSelectionMode = SpecialDaySelectionMode.Edit;
            // Seeds the editable name from the selected day so renaming starts from its current
            // text.
            this.SpecialDayName = this.SelectedSpecialDay.Name;
        }

        private bool CanAddNewSpecialDay()
        {
            // Adding is blocked only while in Edit mode.
            return this.canAddNewSpecialDay && this.CurrentSelectionMode != SpecialDaySelectionMode.Edit;
        }

        private void AddNewSpecialDay()
        {
            // Checked again here because OnActivateScreen calls this method directly, outside the
            // command's guard.
            if (!this.CanAddNewSpecialDay())
            {
                return;
            }

            // A null index means no free special day slot is left; the user is told, and the mode
            // stays unchanged.
            var emptySpecialDayIndex = this.apiService.GetEmptySpecialDayIndex();

            if (!emptySpecialDayIndex.HasValue)
            {
                this.interactionService.ConfirmationMessage(this, CalendarRes.Information_SpecialDayLimitReached);

                return;
            }

            this.CurrentSelectionMode = SpecialDaySelectionMode.Add;
            // The default name is formatted with the free index just found.
            this.SpecialDayName = string.Format(CalendarRes.SpecialDayDefaultName, emptySpecialDayIndex);
        }

        private void SelectSpecialDay()
        {
            // Returning to Select mode lets the edit command become available again once a day is
            // selected.
            this.CurrentSelectionMode = SpecialDaySelectionMode.Select;
        }

        private void NotifyCommandChanges()
        {
            this.AddNewSpecialDayCommand.NotifyCanExecuteChanged();
            this.EditSpecialDayCommand.NotifyCanExecuteChanged();
            this.SelectSpecialDayCommand.NotifyCanExecuteChanged();
        }

        private void Revalidate()
        {
            this.validator.RevalidateAllInvalid(this);
        }

        #endregion

        #region Constructors

        public ModifySpecialDayViewModel(IInteractionService interactionService, IValidator validator, IMinetecApiService apiService)
        {
            this.interactionService = interactionService;
            this.validator = validator;
            this.apiService = apiService;

            this.SaveCommand = new DelegateCommand(this.Save);
            this.CancelCommand = new DelegateCommand(this.Cancel);
            this.AddNewSpecialDayCommand = new DelegateCommand(this.AddNewSpecialDay, this.CanAddNewSpecialDay);
            this.SelectSpecialDayCommand = new DelegateCommand(this.SelectSpecialDay);
            this.EditSpecialDayCommand = new DelegateCommand(this.EditSpecialDay, this.CanEditSpecialDay);

            this.dataErrorInfoAdapter = new DataErrorInfoAdapter(validator, this.NotifyPropertyChanged);
        }

        #endregion

        #region ViewModelBase

        protected override void OnActivateScreen()
        {
            if (this.interaction == null)
            {
                this.Close();

                return;
            }

            // The list is rebuilt on every activation from the API's current special days. Usage
            // counts come from the interaction's schedule, so this must run after the null check
            // above.
            this.SpecialDays = this.apiService.ExistingSpecialDays
                .Select(this.MapToSpecialDayItem)
                .ToList();

            var specialDay = this.interaction.SpecialDay;

            if (this.interaction.IsNew)
            {
                this.DisplayName = CalendarRes.AddNewSpecialDay;
                // A new entry cannot rename existing days, may add only when a free slot exists,
                // and starts with no times.
                this.canEditSpecialDay = false;
                this.canAddNewSpecialDay = this.apiService.GetEmptySpecialDayIndex().HasValue;
                this.EndTime = null;
                this.StartTime = null;
                this.CanSelectSpecialDay = this.SpecialDays.Count > 0;

                // With no existing special days there is nothing to choose, so the dialog goes
                // straight into Add mode. canAddNewSpecialDay is already set above, and that
                // method checks it.
                if (this.SpecialDays.Count == 0)
                {
                    this.AddNewSpecialDay();
                }
            }
            else
            {
                this.DisplayName = CalendarRes.EditSpecialDay;
                // Editing an existing entry fixes the selection to the day it already references
                // and allows only renaming.
                this.canAddNewSpecialDay = false;
                this.canEditSpecialDay = true;
                this.CanSelectSpecialDay = false;
                this.SelectedSpecialDay = this.SpecialDays.FirstOrDefault(x => x.Id == specialDay.Index);
            }

            // Times are taken from the interaction's special day when one is present; an empty day
            // shows no times.
            if (specialDay != null)
            {
                if (specialDay.IsEmpty())
                {
                    this.StartTime = null;
                    this.EndTime = null;
                }
                else
                {
                    this.StartTime = specialDay.StartTime;
                    this.EndTime = specialDay.EndTime;
                }
            }

            // Needed because the can-flags above are plain fields that raise no notification of
            // their own.
            this.NotifyCommandChanges();
        }

        protected override void OnDeactivateScreen()
        {

        }

        protected override void OnDisposeScreen()
        {
            // Releases the adapter that turns validation changes into property notifications.
            this.dataErrorInfoAdapter.Dispose();
        }

        #endregion

        #region Interactions

        public void HandleInteraction(ModifySpecialDayInteraction interaction)
        {
            // Only one interaction is handled at a time; another one arriving while the dialog is
            // active is cancelled at once.
            if (this.IsActive)
            {
                interaction.Cancel();

                return;
            }

            var numberOfSpecialDaysSelected = interaction.RelatedSchedule.SpecialDays.EmptyWhenNull().Count();
            // A new special day is refused when the schedule already holds exactly SpecialDaysMax
            // entries, for example 10 of 10. The interaction is still stored so that the message's
            // OK callback can cancel it through Cancel.
            if (interaction.IsNew && numberOfSpecialDaysSelected == this.apiService.SpecialDaysMax)
            {
                this.interaction = interaction;
                this.DisplaySpecialDaysLimitReachedMessage();

                return;
            }

            this.interaction = interaction;

            this.Activate();
        }

        private SpecialDayItem MapToSpecialDayItem(KeyValuePair<int, string> specialDay)
        {
            // Counts how often this id appears in the schedule. With ids 2, 2 and 5 in use, item 2
            // is unavailable and selected multiple times, item 5 is unavailable and used once, and
            // any other id is available.
            var specialDaySelectedTimesCount =
                this.interaction.RelatedSchedule.SpecialDays.EmptyWhenNull()
                    .Count(sd => sd.Index == specialDay.Key);

            return new SpecialDayItem
            {
                Id = specialDay.Key,
                Name = specialDay.Value,
                IsAvailable = specialDaySelectedTimesCount == 0,
                IsSelectedMultipleTimes = specialDaySelectedTimesCount > 1
            };
        }

        private void DisplaySpecialDaysLimitReachedMessage()
        {
            this.interactionService.ConfirmationMessage(
                this,
                CalendarRes.Information_SpecialDayLimitReached,
                (MessageBoxInteraction x) =>
                {
                    this.Cancel();
                },
                ConfirmationInteraction.ConfirmationType.Ok,
                MessageBoxInteraction.MessageBoxType.Warning);
        }

        #endregion
    }
}
