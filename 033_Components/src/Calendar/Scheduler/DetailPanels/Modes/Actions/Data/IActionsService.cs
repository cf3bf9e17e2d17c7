/*
 * Returns the action items that belong to a schedule id.
 */
using Components.Calendar.Scheduler.DetailPanels.Modes.Actions.Models;
using System.Collections.Generic;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.Actions.Data
{
    internal interface IActionsService
    {
        IList<ActionItem> GetActionsList(int scheduleId);
    }
}
