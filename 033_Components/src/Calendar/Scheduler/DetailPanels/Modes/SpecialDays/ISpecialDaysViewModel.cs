/*
 * Declares the special-days details screen, holding special-day items and a settable target id.
 */
using Components.Calendar.ModifySchedule.SpecialDays;
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.SpecialDays
{
    public interface ISpecialDaysViewModel : IScreen
    {
        ObservableRangeCollection<SpecialDayViewModel> Items { get; }

        /// <summary>
        /// Setting this int asks the screen to go to the special day it identifies.
        /// </summary>
        int NavigateToSpecialDay { get; set; }
    }
}
