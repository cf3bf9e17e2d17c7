/*
 * Outcome of creating a schedule from selected objects: the built schedule, a message, or both.
 */
using Components.Api.Models;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects.Data
{
    internal sealed class CreateNewScheduleFromSelectedObjectsResult
    {
        public Schedule Schedule { get; set; }
        public string Message { get; set; }
    }
}
