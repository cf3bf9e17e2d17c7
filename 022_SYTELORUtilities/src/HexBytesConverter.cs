namespace SYTELOR.Utilities
{
    using System;
    using System.Globalization;
    using System.Text;
    using SYTELOR.Utilities.Api;

    /// <summary>
    /// Converts between byte arrays and their hexadecimal text (two digits a byte).
    /// </summary>
    internal sealed class HexBytesConverter : IHexBytesConverter
    {
        /// <summary>
        /// Fails on an odd number of digits, a character that is not a hex digit, or a byte count
        /// outside minLen..maxLen.
        /// </summary>
        public bool TryParse(string input, int minLen, int maxLen, out byte[] result)
        {
            result = null;
            if (input == null || input.Length % 2 != 0)
            {
                return false;
            }
            int count = input.Length / 2;
            if (count < minLen || count > maxLen)
            {
                return false;
            }
            byte[] bytes = new byte[count];
            for (int index = 0; index < count; index++)
            {
                if (!byte.TryParse(input.Substring(index * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out bytes[index]))
                {
                    return false;
                }
            }
            result = bytes;
            return true;
        }

        public string ConvertToString(byte[] input)
        {
            StringBuilder text = new StringBuilder(input.Length * 2);
            foreach (byte value in input)
            {
                text.Append(value.ToString("X2", CultureInfo.InvariantCulture));
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// Writes text as ASCII bytes into a buffer, padding the rest with zeros.
    /// </summary>
    internal sealed class Ascii2BytesEncoder : IAscii2BytesEncoder
    {
        /// <summary>
        /// Fails when the text is longer than the buffer or holds a character outside ASCII.
        /// </summary>
        public bool TryEncode(string value, byte[] buffer)
        {
            if (value == null || value.Length > buffer.Length)
            {
                return false;
            }
            foreach (char character in value)
            {
                if (character > 127)
                {
                    return false;
                }
            }
            Array.Clear(buffer, 0, buffer.Length);
            Encoding.ASCII.GetBytes(value, 0, value.Length, buffer, 0);
            return true;
        }
    }
}
