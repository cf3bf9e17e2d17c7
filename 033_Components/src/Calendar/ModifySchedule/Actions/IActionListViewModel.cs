/*
 * Screen holding a schedule's editable action list, whose Actions collection is what
 * ActionListViewModelValidator checks.
 */
namespace Components.Calendar.ModifySchedule.Actions
{
    using System.Collections.ObjectModel;
    using Components.Framework.Mvvm;
    using Components.Framework.Validation;

    public interface IActionListViewModel : IScreen, IApiScheduleModifier, IValidatableObject
    {
        ObservableCollection<ActionViewModel> Actions { get; }
    }
}
