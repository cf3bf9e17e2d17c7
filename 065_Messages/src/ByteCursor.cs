#pragma warning disable C1801
#pragma warning disable S1104
#pragma warning disable S1227
#pragma warning disable T1901
#pragma warning disable VSTHRD101

internal sealed partial class ByteCursor
{
    private readonly byte[] buffer;
    private int position;

    /// <summary>
    /// Position zero is refused, so an offset of zero can never name a valid slice; the position
    /// must also lie inside the buffer.
    /// </summary>
    internal ByteCursor(byte[] buf, int pos)
    {
        if (pos <= 0)
            throw new global::Ace.InternalErrorException(12722688);
        if (pos >= buf.Length)
            throw new global::Ace.InternalErrorException(12722689);
        buffer = buf;
        position = pos;
    }

    internal int GetPosition()
    {
        return position;
    }

    public ByteCursor Clone()
    {
        return new ByteCursor(buffer, position);
    }

    internal ByteCursor Offset(int idx, int len)
    {
        // Moves by whole elements: for example idx 3 and len 4 advance 12 bytes.
        return new ByteCursor(buffer, position + idx * len);
    }

    internal bool IsNull()
    {
        if (position >= buffer.Length)
            throw new global::Ace.InternalErrorException(12723981);
        return buffer[position] == 0;
    }

    internal bool IsNegative()
    {
        if (position >= buffer.Length)
            throw new global::Ace.InternalErrorException(13043968);
        // Bit 6 of the first byte is the sign flag of the variable-length number format read by
        // ReadBoundedNumber.
        return (buffer[position] & 64) != 0;
    }

    /// <summary>
    /// Advances past one variable-length number by following continuation bits; there is no bounds
    /// check, so the number must end inside the buffer.
    /// </summary>
    internal ByteCursor SkipVarint()
    {
        byte[] numArray;
        int index;
        do {
            numArray = buffer;
            index = position;
            position = index + 1;
        }
        while ((numArray[index] & 128) != 0);
        return this;
    }

    internal int ReadCheckedInt(bool zero)
    {
        int min = global::System.Decimal.ToInt32(ReadBoundedNumber(0M, (global::System.Decimal)(buffer.Length - 1)));
        // Offsets below 16 are refused; with zero set, a value of zero is allowed as well.
        if (min < 16 && (!zero || zero && min != 0))
            throw new global::Ace.InternalErrorException(12845824);
        return min;
    }

    internal int ReadInt32()
    {
        return global::System.Decimal.ToInt32(ReadBoundedNumber(0M, new global::System.Decimal(int.MaxValue)));
    }

    internal ByteCursor ReadSlice()
    {
        int pos = ReadCheckedInt(false);
        return new ByteCursor(buffer, pos);
    }

    internal string ReadString()
    {
        int startIndex = position;
        // Scans to the zero terminator, which must lie inside the buffer; the result excludes the
        // terminator.
        while (buffer[position] != (byte)0) {
            int next = position + 1;
            position = next;
            if (next >= buffer.Length)
                throw new global::Ace.InternalErrorException(12722704);
        }

        return System.Text.Encoding.UTF8.GetString(buffer, startIndex, position - startIndex);
    }

    /// <summary>
    /// Returns a negative value when the stored string ends first, the byte difference at the first
    /// mismatch, 0 on an exact match, and 1 when seq is a strict prefix.
    /// </summary>
    internal int ComparePrefix(byte[] seq)
    {
        int length = seq.Length;
        for (int index = 0; index < length; ++index) {
            if (position + index >= buffer.Length)
                throw new global::Ace.InternalErrorException(12722944);
            int stored = buffer[position + index];
            if (stored == 0)
                return -1;
            int difference = stored - seq[index];
            if (difference != 0)
                return difference;
        }
        if (position + length >= buffer.Length)
            throw new global::Ace.InternalErrorException(12722945);
        return buffer[position + length] == 0 ? 0 : 1;
    }

    /// <summary>
    /// The first byte holds 6 value bits, bit 6 as sign and bit 7 as continuation, and later bytes
    /// 7 value bits each. A negative number starts from -64, so 0x7F decodes to -1 and 0x81 0x05
    /// decodes to 133.
    /// </summary>
    internal global::System.Decimal ReadBoundedNumber(
        global::System.Decimal min,
        global::System.Decimal max)
    {
        if (position >= buffer.Length)
            throw new global::Ace.InternalErrorException(12846338);
        global::System.Decimal num = 0M;
        global::System.Predicate<global::System.Decimal> check = PredicateCache.CompletePredicate ??
            (PredicateCache.CompletePredicate = new global::System.Predicate<global::System.Decimal>(PredicateCache.Instance.IsPositiveOverflow));
        if ((buffer[position] & 64) != 0) {
            num = new global::System.Decimal(-64);
            check = PredicateCache.NegativePredicate ??
                (PredicateCache.NegativePredicate = new global::System.Predicate<global::System.Decimal>(PredicateCache.Instance.IsNegativeOverflow));
        }
        num += (global::System.Decimal)((byte)((uint)buffer[position] & 63U));
        while ((buffer[position++] & 128) != 0) {
            if (position >= buffer.Length)
                throw new global::Ace.InternalErrorException(12846340);
            // Overflow is checked before each multiply by 128, so the accumulator cannot grow past
            // what the predicates allow.
            if (check.Invoke(num))
                throw new global::Ace.InternalErrorException(12846341);
            num *= new global::System.Decimal(128);
            num += (global::System.Decimal)((byte)((uint)buffer[position] & (uint)sbyte.MaxValue));
        }
        // Range is checked only after full decoding, and position has already moved past the
        // number when this throws.
        if (num < min || num > max)
            throw new global::Ace.InternalErrorException(12846342);
        return num;
    }

    [global::System.Serializable]
    private sealed partial class PredicateCache
    {
        public static global::System.Predicate<global::System.Decimal> CompletePredicate;
        public static global::System.Predicate<global::System.Decimal> NegativePredicate;
        public static readonly PredicateCache Instance = new PredicateCache();
    }
}
