/*
 * Converts UTC times to local time for a zone picked by index from a fixed offset table, adding
 * one hour while an optional daylight-saving window is in force. The constructor validates the
 * window, given as a zero-based month plus a week of the month for both start and end, and stores
 * the months one-based. ConvertToLocal adds the zone offset and then asks IsDaylightTime. That
 * method builds the year's start and end instants from the Sunday helpers, at 2:00 local standard
 * time shifted back to UTC. It then tests the input against them, reading a start later than the
 * end as a window that wraps over the new year.
 */
using System;

namespace ZENBEZA.Utilities {
    public class AtsTimeZoneInfo {
        /// <summary>
        /// Offsets are indexed by the utc argument: 0 to 16 run from GMT to +12 and 17 to 29 run
        /// from -11 to -1, so the valid indices are 0 to 29.
        /// </summary>
        private static readonly TimeSpan[] TIMEZONES = GenerateTimeZones();

        private readonly int utc;

        private readonly bool daylightEnabled;
        private readonly int startDaylightMonth;
        private readonly int startDaylightWeek;
        private readonly int endDaylightMonth;
        private readonly int endDaylightWeek;

        public AtsTimeZoneInfo(int utc, int startDaylightMonth, int startDaylightWeek, int endDaylightMonth, int endDaylightWeek) {
            if (utc < 0 || utc >= TIMEZONES.Length)
                throw new ArgumentOutOfRangeException("Time zone denotes supported UTC hour difference not in range, must be in range 0 <= zone < ");
            // Daylight saving is on when any of the four values is non-zero. All zeros turns it
            // off and skips the range checks below.
            bool enabled = startDaylightMonth != 0 || startDaylightWeek != 0 || endDaylightMonth != 0 || endDaylightWeek != 0;
            if (enabled)
                if (startDaylightMonth < 0 || startDaylightMonth > 11)
                    throw new ArgumentOutOfRangeException("Start daylight time month should between 0 and 11");
            if (enabled)
                if (endDaylightMonth < 0 || endDaylightMonth > 11)
                    throw new ArgumentOutOfRangeException("End daylight time month should between 0 and 11");
            if (enabled)
                if (startDaylightWeek < 1 || startDaylightWeek > 5)
                    throw new ArgumentOutOfRangeException("Start daylight time week should between 1 and 5");
            if (enabled)
                if (endDaylightWeek < 1 || endDaylightWeek > 5)
                    throw new ArgumentOutOfRangeException("End daylight time week should between 1 and 5");

            this.utc = utc;
            this.daylightEnabled = enabled;
            // Months arrive as 0 to 11 and are stored as 1 to 12 for DateTime, so a start month of
            // 2 is stored as 3 (March). A disabled zone stores zeros in all four fields.
            this.startDaylightMonth = enabled ? startDaylightMonth + 1 : 0;
            this.startDaylightWeek = enabled ? startDaylightWeek : 0;
            this.endDaylightMonth = enabled ? endDaylightMonth + 1 : 0;
            this.endDaylightWeek = enabled ? endDaylightWeek : 0;
        }

        public int Utc {
            get {
                return this.utc;
            }
        }

        public bool DaylightEnabled {
            get {
                return this.daylightEnabled;
            }
        }

        public int StartDaylightMonth {
            get {
                return this.startDaylightMonth;
            }
        }

        public int StartDaylightWeek {
            get {
                return this.startDaylightWeek;
            }
        }

        public int EndDaylightMonth {
            get {
                return this.endDaylightMonth;
            }
        }

        public int EndDaylightWeek {
            get {
                return this.endDaylightWeek;
            }
        }

        public DateTime ConvertToLocal(DateTime utcTime) {
            if (utcTime.Kind != DateTimeKind.Utc)
                throw new ArgumentOutOfRangeException("Input time should use UTC then passing to this method");
            // The daylight test takes the original UTC value, because the window bounds it
            // compares against are also in UTC.
            DateTime localTime = utcTime.Add(TIMEZONES[this.Utc]);
            if (IsDaylightTime(utcTime)) {
                localTime = localTime.AddHours(1);
            }

            // The result is marked Unspecified because it is neither UTC nor the machine's own
            // local zone.
            return DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified);
        }

        private static TimeSpan[] GenerateTimeZones() {
            return new TimeSpan[] {
                new TimeSpan(0,  0,  0),    // GMT (index 0)
                new TimeSpan(1,  0,  0),
                new TimeSpan(2,  0,  0),
                new TimeSpan(3,  0,  0),
                new TimeSpan(3, 30,  0),
                new TimeSpan(4,  0,  0),
                new TimeSpan(5,  0,  0),
                new TimeSpan(5, 30,  0),
                new TimeSpan(6,  0,  0),
                new TimeSpan(7,  0,  0),
                new TimeSpan(8,  0,  0),
                new TimeSpan(9,  0,  0),
                new TimeSpan(9, 30,  0),
                new TimeSpan(10, 0,  0),
                new TimeSpan(10, 30, 0),
                new TimeSpan(11, 0,  0),
                new TimeSpan(12, 0,  0),    // GMT +12 (index 16)
                new TimeSpan(-11, 0,  0),   // GMT -11 (index 17)
                new TimeSpan(-10, 0,  0),
                new TimeSpan(-9,  0,  0),
                new TimeSpan(-8,  0,  0),
                new TimeSpan(-7,  0,  0),
                new TimeSpan(-6,  0,  0),
                new TimeSpan(-5,  0,  0),
                new TimeSpan(-4,  0,  0),
                new TimeSpan(-3, -30, 0),
                new TimeSpan(-3,  0,  0),
                new TimeSpan(-2, -30, 0),
                new TimeSpan(-2,  0,  0),
                new TimeSpan(-1,  0,  0),   // GMT -1 (index 29)
            };
        }

