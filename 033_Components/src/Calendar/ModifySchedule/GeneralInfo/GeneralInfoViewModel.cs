/*
 * Holds the general fields of a schedule: name, description, active flag, filter, date range,
 * recurrence, and a start and end time for non-recurrent schedules. It copies these between the
 * form and a SchedulePackage: LoadFrom fills the properties from a package and SaveTo writes them
 * back. Property setters revalidate through the injected validator and keep the character-count
 * captions current. Changes to the dates or to recurrence are sent to the region as messages, and
 * a recurrent schedule whose start and end dates become equal prompts the user to make it
 * non-recurrent. Filters are fetched from the API on first activation, and the region subscription
 * is released on dispose.
 */
using Components.Calendar.Scheduler.Services;
using Components.Framework.AtsApiIntegration;
using Components.Framework.AtsApiIntegration.Models;
using Components.Framework.Extensions;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Validation;
using Components.Framework.Validation.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Components.Calendar.ModifySchedule.GeneralInfo
{
    internal class GeneralInfoViewModel : ScreenBase, IGeneralInfoViewModel
    {
        private readonly IInteractionService interactionService;
        private readonly IRegionService regionService;
        private readonly IDispatcher dispatcher;
        private readonly IMinetecApiService apiService;
        private readonly ISchedulerColorService schedulerColorService;
        private readonly IValidator validator;
        /// <summary>
        /// Supplies the per-property error strings returned by the indexer; it is built with
        /// NotifyPropertyChanged and disposed in OnDisposeScreen.
        /// </summary>
        private readonly DataErrorInfoAdapter dataErrorInfoAdapter;
        private string name;
        private bool isActive;
        private string description;
        private string nameStringLenghtInfo;
        private string descriptionStringLenghtInfo;
        /// <summary>
        /// Null means no filter and matches the "None" entry that OnActivateScreen puts first in
        /// Filters.
        /// </summary>
        private int? selectedFilterId;
        private DateTime? startDate;
        private DateTime? endDate;
        private bool isRecurrent;
        /// <summary>
        /// Times are minutes from midnight: ChangeIsRecurrentValue sets a whole day as 0 to 24 * 60
        /// = 1440, and both times are null while the schedule is recurrent.
        /// </summary>
        private int? startTime;
        private int? endTime;
        private IEnumerable<Filter> filters;
        private bool isNewSchedule;

        public GeneralInfoViewModel(IValidator validator, ISchedulerColorService schedulerColorService, IInteractionService interactionService, IRegionService regionService, IDispatcher dispatcher, IMinetecApiService apiService)
        {
            this.schedulerColorService = schedulerColorService;
            this.interactionService = interactionService;
            this.regionService = regionService;
            this.dispatcher = dispatcher;
            this.apiService = apiService;
            this.validator = validator;

            dataErrorInfoAdapter = new DataErrorInfoAdapter(this.validator, NotifyPropertyChanged);

            this.regionService.SubscribeToRegion(this);

            // These bounds feed the validator's date range checks. MaxDate is also the end date
            // used when a recurrent schedule would otherwise start and end on the same day.
            MaxDate = new DateTime(2099, 12, 31);
            MinDate = new DateTime(2000, 1, 1);

            // selected by default according to designer specification
            isRecurrent = true;
        }

        public IEnumerable<Filter> Filters
        {
            get => filters;
            private set => Set(ref filters, value);
        }

        public int? SelectedFilterId
        {
            get => selectedFilterId;

            set => Set(ref selectedFilterId, value, this.PropertyName(p => p.SelectedFilterId));
        }

        public int NameStringMaxLenght
        {
            get; private set;
        }

        public int DescriptionStringMaxLenght
        {
            get; private set;
        }

        public bool IsNewSchedule
        {
            get => isNewSchedule;
            private set => Set(ref isNewSchedule, value);
        }

        public Brush Color
        {
            get; set;
        }

        public DateTime MinDate
        {
            get; private set;
        }

        public DateTime MaxDate
        {
            get; private set;
        }

        public bool IsActive
        {
            get => isActive;

            set => Set(ref isActive, value);
        }

        public int? StartTime
        {
            get => startTime;

            set
            {
                // Validation reruns only when Set reports a change. Both times are revalidated
                // because the ordering rule compares them.
                if (Set(ref startTime, value))
                {
                    ValidateStartAndEndTime();
                }
            }
        }

        public int? EndTime
        {
            get => endTime;
            set
            {
                if (Set(ref endTime, value))
                {
                    ValidateStartAndEndTime();
                }
            }
        }

        public DateTime? StartDate
        {
            get => startDate;
            set
            {
                if (Set(ref startDate, value))
                {
                    StartAndEndDateChanged();
                }
            }
        }

        public DateTime? EndDate
        {
            get => endDate;
            set
            {
                if (Set(ref endDate, value))
                {
                    StartAndEndDateChanged();
                }
            }
        }

        public bool IsRecurrent
        {
            get => isRecurrent;

            set
            {
                if (Set(ref isRecurrent, value))
                {
                    ChangeIsRecurrentValue();
                }
            }
        }

        public string Name
        {
            get => name;
            set
            {
                // The caption is refreshed here only on a change, which is why LoadFrom refreshes
                // it again at the end.
                if (Set(ref name, value))
                {
                    validator.ValidateTarget("Name", this);
                    SetNameStringLenghtInfo();
                }
            }
        }

        public string Description
        {
            get => description;
            set
            {
                if (Set(ref description, value))
                {
                    validator.ValidateTarget("Description", this);
                    SetDescriptionStringLenghtInfo();
                }
            }
        }

        public string NameStringLenghtInfo
        {
            get => nameStringLenghtInfo;
            set => Set(ref nameStringLenghtInfo, value);
        }

        public string DescriptionStringLenghtInfo
        {
            get => descriptionStringLenghtInfo;
            set => Set(ref descriptionStringLenghtInfo, value);
        }

        public string Error => null;
        /// <summary>
        /// Error lookup per property goes to the adapter; the object-level Error is always null.
        /// </summary>
        public string this[string columnName] => dataErrorInfoAdapter[columnName];

        public ValidationResult Validate(ValidationMode validationMode)
        {
            return validator.Validate(this, validationMode);
        }

        /// <summary>
        /// Order matters here. IsRecurrent is assigned before the times because changing it runs
        /// ChangeIsRecurrentValue, which resets StartTime and EndTime, and the stored time frame
        /// must overwrite that reset. The captions are refreshed last because Description is
        /// assigned before DescriptionStringMaxLenght becomes 99, and unchanged text does not rerun
        /// its setter.
        /// </summary>
        public void LoadFrom(SchedulePackage requestedSchedulePackage)
        {
            IsNewSchedule = requestedSchedulePackage.IsNew;

            var schedule = requestedSchedulePackage.Schedule;
            IsActive = schedule.Active;
            Description = schedule.Description;
            Color = schedulerColorService.GetColor(schedule.Index);
            // These limits match the 16 and 99 in GeneralInfoViewModelValidator; before LoadFrom
            // runs they are 0, so a caption would read "n/0".
            NameStringMaxLenght = 16;
            DescriptionStringMaxLenght = 99;
            IsRecurrent = !requestedSchedulePackage.IsNonRecurrent;

            if (!IsNewSchedule && !IsRecurrent)
            {
                // An existing non-recurrent schedule keeps its time window in its first time
                // frame; First throws if the list is empty.
                var timeFrame = schedule.TimeFrames.First();

                // A stored start of 1440 or a stored end of 0 is shown as an empty field, and
                // SaveTo maps empty fields back to these same values.
                StartTime = timeFrame.StartTime == 1440 ? (int?)null : timeFrame.StartTime;
                EndTime = timeFrame.EndTime == 0 ? (int?)null : timeFrame.EndTime;
            }

            Name = schedule.Name;
            SelectedFilterId = schedule.FilterIndex;
            StartDate = schedule.Start;
            EndDate = schedule.End;

            SetNameStringLenghtInfo();
            SetDescriptionStringLenghtInfo();
        }

        /// <summary>
        /// StartDate and EndDate must hold values, because .Value on an empty nullable throws. Time
        /// frames are replaced only for non-recurrent schedules and are otherwise left as they are.
        /// </summary>
        public void SaveTo(SchedulePackage schedulePackage)
        {
            var schedule = schedulePackage.Schedule;

            schedule.Name = Name;
            schedule.Description = Description;
            schedule.End = EndDate.Value;
            schedule.Start = StartDate.Value;
            schedule.FilterIndex = SelectedFilterId;
            schedule.Active = IsActive;

            if (!IsRecurrent)
            {
                // The single frame gets index 1 and an empty day list. For example, StartTime null
                // and EndTime 600 are written as start 1440 and end 600.
                var from = new Components.Api.Models.TimeFrame
                {
                    StartTime = StartTime ?? 1440,   
                    EndTime = EndTime ?? 0,
                    Days = new List<int>(),
                    Index = 1
                };

                schedule.TimeFrames = new List<Components.Api.Models.TimeFrame>(){from};
            }
        }

        /// <summary>
        /// Filters load only while the list is null, so reactivation reuses them; OnDisposeScreen
        /// sets the list back to null.
        /// </summary>
        protected override void OnActivateScreen()
        {
            if (Filters == null)
            {
                var filtersList = apiService.GetFilters().ToList();

                Filter filterNone = new Filter
                {
                    Id = null,
                    Name = CalendarRes.None,
                };
                // The "None" entry with a null Id goes first so that a null SelectedFilterId has a
                // matching item.
                filtersList.Insert(0, filterNone);
                Filters = filtersList;
            }
        }

        protected override void OnDeactivateScreen()
        {
        }

        protected override void OnDisposeScreen()
        {
            regionService.UnsubscribeFromRegion(this);
            dataErrorInfoAdapter.Dispose();

            Filters = null;
        }

        private void DisplaySetToNonRecurentQuestion()
        {
            // The user's answer is handled in SetToNonRecurent.
            interactionService.ConfirmationMessage(this, CalendarRes.Question_SetToNonRecurent, SetToNonRecurent, ConfirmationInteraction.ConfirmationType.Yes | ConfirmationInteraction.ConfirmationType.No);
        }

        private void ValidateStartAndEndTime()
        {
            validator.ValidateTarget("StartTime", this);
            validator.ValidateTarget("EndTime", this);
        }

        private void StartAndEndDateChanged()
        {
            ValidationRuleResult startDateResult;
            ValidationRuleResult endDateResult;

            // The validator requires StartDate before EndDate for recurrent schedules, so equal
            // non-null dates lead to an offer to switch to non-recurrent.
            if (IsRecurrent && StartDate == EndDate && StartDate != null)
            {
                DisplaySetToNonRecurentQuestion();
            }

            // Both dates are revalidated on either change because their ordering rules compare
            // them, and the combined result is sent with the region message.
            startDateResult = validator.ValidateTarget("StartDate", this);
            endDateResult = validator.ValidateTarget("EndDate", this);

            bool isValid = startDateResult.IsValid && endDateResult.IsValid;

            regionService.NotifyRegion(new Messages.StartOrEndDateChanged(StartDate, EndDate, isValid));
        }

        private void ChangeIsRecurrentValue()
        {
            // Non-recurrent defaults to the whole day, 0 to 1440 minutes; recurrent has no time
            // window.
            if (!IsRecurrent)
            {
                StartTime = 0;
                EndTime = 24 * 60;
            }
            else
            {
                StartTime = null;
                EndTime = null;
            }

            // Moving EndDate to MaxDate reruns StartAndEndDateChanged through its setter. This
            // branch also runs when both dates are null.
            if (IsRecurrent && StartDate == EndDate)
            {
                EndDate = MaxDate;
            }

            regionService.NotifyRegion(new Messages.IsRecurrentValueChanged(isRecurrent));
            // The rules for times and dates depend on IsRecurrent, so errors shown before the
            // switch are checked again.
            validator.RevalidateAllInvalid(this);
        }

        private void SetToNonRecurent(MessageBoxInteraction messageBoxInteraction)
        {
            if (messageBoxInteraction.Result == ConfirmationInteraction.ConfirmationType.Yes)
            {
                // The setter runs ChangeIsRecurrentValue, which fills in the whole-day times.
                IsRecurrent = false;
                return;
            }

            // Declining keeps the schedule recurrent and moves the end date to MaxDate. The change
            // is queued through the dispatcher instead of being assigned inside the callback.
            dispatcher.BeginInvoke(() => EndDate = MaxDate);
        }

        private void SetNameStringLenghtInfo()
        {
            int lenght = 0;

            if (name != null)
            {
                lenght = name.Length;
            }

            // For example, a 5-character name with the limit 16 gives "5/16"; a null name counts
            // as 0.
            NameStringLenghtInfo = $"{lenght}/{NameStringMaxLenght}";
        }

        private void SetDescriptionStringLenghtInfo()
        {
            int lenght = 0;

            if (description != null)
            {
                lenght = description.Length;
            }

            DescriptionStringLenghtInfo = $"{lenght}/{DescriptionStringMaxLenght}";
        }
    }
}
