namespace EvteTix.Utilities {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using EvteTix.Config;
    using UdPluginApi.Utilities.CommonUsers;
    using ZalvaRel.Configuration;

    /// <summary>
    /// Provides a way to atomically read and set a boolean value.
    /// </summary>
    public sealed class AtomicBool {
        /// <summary>
        /// Stored as an int because Interlocked has no bool overload; 1 means true and 0 means
        /// false. Volatile makes plain reads and writes see the latest value without a lock.
        /// </summary>
        private volatile int value;

        /// <summary>
        /// Initializes a new instance of the <see cref="AtomicBool"/> class.
        /// </summary>
        /// <param name="initialValue">Sets initial value.</param>
        public AtomicBool(bool initialValue) {
            // The parameterless constructor leaves the field at 0, so a default instance reads
            // false.
            this.value = initialValue ? 1 : 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AtomicBool"/> class.
        /// </summary>
        public AtomicBool() {
        }

        /// <summary>
        /// Gets or sets current value.
        /// </summary>
        public bool Value {
            get {
                return this.value != 0;
            }

            set {
                this.value = value ? 1 : 0;
            }
        }

        /// <summary>
        /// Atomically sets the value to the given updated value if the
        /// current value == expected value.
        /// </summary>
        /// <param name="expect">Expected value</param>
        /// <param name="update">Updated value</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise</returns>
        public bool CompareAndSet(bool expect, bool update) {
            // Both arguments are mapped to 1/0 so they can be compared with the stored int.
            int expected = expect ? 1 : 0;
            int updted = update ? 1 : 0;
            // Succeeds only when the field still held the expected value; the swap and the test
            // happen as one atomic step.
            return Interlocked.CompareExchange(ref this.value,
                 updted, expected) == expected;
        }

        /// <summary>
        /// Atomically get current value and set it to new given value.
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public bool GetAndSet(bool newValue) {
            // Returns the value held before the exchange, not the new one.
            return Interlocked.Exchange(ref this.value,
                 newValue ? 1 : 0) != 0;
        }
    }

    /// <summary>
    /// Provides a way to read and set a class object.
    /// </summary>
    public sealed class Atomic<TValue> where TValue : class {
        /// <summary>
        /// Volatile reference field; passing it by ref to Interlocked keeps those calls atomic even
        /// though the volatile read semantics do not carry through the ref.
        /// </summary>
        private volatile TValue value;

        /// <summary>
        /// Initializes a new instance of the <see cref="Atomic"/> class.
        /// </summary>
        /// <param name="initialValue">Sets initial value.</param>
        public Atomic(TValue initialValue) {
            this.value = initialValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Atomic"/> class.
        /// </summary>
        public Atomic() { }

        /// <summary>
        /// Gets or sets current value.
        /// </summary>
        public TValue Value {
            get {
                return this.value;
            }

            set {
                this.value = value;
            }
        }

        /// <summary>
        /// Atomically sets the value to the given updated value if the
        /// current value == expected value.
        /// </summary>
        /// <param name="expect">Expected value</param>
        /// <param name="update">Updated value</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise</returns>
        public bool CompareAndSet(TValue expect, TValue update) {
            // Comparison is by reference, because TValue is constrained to class. Two distinct but
            // equal objects do not match.
            return Interlocked.CompareExchange(ref this.value,
                 update, expect) == expect;
        }

        /// <summary>
        /// Atomically sets the value to the given updated value if the
        /// current value == expected value or current value == updated value.
        /// </summary>
        /// <param name="expect">Expected value</param>
        /// <param name="update">Updated value</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise</returns>
        public bool SetWhen(TValue expect, TValue update) {
            // The value returned is the one held before the attempt, whether or not the swap took
            // place.
            TValue oldValue = Interlocked.CompareExchange(ref this.value,
                 update, expect);
            // Also reports success when the field already holds the update, so repeating a call
            // with the same target still returns true.
            return (oldValue == expect) || (oldValue == update);
        }

        /// <summary>
        /// Atomically get current value and set it to new given value.
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public TValue GetAndSet(TValue newValue) {
            // Returns the previous reference, which may be null.
            return Interlocked.Exchange(ref this.value,
                 newValue);
        }
    }

    /// <summary>
    /// Represents a time zone with its standard time and daylight saving time.
    /// </summary>
    /// <remarks>
    /// <para>
    /// A daylight saving time period of a year is determined by the rule
    /// of the week and the month passed to the constructor.
    /// </para>
    /// </remarks>
    public class AtsTimeZoneInfo {
        private readonly int utc;
        private readonly int startDaylightMonth;
        private readonly int startDaylightWeek;
        private readonly int endDaylightMonth;
        private readonly int endDaylightWeek;

        /// <summary>
        /// The utc index selects an entry in this table. Index 0 is UTC+0, indexes 1 to 16 run east
        /// up to UTC+12, and indexes 17 to 29 run west from UTC-11 to UTC-1. Half-hour zones have
        /// their own entries, so an index is not an hour count.
        /// </summary>
        private static readonly TimeSpan[] TimeOffsets = CreateTimeOffsets();

        /// <summary>
        /// Initializes a new instance of the <see cref="AtsTimeZoneInfo"/> class with
        /// specified time zone identifier and daylight saving time period.
        /// </summary>
        /// <param name="utc">
        /// The index of a time zone as UTC-base time.
        /// The index 0 indicates the time zone UTC+0:00.
        /// </param>
        /// <param name="startDaylightMonth">
        /// The index of a month to start daylight time.
        /// </param>
        /// <param name="startDaylightWeek">
        /// The index of a week to start daylight time.
        /// </param>
        /// <param name="endDaylightMonth">
        /// The index of a month to end daylight time.
        /// </param>
        /// <param name="endDaylightWeek">
        /// The index of a week to end daylight time.
        /// </param>
        public AtsTimeZoneInfo(int utc,
                int startDaylightMonth, int startDaylightWeek,
                int endDaylightMonth, int endDaylightWeek) {
            // The upper limit follows the table length, so adding an entry widens the accepted
            // range.
            if ((utc < 0) || (utc >= TimeOffsets.Length)) {
                throw new ArgumentOutOfRangeException("utc");
            }
            // Months are taken zero-based here, with 0 meaning January.
            if ((startDaylightMonth < 0) || (startDaylightMonth > 11)) {
                throw new ArgumentOutOfRangeException("startDaylightMonth");
            }
            if ((endDaylightMonth < 0) || (endDaylightMonth > 11)) {
                throw new ArgumentOutOfRangeException("endDaylightMonth");
            }
            // Weeks 1 to 4 pick the nth Sunday of the month; 5 picks the last Sunday, which may be
            // the fourth.
            if ((startDaylightWeek < 1) || (startDaylightWeek > 5)) {
                throw new ArgumentOutOfRangeException("startDaylightWeek");
            }
            if ((endDaylightWeek < 1) || (endDaylightWeek > 5)) {
                throw new ArgumentOutOfRangeException("endDaylightWeek");
            }

            this.utc = utc;
            // Stored one-based so it can go straight into the DateTime constructor. The month
            // properties therefore return a value one higher than the constructor argument.
            this.startDaylightMonth = startDaylightMonth + 1;
            this.startDaylightWeek = startDaylightWeek;
            this.endDaylightMonth = endDaylightMonth + 1;
            this.endDaylightWeek = endDaylightWeek;
        }