        /// <returns>The first Sunday of given year and month.</returns>
        private static int FirstSunday(int year, int month) {
            DateTime utc = new DateTime(year, month, 1, 0, 0, 0, DateTimeKind.Unspecified);
            // The first Sunday falls on day 8 minus the weekday of day 1, counting Monday as 1.
            // For example, a month that starts on a Wednesday has its first Sunday on the 5th.
            switch (utc.DayOfWeek) {
                case DayOfWeek.Monday:
                    return 7;
                case DayOfWeek.Tuesday:
                    return 6;
                case DayOfWeek.Wednesday:
                    return 5;
                case DayOfWeek.Thursday:
                    return 4;
                case DayOfWeek.Friday:
                    return 3;
                case DayOfWeek.Saturday:
                    return 2;
                case DayOfWeek.Sunday:
                    return 1;
            }

            // This case should never exist
            return 0;
        }

        /// <summary>
        /// Returns the day number of the month's last Sunday by stepping back from the last day by
        /// its weekday. For example, a 31-day month ending on a Tuesday gives 29.
        /// </summary>
        private static int LastSunday(int year, int month) {
            int lastDay = DateTime.DaysInMonth(year, month);
            DateTime utc = new DateTime(year, month, lastDay, 0, 0, 0, 0, DateTimeKind.Unspecified);
            switch (utc.DayOfWeek) {
                case DayOfWeek.Sunday:
                    return lastDay;
                case DayOfWeek.Monday:
                    return lastDay - 1;
                case DayOfWeek.Tuesday:
                    return lastDay - 2;
                case DayOfWeek.Wednesday:
                    return lastDay - 3;
                case DayOfWeek.Thursday:
                    return lastDay - 4;
                case DayOfWeek.Friday:
                    return lastDay - 5;
                case DayOfWeek.Saturday:
                    return lastDay - 6;
            }

            // This case should never exist
            return 0;
        }

        /// <summary>
        /// Turns a week number into a day of the month. Weeks 1 to 4 are the first to fourth
        /// Sundays, and week 5 means the last Sunday, which can be the same day as the fourth. Any
        /// other week gives 0, and the constructor's 1 to 5 check keeps such weeks out when
        /// daylight saving is on.
        /// </summary>
        private static int WeekToIndex(int year, int month, int week) {
            switch (week) {
                case 1:
                    return FirstSunday(year, month);
                case 2:
                    return FirstSunday(year, month) + 7;
                case 3:
                    return FirstSunday(year, month) + 14;
                case 4:
                    return FirstSunday(year, month) + 21;
                case 5:
                    return LastSunday(year, month);
            }

            return 0;
        }

        private bool IsDaylightTime(DateTime dtUtctime) {
            if (this.DaylightEnabled) {
                TimeSpan tz = TIMEZONES[this.Utc];
                // The year comes from local standard time. In a positive-offset zone, a UTC
                // instant late on 31 December therefore uses the following year's window.
                int year = dtUtctime.Add(tz).Year;

                DateTime dtDaylightStart = GetDaylightStart(year);
                DateTime dtDaylightEnd = GetDaylightEnd(year);

                // When the start comes before the end, the time must lie between them. When the
                // start comes after the end, the window wraps over the new year, so the time must
                // be after the start or before the end. Equal bounds fall through to false.
                if (dtDaylightStart < dtDaylightEnd) {
                    return dtUtctime >= dtDaylightStart && dtUtctime < dtDaylightEnd;
                }
                else if (dtDaylightStart > dtDaylightEnd) {
                    return dtUtctime >= dtDaylightStart || dtUtctime < dtDaylightEnd;
                }
            }

            return false;
        }

        private DateTime GetDaylightStart(int year) {
            int index = WeekToIndex(year, this.StartDaylightMonth, this.StartDaylightWeek);
            // The change happens at 02:00 local standard time, and subtracting the offset gives
            // UTC. For example, at +10:00 it becomes 16:00 UTC on the day before.
            DateTime dtDaylightStart = new DateTime(year, this.StartDaylightMonth, index, 2, 0, 0, 0, DateTimeKind.Utc);
            return dtDaylightStart.Add(-TIMEZONES[this.Utc]);
        }

        private DateTime GetDaylightEnd(int year) {
            int index = WeekToIndex(year, this.EndDaylightMonth, this.EndDaylightWeek);
            // Built the same way as the start, using the end month and week and the standard-time
            // offset.
            DateTime dtDaylightStart = new DateTime(year, this.EndDaylightMonth, index, 2, 0, 0, 0, DateTimeKind.Utc);
            return dtDaylightStart.Add(-TIMEZONES[this.Utc]);
        }
    }
}
