/*
 * Lists system object groups and creates a new schedule from the selected groups. It also marks
 * objects for a time span and filter.
 */
using Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects.Models;
using Components.Calendar.Scheduler.Filters.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects.Data
{
    internal interface ISystemObjectsService
    {
        IList<SystemObjectGroup> GetObjectGroups();

        CreateNewScheduleFromSelectedObjectsResult CreateNewScheduleFromSelectedObjects(IEnumerable<SystemObjectGroup> objectGroups);

        /// <summary>
        /// Returns void, so it records its marks on the passed items list itself.
        /// </summary>
        void MarkObjectsFromTimeSpan(DateTime from, DateTime to, IList<SystemObjectGroup> items, ScheduleFilter filter);
    }
}
