/*
 * Parses fields out of a panel's version text. The main description is required, the second is
 * optional, and each property reads a piece of the text on demand with a regular expression or an
 * integer parse, so nothing is cached.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Classic.Utilities
{
    public class PanelVersion
    {
        private string _value;
        private string _value1;

        public PanelVersion(string version, string version1)
        {
            // Only the first argument is checked; version1 may be null, which Version1 and
            // ToString both allow for.
            if (version == null)
            {
                throw new ArgumentNullException("version", "Version description is null");
            }

            _value = version;
            _value1 = version1;
        }

        public string Purpose
        {
            get
            {
                // Multiline lets ^ match at any line start; with no match the group value is an
                // empty string rather than null.
                return GetField("^([A-Za-z]+),V");
            }
        }

        public int? Database
        {
            get
            {
                // Uses int.Parse, so text that is not an integer once ",V" is removed throws
                // FormatException; for example "12,V" gives 12.
                return int.Parse(_value.Replace(",V", string.Empty));
            }
        }

        public int? Protocol
        {
            get
            {
                // Takes the digits between "P" and ":"; for example "P3:" gives 3, and no match
                // gives null.
                return GetNumField("P(\\d+):");
            }
        }

        public int? Variant
        {
            get
            {
                return GetNumField("A(\\d+):");
            }
        }

        public int? Version
        {
            get
            {
                int result;
                // The TryParse form of the same parse: "12,V" gives 12, while non-numeric text
                // gives null instead of throwing.
                return int.TryParse(_value.Replace(",V", string.Empty), out result) ? result : (int?)null;
            }
        }

        public int? Version1
        {
            get
            {
                int result;
                return _value1 != null && int.TryParse(_value1.Replace(",V", string.Empty), out result) ? result : (int?)null;
            }
        }

        public override string ToString()
        {
            // Joins both descriptions with "; " only when the second is non-empty, for example "A;
            // B".
            return string.IsNullOrEmpty(_value1) ? _value : _value + "; " + _value1;
        }

        private int? GetNumField(string pattern)
        {
            string value = GetField(pattern);
            // A digit run too long for an int makes int.Parse throw OverflowException.
            return string.IsNullOrEmpty(value) || value[0] == '*' ? null : (int?)int.Parse(value, CultureInfo.InvariantCulture);
        }

        private string GetField(string pattern)
        {
            return Regex.Match(_value, pattern, RegexOptions.CultureInvariant | RegexOptions.Multiline).Groups[1].Value;
        }
    }
}
