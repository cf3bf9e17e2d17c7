/*
 * Declares the object-selection screen for a scheduler action. It receives ProcessedAction
 * messages from its region and reports per-property errors through IDataErrorInfo. It also exposes
 * the selected function, the parameter and sub-parameter lists with their selection limits, and
 * the parameter groups.
 */
using Components.Api;
using Components.Calendar.Scheduler.Actions.Models;
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Components.Calendar.Scheduler.Actions.Objects
{
    public interface IObjectScreenViewModel : IScreen, IRegionMessageHandler<ProcessedAction>, IDataErrorInfo
    {
        Function SelectedFunction { get; }
        int ParametersSelectMax { get; }
        ObservableCollection<Parameter> Parameters { get; }
        int SubParametersSelectMax { get; }
        ObservableCollection<Parameter> SubParameters { get; }
        ObservableRangeCollection<ParameterGroup> ParameterGroups { get; }
        KnownParameterTypes ViewType { get; }

        /// <summary>
        /// Lets a caller ask whether this screen handles a given processed action before it passes
        /// the action on.
        /// </summary>
        bool CanHandleObject(ProcessedAction processedAction);
        /// <summary>
        /// Returns a bool to report the result of the save to the caller.
        /// </summary>
        bool Save();
    }
}
