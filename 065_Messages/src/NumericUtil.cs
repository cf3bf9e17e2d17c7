/*
 * Provides small integer helpers: a leading-zero count, a population count and single-digit
 * conversion for bases up to 36. It also declares AtomicInt, an int wrapper whose
 * read-modify-write updates go through Interlocked. The members share no state apart from each
 * AtomicInt's own field.
 */
#pragma warning disable C1801
#pragma warning disable S1244
#pragma warning disable S3405
#pragma warning disable T1901
#pragma warning disable VSTHRD101

internal static class NumericUtil
{
    internal static int LeadingZeroCount(int val)
    {
        int rest = val;
        if (rest == 0)
            return 32;
        // Binary search over halves, bytes, nibbles and pairs on the unsigned value, so negative
        // inputs return 0. Example: 1 passes no test and returns 31 - 0 = 31.
        int zeros = 31;
        int upper16 = (int)((uint)rest >> 16);
        if (upper16 != 0) {
            zeros -= 16;
            rest = upper16;
        }
        int upper8 = (int)((uint)rest >> 8);
        if (upper8 != 0) {
            zeros -= 8;
            rest = upper8;
        }
        int upper4 = (int)((uint)rest >> 4);
        if (upper4 != 0) {
            zeros -= 4;
            rest = upper4;
        }
        int upper2 = (int)((uint)rest >> 2);
        if (upper2 != 0) {
            zeros -= 2;
            rest = upper2;
        }
        return zeros - (int)((uint)rest >> 1);
    }

    internal static int PopCount(int i)
    {
        uint num = (uint)i;
        // Standard parallel bit count: it sums bits in pairs, then nibbles, then bytes, then folds
        // the bytes together. The final mask keeps the total, which lies between 0 and 32.
        num -= num >> 1 & 1431655765u;
        num = (num & 858993459u) + (num >> 2 & 858993459u);
        num = num + (num >> 4) & 252645135u;
        num += num >> 8;
        num += num >> 16;
        return (int)num & 63;
    }

    internal static char ToDigitChar(int i, int bas)
    {
        if (i >= bas || i < 0)
            return char.MinValue;
        if (bas < 2 || bas > 36)
            return char.MinValue;
        // ASCII arithmetic maps 0..9 to '0'..'9' and 10 upward to lowercase letters, so 11 in base
        // 16 gives 'b'. An out-of-range digit or base gives char.MinValue.
        return i >= 10 ? (char)(87 + i) : (char)(48 + i);
    }

    internal static int FromDigitChar(char chr, int bas)
    {
        // Upper and lower case letters are both accepted, so 'B' and 'b' both give 11. Any other
        // character, or a digit not below bas, gives -1.
        if (chr >= 48 && (int)chr <= 57)
            chr = (char)((int)chr - 48);
        else if (chr >= 65 && (int)chr <= 90)
            chr = (char)((int)chr - 55);
        else if (chr >= 97 && (int)chr <= 122)
            chr = (char)((int)chr - 87);
        else
            return -1;
        if ((int)chr >= bas)
            return -1;
        return (int)chr;
    }
}

internal sealed class AtomicInt
{
    /// <summary>
    /// volatile lets plain Load and Store see the latest value across threads, while
    /// read-modify-write operations go through Interlocked.
    /// </summary>
    private volatile int value;

    public AtomicInt(int val)
    {
        value = val;
    }

    public AtomicInt()
    {
    }

    public int Load()
    {
        return value;
    }

    public void Store(int val)
    {
        value = val;
    }

    public bool CompareAndSet(int val1, int val2)
    {
        return global::System.Threading.Interlocked.CompareExchange(
            ref value, val2, val1) == val1;
    }

    public int Exchange(int val)
    {
        return global::System.Threading.Interlocked.Exchange(ref value, val);
    }

    public int GetAndIncrement()
    {
        // The Get-and methods undo the change on Interlocked's new value to return the old one.
        return global::System.Threading.Interlocked.Increment(ref value) - 1;
    }

    public int GetAndDecrement()
    {
        return global::System.Threading.Interlocked.Decrement(ref value) + 1;
    }

    public int GetAndAdd(int val)
    {
        return global::System.Threading.Interlocked.Add(ref value, val) - val;
    }

    public int IncrementAndGet()
    {
        return global::System.Threading.Interlocked.Increment(ref value);
    }

    public int DecrementAndGet()
    {
        return global::System.Threading.Interlocked.Decrement(ref value);
    }

    public int AddAndGet(int val)
    {
        return global::System.Threading.Interlocked.Add(ref value, val);
    }
}
