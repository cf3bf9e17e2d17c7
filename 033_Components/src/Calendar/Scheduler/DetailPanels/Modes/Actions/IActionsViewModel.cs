/*
 * Declares the actions details screen, holding action items and a settable target id.
 */
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.Actions
{
    internal interface IActionsViewModel : IScreen
    {
        ObservableRangeCollection<Models.ActionItem> Actions { get; }

        /// <summary>
        /// Setting this int asks the screen to go to the action it identifies.
        /// </summary>
        int NavigateToAction { get; set; }
    }
}
