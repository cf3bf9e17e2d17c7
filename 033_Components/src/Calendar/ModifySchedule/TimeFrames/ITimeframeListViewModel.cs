/*
 * Declares the timeframe list screen of schedule editing, which can validate itself and modify
 * schedules.
 */
using Components.Framework.Mvvm;
using Components.Framework.Validation;
using System.Collections.ObjectModel;

namespace Components.Calendar.ModifySchedule.TimeFrames
{
    public interface ITimeframeListViewModel : IScreen, IValidatableObject, IApiScheduleModifier
    {
        ObservableCollection<TimeframeViewModel> Timeframes { get; }
    }
}
