/*
 * Dialog logic for adding or renaming a system special day, driven by an
 * AddEditSpecialDayInteraction. HandleInteraction decides whether to open. It cancels if the
 * dialog is already active, and warns when a new day is requested but the API has no free index.
 * Otherwise it stores the interaction and activates, and activation sets the title and, for an
 * edit, loads the existing name and id. Each name change validates the name, refreshes a
 * "length/16" counter and rechecks invalid properties. Save validates, adds or modifies through
 * the API, then confirms the interaction and closes; Cancel cancels it and closes.
 */
using System.Linq;

using Components.Framework.AtsApiIntegration;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Validation;
using Components.Framework.Validation.Extensions;

namespace Components.Calendar.SystemSpecialDays.AddEditSpecialDay
{
    internal class AddEditSpecialDayScreenViewModel : ScreenBase, IAddEditSpecialDayScreenViewModel, IInteractionHandler<AddEditSpecialDayInteraction>
    {
        private readonly IMinetecApiService apiService;
        private readonly IInteractionService interactionService;
        private readonly IValidator validator;
        private readonly DataErrorInfoAdapter dataErrorInfoAdapter;

        /// <summary>
        /// The pending request. Null means there is nothing to confirm or cancel: Save then does
        /// nothing and OnActivateScreen closes the screen.
        /// </summary>
        private AddEditSpecialDayInteraction interaction;
        private string specialDayName;
        private int specialDayId;
        private string nameStringLenghtInfo;

        public AddEditSpecialDayScreenViewModel(IMinetecApiService apiService, IInteractionService interactionService, IValidator validator)
        {
            this.apiService = apiService;
            this.interactionService = interactionService;
            this.validator = validator;

            this.SaveCommand = new DelegateCommand(this.Save);
            this.CancelCommand = new DelegateCommand(this.Cancel);

            // The adapter gets the validator and the change-notification callback; the indexer
            // below delegates to it and OnDisposeScreen disposes it.
            this.dataErrorInfoAdapter = new DataErrorInfoAdapter(this.validator, this.NotifyPropertyChanged);
        }

        public System.Windows.Input.ICommand SaveCommand { get; private set; }
        public System.Windows.Input.ICommand CancelCommand { get; private set; }

        public string SpecialDayName
        {
            get => this.specialDayName;
            set
            {
                // The steps run only when Set reports a change. The order is: validate this
                // property, update the counter, then recheck every property that is still invalid.
                if (this.Set(ref this.specialDayName, value))
                {
                    this.validator.ValidateTarget(nameof(this.SpecialDayName), this, ValidationMode.Normal);
                    this.SetNameStringLenghtInfo();
                    this.Revalidate();
                }
            }
        }

        public string NameStringLenghtInfo
        {
            get => this.nameStringLenghtInfo;
            set => this.Set(ref this.nameStringLenghtInfo, value);
        }

        /// <summary>
        /// The whole-object error is always null; per-property messages come only from the indexer.
        /// </summary>
        public string Error => null;

        public int SpecialDayId
        {
            get => this.specialDayId;
            set => this.Set(ref this.specialDayId, value);
        }

        public string this[string columnName] => this.dataErrorInfoAdapter[columnName];

        public void HandleInteraction(AddEditSpecialDayInteraction interaction)
        {
            // An interaction that arrives while the screen is already open is cancelled and not
            // handled any further.
            if (this.IsActive)
            {
                interaction.Cancel();
                return;
            }

            // A null index means no free special-day slot. The same value gates new days and
            // numbers the default name; with index 3, SpecialDayDefaultName is formatted with 3.
            var nextIndex = this.apiService.GetEmptySpecialDayIndex();
            var limitIsNotReached = nextIndex.HasValue;

            // Only new days are blocked by the limit; editing an existing day still opens the
            // dialog.
            if (interaction.IsNew && !limitIsNotReached)
            {
                // Stored before the warning so that the OK callback's Cancel can cancel this
                // interaction and clear it.
                this.interaction = interaction;
                this.DisplaySpecialDaysLimitReachedMessage();
                return;
            }

            if (interaction.IsNew)
            {
                this.SpecialDayName = string.Format(CalendarRes.SpecialDayDefaultName, nextIndex);
            }

            // Must be set before Activate, because OnActivateScreen closes the screen when it
            // finds no interaction.
            this.interaction = interaction;
            this.Activate();
        }