        /// <summary>
        /// Gets the index of a time zone as UTC-base time.
        /// </summary>
        public int Utc => this.utc;

        /// <summary>
        /// Gets the index of a month to start daylight time.
        /// </summary>
        public int StartDaylightMonth => this.startDaylightMonth;

        /// <summary>
        /// Gets the index of a week to start daylight time.
        /// </summary>
        public int StartDaylightWeek => this.startDaylightWeek;

        /// <summary>
        /// Gets the index of a month to end daylight time.
        /// </summary>
        public int EndDaylightMonth => this.endDaylightMonth;

        /// <summary>
        /// Gets the index of a week to end daylight time.
        /// </summary>
        public int EndDaylightWeek => this.endDaylightWeek;

        /// <summary>
        /// Converts the UTC time (Coordinated Universal Time) to local date
        /// and time.
        /// </summary>
        /// <param name="utcTime">The UTC time.</param>
        /// <returns>
        /// The local date and time that is equivalent to the UTC time.
        /// </returns>
        public DateTime ConvertToLocal(DateTime utcTime) {
            // Only UTC input is accepted. Unspecified or Local kinds throw instead of being
            // guessed.
            if (utcTime.Kind != DateTimeKind.Utc) {
                throw new ArgumentOutOfRangeException("utcTime");
            }
            // The standard offset is always applied. Daylight saving then adds exactly one more
            // hour.
            DateTime localTime = utcTime.Add(TimeOffsets[this.utc]);
            if (this.IsDaylightSaving(utcTime)) {
                localTime = localTime.AddHours(1);
            }
            // Marked Unspecified because the result is in the configured zone, not in the
            // machine's local zone.
            return DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified);
        }

        private static TimeSpan[] CreateTimeOffsets() {
            TimeSpan[] offsets = new TimeSpan[] {
                new TimeSpan((0 * TimeSpan.TicksPerHour)),   // UTC±0
                new TimeSpan((1 * TimeSpan.TicksPerHour)),   // UTC+1
                new TimeSpan((2 * TimeSpan.TicksPerHour)),   // UTC+2
                new TimeSpan((3 * TimeSpan.TicksPerHour)),   // UTC+3
                new TimeSpan((3 * TimeSpan.TicksPerHour) +   // UTC+3:30
                                 (30 * TimeSpan.TicksPerMinute)),
                new TimeSpan((4 * TimeSpan.TicksPerHour)),   // UTC+4
                new TimeSpan((5 * TimeSpan.TicksPerHour)),   // UTC+5
                new TimeSpan((5 * TimeSpan.TicksPerHour) +   // UTC+5:30
                                (30 * TimeSpan.TicksPerMinute)),
                new TimeSpan((6 * TimeSpan.TicksPerHour)),   // UTC+6
                new TimeSpan((7 * TimeSpan.TicksPerHour)),   // UTC+7
                new TimeSpan((8 * TimeSpan.TicksPerHour)),   // UTC+8
                new TimeSpan((9 * TimeSpan.TicksPerHour)),   // UTC+9
                new TimeSpan((9 * TimeSpan.TicksPerHour) +   // UTC+9:30
                                 (30 * TimeSpan.TicksPerMinute)),
                new TimeSpan((10 * TimeSpan.TicksPerHour)),  // UTC+10
                new TimeSpan((10 * TimeSpan.TicksPerHour) +  // UTC+10:30
                                (30 * TimeSpan.TicksPerMinute)),
                new TimeSpan((11 * TimeSpan.TicksPerHour)),  // UTC+11
                new TimeSpan((12 * TimeSpan.TicksPerHour)),  // UTC+12
                new TimeSpan((-11 * TimeSpan.TicksPerHour)), // UTC-11
                new TimeSpan((-10 * TimeSpan.TicksPerHour)), // UTC-10
                new TimeSpan((-9 * TimeSpan.TicksPerHour)),  // UTC-9
                new TimeSpan((-8 * TimeSpan.TicksPerHour)),  // UTC-8
                new TimeSpan((-7 * TimeSpan.TicksPerHour)),  // UTC-7
                new TimeSpan((-6 * TimeSpan.TicksPerHour)),  // UTC-6
                new TimeSpan((-5 * TimeSpan.TicksPerHour)),  // UTC-5
                new TimeSpan((-4 * TimeSpan.TicksPerHour)),  // UTC-4
                new TimeSpan((-3 * TimeSpan.TicksPerHour) +  // UTC-3:30
                                (-30 * TimeSpan.TicksPerMinute)),
                new TimeSpan((-3 * TimeSpan.TicksPerHour)),  // UTC-3
                new TimeSpan((-2 * TimeSpan.TicksPerHour) +  // UTC-2:30
                                (-30 * TimeSpan.TicksPerMinute)),
                new TimeSpan((-2 * TimeSpan.TicksPerHour)),  // UTC-2
                new TimeSpan((-1 * TimeSpan.TicksPerHour))   // UTC-1
            };
            return offsets;
        }

        /// <summary>
        /// Returns the day of the month of the first Sunday. For example, if the 1st is a Monday
        /// the result is 7; if the 1st is a Sunday the result is 1.
        /// </summary>
        private static int GetFirstDayOfWeek(int year, int month) {
            DateTime dt = new DateTime(year, month, 1,
                    0, 0, 0, 0, DateTimeKind.Unspecified);
            switch (dt.DayOfWeek) {
            case DayOfWeek.Monday:
                return 7;
            case DayOfWeek.Tuesday:
                return 7 - 1;
            case DayOfWeek.Wednesday:
                return 7 - 2;
            case DayOfWeek.Thursday:
                return 7 - 3;
            case DayOfWeek.Friday:
                return 7 - 4;
            case DayOfWeek.Saturday:
                return 7 - 5;
            case DayOfWeek.Sunday:
                return 7 - 6;
            }
            // Reached only if DayOfWeek held a value outside its seven members.
            return 0;
        }

