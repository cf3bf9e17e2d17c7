using System;
using System.Collections.Generic;
using System.Linq;
using Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan.Models;
using Components.Calendar.Scheduler.Filters.Models;
using Components.Calendar.Scheduler.Services;
using Components.Framework.AtsApiIntegration.Extensions;
using Components.Framework.Extensions;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan.Data
{
    /// <summary>
    /// Lists, by start time, the time frames of the active schedules that run on a day and pass
    /// the filter: a recurrent schedule's frames on their weekdays, a non-recurrent one's on its
    /// start or end date.
    /// </summary>
    internal sealed class DailyPlanService : IDailyPlanService
    {
        private readonly IScheduleService scheduleService;
        private readonly ISchedulerColorService schedulerColorService;

        public DailyPlanService(IScheduleService scheduleService, ISchedulerColorService schedulerColorService)
        {
            this.scheduleService = scheduleService;
            this.schedulerColorService = schedulerColorService;
        }

        public IList<TimeFrameDetail> GetDailyPlan(DateTime day, ScheduleFilter filter)
        {
            day = day.Date;
            var schedules = scheduleService.GetSchedulesFromTimeSpan(day, day).Where(s => s.Active);
            if (filter != null)
            {
                var filtered = scheduleService.GetScheduleIndexesWithFilterApplied(filter);
                schedules = schedules.Where(s => filtered.Contains(s.Index));
            }

            return schedules
                .SelectMany(schedule => schedule.TimeFrames.EmptyWhenNull()
                    .Where(timeFrame => schedule.IsNonRecurrent()
                        ? schedule.Start.Date == day || schedule.End.Date == day
                        : timeFrame.Days != null && timeFrame.Days.Contains(day.DayOfWeek.ToApiDayOfWeek()))
                    .Select(timeFrame => new TimeFrameDetail
                    {
                        Schedule = schedule,
                        StartTime = timeFrame.StartTime,
                        EndTime = timeFrame.EndTime,
                        Color = schedulerColorService.GetColor(schedule.Index),
                    }))
                .OrderBy(x => x.StartTime)
                .ThenBy(x => x.Schedule.Index)
                .ToList();
        }

        public IList<TimeFrameDetail> GetDailyPlan(DateTime day)
        {
            return GetDailyPlan(day, null);
        }

        public IList<TimeFrameDetail> GetDailyPlan()
        {
            return GetDailyPlan(DateTime.Today);
        }
    }
}
