/*
 * Declares the daily plan screen, which can be asked to reset its selection.
 */
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan
{
    internal interface IDailyPlanViewModel : IScreen
    {
        void RequestResettingSelection();
    }
}
