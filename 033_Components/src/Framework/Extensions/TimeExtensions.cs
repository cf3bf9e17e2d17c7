using System;
using System.Collections.Generic;
using System.Globalization;

namespace Components.Framework.Extensions
{
    public static class TimeExtensions
    {
        /// <summary>
        /// Minutes since midnight as hh:mm; null gives an empty text. An end of 1440 reads 24:00.
        /// </summary>
        public static string ToTimeString(this int? minutes, bool isEnd)
        {
            if (minutes == null)
            {
                return string.Empty;
            }
            var value = minutes.Value;
            if (!isEnd)
            {
                value %= 1440;
            }
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", value / 60, value % 60);
        }

        /// <summary>
        /// Every day from the date through toDate.
        /// </summary>
        public static IEnumerable<DateTime> EachDay(this DateTime fromDate, DateTime toDate)
        {
            for (var day = fromDate.Date; day <= toDate.Date; day = day.AddDays(1))
            {
                yield return day;
            }
        }

        /// <summary>
        /// Whether the day falls between the dates of start and end, both included.
        /// </summary>
        public static bool DayIsInTimeSpan(this DateTime day, DateTime start, DateTime end)
        {
            return day.Date >= start.Date && day.Date <= end.Date;
        }

        /// <summary>
        /// The Monday of the week holding the date.
        /// </summary>
        public static DateTime GetLastMonday(this DateTime date)
        {
            return date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
        }
    }
}
