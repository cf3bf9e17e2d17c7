/*
 * One time window of a schedule: an id, an active flag, int start and end times, and seven weekday
 * flags. A static table of case-insensitive regexes maps property ids to weekdays, so a property
 * edit can be traced to the day it changes. AreAllDaysDisabledInTimeFrame can excuse one day to
 * test an edit before it is applied, SetDay writes one flag, and Clone gives an independent copy
 * because every field is a value type.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace EvteTix.ConfigurationControl.Schedules.Entities
{
    public class TimeFrame : ICloneable
    {
        /// <summary>
        /// Keys are Regex instances, so the table is only enumerated and never looked up by key;
        /// each pattern matches anywhere in the text.
        /// </summary>
        private static readonly Dictionary<Regex, DayOfWeek> DayByPropIdRegex = new Dictionary<Regex, DayOfWeek>
        {
            { new Regex( "MONDAY"   , RegexOptions.IgnoreCase ), DayOfWeek.Monday    },
            { new Regex( "TUESDAY"  , RegexOptions.IgnoreCase ), DayOfWeek.Tuesday   },
            { new Regex( "WEDNESDAY", RegexOptions.IgnoreCase ), DayOfWeek.Wednesday },
            { new Regex( "THURSDAY" , RegexOptions.IgnoreCase ), DayOfWeek.Thursday  },
            { new Regex( "FRIDAY"   , RegexOptions.IgnoreCase ), DayOfWeek.Friday    },
            { new Regex( "SATURDAY" , RegexOptions.IgnoreCase ), DayOfWeek.Saturday  },
            { new Regex( "SUNDAY"   , RegexOptions.IgnoreCase ), DayOfWeek.Sunday    }
        };

        public int TimeFrameId { get; set; }
        public bool Active { get; set; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }

        public bool Monday    { get; set; }
        public bool Tuesday   { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday  { get; set; }
        public bool Friday    { get; set; }
        public bool Saturday  { get; set; }
        public bool Sunday    { get; set; }

        /// <summary>
        /// Returns the first pair whose regex matches anywhere in propertyId, ignoring case, so
        /// "tf_monday_1" gives Monday; returns null when nothing matches, and a null propertyId
        /// makes IsMatch throw.
        /// </summary>
        public static KeyValuePair<Regex, DayOfWeek>? FindMatchingDay(string propertyId)
        {
            foreach (var dayRegEx in DayByPropIdRegex)
            {
                if (dayRegEx.Key.IsMatch(propertyId))
                    return dayRegEx;
            }

            return null;
        }

        /// <summary>
        /// changingDay counts as already off, so with only Monday set, passing Monday returns true,
        /// meaning clearing Monday would leave no day; null tests the flags as they stand.
        /// </summary>
        public bool AreAllDaysDisabledInTimeFrame(DayOfWeek? changingDay)
        {
            return ( changingDay == DayOfWeek.Monday    || !Monday   ) &&
                   ( changingDay == DayOfWeek.Tuesday   || !Tuesday  ) &&
                   ( changingDay == DayOfWeek.Wednesday || !Wednesday) &&
                   ( changingDay == DayOfWeek.Thursday  || !Thursday ) &&
                   ( changingDay == DayOfWeek.Friday    || !Friday   ) &&
                   ( changingDay == DayOfWeek.Saturday  || !Saturday ) &&
                   ( changingDay == DayOfWeek.Sunday    || !Sunday   );
        }
    
        /// <summary>
        /// The switch has no default, so a DayOfWeek cast from an out-of-range int changes nothing.
        /// </summary>
        public void SetDay(DayOfWeek dayOfWeek, bool value)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:    Monday = value; return;
                case DayOfWeek.Tuesday:   Tuesday = value; return;
                case DayOfWeek.Wednesday: Wednesday = value; return;
                case DayOfWeek.Thursday:  Thursday = value; return;
                case DayOfWeek.Friday:    Friday = value; return;
                case DayOfWeek.Saturday:  Saturday = value; return;
                case DayOfWeek.Sunday:    Sunday = value; return;
            }
        }

        /// <summary>
        /// A shallow copy is a full copy here, since every field is an int or a bool.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