        protected override void OnActivateScreen()
        {
            if (this.interaction == null)
            {
                this.Close();
                return;
            }

            if (this.interaction.IsNew)
            {
                this.DisplayName = CalendarRes.AddSystemSpecialDay;
                return;
            }

            this.DisplayName = CalendarRes.EditSystemSpecialDay;
            // First throws InvalidOperationException if no existing day has the requested id.
            var existingSpecialDay = this.apiService.ExistingSpecialDays.First(sd => sd.Key == this.interaction.SpecialDayId);
            this.SpecialDayName = existingSpecialDay.Value;
            this.SpecialDayId = existingSpecialDay.Key;
        }

        protected override void OnDeactivateScreen() { }

        protected override void OnDisposeScreen()
        {
            this.dataErrorInfoAdapter.Dispose();
        }

        private void Save()
        {
            if (this.interaction == null)
            {
                return;
            }

            // Uses Detailed mode, unlike the Normal mode in the name setter. On failure the
            // results are shown and the dialog stays open with the interaction kept.
            var validationResult = this.validator.Validate(this, ValidationMode.Detailed);
            if (!validationResult.IsValid)
            {
                validationResult.DisplayValidationResult(this, this.interactionService);
                return;
            }

            if (this.interaction.IsNew)
            {
                var specialDayId = this.apiService.AddSpecialDay(this.SpecialDayName);
                // A null id from AddSpecialDay means the save failed. The error is shown and the
                // interaction is kept, so the user can retry or cancel.
                if (!specialDayId.HasValue)
                {
                    this.interactionService.ConfirmationMessage(this, CalendarRes.Error_OnSaving);
                    return;
                }

                this.SpecialDayId = specialDayId.Value;
            }
            else
            {
                var isSuccess = this.apiService.ModifySpecialDay(this.SpecialDayId, this.SpecialDayName);
                if (!isSuccess)
                {
                    this.interactionService.ConfirmationMessage(this, CalendarRes.Error_OnSaving);
                    return;
                }
            }

            // Confirms with the backing fields, which hold the same values as SpecialDayId and
            // SpecialDayName.
            this.interaction.Confirm(this.specialDayId, this.specialDayName);
            // Cleared so that a later Save or Cancel does not confirm or cancel the same
            // interaction again.
            this.interaction = null;

            this.Close();
        }

        private void Cancel()
        {
            // The null check makes a repeated Cancel, for example after the limit warning, only
            // close the screen.
            if (this.interaction != null)
            {
                this.interaction.Cancel();
                this.interaction = null;
            }

            this.Close();
        }

        private void Revalidate()
        {
            this.validator.RevalidateAllInvalid(this);
        }

        private void SetNameStringLenghtInfo()
        {
            // A null name counts as length 0. The name "Holiday" gives "7/16"; 16 is the same
            // maximum the validator enforces.
            var length = 0;
            if (this.specialDayName != null)
            {
                length = this.specialDayName.Length;
            }

            this.NameStringLenghtInfo = $"{length}/{16}";
        }

        private void DisplaySpecialDaysLimitReachedMessage()
        {
            // OK-only warning. Its callback ignores the result and always calls Cancel, which
            // cancels the stored interaction and closes.
            this.interactionService.ConfirmationMessage(
                this,
                CalendarRes.Information_SystemSpecialDayLimitReached,
                x => this.Cancel(),
                ConfirmationInteraction.ConfirmationType.Ok,
                MessageBoxInteraction.MessageBoxType.Warning);
        }
    }
}
