using System;
using System.Collections.Generic;
using System.Linq;
using Components.Api.Models;

namespace Components.Framework.AtsApiIntegration.Extensions
{
    public static class ApiModelExtensions
    {
        /// <summary>
        /// Special-day calendar days are numbered 1 to 366 through a leap year, so a date has the
        /// same number every year.
        /// </summary>
        private static readonly DateTime FirstDayOfLeapYear = new DateTime(2000, 1, 1);

        /// <summary>
        /// A non-recurrent schedule is stored as one time frame with no weekdays.
        /// </summary>
        public static bool IsNonRecurrent(this Schedule schedule)
        {
            return schedule.TimeFrames != null && schedule.TimeFrames.Count == 1
                && (schedule.TimeFrames[0].Days == null || schedule.TimeFrames[0].Days.Count == 0);
        }

        public static Schedule Copy(this Schedule schedule)
        {
            if (schedule == null)
            {
                return null;
            }
            return new Schedule
            {
                Index = schedule.Index,
                Name = schedule.Name,
                Description = schedule.Description,
                FilterIndex = schedule.FilterIndex,
                Active = schedule.Active,
                Start = schedule.Start,
                End = schedule.End,
                TimeFrames = schedule.TimeFrames?.Select(x => new TimeFrame
                {
                    Index = x.Index,
                    StartTime = x.StartTime,
                    EndTime = x.EndTime,
                    Days = x.Days?.ToList(),
                }).ToList(),
                Actions = schedule.Actions?.Select(x => x.Copy()).ToList(),
                SpecialDays = schedule.SpecialDays?.Select(x => new SpecialDay
                {
                    Index = x.Index,
                    StartTime = x.StartTime,
                    EndTime = x.EndTime,
                }).ToList(),
            };
        }

        public static Api.Models.Action Copy(this Api.Models.Action action)
        {
            if (action == null)
            {
                return null;
            }
            return new Api.Models.Action
            {
                Index = action.Index,
                Name = action.Name,
                FunctionId = action.FunctionId,
                SelectedParam1 = action.SelectedParam1?.ToList(),
                SelectedParam2 = action.SelectedParam2?.ToList(),
                Matrix = action.Matrix?.Select(x => new IntPair { SelectedParam1 = x.SelectedParam1, SelectedParam2 = x.SelectedParam2 }).ToList(),
            };
        }

        /// <summary>
        /// A special day with no time range (the whole day) is stored as start 1440 and end 0.
        /// </summary>
        public static void SetEmpty(this SpecialDay specialDay)
        {
            specialDay.StartTime = 1440;
            specialDay.EndTime = 0;
        }

        public static bool IsEmpty(this SpecialDay specialDay)
        {
            return specialDay.StartTime == 1440 && specialDay.EndTime == 0;
        }

        /// <summary>
        /// The number of the date in the special-day calendar, 1 to 366.
        /// </summary>
        public static int ToSpecialDay(this DateTime date)
        {
            return new DateTime(FirstDayOfLeapYear.Year, date.Month, date.Day).DayOfYear;
        }

        /// <summary>
        /// The date of a special-day calendar number in the given year; 29 February falls on the
        /// 28th in other years.
        /// </summary>
        public static DateTime ToDate(this int specialDay, int year)
        {
            var leapYearDate = FirstDayOfLeapYear.AddDays(specialDay - 1);
            var day = Math.Min(leapYearDate.Day, DateTime.DaysInMonth(year, leapYearDate.Month));
            return new DateTime(year, leapYearDate.Month, day);
        }

        /// <summary>
        /// A non-recurrent special day happens once, at the next occurrence of its date: it can be
        /// set for the days from today up to a year ahead.
        /// </summary>
        public static bool CanSetNonRecurrentSpecialDay(this DateTime date, DateTime currentDay)
        {
            return date.Date >= currentDay.Date && date.Date < currentDay.Date.AddYears(1);
        }

        /// <summary>
        /// The panel numbers weekdays from Monday = 0 to Sunday = 6.
        /// </summary>
        public static int ToApiDayOfWeek(this DayOfWeek dayOfWeek)
        {
            return ((int)dayOfWeek + 6) % 7;
        }
    }
}
