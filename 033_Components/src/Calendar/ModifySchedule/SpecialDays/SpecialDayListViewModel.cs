/*
 * Holds the special-day rows of the schedule being edited and keeps the schedule package in step
 * with them. LoadFrom must run before the add or edit commands, because both open a
 * ModifySpecialDayInteraction on the stored package's schedule and apply its Result in a
 * continuation. SaveTo writes the rows back, and Validate hands off to the injected validator. An
 * IsRecurrent region message hides the rows into a cache or restores them. Each change in row
 * count makes the add command re-check the limit read from the API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Components.Api.Models;
using Components.Calendar.ModifySchedule.Messages;
using Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay;
using Components.Framework.AtsApiIntegration;
using Components.Framework.Extensions;
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Validation;

namespace Components.Calendar.ModifySchedule.SpecialDays
{
    internal class SpecialDayListViewModel :
        ScreenBase,
        ISpecialDayListViewModel,
        IRegionMessageHandler<IsRecurrentValueChanged>
    {
        private readonly IMinetecApiService minetecApiService;
        private readonly IInteractionService interactionService;
        private readonly IRegionService regionService;
        private readonly IValidator validator;
        private bool isExpanded;
        private int specialDayMax;
        private bool isRecurrent;
        private SchedulePackage schedulePackage;
        /// <summary>
        /// Holds the rows removed when the schedule stops being recurrent. It stays null until the
        /// first non-recurrent message.
        /// </summary>
        private List<SpecialDayViewModel> specialDaysCache;

        public SpecialDayListViewModel(IMinetecApiService minetecApiService, IInteractionService interactionService, IRegionService regionService, IValidator validator)
        {
            this.minetecApiService = minetecApiService;
            this.interactionService = interactionService;
            this.regionService = regionService;
            this.validator = validator;

            IsExpanded = false;
            IsRecurrent = true;

            SpecialDays = new ObservableRangeCollection<SpecialDayViewModel>();

            // The limit is read once, at construction.
            SpecialDayMax = minetecApiService.SpecialDaysMax;

            AddSpecialDayCommand = new DelegateCommand(AddSpecialDay, CanAddSpecialDay);
            DeleteSpecialDayCommand = new DelegateCommand<SpecialDayViewModel>(DeleteSpecialDay);
            EditSpecialDayCommand = new DelegateCommand<SpecialDayViewModel>(EditSpecialDay);

            // The subscription is released in OnDisposeScreen.
            this.regionService.SubscribeToRegion(this);
        }

        public DelegateCommand<SpecialDayViewModel> EditSpecialDayCommand { get; private set; }

        public DelegateCommand AddSpecialDayCommand { get; private set; }

        public ICommand DeleteSpecialDayCommand { get; private set; }

        public ObservableRangeCollection<SpecialDayViewModel> SpecialDays { get; private set; }

        public int SpecialDayMax
        {
            get { return specialDayMax; }
            private set { Set(ref specialDayMax, value); }
        }

        public bool IsRecurrent
        {
            get { return isRecurrent; }
            set { Set(ref isRecurrent, value); }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { Set(ref isExpanded, value); }
        }

        /// <summary>
        /// Rows are appended to SpecialDays without clearing it first.
        /// </summary>
        public void LoadFrom(SchedulePackage requestedSchedulePackage)
        {
            schedulePackage = requestedSchedulePackage;

            // With no list, the package is still stored, so later add and edit calls can use it.
            if (requestedSchedulePackage.Schedule.SpecialDays == null)
            {
                return;
            }

            foreach (var specialDay in requestedSchedulePackage.Schedule.SpecialDays)
            {
                CreateAndAddSpecialDayViewModel(specialDay);
            }

            QuantityChanged();
        }

        public void SaveTo(SchedulePackage schedulePackage)
        {
            // The schedule's list is replaced by the rows' SpecialDay objects in row order. No
            // rows gives an empty list.
            schedulePackage.Schedule.SpecialDays = SpecialDays.Select(s => s.SpecialDay).ToList();
        }

        public ValidationResult Validate(ValidationMode validationMode)
        {
            return validator.Validate(this, validationMode);
        }

        public void HandleRegionMessage(IsRecurrentValueChanged message)
        {
            if (message.IsRecurrent)
            {
                IsRecurrent = true;
                SpecialDays.ReplaceWith(specialDaysCache);
                QuantityChanged();
                return;
            }

            // The rows are copied before Clear, so the cache keeps them.
            specialDaysCache = new List<SpecialDayViewModel>(SpecialDays);
            SpecialDays.Clear();
            IsExpanded = false;
            IsRecurrent = false;
            QuantityChanged();
        }

        protected override void OnActivateScreen()
        {
        }

        protected override void OnDeactivateScreen()
        {
        }

        protected override void OnDisposeScreen()
        {
            regionService.UnsubscribeFromRegion(this);
        }

        private void EditSpecialDay(SpecialDayViewModel specialDayViewModel)
        {
            // The continuation gets the completed interaction, whose Result is null on cancel.
            interactionService.Interact(
                    this,
                    new ModifySpecialDayInteraction(schedulePackage.Schedule, specialDayViewModel.SpecialDay))
                .Continuation(x => SpecialDayEdited(x.Result, specialDayViewModel));
        }

        private void SpecialDayEdited(SpecialDay specialDay, SpecialDayViewModel specialDayViewModel)
        {
            if (specialDay == null)
            {
                return;
            }

            // The values copied come from specialDayViewModel.SpecialDay; the returned specialDay
            // only serves as the null check. Every row whose Index matches is updated, duplicates
            // included. For example, rows with Index 3, 5 and 3 and an edited Index 3 update the
            // first and third rows. Name raises no change notification, and ReplaceWith
            // republishes the rows.
            var specialDays = SpecialDays.ToList();
            foreach (var sdVM in specialDays)
            {
                if (sdVM.SpecialDay.Index == specialDayViewModel.SpecialDay.Index)
                {
                    sdVM.Name = GetSpecialDayName(specialDayViewModel.SpecialDay.Index);
                    sdVM.SpecialDay.StartTime = specialDayViewModel.SpecialDay.StartTime;
                    sdVM.SpecialDay.EndTime = specialDayViewModel.SpecialDay.EndTime;
                }
            }

            SpecialDays.ReplaceWith(specialDays);
        }

        private bool CanAddSpecialDay()
        {
            // For example, with a maximum of 10, a tenth row disables the add command until a row
            // is deleted.
            return SpecialDays.Count < SpecialDayMax;
        }

        private void DeleteSpecialDay(SpecialDayViewModel specialDay)
        {
            // The day is removed from the schedule's list, if there is one, as well as from the
            // rows.
            schedulePackage.Schedule.SpecialDays?.Remove(specialDay.SpecialDay);
            SpecialDays.Remove(specialDay);
            QuantityChanged();
        }

        private void AddSpecialDay()
        {
            // The list expands before the editor opens.
            IsExpanded = true;
            interactionService.Interact(
                    this,
                    new ModifySpecialDayInteraction(schedulePackage.Schedule))
                .Continuation(x => SpecialDayAdded(x.Result));
        }

        private void SpecialDayAdded(SpecialDay result)
        {
            if (result == null)
            {
                return;
            }

            CreateAndAddSpecialDayViewModel(result);
        }

        private void CreateAndAddSpecialDayViewModel(SpecialDay specialday)
        {
            var name = GetSpecialDayName(specialday.Index);
            var specialDayViewModel = new SpecialDayViewModel(specialday, name);
            SpecialDays.Add(specialDayViewModel);
            QuantityChanged();
        }

        private void QuantityChanged()
        {
            AddSpecialDayCommand.NotifyCanExecuteChanged();
        }

        private string GetSpecialDayName(int index)
        {
            // First throws InvalidOperationException when the API lists no special day with this
            // index.
            return minetecApiService.ExistingSpecialDays.First(x => x.Key == index).Value;
        }
    }
}
