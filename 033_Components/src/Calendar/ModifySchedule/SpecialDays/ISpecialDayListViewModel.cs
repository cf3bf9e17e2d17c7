/*
 * Declares the special-day list screen of schedule editing, which can validate itself and modify
 * schedules.
 */
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm;
using Components.Framework.Validation;

namespace Components.Calendar.ModifySchedule.SpecialDays
{
    public interface ISpecialDayListViewModel : IScreen, IValidatableObject, IApiScheduleModifier
    {
        /// <summary>
        /// Because it is a range collection, callers can replace or add many items at once.
        /// </summary>
        ObservableRangeCollection<SpecialDayViewModel> SpecialDays { get; }
    }
}
