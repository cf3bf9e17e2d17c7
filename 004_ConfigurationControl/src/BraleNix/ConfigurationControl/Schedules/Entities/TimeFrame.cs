/*
 * Holds one schedule time frame: an id, an active flag, start and end times and one flag per
 * weekday. A static table of case-insensitive day-name patterns maps text to a DayOfWeek. A caller
 * can pass a property identifier to FindMatchingDay, then use the returned day with SetDay to
 * change that flag, or with AreAllDaysDisabledInTimeFrame to test whether the change would leave
 * no day enabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace BraleNix.ConfigurationControl.Schedules.Entities
{
    public class TimeFrame: ICloneable
    {
        /// <summary>
        /// Each pattern is built from a property name through nameof, so it matches that day's name
        /// anywhere in the input and in any case; the table is static and shared by every instance.
        /// </summary>
        private static Dictionary<Regex, DayOfWeek> RegexToDayOfWeek = new Dictionary<Regex, DayOfWeek>
        {
            { new Regex(nameof(Monday), RegexOptions.IgnoreCase), DayOfWeek.Monday },
            { new Regex(nameof(Tuesday), RegexOptions.IgnoreCase), DayOfWeek.Tuesday },
            { new Regex(nameof(Wednesday), RegexOptions.IgnoreCase), DayOfWeek.Wednesday },
            { new Regex(nameof(Thursday), RegexOptions.IgnoreCase), DayOfWeek.Thursday },
            { new Regex(nameof(Friday), RegexOptions.IgnoreCase), DayOfWeek.Friday },
            { new Regex(nameof(Saturday), RegexOptions.IgnoreCase), DayOfWeek.Saturday },
            { new Regex(nameof(Sunday), RegexOptions.IgnoreCase), DayOfWeek.Sunday }
        };

        public int TimeFrameId { get; set; }

        public bool Active { get; set; }

        public int StartTime { get; set; }

        public int EndTime { get; set; }

        public bool Monday { get; set; }

        public bool Tuesday { get; set; }

        public bool Wednesday { get; set; }

        public bool Thursday { get; set; }

        public bool Friday { get; set; }

        public bool Saturday { get; set; }

        public bool Sunday { get; set; }

        /// <summary>
        /// Returns the first entry whose pattern occurs in propertyId, or null when none does, so
        /// "mondayEnabled" yields the Monday entry; input holding two day names gets whichever
        /// entry the enumeration reaches first.
        /// </summary>
        public static KeyValuePair<Regex, DayOfWeek>? FindMatchingDay(string propertyId)
        {
            foreach (var regexToDay in RegexToDayOfWeek)
            {
                var regex = regexToDay.Key;

                if (regex.IsMatch(propertyId))
                {
                    return regexToDay;
                }
            }

            return null;
        }

        /// <summary>
        /// Counts changingDay as off whatever its flag says, so the result tells whether every day
        /// would be off once that day is cleared. With only Monday set, passing Monday gives true
        /// and passing Tuesday gives false; null tests the seven flags as they stand.
        /// </summary>
        public bool AreAllDaysDisabledInTimeFrame(DayOfWeek? changingDay)
        {
            return (changingDay == DayOfWeek.Monday || !Monday)
                   && (changingDay == DayOfWeek.Tuesday || !Tuesday)
                   && (changingDay == DayOfWeek.Wednesday || !Wednesday)
                   && (changingDay == DayOfWeek.Thursday || !Thursday)
                   && (changingDay == DayOfWeek.Friday || !Friday)
                   && (changingDay == DayOfWeek.Saturday || !Saturday)
                   && (changingDay == DayOfWeek.Sunday || !Sunday);
        }

        public void SetDay(DayOfWeek dayOfWeek, bool value)
        {
            // A DayOfWeek value outside the seven named members matches no case, so every flag
            // stays as it was.
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:
                    Monday = value;
                    break;
                case DayOfWeek.Tuesday:
                    Tuesday = value;
                    break;
                case DayOfWeek.Wednesday:
                    Wednesday = value;
                    break;
                case DayOfWeek.Thursday:
                    Thursday = value;
                    break;
                case DayOfWeek.Friday:
                    Friday = value;
                    break;
                case DayOfWeek.Saturday:
                    Saturday = value;
                    break;
                case DayOfWeek.Sunday:
                    Sunday = value;
                    break;
            }
        }

        /// <summary>
        /// All instance state is value-typed, so the memberwise copy can be changed without
        /// touching the source.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
