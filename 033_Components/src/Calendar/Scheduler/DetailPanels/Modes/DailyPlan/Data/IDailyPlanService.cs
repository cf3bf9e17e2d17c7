/*
 * Returns time-frame details for a daily plan through three overloads: by day and filter, by day
 * only, or with no arguments.
 */
using Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan.Models;
using Components.Calendar.Scheduler.Filters.Models;
using System;
using System.Collections.Generic;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan.Data
{
    internal interface IDailyPlanService
    {
        IList<TimeFrameDetail> GetDailyPlan(DateTime day, ScheduleFilter filter);
        IList<TimeFrameDetail> GetDailyPlan(DateTime day);
        IList<TimeFrameDetail> GetDailyPlan();
    }
}
