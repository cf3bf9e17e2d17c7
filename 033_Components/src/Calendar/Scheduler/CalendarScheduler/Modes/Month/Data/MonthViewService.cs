using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Month.Models;
using Components.Calendar.Scheduler.Services;
using Components.Framework.AtsApiIntegration.Extensions;
using Components.Framework.Extensions;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Month.Data
{
    /// <summary>
    /// Builds the six-week grid shown for a month, starting on the Monday on or before the first
    /// day, with the schedules running in it and their piece on each day.
    /// </summary>
    internal sealed class MonthViewService : IMonthViewService
    {
        private const int DaysInGrid = 42;

        private readonly IScheduleService scheduleService;
        private readonly ISchedulerColorService schedulerColorService;

        public MonthViewService(IScheduleService scheduleService, ISchedulerColorService schedulerColorService)
        {
            this.scheduleService = scheduleService;
            this.schedulerColorService = schedulerColorService;
        }

        public DataToDisplay GetDataToDisplay(DateTime firstDayOfSelectedMonth)
        {
            var firstDay = firstDayOfSelectedMonth.Date.GetLastMonday();
            var lastDay = firstDay.AddDays(DaysInGrid - 1);

            var monthViewSchedules = scheduleService.GetSchedulesFromTimeSpan(firstDay, lastDay)
                .OrderBy(s => s.Index)
                .Select(s => new MonthViewSchedule(s)
                {
                    DisplayStart = s.Start.Date < firstDay ? firstDay : s.Start.Date,
                    DisplayEnd = s.End.Date > lastDay ? lastDay : s.End.Date,
                    Brush = schedulerColorService.GetColor(s.Index) as SolidColorBrush,
                    IsNonRecurrent = s.IsNonRecurrent(),
                    IsVisible = true,
                })
                .ToList();

            var days = new List<DayOfTheMonthViewModel>();
            for (var i = 0; i < DaysInGrid; i++)
            {
                var date = firstDay.AddDays(i);
                days.Add(new DayOfTheMonthViewModel
                {
                    Date = date,
                    Number = date.Day.ToString(CultureInfo.CurrentCulture),
                    IsFromSelectedMonth = date.Month == firstDayOfSelectedMonth.Month && date.Year == firstDayOfSelectedMonth.Year,
                    Schedules = monthViewSchedules
                        .Where(s => s.DisplayStart <= date && date <= s.DisplayEnd)
                        .Select(s => new ScheduleDayRectangle(s)
                        {
                            IsStart = s.Schedule.Start.Date == date,
                            IsEnd = s.Schedule.End.Date == date,
                        })
                        .ToList(),
                });
            }

            return new DataToDisplay
            {
                DayOfTheMonthViewModels = days,
                MonthViewSchedules = monthViewSchedules,
            };
        }
    }
}
