/*
 * Holds one schedule time frame: an id, an active flag, integer start and end times, and one
 * enabled flag per weekday. A static table of case-insensitive regexes maps a property id that
 * begins with a day name to its DayOfWeek. FindMatchingDay returns that pair, so its DayOfWeek
 * fits straight into SetDay, to flip the matching flag, and into AreAllDaysDisabledInTimeFrame, to
 * check whether such a change would leave no day enabled. Clone gives a field-by-field copy.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ZENBEZA.ConfigurationControl.Schedules.Entities
{
    public class TimeFrame: ICloneable
    {
        /// <summary>
        /// Each pattern is anchored only at the start, so "mondayEnabled" or "MONDAY2" both match
        /// Monday. None of the seven day names is a prefix of another, so at most one entry matches
        /// any given string.
        /// </summary>
        private static Dictionary<Regex, DayOfWeek> ArrayOfRegexes = new Dictionary<Regex, DayOfWeek>()
        {
            {new Regex(@"^monday",RegexOptions.IgnoreCase),DayOfWeek.Monday},
            {new Regex(@"^tuesday",RegexOptions.IgnoreCase), DayOfWeek.Tuesday},
            {new Regex(@"^wednesday", RegexOptions.IgnoreCase), DayOfWeek.Wednesday},
            {new Regex(@"^thursday",RegexOptions.IgnoreCase), DayOfWeek.Thursday},
            {new Regex(@"^friday",RegexOptions.IgnoreCase), DayOfWeek.Friday},
            {new Regex(@"^saturday",RegexOptions.IgnoreCase), DayOfWeek.Saturday},
            {new Regex(@"^sunday", RegexOptions.IgnoreCase), DayOfWeek.Sunday}
        };

        private int m_timeframeid;
        private bool m_active;
        private int m_starttime;
        private int m_endtime;
        private bool m_monday;
        private bool m_tuesday;
        private bool m_wednesday;
        private bool m_thursday;
        private bool m_friday;
        private bool m_saturday;
        private bool m_sunday;

        public TimeFrame()
        {
        }

        public int TimeFrameId
        {
            get { return m_timeframeid; }
            set { m_timeframeid = value; }
        }

        public bool Active
        {
            get { return m_active; }
            set { m_active = value; }
        }

        public int StartTime
        {
            get { return m_starttime; }
            set { m_starttime = value; }
        }

        public int EndTime
        {
            get { return m_endtime; }
            set { m_endtime = value; }
        }

        public bool Monday
        {
            get { return m_monday; }
            set { m_monday = value; }
        }

        public bool Tuesday
        {
            get { return m_tuesday; }
            set { m_tuesday = value; }
        }

        public bool Wednesday
        {
            get { return m_wednesday; }
            set { m_wednesday = value; }
        }

        public bool Thursday
        {
            get { return m_thursday; }
            set { m_thursday = value; }
        }

        public bool Friday
        {
            get { return m_friday; }
            set { m_friday = value; }
        }

        public bool Saturday
        {
            get { return m_saturday; }
            set { m_saturday = value; }
        }

        public bool Sunday
        {
            get { return m_sunday; }
            set { m_sunday = value; }
        }

        /// <summary>
        /// Tries each regex in turn and returns the first pair whose day name starts propertyId. It
        /// returns null when nothing matches, for example for "Active" or "StartTime". A null
        /// propertyId makes Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        public static KeyValuePair<Regex, DayOfWeek>? FindMatchingDay(string propertyId)
        {
            foreach (KeyValuePair<Regex, DayOfWeek> kv in ArrayOfRegexes)
            {
                if (kv.Key.IsMatch(propertyId))
                {
                    //Found a match
                    return kv;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true when every day other than changingDay is disabled, treating changingDay as
        /// already off. With only Monday set and changingDay = Monday the result is true, so
        /// turning Monday off would leave no day enabled. With Monday and Friday set it is false.
        /// With changingDay null it simply checks that all seven flags are false.
        /// </summary>
        public bool AreAllDaysDisabledInTimeFrame(DayOfWeek? changingDay)
        {
            return (changingDay == DayOfWeek.Monday || !Monday) &&
                   (changingDay == DayOfWeek.Tuesday || !Tuesday) &&
                   (changingDay == DayOfWeek.Wednesday || !Wednesday) &&
                   (changingDay == DayOfWeek.Thursday || !Thursday) &&
                   (changingDay == DayOfWeek.Friday || !Friday) &&
                   (changingDay == DayOfWeek.Saturday || !Saturday) &&
                   (changingDay == DayOfWeek.Sunday || !Sunday);
        }


        /// <summary>
        /// The switch covers all seven DayOfWeek values, so only an out-of-range enum value falls
        /// through and changes nothing.
        /// </summary>
        public void SetDay(DayOfWeek dayOfWeek, bool value)
        {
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
        /// MemberwiseClone copies every field, and all of them are ints or bools, so the copy
        /// shares no state with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