        /// <summary>
        /// Returns the day of the month of the last Sunday. For example, in a 31-day month ending
        /// on a Wednesday the result is 28.
        /// </summary>
        private static int GetLastDayOfWeek(int year, int month) {
            int lastDayOfMonth = DateTime.DaysInMonth(year, month);
            DateTime dt = new DateTime(year, month, lastDayOfMonth,
                    0, 0, 0, 0, DateTimeKind.Unspecified);
            switch (dt.DayOfWeek) {
            case DayOfWeek.Sunday:
                return lastDayOfMonth;
            case DayOfWeek.Monday:
                return lastDayOfMonth - 1;
            case DayOfWeek.Tuesday:
                return lastDayOfMonth - 2;
            case DayOfWeek.Wednesday:
                return lastDayOfMonth - 3;
            case DayOfWeek.Thursday:
                return lastDayOfMonth - 4;
            case DayOfWeek.Friday:
                return lastDayOfMonth - 5;
            case DayOfWeek.Saturday:
                return lastDayOfMonth - 6;
            }
            return 0;
        }

        /// <summary>
        /// Week 5 means "last Sunday", not "fifth Sunday", so the result always falls inside the
        /// month.
        /// </summary>
        private static int GetNthWeek(int year, int month, int week) {
            switch (week) {
            case 1:
                return GetFirstDayOfWeek(year, month);
            case 2:
                return GetFirstDayOfWeek(year, month) + 7;
            case 3:
                return GetFirstDayOfWeek(year, month) + 14;
            case 4:
                return GetFirstDayOfWeek(year, month) + 21;
            case 5:
                return GetLastDayOfWeek(year, month);
            }
            // The constructor limits weeks to 1–5, so this is reached only when a bad week gets
            // past that check.
            return 0;
        }

        /// <summary>
        /// The year comes from the zone's standard local time, not from UTC, so an instant near New
        /// Year is checked against the local year's transitions.
        /// </summary>
        private bool IsDaylightSaving(DateTime time) {
            TimeSpan offset = TimeOffsets[this.utc];
            int year = time.Add(offset).Year;

            DateTime start = this.GetDaylightSavingTimeStart(year);
            DateTime finish = this.GetDaylightSavingTimeFinish(year);
            // When start comes before finish, the daylight period lies inside the calendar year,
            // as in the northern hemisphere.
            if (start < finish) {
                return (time >= start) && (time < finish);
            } else {
                // Otherwise the period wraps over New Year, as in the southern hemisphere:
                // daylight saving applies everywhere except between finish and start. When start
                // equals finish, daylight saving never applies.
                return (start > finish) &&
                                (!((time < start) && (time >= finish)));
            }
        }

        /// <summary>
        /// The transition is at 02:00 local standard time. It is built with Kind Utc and shifted by
        /// the zone offset so it can be compared directly with UTC input. For example, in UTC+1 a
        /// 02:00 local start becomes 01:00 UTC.
        /// </summary>
        private DateTime GetDaylightSavingTimeStart(int year) {
            int thisMonth = this.startDaylightMonth;
            int thisWeek = this.startDaylightWeek;
            int day = GetNthWeek(year, thisMonth, thisWeek);
            DateTime local = new DateTime(year, thisMonth, day,
                        2, 0, 0, 0, DateTimeKind.Utc);     // GMT
            return local.Add(-TimeOffsets[this.utc]);        // UTC
        }

        /// <summary>
        /// The end transition also uses 02:00 standard time and does not add the daylight hour.
        /// </summary>
        private DateTime GetDaylightSavingTimeFinish(int year) {
            int thisMonth = this.endDaylightMonth;
            int thisWeek = this.endDaylightWeek;
            int day = GetNthWeek(year, thisMonth, thisWeek);
            DateTime local = new DateTime(year, thisMonth, day,
                        2, 0, 0, 0, DateTimeKind.Utc);     // GMT
            return local.Add(-TimeOffsets[this.utc]);        // UTC
        }
    }

    /// <summary>
    /// Provides utility methods for converting card number into text and vice versa.
    /// </summary>
    public static class CardDataConverter {
        /// <summary>
        /// ES text has 15 dot-separated decimal groups of 1 to 3 digits. The pattern does not check
        /// the 255 limit; Byte.Parse does that when the text is parsed.
        /// </summary>
        private static readonly Regex FullOctetPattern =
                new Regex("^\\d{1,3}(\\.\\d{1,3}){14}$");
        /// <summary>
        /// PS text has 8 dot-separated groups: a 1–2 digit leading group followed by seven 1–3
        /// digit groups.
        /// </summary>
        private static readonly Regex PowersOf2Pattern =
                new Regex("^\\d{1,2}(\\.\\d{1,3}){7}$");

        private static EventHandler onChanged;
        /// <summary>
        /// 0 selects ES and 1 selects PS, matching the format argument of ToString and ParseExact.
        /// </summary>
        private static int presentationFormat = 0;

        /// <summary>
        /// Occurs for the static properties were changed.
        /// </summary>
        public static event EventHandler OnChanged {
            // Lock-free subscribe. Delegates are immutable, so a combined copy is built and
            // swapped in only if no other thread changed the field in between; otherwise the loop
            // retries with the newer list.
            add {
                EventHandler handler = CardDataConverter.onChanged;
                EventHandler registered;
                do {
                    registered = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(registered, value);
                    handler = Interlocked.CompareExchange(ref CardDataConverter.onChanged, newHandler, registered);
                } while ((object)handler != (object)registered);
            }

            // Same compare-and-swap retry as add, so concurrent unsubscribes are not lost.
            remove {
                EventHandler handler = CardDataConverter.onChanged;
                EventHandler removed;
                do {
                    removed = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(removed, value);
                    handler = Interlocked.CompareExchange(ref CardDataConverter.onChanged, newHandler, removed);
                } while ((object)handler != (object)removed);
            }
        }

