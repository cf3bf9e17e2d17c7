/*
 * Keeps the editable list of actions for one schedule as ActionViewModels with display text.
 * LoadFrom stores the schedule package and wraps its existing actions. Add and edit open an
 * AddEditActionScreenInteraction and, when it returns a non-null action, append a freshly built
 * view model. Delete removes the action from both the schedule and the list, and SaveTo copies the
 * list's actions back into the stored schedule. Adding is allowed only while the count is below
 * ActionMax, which is read from the API service on activation; delete and edit announce
 * ActionsModified to the region.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Components.Api;
using Components.Api.Models;
using Components.Calendar.ModifySchedule.Messages;
using Components.Calendar.Scheduler.Actions;
using Components.Framework.AtsApiIntegration;
using Components.Framework.Extensions;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Validation;
using Action = Components.Api.Models.Action;
namespace Components.Calendar.ModifySchedule.Actions
{
    internal class ActionListViewModel : ScreenBase, IActionListViewModel
    {
        private readonly IRegionService regionService;
        private readonly IInteractionService interactionService;
        private readonly IMinetecApiService apiService;
        private readonly IValidator validator;

        private bool isExpanded;
        /// <summary>
        /// Upper bound for Actions.Count. It stays 0 until the screen is activated, so adding is
        /// disabled before that.
        /// </summary>
        private int actionMax;
        /// <summary>
        /// Set by LoadFrom and used by every command and by SaveTo, so LoadFrom must run before any
        /// of them.
        /// </summary>
        private SchedulePackage schedulePackage;

        public ActionListViewModel(IRegionService regionService, IInteractionService interactionService,
            IMinetecApiService apiService, IValidator validator)
        {
            this.regionService = regionService;
            this.interactionService = interactionService;
            this.apiService = apiService;
            this.validator = validator;
            this.regionService.SubscribeToRegion(this);

            this.Actions = new ObservableCollection<ActionViewModel>();

            this.AddActionCommand = new DelegateCommand(this.AddAction, this.CanAddAction);
            this.DeleteActionCommand = new DelegateCommand<ActionViewModel>(this.DeleteAction);
            this.EditActionCommand = new DelegateCommand<ActionViewModel>(this.EditAction);
        }

        public DelegateCommand<ActionViewModel> EditActionCommand { get; private set; }
        public ObservableCollection<ActionViewModel> Actions { get; private set; }
        public DelegateCommand AddActionCommand { get; private set; }
        public System.Windows.Input.ICommand DeleteActionCommand { get; private set; }

        public int ActionMax
        {
            get => actionMax;
            private set => Set(ref actionMax, value);
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set => Set(ref isExpanded, value);
        }

        public void LoadFrom(SchedulePackage requestedSchedulePackage)
        {
            schedulePackage = requestedSchedulePackage;

            if (schedulePackage.Schedule.Actions == null)
                return;

            foreach (var action in schedulePackage.Schedule.Actions)
            {
                CreateAndAddActionViewModel(action);
            }
            ActionQuantityChanged();
        }

        public void SaveTo(SchedulePackage requestedSchedulePackage)
        {
            // Builds a new list from the view models in display order and assigns it to the
            // package stored by LoadFrom.
            schedulePackage.Schedule.Actions = Actions.Select(s => s.Action).ToList();
        }
        public ValidationResult Validate(ValidationMode validationMode)
        {
            return validator.Validate(this, validationMode);
        }

        protected override void OnActivateScreen()
        {
            // The limit is refreshed first so that the re-evaluated CanAddAction compares against
            // the current value. The list opens expanded only when it already holds actions.
            ActionMax = apiService.ActionMax;
            this.ActionQuantityChanged();
            IsExpanded = Actions.Count != 0;
        }

        protected override void OnDeactivateScreen()
        {
        }

        protected override void OnDisposeScreen()
        {
            regionService.UnsubscribeFromRegion(this);
        }

        private bool CanAddAction()
        {
            // For example, with ActionMax 5 and five actions, 5 < 5 is false and the add command
            // is disabled.
            return Actions.Count < this.ActionMax;
        }

        private void AddAction()
        {
            // Expands the list so the new entry can be seen. A null result from the interaction
            // adds nothing.
            IsExpanded = true;
            interactionService.Interact(this, new AddEditActionScreenInteraction(schedulePackage.Schedule))
                .Continuation(x => ActionAdded(x.Result));
        }

        private void DeleteAction(ActionViewModel action)
        {
            schedulePackage.Schedule.Actions?.Remove(action.Action);
            Actions.Remove(action);
            ActionQuantityChanged();
            regionService.NotifyRegion(new ActionsModified());
        }

        private void EditAction(ActionViewModel actionViewModel)
        {
            interactionService.Interact(this, new AddEditActionScreenInteraction(schedulePackage.Schedule, actionViewModel.Action))
                .Continuation(x => ActionModified(x.Result, actionViewModel));
        }

        private void ActionModified(Action action, ActionViewModel actionViewModel)
        {
            if (action == null)
                return;

            // The edited action is re-added at the end, so it moves to the bottom of the list. The
            // count is unchanged, so the add command is not refreshed.
            Actions.Remove(actionViewModel);
            CreateAndAddActionViewModel(action);
            regionService.NotifyRegion(new ActionsModified());
        }

        private void ActionAdded(Action action)
        {
            if (action == null)
                return;
            CreateAndAddActionViewModel(action);
            ActionQuantityChanged();
        }

        private void CreateAndAddActionViewModel(Action newAction)
        {
            var actionViewModel = ToActionViewModel(newAction);
            Actions.Add(actionViewModel);
        }
        private void ActionQuantityChanged()
        {
            // Makes the add command re-query CanAddAction. It is called after each change to the
            // count and on activation.
            AddActionCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Looks up the action type from the function id, then fills in the type description, the
        /// upper-cased function description and the parameter texts. ParametersText wraps the
        /// localized label in &lt;b&gt; tags, so ids described as A and B give
        /// "&lt;b&gt;label&lt;/b&gt;: A, B".
        /// </summary>
        private ActionViewModel ToActionViewModel(Action action)
        {
            var actionViewModel = new ActionViewModel(action);
            var actionType = apiService.GetActionType(action.FunctionId);
            actionViewModel.ActionType = actionType;
            actionViewModel.ActionTypeDescription = apiService.ActionTypeDescription(actionType);
            actionViewModel.FunctionDescription = apiService.FunctionDescription(action.FunctionId).ToUpper();
            actionViewModel.OnlyParameters = BuildParametersString(action.FunctionId, action);
            actionViewModel.ParametersText = $"<b>{CalendarRes.Parameters}</b>: {actionViewModel.OnlyParameters}";
            return actionViewModel;
        }

        /// <summary>
        /// For a Matrix-type function with no directly selected parameter ids, the ids come from
        /// the matrix rows, de-duplicated and sorted: rows with 3, 1, 3 give descriptions for 1 and
        /// 3. Otherwise the selected ids are sorted and described. Descriptions are joined with ",
        /// ", and no ids give an empty string.
        /// </summary>
        private string BuildParametersString(int functionId, Action action)
        {
            if (apiService.GetFunctionViewType(functionId) == KnownParameterTypes.Matrix &&
                action.SelectedParam1.IsNullOrEmpty())
            {
                var uniqueParamIds = action.Matrix.EmptyWhenNull().Select(s => s.SelectedParam1).Distinct().OrderBy(o => o).ToArray();
                var parameters = uniqueParamIds.Select(parameterId => apiService.Parameter1Description(functionId, parameterId)).ToArray();
                return string.Join(", ", parameters);
            }
            else
            {
                var parameters = action.SelectedParam1.EmptyWhenNull().OrderBy(o => o).Select(parameterId =>
                    apiService.Parameter1Description(functionId, parameterId)).ToArray();
                return string.Join(", ", parameters);
            }
        }
    }
}
