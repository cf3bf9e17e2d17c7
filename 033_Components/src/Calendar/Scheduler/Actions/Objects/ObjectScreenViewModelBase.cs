/*
 * Drives a screen for editing one scheduled action: the user picks a function and its parameters,
 * and the choices are written back into the action's ApiAction. A region message accepted by the
 * subclass becomes ProcessedAction, whose setter resets the parameter lists and calls
 * SetFunctions. Selecting a function runs OnFunctionSelected, which rebuilds Parameters and
 * SubParameters while ParametersIsLocked is true; unlocking then rebuilds ParameterGroups for the
 * Matrix view. In Matrix view, IsSelected changes on individual parameters add or remove groups
 * through PropertyChanged handlers. Save validates and copies the selections back, so ApiAction is
 * both read when building lists and cleared or overwritten as the choices change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Components.Api;
using Components.Api.Models;
using Components.Calendar.Scheduler.Actions.Models;
using Components.Calendar.Scheduler.Actions.Services;
using Components.Framework.AtsApiIntegration;
using Components.Framework.Extensions;
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Validation;
using Components.Framework.Validation.Extensions;

namespace Components.Calendar.Scheduler.Actions.Objects
{
	/// <summary>
	/// Subclasses decide through CanHandleObject which region messages they take; IDataErrorInfo is
	/// served by the validator through dataErrorInfoAdapter.
	/// </summary>
	internal abstract class ObjectScreenViewModelBase : ScreenBase, IObjectScreenViewModel, IRegionMessageHandler<ProcessedAction>, IDataErrorInfo
	{
		private readonly IRegionService regionService;
		private readonly IMinetecApiService minetecApiService;
		private readonly IValidator validator;
		private readonly IInteractionService interactionService;
		private readonly DataErrorInfoAdapter dataErrorInfoAdapter;
		private ObservableCollection<Models.Parameter> parameters;
		private Function selectedFunction;
		/// <summary>
		/// Given the Functions, Parameters and group collections in turn so it can set their
		/// availability status; it is protected so derived screens can use it as well.
		/// </summary>
		protected readonly IActionAvailabilitySelector ActionAvailabilitySelector;
		private ProcessedAction processedAction;
		private ObservableCollection<Function> functions;
		private ObservableCollection<Models.Parameter> subParameters;

		/// <summary>
		/// The two SelectMax fields are mirrored into the nullable IsMultiselect flags by their
		/// setters.
		/// </summary>
		private int parametersSelectMax;
		private int subParametersSelectMax;
		private bool? isMultiselectParameters;
		private bool? isMultiselectSubParameters;
		private KnownParameterTypes viewType;
        private bool hasSubParameters;
        /// <summary>
        /// In Matrix view this holds one group per selected parameter, each with its own copy of
        /// SubParameters.
        /// </summary>
        private ObservableRangeCollection<ParameterGroup> parameterGroups;
        /// <summary>
        /// While true, ParameterGroups are not rebuilt and IsSelected changes on parameters are
        /// ignored.
        /// </summary>
        private bool parametersIsLocked;

        /// <summary>
        ///     Checks whether this <see cref="ObjectScreenViewModelBase" /> can handle the delivered region message.
        /// </summary>
        /// <param name="processedAction">The <see cref="ProcessedAction" /> to be checked. </param>
        /// <returns> True if the message can be handled. </returns>
        public abstract bool CanHandleObject(ProcessedAction processedAction);

        /// <summary>
        /// The region subscription made here is removed only in OnDisposeScreen. ParameterGroups is
        /// created once and afterwards only cleared or replaced, so it is never null.
        /// </summary>
        internal ObjectScreenViewModelBase(IRegionService regionService, IMinetecApiService minetecApiService,
			IValidator validator, IInteractionService interactionService, IActionAvailabilitySelector actionAvailabilitySelector)
		{
            this.minetecApiService = minetecApiService;
			this.validator = validator;
			this.interactionService = interactionService;
			this.regionService = regionService;
			this.ActionAvailabilitySelector = actionAvailabilitySelector;


			dataErrorInfoAdapter = new DataErrorInfoAdapter(this.validator, NotifyPropertyChanged);
		    ParameterGroups = new ObservableRangeCollection<ParameterGroup>();
            this.regionService.SubscribeToRegion(this);
		}

		#region Public properties

		public ObservableCollection<Function> Functions
		{
			get
			{
				return functions;
			}
			protected set
			{
				Set(ref functions, value, nameof(Functions));
			}
		}

		public Function SelectedFunction
		{
			get
			{
				return selectedFunction;
			}
			set
			{
			    // Set reports a change only for a different value, so choosing the same function
			    // again rebuilds nothing.
			    if (Set(ref selectedFunction, value, nameof(SelectedFunction)))
			    {
                    OnFunctionSelected();
                }
			}
		}

		public int ParametersSelectMax
		{
			get
			{
				return parametersSelectMax;
			}
			protected set
			{
				// For example, 3 sets IsMultiselectParameters to true, 1 sets it to false, and 0
				// or a negative value sets it to null; the flag is updated only when the value
				// actually changes.
				if (Set(ref parametersSelectMax, value, nameof(ParametersSelectMax)))
				{
					if (value > 1)
					{
						IsMultiselectParameters = true;
					}
					else if (value == 1)
					{
						IsMultiselectParameters = false;
					}
					else
					{
						IsMultiselectParameters = null;
					}
				}
			}
		}

		public bool? IsMultiselectParameters
		{
			get
			{
				return isMultiselectParameters;
			}
			private set
			{
				Set(ref isMultiselectParameters, value, nameof(IsMultiselectParameters));
			}
		}

		public ObservableCollection<Models.Parameter> Parameters
		{
			get
			{
				return parameters;
			}
			protected set
			{
				// ParametersChanging moves the PropertyChanged handlers from the old items to the
				// new ones, so only the current list drives the group updates.
				Set(ref parameters, value, nameof(Parameters), ParametersChanging);
			}
		}

	    public bool ParametersIsLocked
	    {
	        get
	        {
	            return parametersIsLocked;
	        }
	        set
	        {
	            // Only a change to false rebuilds the groups and revalidates; setting it to true
	            // just blocks updates.
	            if (Set(ref parametersIsLocked, value, nameof(ParametersIsLocked)) && value == false )
	            {
	                SetParameterGroups();
                    validator.RevalidateAllInvalid(this);
	            }
	        }
	    }

	    public int SubParametersSelectMax
		{
			get
			{
				return subParametersSelectMax;
			}
			protected set
			{
				if (Set(ref subParametersSelectMax, value, nameof(SubParametersSelectMax)))
				{
					if (value > 1)
					{
						IsMultiselectSubParameters = true;
					}
					else if (value == 1)
					{
						IsMultiselectSubParameters = false;
					}
					else
					{
						IsMultiselectSubParameters = null;
					}
				}
			}
		}

		public bool HasSubParameters
		{
			get
			{
				return hasSubParameters;
			}
			private set
			{
				Set(ref hasSubParameters, value, nameof(HasSubParameters));
			}
		}

		public bool? IsMultiselectSubParameters
		{
			get
			{
				return isMultiselectSubParameters;
			}
			private set
			{
				Set(ref isMultiselectSubParameters, value, nameof(IsMultiselectSubParameters));
			}
		}

		public  ObservableCollection<Models.Parameter> SubParameters
		{
			get
			{
				return subParameters;
			}
			protected set
			{
				if (Set(ref subParameters, value, nameof(SubParameters)))
				{
					// True only when the list is non-null and has at least one item.
					HasSubParameters = subParameters != null && subParameters.Count > 0;
				}
			}
		}

		public KnownParameterTypes ViewType
		{
			get
			{
				return viewType;
			}
            private set
            {
                Set(ref viewType, value, nameof(ViewType));
            }
		}

	    public ObservableRangeCollection<ParameterGroup> ParameterGroups
	    {
	        get
	        {
	            return parameterGroups;
	        }
	        private set
	        {
	            Set(ref parameterGroups, value, nameof(ParameterGroups));
	        }
	    }

	    #endregion

		/// <summary>
		/// Returns false and leaves ApiAction untouched when validation fails; otherwise it relies
		/// on SelectedFunction being set.
		/// </summary>
		public virtual bool Save()
		{
			if (!IsValid())
			{
				return false;
			}

			ProcessedAction.ApiAction.FunctionId = SelectedFunction.Id;

			if (ViewType == KnownParameterTypes.Matrix)
			{
			    // One pair per selected item inside each group. For example, group 2 with items 5
			    // and 7 selected and group 4 with item 5 selected gives (2,5), (2,7) and (4,5); a
			    // group with nothing selected adds no pair.
			    ProcessedAction.ApiAction.Matrix = ParameterGroups.Where(s => s.Parameters.Any(a => a.IsSelected))
			        .SelectMany((ParameterGroup doorGroup) =>
			            doorGroup.Parameters.Where(x => x.IsSelected).Select(
			                door => new IntPair {SelectedParam1 = doorGroup.Group.Index, SelectedParam2 = door.Index}))
			        .ToList();

			    // From the example pairs this gives SelectedParam1 [2,4] and SelectedParam2 [5,7]:
			    // distinct values in ascending order.
			    processedAction.ApiAction.SelectedParam1 =
			        processedAction.ApiAction.Matrix.EmptyWhenNull().Select(s => s.SelectedParam1)
			            .Distinct()
			            .OrderBy(s => s)
			            .ToList();

			    processedAction.ApiAction.SelectedParam2 =
			        processedAction.ApiAction.Matrix.EmptyWhenNull().Select(s => s.SelectedParam2)
			            .Distinct()
			            .OrderBy(s => s)
			            .ToList();
			}
			else
			{
			    // Flat views store the selected indexes directly, turn an empty selection into
			    // null and clear Matrix, so only one form of selection is saved.
			    ProcessedAction.ApiAction.SelectedParam1 = Parameters.EmptyWhenNull().Where(p => p.IsSelected).Select(p => p.Index).ToList();

				if (ProcessedAction.ApiAction.SelectedParam1.Count == 0)
				{
					ProcessedAction.ApiAction.SelectedParam1 = null;
				}

                ProcessedAction.ApiAction.SelectedParam2 = SubParameters.EmptyWhenNull().Where(p => p.IsSelected).Select(p => p.Index).ToList();

				if (ProcessedAction.ApiAction.SelectedParam2.Count == 0)
				{
					ProcessedAction.ApiAction.SelectedParam2 = null;
				}

				ProcessedAction.ApiAction.Matrix = null;
			}

			return true;
		}

        /// <summary>
        /// Messages the subclass rejects are ignored; an accepted one reloads all lists through the
        /// ProcessedAction setter before the screen activates.
        /// </summary>
        public void HandleRegionMessage(ProcessedAction message)
        {
            if (CanHandleObject(message))
            {
                ProcessedAction = message;
                Activate();
            }
        }

        /// <summary>
        /// Runs detailed validation and, on failure, shows the results through interactionService
        /// before returning false.
        /// </summary>
        protected bool IsValid()
		{
			ValidationResult validationResult = validator.Validate(this, ValidationMode.Detailed);
			if (!validationResult.IsValid)
			{
				validationResult.DisplayValidationResult(this, interactionService);
				return false;
			}

			return true;
		}

	    /// <summary>
	    /// A null function clears every list and resets ViewType. Otherwise the lock is held while
	    /// the lists are replaced, and the finally block releases it even on an exception, which
	    /// rebuilds the groups and revalidates.
	    /// </summary>
	    protected virtual void OnFunctionSelected()
	    {
            if (SelectedFunction == null)
	        {
                Parameters = null;
	            ParametersSelectMax = 0;

                SubParameters = null;
                SubParametersSelectMax = 0;

                ParameterGroups.Clear();

	            ViewType = KnownParameterTypes.Default;
	            return;
	        }

	        try
	        {
	            ParametersIsLocked = true;

                // ViewType must be set before SetParameters, because it decides whether selections
                // come from SelectedParam1 or from Matrix.
                ViewType = (KnownParameterTypes) SelectedFunction.RelatedActionInfo.ActionViewType;

                SetParameters();

                // Both calls receive the current Parameters, which may be the kept list when
                // SetParameters returned false.
                ActionAvailabilitySelector.SetParameterStatus(
                    Parameters,
                    ProcessedAction.RelatedSchedule,
                    ProcessedAction.ApiAction.Index,
                    SelectedFunction.Id);

                ActionAvailabilitySelector.SetGlobalParameterStatus(
                    Parameters,
                    ProcessedAction.RelatedSchedule,
                    SelectedFunction.Id,
                    ProcessedAction.StrictValidation);

                // Runs after the parameters because the group rebuild on unlock copies
                // SubParameters into every group.
                SetSubParameters();
            }
	        finally
	        {
	            ParametersIsLocked = false;
	        }
	    }

	    /// <summary>
	    /// Returns false and keeps the existing list, with its selections, when the new function
	    /// offers the same index and name pairs. Otherwise it clears SelectedParam1 and Matrix so
	    /// that selections from the previous function are not carried over. When Parameters is
	    /// null, as after ProcessedActionChanged, the stored ApiAction values preselect the new
	    /// items.
	    /// </summary>
	    protected virtual bool SetParameters()
		{
			ParametersSelectMax = SelectedFunction.RelatedActionInfo.SelectedParam1Max;

			if (Parameters != null)
			{
				if (RepresentsSameParameterOne())
				{
					return false;
				}

				ProcessedAction.ApiAction.SelectedParam1 = null;

				ProcessedAction.ApiAction.Matrix = null;
			}

            var parameters = new ObservableCollection<Models.Parameter>(GetParameters()
				.Select(s => new Models.Parameter
				{
					Index = s.Key,
					Name = s.Value
				}));


            if (ViewType != KnownParameterTypes.Matrix)
            {
                foreach (var parameter in parameters)
                {
                    parameter.IsSelected = ProcessedAction.ApiAction.SelectedParam1.EmptyWhenNull().Any(selectedParamId => parameter.Index == selectedParamId);
                }
            }
            else
            {
                // In Matrix view a parameter counts as selected if it is the first value of any
                // pair: pairs (2,5) and (4,5) select parameters 2 and 4.
                var getSelectedParam1FromMatrix = ProcessedAction.ApiAction.Matrix.EmptyWhenNull().Select(s=>s.SelectedParam1).Distinct().ToArray();

                foreach (var g in parameters)
                {
                    g.IsSelected = getSelectedParam1FromMatrix.Contains(g.Index);
                }
            }

            // Groups are cleared first; assigning Parameters then re-wires the item handlers
            // through ParametersChanging.
            ParameterGroups.Clear();
            Parameters = parameters;
			return true;
		}

		/// <summary>
		/// Follows the same keep-or-reset rule as SetParameters, but for the second list, clearing
		/// SelectedParam2 and Matrix when the list differs.
		/// </summary>
		protected virtual bool SetSubParameters()
		{
			SubParametersSelectMax = SelectedFunction.RelatedActionInfo.SelectedParam2Max;

			if (SubParameters != null)
			{
				if (RepresentsSameSubparameters())
				{
					return false;
				}

				ProcessedAction.ApiAction.SelectedParam2 = null;

				ProcessedAction.ApiAction.Matrix = null;
			}

			var subParameters = new ObservableCollection<Models.Parameter>(GetSubParameters()
				.Select(s => new Models.Parameter
				{
					Index = s.Key,
					Name = s.Value
				}));

			foreach (var parameter in subParameters)
			{
				parameter.IsSelected = ProcessedAction.ApiAction.SelectedParam2.EmptyWhenNull().Any(selectedParamId => parameter.Index == selectedParamId);
			}

            SubParameters = subParameters;
            // Groups are rebuilt later, when ParametersIsLocked goes back to false.
            ParameterGroups.Clear();
            return true;
		}

		protected override void OnActivateScreen()
		{

		}

		protected override void OnDeactivateScreen()
		{
			// Assigning null makes ProcessedActionChanged return early, so the lists keep their
			// contents; only revalidation runs.
			ProcessedAction = null;
		}

		protected override void OnDisposeScreen()
		{
			regionService.UnsubscribeFromRegion(this);
		}

		/// <summary>
		/// Param1 is sorted by key while Param2 keeps its source order; a null map gives an empty
		/// sequence.
		/// </summary>
		protected IEnumerable<KeyValuePair<int, string>> GetParameters()
		{
			return SelectedFunction == null ? Enumerable.Empty<KeyValuePair<int, string>>() : SelectedFunction.RelatedActionInfo.Param1.EmptyWhenNull().OrderBy(p => p.Key);
		}

		protected IEnumerable<KeyValuePair<int, string>> GetSubParameters()
		{
			return SelectedFunction == null ? Enumerable.Empty<KeyValuePair<int, string>>() : SelectedFunction.RelatedActionInfo.Param2.EmptyWhenNull();
		}

		/// <summary>
		/// Keeps only the actions whose type id matches the processed action. Assigning
		/// SelectedFunction runs OnFunctionSelected before SetFunctionStatus, and a FunctionId with
		/// no match leaves SelectedFunction null, which clears the lists.
		/// </summary>
		private void SetFunctions()
		{
			var actionTypeId = (int) ProcessedAction.ActionType;

			var functions = minetecApiService.AllActions().Where(actionInfo => actionInfo.ActionTypeId == actionTypeId).Select(actionInfo => new Function(actionInfo));
			Functions = new ObservableCollection<Function>(functions);

			SelectedFunction = Functions.FirstOrDefault(x => x.Id == ProcessedAction.ApiAction.FunctionId);

            ActionAvailabilitySelector.SetFunctionStatus(
                Functions,
                ProcessedAction.RelatedSchedule,
                ProcessedAction.ApiAction.Index);
        }

		private void ProcessedActionChanged()
		{
			if (ProcessedAction == null)
			{
				return;
			}

			// The lists are reset first so SetParameters and SetSubParameters take the path that
			// preselects from ApiAction instead of comparing against the old lists.
			SubParameters = null;
			SubParametersSelectMax = 0;

			Parameters = null;
			ParametersSelectMax = 0;

			SetFunctions();
		}

		#region Internal Helpers

		/// <summary>
		/// Compares the shown list with the selected function's Param1 by index and name. For
		/// example, shown {1:A, 2:B} against {1:A, 2:B} removes both keys and returns true; an
		/// extra key 3 leaves one entry and returns false; a changed name returns false at once.
		/// </summary>
		private bool RepresentsSameParameterOne()
		{
			if (Parameters == null)
			{
				return false;
			}

			var parameters = GetParameters().ToDictionary(x => x.Key, x => x.Value);
			foreach (var parameter in Parameters)
			{
				if (parameters.ContainsKey(parameter.Index) && parameters[parameter.Index] == parameter.Name)
				{
					parameters.Remove(parameter.Index);
				}
				else
				{
					return false;
				}
			}

			return parameters.Count == 0;
		}

		/// <summary>
		/// Every shown item must match by index and name and the counts must be equal; an empty
		/// shown list against a non-empty source is rejected explicitly.
		/// </summary>
		private bool RepresentsSameSubparameters()
		{
			if (Parameters == null)
			{
				return false;
			}

			var subParameters = GetSubParameters().ToDictionary(x => x.Key, x => x.Value);

			if (subParameters.Count > 0 && SubParameters != null && SubParameters.Count == 0)
			{
				return false;
			}

			foreach (var parameter in SubParameters)
			{
				if (!subParameters.ContainsKey(parameter.Index) || subParameters[parameter.Index] != parameter.Name)
				{
					return false;
				}
			}

			return subParameters.Count == SubParameters.Count;
		}

	    /// <summary>
	    /// Builds fresh copies of SubParameters so each group keeps its own selection state. Items
	    /// are preselected from the Matrix pairs whose first value is the group index: for group 2
	    /// with pairs (2,5) and (2,7), items 5 and 7 start selected.
	    /// </summary>
	    private ParameterGroup BuildGroup(Models.Parameter selectedGroup)
	    {
            int[] selectedSubParameters = ProcessedAction.ApiAction.Matrix.EmptyWhenNull().Where(x=>x.SelectedParam1 == selectedGroup.Index).Select(s=>s.SelectedParam2).ToArray();

            var subParameters = SubParameters.Select(s => new Models.Parameter
            {
                Index = s.Index,
                Name = s.Name,
                IsSelected =  selectedSubParameters.Contains(s.Index)
            });

            return new ParameterGroup(selectedGroup)
            {
                MaxParameters = SelectedFunction.RelatedActionInfo.SelectedParam2Max,
                Parameters = new ObservableCollection<Models.Parameter>(subParameters)
            };
        }

        /// <summary>
        /// Skipped while locked; flat views have no groups, and Matrix view replaces all groups
        /// with one per selected parameter.
        /// </summary>
        private void SetParameterGroups()
        {
            if (ParametersIsLocked)
            {
                return;
            }

            if (ViewType != KnownParameterTypes.Matrix)
            {
                ParameterGroups.Clear();
                return;
            }

            IEnumerable<ParameterGroup> parameterGroups = Parameters.Where(x => x.IsSelected).Select(BuildParameterGroup);
            ParameterGroups.ReplaceWith(parameterGroups);
        }

        /// <summary>
        /// Detaches the handler from the outgoing items and attaches it to the incoming ones; it
        /// returns true in every case.
        /// </summary>
        private bool ParametersChanging(
		    ObservableCollection<Models.Parameter> oldCollection, ObservableCollection<Models.Parameter> newCollection)
		{
		    if (oldCollection != null)
		    {
		        foreach (Models.Parameter param in oldCollection)
		        {
		            param.PropertyChanged -= ParameterPropertyChanged;
		        }
		    }

		    if (newCollection != null)
		    {
                foreach (Models.Parameter param in newCollection)
		        {
		            param.PropertyChanged += ParameterPropertyChanged;
		        }
		    }

		    return true;
		}

        /// <summary>
        /// Only IsSelected changes in Matrix view matter, and they are ignored while locked because
        /// unlocking rebuilds every group anyway.
        /// </summary>
        private void ParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ParametersIsLocked)
            {
                return;
            }

            if (ViewType == KnownParameterTypes.Matrix)
            {
                var parameter = sender as Models.Parameter;

                if (e.PropertyName == parameter.PropertyName(p => p.IsSelected))
                {
                    GroupItemRepresentation(parameter);
                }
            }
        }

        private void GroupItemRepresentation(Models.Parameter groupParameter)
        {
            // Groups are matched to parameters by reference to the same Parameter object.
            ParameterGroup parameterGroup = ParameterGroups.FirstOrDefault(x => x.Group == groupParameter);

            // Selecting a parameter adds its group if it is missing (an existing group keeps its
            // selections) and reapplies the status. Deselecting removes the group, so its
            // sub-selections are rebuilt from Matrix the next time it is selected.
            if (groupParameter.IsSelected)
            {
                if (parameterGroup == null)
                {
                    parameterGroup = BuildGroup(groupParameter);
                    ParameterGroups.Add(parameterGroup);
                }

                ActionAvailabilitySelector.SetGroupParmeterStatus(
                    groupParameter,
                    parameterGroup.Parameters,
                    ProcessedAction.RelatedSchedule,
                    ProcessedAction.ApiAction.Index,
                    SelectedFunction.Id);

                ActionAvailabilitySelector.SetGlobalGroupParameterStatus(
                    groupParameter,
                    parameterGroup.Parameters,                    
                    ProcessedAction.RelatedSchedule,
                    SelectedFunction.Id,
                    ProcessedAction.StrictValidation);
            }
            else
            {
                if (parameterGroup != null)
                {
                    ParameterGroups.Remove(parameterGroup);
                }
            }
        }

        /// <summary>
        /// Builds a group and applies both status calls; this is the bulk path used by
        /// SetParameterGroups, the counterpart of selecting a single parameter.
        /// </summary>
        private ParameterGroup BuildParameterGroup(Models.Parameter groupParameter)
	    {
	        var returnValue = BuildGroup(groupParameter);

            ActionAvailabilitySelector.SetGroupParmeterStatus(
                groupParameter,
                returnValue.Parameters, 
                ProcessedAction.RelatedSchedule, 
                ProcessedAction.ApiAction.Index, 
                SelectedFunction.Id);

	        ActionAvailabilitySelector.SetGlobalGroupParameterStatus(
	            groupParameter, 
	            returnValue.Parameters,
	            ProcessedAction.RelatedSchedule,
	            SelectedFunction.Id,
	            ProcessedAction.StrictValidation);

            return returnValue;
	    }

	    #endregion

		public string Error
		{
			// Always null; per-property errors come only through the indexer.
			get { return null; }
		}

		public string this[string columnName]
		{
			get { return dataErrorInfoAdapter[columnName]; }
		}

		protected ProcessedAction ProcessedAction
		{
			get
			{
				return processedAction;
			}
			// ProcessedActionChanged and revalidation run on every assignment, even when Set
			// reports no change, so assigning the same message again still reloads the functions.
			set
			{
				Set(ref processedAction, value, nameof(ProcessedAction));
				ProcessedActionChanged();
			    validator.RevalidateAllInvalid(this);
            }
		}
	}
}
