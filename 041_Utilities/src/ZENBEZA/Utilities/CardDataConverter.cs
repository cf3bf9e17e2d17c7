/*
 * Converts 15-byte card data to and from dotted decimal text in two layouts, and reads a card
 * number out of the bytes. Parse picks the layout by pattern, trying the fifteen-group basic
 * layout before the extended one. ParseExact and ToString dispatch on format code 0 or 1, which
 * can also be given as a Config.Format. In the extended layout data[0] is a type and data[1] a
 * length in bits, and the value bytes are printed from data[2] with the most significant first.
 * ToExtendedString and ToC4 share the same type table, and ToExtendedString and ParseExtended both
 * use HaveTrailingZeros to check the unused bits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ZENBEZA.Utilities
{
    public static class CardDataConverter
    {
        /// <summary>
        /// Format codes taken by ParseExact and ToString; the Config.Format overloads cast to these
        /// integers.
        /// </summary>
        private const int FormatBasic = 0;
        private const int FormatExtended = 1;
        /// <summary>
        /// Every parse result has this many bytes. For types other than 5, ToExtendedString reads
        /// positions up to index 14.
        /// </summary>
        private const int DataLength = 15;

        /// <summary>
        /// Basic text is the 15 bytes as dotted groups of up to three digits, as ToBasicString
        /// prints them; a group above 255 passes the pattern and fails when parsed.
        /// </summary>
        private static readonly Regex BasicRe = new Regex(@"^\d{1,3}(\.\d{1,3}){14}$");
        /// <summary>
        /// Matches one or more dotted groups, so it also matches every basic string; that is why
        /// DetectFormat tests BasicRe first. Group count and byte range are left to ParseExtended.
        /// </summary>
        private static readonly Regex ExtendedRe = new Regex(@"^\d{1,3}(\.\d{1,3})*$");

        public static bool IsBasicCardNo(string textData)
        {
            // Null or empty text counts as not a card number, and the null check keeps IsMatch
            // from throwing on null.
            return !string.IsNullOrEmpty(textData) && BasicRe.IsMatch(textData);
        }

        /// <summary>
        /// Returns a format code for matching text. Anything else throws ArgumentException, such as
        /// text with letters or an empty group as in "1..2".
        /// </summary>
        private static int DetectFormat(string x)
        {
            if (BasicRe.IsMatch(x))
            {
                return FormatBasic;
            }
            if (ExtendedRe.IsMatch(x))
            {
                return FormatExtended;
            }
            throw new ArgumentException();
        }

        public static string ToString(int format, byte[] data)
        {
            // All-zero data, including an empty array, means no card and gives null before the
            // format code is looked at. So an unsupported code with zero data returns null instead
            // of throwing.
            if (!Array.Exists(data, b => b != 0))
            {
                return null;
            }

            switch (format)
            {
                case FormatBasic:
                    return ToBasicString(data);
                case FormatExtended:
                    return ToExtendedString(data);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns the bit length and the invariant decimal text of the card value. It returns (0,
        /// null) when the type byte is unknown, the length is over 56 bits, or any bit past the
        /// length is set.
        /// </summary>
        public static KeyValuePair<int, string> ToC4(byte[] data)
        {
            int bits, start;
            bool trailingZerosRequired;
            // Types 0, 1 and 4 hold the bit count in data[1], type 2 counts it in units of 4 and
            // type 3 in units of 8, so type 3 with data[1] = 7 gives 56 bits. Type 5 is fixed at
            // 40 bits from data[1] and skips the trailing checks.
            switch (data[0])
            {
                case 0:
                case 1:
                case 4:
                    start = 2;
                    bits = data[1];
                    trailingZerosRequired = true;
                    break;
                case 2:
                    start = 2;
                    bits = 4 * data[1];
                    trailingZerosRequired = true;
                    break;
                case 3:
                    start = 2;
                    bits = 8 * data[1];
                    trailingZerosRequired = true;
                    break;
                case 5:
                    start = 1;
                    bits = 40;
                    trailingZerosRequired = false;
                    break;
                default:
                    return new KeyValuePair<int, string>(0, null);
            }

            if (bits > 56)
            {
                return new KeyValuePair<int, string>(0, null);
            }
            // One past the last value byte. For 26 bits from start 2 this is 2 + 4 = 6, so
            // data[2]..data[5] are read.
            int fullBytes = start + ((bits + 7) / 8);

            if (trailingZerosRequired)
            {
                // Every byte after the value must be zero, up to the end of whatever array is
                // passed.
                for (int i = fullBytes; i < data.Length; ++i)
                {
                    if (data[i] != 0x00)
                    {
                        return new KeyValuePair<int, string>(0, null);
                    }
                }

                // Bits above the length in the last value byte must be clear. For 26 bits the mask
                // is (1 << 2) - 1 = 3, so data[5] may use only its low two bits; a whole-byte
                // length gives mask 0 and skips this test.
                int zeroMask = (1 << (bits % 8)) - 1;
                if (zeroMask != 0)
                {
                    if ((data[fullBytes - 1] & ~zeroMask) != 0)
                    {
                        return new KeyValuePair<int, string>(0, null);
                    }
                }
            }

            ulong value = 0;
            // The value is little-endian: the byte at start is least significant. At most 7 bytes
            // are read, so the shift stays below 64.
            for (int i = start, shift = 0; i < fullBytes; ++i, shift += 8)
            {
                ulong tmp = data[i];
                tmp <<= shift;
                value += tmp;
            }

            // Above 48 bits, the seventh value byte moves to the lowest place and the other six
            // shift up by 8, the same order the extended text uses. For example, bytes
            // 1,0,0,0,0,0,2 give 2·2^48 + 1, which is formatted as 2 + 1·256 = 258.
            ulong formattedValue = bits <= 48 ? value : ((value >> 48) & 0xff) | ((value & 0x0000ffffffffffff) << 8);
            return new KeyValuePair<int, string>(bits, formattedValue.ToString(CultureInfo.InvariantCulture));
        }

        public static byte[] Parse(string textData)
        {
            // Null or empty text gives 15 zero bytes instead of an error.
            return
                string.IsNullOrEmpty(textData) ?
                    new byte[DataLength] :
                    ParseExact(DetectFormat(textData), textData);
        }

        /// <summary>
        /// The enum is cast to its integer, so only members equal to 0 or 1 are accepted below.
        /// </summary>
        public static byte[] ParseExact(ZENBEZA.Config.Format format, string textData)
        {
            return ParseExact((int)format, textData);
        }

        public static string ToString(ZENBEZA.Config.Format format, byte[] data)
        {
            return ToString((int)format, data);
        }

        /// <summary>
        /// Any code other than 0 or 1 throws NotSupportedException.
        /// </summary>
        public static byte[] ParseExact(int format, string textData)
        {
            switch (format)
            {
                case FormatBasic:
                    return ParseBasic(textData);
                case FormatExtended:
                    return ParseExtended(textData);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Joins every byte of the array as decimal with dots, whatever the array's length.
        /// </summary>
        private static string ToBasicString(byte[] x)
        {
            StringBuilder xw = new StringBuilder();
            xw.Append(x[0].ToString());
            for (int i = 1; i < x.Length; ++i)
            {
                xw.Append('.').Append(x[i]);
            }
            return xw.ToString();
        }

        private static string ToExtendedString(byte[] x)
        {
            // Type 5 prints the fixed prefix 5.255, then data[5] down to data[1]; later bytes are
            // not written.
            if (x[0] == 5)
            {
                StringBuilder wc = new StringBuilder("5.255");
                return wc
                    .Append('.').Append(x[5]).Append('.')
                    .Append(x[4]).Append('.')
                    .Append(x[3]).Append('.')
                    .Append(x[2]).Append('.')
                    .Append(x[1])
                    .ToString();
            }

            int bits = 0;
            // Uses the same length table as ToC4; any other type byte falls back to the basic
            // layout.
            switch (x[0])
            {
                case 0:
                case 1:
                case 4:
                    bits = x[1];
                    break;
                case 2:
                    bits = 4 * x[1];
                    break;
                case 3:
                    bits = 8 * x[1];
                    break;
                default:
                    return ToBasicString(x);
            }

            // A length over 56 or a set bit past the length falls through to the basic layout at
            // the end.
            if (bits <= 56 && HaveTrailingZeros(bits, x, 2))
            {
                // HaveTrailingZeros looks only at data[2]..data[7]. This line adds that
                // data[9]..data[14] must be zero, and data[8] too unless the length is over 48,
                // where data[8] is the seventh value byte.
                if ((bits <= 48 && x[8] != 0) || x[9] != 0 || x[10] != 0 || x[11] != 0 || x[12] != 0 || x[13] != 0 || x[14] != 0)
                {
                    return ToBasicString(x);
                }

                // Prints the bit count, then data[7] down to data[2]. For example, 26 bits with
                // data[2..5] = 1, 2, 3, 1 gives "26.0.0.1.3.2.1". The type byte is not written.
                StringBuilder wd = new StringBuilder()
                    .Append(bits)
                    .Append('.')
                    .Append(x[7]).Append('.')
                    .Append(x[6]).Append('.')
                    .Append(x[5]).Append('.')
                    .Append(x[4]).Append('.')
                    .Append(x[3]).Append('.')
                    .Append(x[2]);
                // Lengths of 49 to 56 bits add data[8] as a seventh group.
                if (bits > 48)
                {
                    wd.Append('.').Append(x[8]);
                }
                return wd.ToString();
            }

            return ToBasicString(x);
        }

        private static byte[] ParseBasic(string textData)
        {
            var out8 = new byte[DataLength];
            if (textData != null && textData.Length > 0)
            {
                var splitted = textData.Split('.');
                // Each group is parsed as a byte in the invariant culture, and a group over 255
                // throws OverflowException. Groups after the fifteenth are ignored, and missing
                // ones stay zero.
                for (int i = 0; i < splitted.Length && i < out8.Length; ++i)
                {
                    out8[i] = byte.Parse(splitted[i], CultureInfo.InvariantCulture);
                }
            }
            return out8;
        }

        private static byte[] ParseExtended(string textData)
        {
            var out8 = new byte[DataLength];
            if (textData == null)
            {
                return out8;
            }
            if (textData.Length == 0)
            {
                return out8;
            }

            string[] splitted = textData.Split('.');
            // The first group is the bit count. A value over 255 throws OverflowException, and 57
            // to 255 end in ArgumentException.
            byte bitCount = byte.Parse(splitted[0], CultureInfo.InvariantCulture);
            if (bitCount <= 56)
            {
                // Six value groups are required, or seven when the count is 49 to 56. So "26.…"
                // needs 7 groups in all and "56.…" needs 8.
                int dataBytes = Math.Max(6, (bitCount + 7) / 8);
                if (splitted.Length == 1 + dataBytes)
                {
                    // Parsed text is always stored as type 0, whatever type produced it.
                    out8[0] = 0;
                    out8[1] = bitCount;
                    // Group 1 is most significant and lands in data[7], while group 6 lands in
                    // data[2], undoing ToExtendedString's order.
                    for (int i = 1; i <= 6; ++i)
                    {
                        out8[8 - i] = byte.Parse(splitted[i], CultureInfo.InvariantCulture);
                    }
                    // Runs only when there is a seventh group, which goes to data[8].
                    for (int i = 7; i <= dataBytes; ++i)
                    {
                        out8[i + 1] = byte.Parse(splitted[i], CultureInfo.InvariantCulture);
                    }
                    // Rejects text with bits past the count, such as 4 in data[5] for 26 bits.
                    if (HaveTrailingZeros(bitCount, out8, 2))
                    {
                        return out8;
                    }
                }
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Treats the six bytes from start as 48 little-endian bits. A byte whose first bit is at
        /// or past bits must be zero, and the byte holding bit bits - 1 must be below 1 &lt;&lt;
        /// (bits - its first bit); for 26 bits, x[start + 3] must be under 4. At 48 bits or more,
        /// neither test touches any byte.
        /// </summary>
        private static bool HaveTrailingZeros(int bits, byte[] x, int start)
        {
            for (int i = 0; i < 6; i++)
            {
                int bBgn = i * 8;
                int bEnd = bBgn + 7;
                if (bBgn >= bits && x[start + i] != 0)
                {
                    return false;
                }

                if (bEnd >= bits)
                {
                    int len = bits - bBgn;
                    int bnd = 1 << len;
                    if (x[start + i] >= bnd)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