        /// <summary>
        /// Gets or sets format of card strings returned by text conversion methods.
        /// </summary>
        public static int PresentationFormat {
            get {
                return presentationFormat;
            }

            set {
                // The handler is taken only when the value actually changes, so setting the same
                // format raises no event.
                EventHandler handler = presentationFormat == value ?
                        null : CardDataConverter.onChanged;
                presentationFormat = value;
                if (handler != null) {
                    // The sender is null because the event belongs to a static class.
                    handler(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Returns a value indicating whether the specified card text data
        /// is a basic card number.
        /// </summary>
        /// <param name="textData">A string to be checked.</param>
        /// <returns>
        /// <c>true</c> if the string is valid as a basic card number of
        /// ATS UD, <c>false</c> otherwise.
        /// </returns>
        /// <seealso cref="ToString"/>
        public static bool IsBasicCardNo(string textData) {
            // Null or empty text is never a basic card number.
            return !string.IsNullOrEmpty(textData) ?
                        FullOctetPattern.IsMatch(textData) : false;
        }

        /// <summary>
        /// Returns format of the specified text data from the texts of format
        /// values for the format argument of the <see cref="ToString(int, byte[])"/>
        /// methods.
        /// </summary>
        /// <param name="textData">A string to be checked.</param>
        /// <returns>
        /// The format of the specified string. If the textData is <c>null</c>,
        /// value of the <see cref="PresentationFormat"/> property.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The specified string is NOT acceptable as the presentation format.
        /// </exception>
        public static int DetectFormat(string textData) {
            // Empty or null text falls back to the current PresentationFormat. Parsing such text
            // in either format returns 15 zero bytes.
            if (string.IsNullOrEmpty(textData)) {
                return presentationFormat;
            }
            if (FullOctetPattern.IsMatch(textData)) {
                return 0;
            }
            if (PowersOf2Pattern.IsMatch(textData)) {
                return 1;
            }
            // Text that matches neither pattern is rejected here, before any byte parsing.
            throw new ArgumentException();
        }

        /// <summary>
        /// Converts the specified card data (hexadecimal consecutive bytes) into
        /// its equivalent string representation that is specified by a specified
        /// format.
        /// </summary>
        /// <param name="format">
        /// The format of a card string to be returned. Normally, the value of the
        /// field represented by this constant is one (for PS format) or zero (for ES format).
        /// </param>
        /// <param name="data">
        /// An array of bytes that contains hexadecimal consecutive bytes of a card
        /// </param>
        /// <returns>
        /// If the array contains at least one nonzero byte, string representation
        /// ("#.#.#.#.#.#.#.#.#.#.#.#.#.#.#" (ES format, a byte separated by period)
        /// or<br/>
        /// "#.#.#.#.#.#.#.#" (PS format, 2^n-base separated by period)
        /// of the specified card data argument; otherwise, <c>null</c>.
        /// The 'n' character means n-th power of 2.
        /// </returns>
        /// <exception cref="NotSupportedException">
        /// Not supported the format specified as the argument.
        /// </exception>
        public static string ToString(int format, byte[] data) {
            // An array of only zero bytes, including an empty one, means "no card" and gives null
            // rather than text.
            if (!Array.Exists<byte>(data, delegate(byte b) { return b != 0; })) {
                return null;
            }

            switch (format) {
            case 0:
                return ToEsString(data);
            case 1:
                return ToPsString(data);
            default:
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Converts into a card number (KeyValuePair(bitLength,value)) from specified
        /// full-octet binary data.
        /// </summary>
        /// <param name="data">
        /// An array of bytes that contains hexadecimal consecutive bytes of a card.
        /// </param>
        /// <returns>
        /// A set of information about the card numver.<br/>
        /// key: Length of card number plus card type in bits. If a zero value in the
        /// key is retuned, it indicates that the specified binary is unsupported as
        /// a card data.<br/>
        /// value: Card number is decimal xalue.
        /// </returns>
        public static KeyValuePair<int, string> ToC4(byte[] data) {
            // data[0] is the card type and decides where the number starts and how its bit length
            // is encoded.
            int bitLength;
            int dataPosition;
            bool filledZero;
            switch (data[0]) {
            case 0:
            case 1:
            // Types 0, 1 and 4 store the bit length directly in data[1]. Type 2 stores a count of
            // 4-bit digits and type 3 a count of bytes.
            case 4:
                dataPosition = 2;
                bitLength = data[1];
                filledZero = true;
                break;
            case 2:
                dataPosition = 2;
                bitLength = data[1] * 4;
                filledZero = true;
                break;
            case 3:
                dataPosition = 2;
                bitLength = data[1] * 8;
                filledZero = true;
                break;
            case 5:
                // Type 5 has no length byte: a fixed 40-bit number starts right after the type
                // byte.
                dataPosition = 1;
                bitLength = 40;
                filledZero = false;
                break;
            default:
                // A key of 0 is the "unsupported" result; callers test the key, and the value is
                // null.
                return new KeyValuePair<int, string>(
                                0, null);
            }
            // The limit of 56 bits keeps the number inside a UInt64, leaving room for the 8-bit
            // shift below.
            if (bitLength > 56) {
                return new KeyValuePair<int, string>(
                                0, null);
            }

            // This is the exclusive end index of the number bytes, despite its name. For example,
            // 26 bits starting at index 2 take (26+7)/8 = 4 bytes, at indexes 2 to 5, so the end
            // index is 6.
            int cardBeginPosition = dataPosition + (bitLength + 7) / 8;
            if (filledZero) {
                // For length-prefixed types, every byte after the number must be zero; otherwise
                // the data is not accepted as a card.
                for (int pos = cardBeginPosition; pos < data.Length; ++pos) {
                    if (data[pos] != 0) {
                        return new KeyValuePair<int, string>(
                                        0, null);
                    }
                }

                // In a partly used top byte, bits above the length must be clear. With 26 bits, 26
                // % 8 = 2 gives mask 3, so the upper six bits of data[5] must be zero. When the
                // length is a multiple of 8 the mask is 0 and the check is skipped.
                int mask = (1 << (bitLength % 8)) - 1;
                if (mask != 0) {
                    int notMask = ~mask;
                    if ((data[cardBeginPosition - 1] & notMask) != 0) {
                        return new KeyValuePair<int, string>(
                                        0, null);
                    }
                }
            }

            // Bytes are assembled little-endian: the first number byte is the least significant.
            UInt64 value = 0;
            int src = dataPosition;
            int bitLeft = 0;
            while (src < cardBeginPosition) {
                UInt64 cardHead = data[src];
                cardHead <<= bitLeft;
                value += cardHead;
                ++src;
                bitLeft += 8;
            }

            // Above 48 bits, bits 48–55 become the lowest byte and the lower 48 bits move up by 8.
            // For example, 0xAA_112233445566 becomes 0x112233445566AA.
            UInt64 cardNumber = (bitLength <= 48) ? value :
                    ((value >> 48) & 0xff) | ((value & 0xffffffffffff) << 8);

            return new KeyValuePair<int, string>(bitLength,
                    cardNumber.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Converts the specified string into its equivalent card data
        /// (hexadecimal consecutive bytes).
        /// </summary>
        /// <param name="textData">
        /// A string to be converted.
        /// </param>
        /// <returns>
        /// An array of bytes that contains hexadecimal consecutive bytes of a card
        /// </returns>
        /// <exception cref="NotSupportedException">
        /// The format specified as the 1st argument is unsupported.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The string specified as the 2nd argument is unacceptable.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The string specified as the 2nd argument is unacceptable.
        /// (PS format support card number more than 56bits.)
        /// </exception>
        /// <exception cref="FormatException">
        /// Data in the string specified as the second argument is unacceptable.
        /// (PS format support card number more than 56bits.)
        /// </exception>
        public static byte[] Parse(string textData) {
            return ParseExact(DetectFormat(textData), textData);
        }

        /// <summary>
        /// Converts the specified string into its equivalent card data
        /// (hexadecimal consecutive bytes).
        /// </summary>
        /// <param name="format">
        /// A format of the string specified as the 2nd argument.
        /// </param>
        /// <param name="textData">
        /// A string to be converted.
        /// </param>
        /// <returns>
        /// An array of bytes that contains hexadecimal consecutive bytes of a card
        /// </returns>
        /// <exception cref="NotSupportedException">
        /// The format specified as the 1st argument is unsupported.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The string specified as the 2nd argument is unacceptable.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The string specified as the 2nd argument is unacceptable.
        /// (PS format support card number more than 56bits.)
        /// </exception>
        /// <exception cref="FormatException">
        /// Data in the string specified as the second argument is unacceptable.
        /// (PS format support card number more than 56bits.)
        /// </exception>
        public static byte[] ParseExact(int format, string textData) {
            switch (format) {
            case 0:
                return ToEsBytes(textData);
            case 1:
                return ToPsBytes(textData);
            default:
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Every byte is written as a decimal value, including trailing zeros, so a 15-byte array
        /// always gives 15 groups.
        /// </summary>
        private static string ToEsString(byte[] data) {
            StringBuilder builder = new StringBuilder();
            builder.Append(data[0]);
            for (int index = 1; index < data.Length; ++index) {
                builder.Append('.');
                builder.Append(data[index]);
            }
            return builder.ToString();
        }

        private static string ToPsString(byte[] data) {
            if (data[0] == (byte)0x05) {
                StringBuilder builder = new StringBuilder("05");
                return builder.Append('.').Append(data[5]).Append('.')
                       .Append(data[4]).Append('.')
                       .Append(data[3]).Append('.')
                       .Append(data[2]).Append('.')
                       .Append(data[1]).ToString();
            }

            // The length rules mirror ToC4. Unknown types fall back to ES text instead of
            // throwing.
            int CardLength = 0;
            switch (data[0]) {
            case (byte)0x00:
            case (byte)0x01:
            case (byte)0x04:
                CardLength = data[1];
                break;
            case (byte)0x02:
                CardLength = data[1] * 4;
                break;
            case (byte)0x03:
                CardLength = data[1] * 8;
                break;
            default:
                return ToEsString(data);
            }

            if (CardLength <= 56
                       && TestNormalizedBits(CardLength, data, 2)) {
                // Card Data represented by PS, is always 56bits.
                // The rest of bits are represented by 0.
                if (CardLength <= 48 && data[8] != 0 || data[9] != 0
                        || data[10] != 0 || data[11] != 0
                        || data[12] != 0 || data[13] != 0
                        || data[14] != 0) {
                    return ToEsString(data);
                }
                // PS order is the bit length followed by bytes 7 down to 2, most significant
                // first. For example, 26 bits with bytes 2–5 = 1,2,3,0 gives "26.0.0.0.3.2.1".
                StringBuilder builder =
                            new StringBuilder().Append(CardLength).Append('.')
                            .Append((int)data[7]).Append('.')
                            .Append((int)data[6]).Append('.')
                            .Append((int)data[5]).Append('.')
                            .Append((int)data[4]).Append('.')
                            .Append((int)data[3]).Append('.')
                            .Append((int)data[2]);
                // Only numbers over 48 bits carry a seventh byte, data[8], as an eighth group.
                if (CardLength > 48) {
                    builder.Append('.').Append((int)data[8]);
                }
                return builder.ToString();
            }
            return ToEsString(data);
        }

        private static byte[] ToEsBytes(string str) {
            // The result is always 15 bytes. Missing groups stay zero and groups beyond 15 are
            // ignored.
            byte[] bytes = new byte[15];
            if ((str != null) && (str.Length > 0)) {
                string[] values = str.Split(new char[] { '.' });
                for (int i = 0; (i < values.Length) && (i < bytes.Length); ++i) {
                    // Byte.Parse throws FormatException for non-digits and OverflowException for
                    // values over 255.
                    bytes[i] = Byte.Parse(values[i], CultureInfo.InvariantCulture);
                }
            }
            return bytes;
        }

        private static byte[] ToPsBytes(string str) {
            byte[] bytes = new byte[15];
            if (str == null) {
                return bytes;
            }
            if (str.Length == 0) {
                return bytes;
            }
            string[] values = str.Split('.');
            byte bitLength =
                    Byte.Parse(values[0], CultureInfo.InvariantCulture);
            if (bitLength <= 56) {      // Never more than 56 on Binary UD
                // At least six value groups are required, even for short numbers; only 49–56 bits
                // need a seventh.
                int octLength = Math.Max(6, (bitLength + 7) / 8);
                // The group count must match the bit length exactly. For example, 26 bits needs 1
                // + 6 = 7 groups, and 50 bits needs 8.
                if (values.Length == octLength + 1) {
                    // Parsed PS data always gets type 0, with the bit length stored directly in
                    // byte 1.
                    bytes[0] = 0;
                    bytes[1] = bitLength;
                    int vi;
                    // The first six groups are written most significant first into bytes 7 down to
                    // 2, reversing ToPsString.
                    for (vi = 1; vi <= 6; ++vi) {
                        bytes[8 - vi] = Byte.Parse(values[vi],
                                CultureInfo.InvariantCulture);
                    }
                    // A seventh group, present only above 48 bits, goes to byte 8.
                    for (;vi <= octLength; ++vi) {
                        bytes[vi + 1] = Byte.Parse(values[vi],
                                CultureInfo.InvariantCulture);
                    }
                    // Rejects values with bits set above the stated length, so text that
                    // round-trips is canonical.
                    if (TestNormalizedBits(bitLength, bytes, 2)) {
                        return bytes;
                    }
                }
            }
            // Every other failure, such as a length over 56, a wrong group count or stray high
            // bits, ends here.
            throw new ArgumentException();
        }

        /// <summary>
        /// Checks only the six bytes from start, which cover bits 0–47. A byte entirely above the
        /// length must be zero. A byte the length only partly covers must be below 2^(covered
        /// bits); for example, with 26 bits the byte holding bits 24–31 must be below 4.
        /// </summary>
        private static bool TestNormalizedBits(int bitLength,
                byte[] data, int start) {
            for (int i = 0; i < 6; ++i) {
                int bitPosition = i * 8;
                int bitPositionEnd = bitPosition + 7;
                if ((bitPosition >= bitLength) && (data[start + i] != 0)) {
                    return false;
                }
                if (bitPositionEnd >= bitLength) {
                    int bitFill = bitLength - bitPosition;
                    int mask = 1 << bitFill;
                    if (data[start + i] >= mask) {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Represents a column order in a UD event log list.
    /// </summary>
    [Serializable]
    public class ColumnOrder {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnOrder"/> class
        /// with the specified column index and display order.
        /// </summary>
        /// <param name="index">column index of an event log list</param>
        /// <param name="dispIndex">display order of a column</param>
        public ColumnOrder(int index, int dispIndex) {
            this.DisplayOrder = dispIndex;
            this.Index = index;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the display order of the column.
        /// </summary>
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Gets or sets the index of the column.
        /// </summary>
        public int Index { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Makes comparison between two <see cref="ColumnOrder" />
        /// </summary>
        /// <param name="x">First item</param>
        /// <param name="y">Second item</param>
        /// <returns>
        /// <c>0</c> if both are the same, otherwise not <c>0</c>
        /// </returns>
        public static int Compare(ColumnOrder x, ColumnOrder y) {
            // Negative when x is shown before y. Sorting with this orders columns by DisplayOrder,
            // not by Index.
            return x.DisplayOrder - y.DisplayOrder;
        }

        #endregion
    }

    /// <summary>
    /// Represents an item of properties of Common User.
    /// </summary>
    public sealed class CommonUserProperty : IUdCommonUserProperty {

        /// <summary>
        /// The PIN code for remote.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Use it for the <c>identifier</c> argument of the functions for member
        /// access {SetByteArray, GetByteArray} or the function AppendRetreive()
        /// of the common users collection.
        /// <c>string</c> as the argument type of byte-array accessing functions.
        /// (empty or 8bytes)
        /// </para>
        /// </remarks>
        public const int RemotePin = 1000;

        /// <summary>
        /// Language.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Use it for the <c>identifier</c> argument of the functions for member
        /// access of the common users collection.
        /// <c>string</c> as the argument type of string accessing functions.
        /// </para>
        /// </remarks>
        public const int Language = 1001;

        /// <summary>
        /// Access type flags.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Use it for the <c>identifier</c> argument of the functions for member
        /// access of the common users collection.
        /// </para>
        /// </remarks>
        public const int AccessType = 1003;

        private readonly int id;
        private readonly Func<string> description;
        private readonly Func<string> hint;
        private readonly Type type;
        private readonly bool password;
        private readonly object defaultValue;
        private readonly int ord;

        private CommonUserProperty(int id, Func<string> description,
                Func<string> hint, Type type, bool password,
                object defaultValue, int ord) {
            this.id = id;
            this.description = description;
            this.hint = hint;
            this.type = type;
            this.password = password;
            this.defaultValue = defaultValue;
            this.ord = ord;
        }

        /// <summary>
        /// Returns a collection of property of Common User.
        /// </summary>
        /// <param name="fullTypeMaker">A factory of
        /// <see cref="ZalvaRel.Configuration.TypeMaker"/>.
        /// </param>
        /// <param name="userIndex">
        /// A specified user index in a configuration.
        /// </param>
        /// <returns>
        /// A collection of property of Common User.
        /// </returns>
        public static IEnumerable<IUdCommonUserProperty> List(
                TypeMaker fullTypeMaker, int userIndex) {
            // When set, the Language entry is left out of the returned list. The system-user check
            // that set it read the user row through a data API this product does not have.
            bool systemShitcha = false;

            // The properties are produced lazily in this fixed order. Each carries its own ord
            // value, and two of them share 25.
            CommonUserProperty id = new CommonUserProperty(
                RemotePin, delegate { return Messages.Id1000; }, null,
                typeof(string), true, string.Empty, 1);
            yield return id;
            if (!systemShitcha) {
                CommonUserProperty language = new CommonUserProperty(
                    Language, delegate { return Messages.Id1001; }, null,
                    typeof(string), false, string.Empty, 2);
                yield return language;
            }
            CommonUserProperty access = new CommonUserProperty(
                AccessType, delegate { return Messages.Id1003; }, null,
                typeof(long), false, 0, 7);
            yield return access;
            CommonUserProperty mail = new CommonUserProperty(
                4, delegate { return Messages.Id2011; }, null,
                typeof(string), false, string.Empty, 11);
            yield return mail;
            CommonUserProperty edtime = new CommonUserProperty(
                1016, delegate { return Messages.Id2021; }, null,
                typeof(DateTime), false, DateTime.MinValue, 22);
            yield return edtime;
            CommonUserProperty showperson = new CommonUserProperty(
                2003, delegate { return Messages.Id2022; }, null,
                typeof(int), false, 0, 23);
            yield return showperson;
            CommonUserProperty showkeyh = new CommonUserProperty(
                2005, delegate { return Messages.Id2023; }, null,
                typeof(int), false, 0, 25);
            yield return showkeyh;
            CommonUserProperty showperiod = new CommonUserProperty(
                2006, delegate { return Messages.Id2024; }, null,
                typeof(int), false, 0, 25);
            yield return showperiod;
        }

        #region IUdCommonUserProperty メンバ

        int IUdCommonUserProperty.Identifier {
            get {
                return this.id;
            }
        }

        string IUdCommonUserProperty.Description {
            get {
                // The description delegate runs on each read rather than once at construction.
                return this.description();
            }
        }

        string IUdCommonUserProperty.Hint {
            get {
                // The hint is optional; with no factory the property returns null.
                return this.hint == null ? null : this.hint();
            }
        }

        Type IUdCommonUserProperty.Type {
            get {
                return this.type;
            }
        }

        bool IUdCommonUserProperty.Password {
            get {
                return this.password;
            }
        }

        object IUdCommonUserProperty.Default {
            get {
                return this.defaultValue;
            }
        }

        int IUdCommonUserProperty.Ord {
            get {
                return this.ord;
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents a key-value pair of control area alarm and its status.
    /// </summary>
    /// <remarks>
    /// This class is designed as an immutable type.
    /// </remarks>
    public class ControlAreaAlarm {
        private readonly Kind key;
        private readonly Details value;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlAreaAlarm"/> class
        /// of the indicated key-value pair.
        /// </summary>
        /// <param name="kind">Key of the key-value pair.</param>
        /// <param name="details">Value of the key-value pair.</param>
        public ControlAreaAlarm(Kind kind, Details details) {
            this.key = kind;
            this.value = details;
        }

        /// <summary>
        /// Gets the key of the key-value pair.
        /// </summary>
        public Kind Key {
            get {
                return this.key;
            }
        }

        /// <summary>
        /// Gets the value of the key-value pair.
        /// </summary>
        public Details Value {
            get {
                return this.value;
            }
        }

        /// <summary>
        /// Represents a control area alarm of UD information.
        /// </summary>
        public struct Kind {
            private readonly EventType eventType;
            private readonly ClassID classId;
            private readonly short objectNumber;

            /// <summary>
            /// Initializes a new instance of the <see cref="ControlAreaAlarm.Kind"/>
            /// structure of the event type, class ID, and object number of the
            /// control area alarm.
            /// </summary>
            /// <param name="eventType">Event type.</param>
            public Kind(EventType eventType, ClassID classId, short objectNumber) {
                this.eventType = eventType;
                this.classId = classId;
                this.objectNumber = objectNumber;
            }

            #region Properties

            /// <summary>
            /// Gets the event type of the control area alarm.
            /// </summary>
            public EventType EventType {
                get {
                    return this.eventType;
                }
            }

            /// <summary>
            /// Gets the class ID of the control area alarm.
            /// </summary>
            public ClassID ClassId {
                get {
                    return this.classId;
                }
            }

            /// <summary>
            /// Gets the object number of the control area alarm.
            /// </summary>
            public short ObjectNumber {
                get {
                    return this.objectNumber;
                }
            }
            #endregion

            public override int GetHashCode() {
                // The hash mixes event type, class and object number, so two keys that are equal
                // under Equals always hash the same.
                return ((int)this.eventType << 8 * 3) ^ ((int)this.classId << 8 * 2)
                    ^ this.objectNumber;
            }

            public override bool Equals(object obj) {
                if (obj == null) {
                    return false;
                }
                // Only another Kind can be equal; a boxed value of any other type returns false.
                if (!(obj is ControlAreaAlarm.Kind)) {
                    return false;
                }
                ControlAreaAlarm.Kind other = (ControlAreaAlarm.Kind)obj;
                return (this.eventType == other.eventType) && (this.classId == other.classId)
                    && (this.objectNumber == other.objectNumber);
            }

            public override string ToString() {
                // The resource keys are built from the enum name and the numeric class ID, so
                // renaming an enum member or renumbering a class changes which text is found.
                string alarmText = CultureResources.GetString("EventType." + this.EventType.ToString());
                string classText = CultureResources.Format("Label.Alarm.Area.ObjectClass." + ((int)this.ClassId).ToString(), this.ObjectNumber);
                return String.Format(Messages.Id1021, classText, alarmText);
            }
        }

        /// <summary>
        /// Represents a control area alarm status.
        /// </summary>
        public struct Details {
            private readonly short eventId;
            private readonly int[] areas;
            private readonly EventCategory eventCategory;

            /// <summary>
            /// Initialize a new instance of the <see cref="ControlAreaAlarm.Details"/>
            /// structure.
            /// </summary>
            /// <param name="eventId">Event ID</param>
            /// <param name="areas">Correlative areas</param>
            /// <param name="eventCategory">Event category</param>
            public Details(short eventId, int[] areas,
                    EventCategory eventCategory) {
                this.eventId = eventId;
                // The areas array is copied so later changes to the caller's array do not reach
                // this value.
                this.areas = (areas != null) ? (int[])areas.Clone() : null;
                this.eventCategory = eventCategory;
            }

            #region Properties

            /// <summary>
            /// Gets the event ID of a control area alarm event.
            /// </summary>
            public short EventId {
                get {
                    return this.eventId;
                }
            }

            /// <summary>
            /// Gets areas correlants with a control area alarm event.
            /// </summary>
            public int[] Areas {
                get {
                    if (this.areas == null) {
                        // Null areas are exposed as an empty array, so callers never receive null.
                        return new int[0];
                    }
                    // A fresh copy is returned on each read, keeping the struct's contents
                    // unchangeable from outside.
                    return (int[])this.areas.Clone();
                }
            }

            /// <summary>
            /// Gets the event category of a control area alarm event.
            /// </summary>
            public EventCategory EventCategory {
                get {
                    return this.eventCategory;
                }
            }
            #endregion
        }

        /// <summary>
        /// Creates instance of <see cref="ListViewItem"/> according to the
        /// control area alarm item.
        /// </summary>
        /// <param name="imageIndexes">
        /// Indexes of images in a <c>ImageList</c> used for a <c>ListView</c>
        /// containing created the returning value.
        /// </param>
        /// <returns>
        /// Instance of <see cref="ListViewItem"/> for the control area alarm item
        /// specified to the instance method.
        /// </returns>
        public ListViewItem AsListViewItem(params ClassID[] imageIndexes) {
            // ImageIndex is the position of this alarm's class in the given list, or -1 when it is
            // absent, which a ListView shows as no image. Tag holds the alarm so a selected row
            // leads back to it.
            return new ListViewItem(this.Key.ToString()) {
                ImageIndex = Array.FindIndex(
                        imageIndexes, predicateClassId),
                Tag = this
            };
        }

        private bool predicateClassId(ClassID id) {
            return id == this.Key.ClassId;
        }
    }

    /// <summary>
    /// Exception causes when a plugin attempts an operation which is
    /// prohivited on the control status of the server.
    /// </summary>
    [Serializable]
    public class ControlStatusChangedException : NotSupportedException {
        private ControlState status;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ControlStatusChangedException"/> class.
        /// </summary>
        /// <remarks>
        /// This constructor only has an aim to no waring to FxCop analyzer.
        /// </remarks>
        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public ControlStatusChangedException() { }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ControlStatusChangedException"/> class.
        /// </summary>
        /// <remarks>
        /// This constructor only has an aim to no waring to FxCop analyzer.
        /// </remarks>
        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public ControlStatusChangedException(string message)
                : base(message) { }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ControlStatusChangedException"/> class.
        /// </summary>
        /// <remarks>
        /// This constructor only has an aim to no waring to FxCop analyzer.
        /// </remarks>
        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public ControlStatusChangedException(string message,
                Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ControlStatusChangedException"/> class
        /// with a specified error message.
        /// </summary>
        /// <param name="newStatus">
        /// New status as a second argument of the constructor.
        /// </param>
        public ControlStatusChangedException(ControlState newStatus)
                : base(Messages.Ufe001) {
            this.status = newStatus;
        }

        ///<summary>
        ///Initializes a new instance of the
        ///<see cref="ControlStatusChangedException"/> class with serialized data.
        ///</summary>
        ///<param name="info">
        ///The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> 
        ///that holds the serialized object data about the exception being thrown.
        ///</param>
        ///<param name="context">
        ///The <see cref="T:System.Runtime.Serialization.StreamingContext">
        ///</see> that contains contextual information about the source or destination.
        ///</param>
        protected ControlStatusChangedException(SerializationInfo info,
                StreamingContext context) : base(info, context) {
            // The key and the Int16 type must match whatever wrote the serialized status, or
            // deserialization throws.
            this.status = (ControlState)info.GetInt16(
                "Control state when the exception is thrown");
        }

        /// <summary>
        /// Get control status value.
        /// </summary>
        public ControlState Status {
            get {
                return this.status;
            }
        }

        public override void GetObjectData(SerializationInfo info,
                StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue("Control state when the exception is thrown",
                (short)this.status);
        }
    }

    /// <summary>
    /// Represents data which a plugin can refer as devices and events of the
    /// server.
    /// </summary>
    /// <seealso cref="IUdMemberAccessor.GetDevicesList"/>
    /// <seealso cref="IUdMemberAccessor.GetEventsList"/>
    public class DeviceData {
        private int type;
        private int index;
        private string description;
        private string version;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="DeviceData"/> class.
        /// </summary>
        public DeviceData() { }

        /// <summary>
        /// Gets or sets a type of item.
        /// </summary>
        public int DeviceType {
            get {
                return this.type;
            }
            set {
                this.type = value;
            }
        }

        /// <summary>
        /// Gets or sets an index of item.
        /// </summary>
        public int DeviceIndex {
            get {
                return this.index;
            }
            set {
                this.index = value;
            }
        }

        /// <summary>
        /// Gets or sets an indication of item.
        /// </summary>
        public string Description {
            get {
                return this.description;
            }
            set {
                this.description = value;
            }
        }

        /// <summary>
        /// Gets or sets a name of version.
        /// </summary>
        public string Version {
            get {
                return this.version;
            }
            set {
                this.version = value;
            }
        }
    }

    /// <summary>
    /// Represents a resolver that maps URIs to embedded resources.
    /// </summary>
    /// <seealso cref="System.Xml.XmlUrlResolver"/>
    public class EmbeddedResolver : XmlUrlResolver {
        /// <summary>
        /// Gets the base URI of embedded resources.
        /// </summary>
        public static readonly Uri BaseUri = new Uri(
                "embedded://EvteTix.RmePointServer/");

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedResolver"/> class.
        /// </summary>
        public EmbeddedResolver() {        }

        /// <summary>
        /// Maps a URI to an object containing the actual resource.
        /// </summary>
        /// <remarks>
        /// Please refer to
        /// <see cref="XmlUrlResolver.GetEntity(System.Uri, string, Type)"/>
        /// </remarks>
        public override object GetEntity(Uri absoluteUri, string role,
                Type ofObjectToReturn) {
            // Only URIs with the embedded scheme and the same host are mapped to resources; all
            // others go to the normal URL resolver.
            if (StringComparer.Ordinal.Equals(absoluteUri.Scheme, BaseUri.Scheme)
                    && StringComparer.Ordinal.Equals(absoluteUri.Host, BaseUri.Host)) {
                string resource = absoluteUri.AbsolutePath.Replace('\\', '/');
                resource = resource.StartsWith("/") ? resource.Substring(1) : resource;
                resource = resource.Replace('/', '.');
                return new LoaderStream(resource);
            } else {
                return base.GetEntity(absoluteUri, role, ofObjectToReturn);
            }
        }

        /// <summary>
        /// Maps the specified uri to an instance of <see cref="Stream"/>.
        /// </summary>
        /// <param name="uri">uri to be mapped.</param>
        /// <returns>Instance of <see cref="Stream"/>
        /// for the instance method.</returns>
        public Stream GetEntity(string uri) {
            // The string must be an absolute URI, or the Uri constructor throws. Non-embedded URIs
            // return whatever the base resolver gives, cast to Stream.
            return (Stream)(new EmbeddedResolver()).GetEntity(
                    new Uri(uri), null, typeof(Stream));
        }
    }

    /// <summary>
    /// Represents a collection of type definition in data definition for
    /// the operation protocol at secified master.
    /// </summary>
    public class EventDetailsEnumTypes {
        private readonly TypeMaker maker;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="EventDetailsEnumTypes"/> class
        /// with the type maker of the specified communication.
        /// </summary>
        /// <param name="typeMaker"></param>
        public EventDetailsEnumTypes(TypeMaker typeMaker) {
            this.maker = typeMaker;
        }

        /// <summary>
        /// Get specification type of Fuse.
        /// </summary>
        public Type FuseType {
            get {
                return this.GetDefInMethod("FuseType");
            }
        }
        /// <summary>
        /// Get specification type of Tampering.
        /// </summary>
        public Type TamperType {
            get {
                return this.GetDefInMethod("TamperType");
            }
        }
        /// <summary>
        /// Get specification type of Siren Condition ID.
        /// </summary>
        public Type SirenType {
            get {
                return this.GetDefInMethod("SirenType");
            }
        }
        /// <summary>
        /// Get specification type of Image Data Identifier Type.
        /// </summary>
        public Type PictureSourceType {
            get {
                return this.GetDefInMethod("PictureSourceType");
            }
        }
        /// <summary>
        /// Get specification type of Camra Event Property [Mode].
        /// </summary>
        public Type CameraMode {
            get {
                return this.GetDefInMethod("CameraMode");
            }
        }
        /// <summary>
        /// Get specification type of Filter event source.
        /// </summary>
        public Type FilterEventSources {
            get {
                return this.GetDefInMethod("FilterEventSources");
            }
        }
        /// <summary>
        /// Get specification type of Event type.
        /// </summary>
        public Type EventType {
            get {
                return this.GetDefInMethod("EventType");
            }
        }
        /// <summary>
        /// Get specification type of Power source of UD branch.
        /// </summary>
        public Type DlrLogPwrSource {
            get {
                return this.GetDefInMethod("DlrLogPwrSource");
            }
        }
        /// <summary>
        /// Get specification type of Extension coding of supervision.
        /// </summary>
        public Type DlrLogChgSource {
            get {
                return this.GetDefInMethod("DlrLogChgSource");
            }
        }
        /// <summary>
        /// Get specification type of Area state.
        /// </summary>
        public Type AreaState {
            get {
                return this.GetDefInMethod("AreaState");
            }
        }
        /// <summary>
        /// Get specification type of Set failure reason.
        /// </summary>
        public Type SetFailReason {
            get {
                return this.GetDefInMethod("SetFailReason");
            }
        }

        private Type GetDefInMethod(string name) {
            // Without a type maker every property returns null instead of throwing.
            if (this.maker == null) {
                return null;
            }
            return this.maker.GetDefType(name);
        }
    }
}
