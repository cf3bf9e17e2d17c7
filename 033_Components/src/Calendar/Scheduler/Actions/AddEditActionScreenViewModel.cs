using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Components.Api;
using Components.Calendar.Scheduler.Actions.Models;
using Components.Calendar.Scheduler.Actions.Objects;
using Components.Calendar.Scheduler.Actions.Objects.Generic;
using Components.Framework.AtsApiIntegration;
using Components.Framework.AtsApiIntegration.Extensions;
using Components.Framework.AtsApiIntegration.Models;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Validation;
using Components.Framework.Validation.Extensions;
using Action = Components.Api.Models.Action;

namespace Components.Calendar.Scheduler.Actions
{
    /// <summary>
    /// Adds or edits one action of a schedule: its name and object type here, its function and
    /// parameters on the object screen. The action is edited as a copy and written into the
    /// schedule only on save.
    /// </summary>
    internal sealed class AddEditActionScreenViewModel : ScreenContainerBase, IAddEditActionScreenViewModel,
        IInteractionHandler<AddEditActionScreenInteraction>, IDataErrorInfo
    {
        private readonly IRegionService regionService;
        private readonly IMinetecApiService apiService;
        private readonly IValidator validator;
        private readonly IInteractionService interactionService;
        private readonly DataErrorInfoAdapter dataErrorInfoAdapter;
        private AddEditActionScreenInteraction interaction;
        private Action action;
        private string name;
        private ActionType selectedObjectType;

        public AddEditActionScreenViewModel(IRegionService regionService, IGenericObjectScreenViewModel objectScreenViewModel,
            IMinetecApiService apiService, IValidator validator, IInteractionService interactionService)
        {
            this.regionService = regionService;
            this.apiService = apiService;
            this.validator = validator;
            this.interactionService = interactionService;
            ObjectScreenViewModel = AddScreen(objectScreenViewModel);
            ObjectTypes = apiService.AllActionTypes().ToList();
            dataErrorInfoAdapter = new DataErrorInfoAdapter(validator, NotifyPropertyChanged);
            SaveCommand = new DelegateCommand(Save);
            CancelCommand = new DelegateCommand(Cancel);
        }

        public IObjectScreenViewModel ObjectScreenViewModel { get; private set; }

        public IList<ActionType> ObjectTypes { get; private set; }

        public ICommand SaveCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public string Error => null;

        public string this[string columnName] => dataErrorInfoAdapter[columnName];

        public string Name
        {
            get { return name; }
            set
            {
                if (Set(ref name, value))
                {
                    validator.ValidateTarget(nameof(Name), this);
                }
            }
        }

        /// <summary>
        /// Choosing an object type hands the action to the object screen for that type.
        /// </summary>
        public ActionType SelectedObjectType
        {
            get { return selectedObjectType; }
            set
            {
                if (Set(ref selectedObjectType, value))
                {
                    validator.ValidateTarget(nameof(SelectedObjectType), this);
                    if (value != null)
                    {
                        regionService.NotifyRegion(new ProcessedAction(interaction.RelatedSchedule)
                        {
                            ApiAction = action,
                            ActionType = value.Type,
                            StrictValidation = interaction.StrictValidation,
                        });
                    }
                }
            }
        }

        public void HandleInteraction(AddEditActionScreenInteraction addEditActionScreenInteraction)
        {
            interaction = addEditActionScreenInteraction;
            DisplayName = interaction.Action == null ? CalendarRes.AddNewAction : CalendarRes.EditAction;
            action = interaction.Action == null ? apiService.BuildNewAction(interaction.RelatedSchedule) : interaction.Action.Copy();
            if (action == null)
            {
                interactionService.ConfirmationMessage(this, CalendarRes.Information_ActionLimitReached, x => Cancel(),
                    ConfirmationInteraction.ConfirmationType.Ok, MessageBoxInteraction.MessageBoxType.Warning);
                return;
            }
            Name = action.Name;
            var actionType = apiService.GetActionType(action.FunctionId);
            SelectedObjectType = ObjectTypes.FirstOrDefault(x => x.Type == actionType);
            Activate();
        }

        protected override void OnDeactivateScreen()
        {
            ObjectScreenViewModel.Deactivate();
        }

        protected override void OnDisposeScreenContainer()
        {
            dataErrorInfoAdapter.Dispose();
            if (interaction != null)
            {
                interaction.Cancel();
                interaction = null;
            }
        }

        private void Save()
        {
            var validationResult = validator.Validate(this, ValidationMode.Detailed);
            if (!validationResult.IsValid)
            {
                validationResult.DisplayValidationResult(this, interactionService);
                return;
            }
            if (!ObjectScreenViewModel.Save())
            {
                return;
            }
            action.Name = Name;
            // The schedule gets the saved action in place of the one with the same index.
            var schedule = interaction.RelatedSchedule;
            if (schedule.Actions == null)
            {
                schedule.Actions = new List<Action>();
            }
            var index = schedule.Actions.FindIndex(x => x.Index == action.Index);
            if (index >= 0)
            {
                schedule.Actions[index] = action;
            }
            else
            {
                schedule.Actions.Add(action);
            }
            var completedInteraction = interaction;
            interaction = null;
            completedInteraction.Confirm(action);
            Close();
        }

        private void Cancel()
        {
            if (interaction != null)
            {
                interaction.Cancel();
                interaction = null;
            }
            Close();
        }
    }
}
