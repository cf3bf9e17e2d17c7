/*
 * Reads schedules that fall in a time span and lists schedule indexes that match a filter.
 */
using Components.Api.Models;
using Components.Calendar.Scheduler.Filters.Models;
using System;
using System.Collections.Generic;

namespace Components.Calendar.Scheduler.Services
{
    public interface IScheduleService
    {
        IEnumerable<Schedule> GetSchedulesFromTimeSpan(DateTime timeSpanStart, DateTime timeSpanEnd);

        List<int> GetScheduleIndexesWithFilterApplied(ScheduleFilter filter);
    }
}
