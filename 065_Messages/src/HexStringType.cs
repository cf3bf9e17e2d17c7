/*
 * Encodes and decodes strings of hex-style digits packed two per byte, low nibble first, using an
 * alphabet chosen by the type record. The record also sets a length mode: 0 stores exactly size*2
 * digits, 1 puts a digit count in the first byte, and 2 does the same and prefills the data bytes
 * with 255. GetStatus and GetValue unpack bytes into characters the same way; GetStatus reports
 * problems as statuses while GetValue throws. WriteHexChars performs the reverse packing and hands
 * the bytes to WriteBytes.
 */
using  System;
using  System.Globalization;
using  Ace;

internal sealed class HexStringType : CodecBase {
    private readonly HexDigits digits;
    /// <summary>
    /// Holds only 0, 1 or 2, since the constructor throws on any other record value.
    /// </summary>
    private readonly byte lengthMode;
    internal HexStringType(MetadataReader reader, EncodedPacket packet, BufferReader record) : base(reader, packet) {
        digits = HexDigits.FromKind(record.ReadUInt24());
        switch (record.ReadUInt24()) {
        case 0:
            lengthMode = 0;
            return;
        case 1:
            lengthMode = 1;
            return;
        case 2:
            lengthMode = 2;
            return;
        default:
            throw new InternalErrorException(9570820);
        }
    }
    private bool IsLengthPrefixed() {
        return lengthMode != 0;
    }
    private bool IsPadded() {
        return lengthMode == 2;
    }
    internal override int GetEncodedLength(byte[] buffer, int offset, int length) {
        // Reads the first byte as a digit count, rounds up to whole bytes and adds the count byte:
        // 5 digits give (5+1)/2+1 = 4 bytes.
        return ((buffer[offset] & 255) + 1) / 2 + 1;
    }
    internal override Ace.PropertyStatus GetStatus(BufferReader reader, int index) {
        // The size is measured on a copy of the reader, and a size of -1 reports Undefined before
        // any bytes are read.
        if (GetByteSize(reader.Copy()) == -1) return PropertyStatus.Undefined;
        byte[] bytes = ReadBytes(reader, index);
        int position, charIndex, digitIndex;
        int digitCount = bytes.Length * 2;
        position = 0;
        if (IsLengthPrefixed()) {
            if (bytes.Length == 0) throw new InternalErrorException(9570821);
            digitCount = bytes[0] & 255;
            // Rejects a count needing more bytes than follow the prefix: with 3 bytes, a count of
            // 4 needs 2 (<3, valid) but a count of 5 needs 3 (>=3, Invalid).
            if ((digitCount + 1) / 2 >= bytes.Length) return PropertyStatus.Invalid;
            position = 1;
        }
        char[] chars = new char[(bytes.Length - position) * 2];
        charIndex = 0;
        // Every byte yields two characters, low nibble first, so the array may hold one padding
        // character beyond an odd count.
        while (position < bytes.Length) {
            int value = bytes[position++];
            chars[charIndex++] = digits.GetDigit(value & 15);
            chars[charIndex++] = digits.GetDigit((value >> 4) & 15);
        }
        // Only the first digitCount characters are checked, so padding nibbles past the count
        // never make the value Invalid; a char 0 from GetDigit does.
        for (digitIndex = 0; digitIndex < digitCount; ++digitIndex) if (chars[digitIndex] == 0) return PropertyStatus.Invalid;
        return PropertyStatus.No_error;
    }
    internal override void Describe(AttributeMap attributes, BufferReader reader) {
        attributes.WithLabel(StringTable.we(126760980));
        attributes.WithTitle(digits.GetAlphabet());
        attributes.WithFlag(StringTable.we(126761023));
        int size = GetByteSize(reader);
        if (IsLengthPrefixed()) {
            // The count byte can express at most 255, so a field whose data bytes could hold more
            // digits than that is rejected.
            int maxDigits = (size - 1) * 2;
            if (maxDigits > 255) throw new InternalErrorException(9570822);
            attributes.WithNote(StringTable.we(126761155) + maxDigits.ToString());
        } else attributes.WithNote(System.Convert.ToString(size * 2, System.Globalization.CultureInfo.InvariantCulture));
    }
    internal override object GetValue(BufferReader reader, int index, object type) {
        byte[] bytes = ReadBytes(reader, index);
        int digitCount = bytes.Length * 2;
        int position = 0;
        if (IsLengthPrefixed()) {
            if (bytes.Length == 0) throw new InternalErrorException(9570823);
            digitCount = bytes[0] & 255;
            // Same rule as in GetStatus, but an inconsistent count here throws instead of
            // returning Invalid.
            if ((digitCount + 1) / 2 >= bytes.Length) throw new Ace.InternalErrorException(9570824);
            ++position;
        }
        char[] chars = new char[(bytes.Length - position) * 2];
        int charIndex = 0;
        while (position < bytes.Length) {
            int value = bytes[position++];
            chars[charIndex++] = digits.GetDigit(value & 15);
            chars[charIndex++] = digits.GetDigit((value >> 4) & 15);
        }
        // A char[] request gets exactly digitCount characters; null or string gets a string of the
        // same characters, and any other type throws ArgumentException.
        if (type == typeof(char[])) {
            char[] result = new char[digitCount];
            if (digitCount > 0) Array.Copy(chars, 0, result, 0, digitCount);
            return result;
        }
        if (type == null || type == typeof(string)) return new System.Text.StringBuilder().Append(chars, 0, digitCount).ToString();
        throw new System.ArgumentException(ErrorMessages2.xr(), StringTable.we(126761172));
    }
    /// <summary>
    /// Accepts only char[] or string; a string is converted to its characters, and anything else
    /// throws ArgumentException.
    /// </summary>
    internal override void SetPropertyValue(BufferReader reader, int index, object value) {
        char[] chars = value as char[];
        if (chars != null) {
            WriteHexChars(reader, index, chars);
            return;
        }
        string text = value as string;
        if (text != null) {
            WriteHexChars(reader, index, text.ToCharArray());
            return;
        }
        throw new System.ArgumentException(ErrorMessages2.xr(), StringTable.we(126761183));
    }
    internal void WriteHexChars(BufferReader reader, int index, char[] chars) {
        int charIndex;
        byte[] bytes;
        int digit;
        int size = GetByteSize(reader.Copy());
        // A size of -1 means no fixed byte size is known, so there is nowhere to write and the
        // call throws.
        if (size == -1) throw new InternalErrorException(13042177);
        bytes = new byte[size];
        int digitCount, fillIndex, maxDigits, start;
        if (IsLengthPrefixed()) {
            maxDigits = (size - 1) * 2;
            if (maxDigits > 255) throw new InternalErrorException(9570825);
            digitCount = chars.Length;
            // In prefixed modes any length from 0 up to maxDigits is accepted, and the length
            // itself goes into the count byte.
            if (digitCount > maxDigits) throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages2.wz(), chars.Length));
            bytes[0] = (byte) chars.Length;
            // Prefill leaves 255 in bytes beyond the digits: size 4 with digits at alphabet
            // indices 1, 2, 3 gives bytes 3, 0x21, 0x03, 0xFF.
            if (IsPadded()) for (fillIndex = 1; fillIndex < bytes.Length; ++fillIndex) bytes[fillIndex] = 255;
            start = 1;
        } else {
            digitCount = size * 2;
            // Unprefixed fields need exactly size*2 characters; shorter or longer input throws.
            if (chars.Length != digitCount) throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages2.wy(), chars.Length));
            start = 0;
        }
        for (charIndex = 0; charIndex < digitCount; ++charIndex) {
            digit = digits.IndexOfDigit(chars[charIndex]);
            if (digit == -1) throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages2.xh(), chars[charIndex]));
            if (digit < 0 || digit > 15) throw new Ace.InternalErrorException(9570826);
            int byteIndex = start + charIndex / 2;
            // An even position assigns the whole byte (clearing its high nibble) and the following
            // odd position ORs into the high nibble, so the characters must be handled in order.
            if ((charIndex & 1) == 0) bytes[byteIndex] = (byte) digit; else bytes[byteIndex] |= (byte) (digit << 4);
        }
        WriteBytes(reader, index, bytes);
    }
}
