using System.Threading;

/// <summary>
/// A reference that threads read, replace and compare-and-set atomically.
/// </summary>
internal sealed class AtomicSlot<T> where T : class
{
    private T _value;

    internal T Get()
    {
        return Volatile.Read(ref _value);
    }

    internal void Set(T value)
    {
        Volatile.Write(ref _value, value);
    }

    internal T Exchange(T value)
    {
        return Interlocked.Exchange(ref _value, value);
    }

    /// <summary>
    /// Stores value only if the slot holds expected; returns whether it did.
    /// </summary>
    internal bool CompareAndSet(T expected, T value)
    {
        return Interlocked.CompareExchange(ref _value, value, expected) == expected;
    }

    /// <summary>
    /// Stores value only if the slot holds expected; returns the value found.
    /// </summary>
    internal T CompareExchange(T expected, T value)
    {
        return Interlocked.CompareExchange(ref _value, value, expected);
    }
}

/// <summary>
/// A flag that threads compare-and-set atomically.
/// </summary>
internal sealed class AtomicFlag
{
    private int _value;

    internal AtomicFlag(bool value)
    {
        _value = value ? 1 : 0;
    }

    internal bool CompareAndSet(bool expected, bool value)
    {
        int comparand = expected ? 1 : 0;
        return Interlocked.CompareExchange(ref _value, value ? 1 : 0, comparand) == comparand;
    }
}

/// <summary>
/// A 64-bit value read and replaced atomically; Next counts up to the maximum and wraps to 0.
/// </summary>
internal sealed class SequenceCounter
{
    private readonly long _maximum;
    private long _value;

    internal SequenceCounter()
        : this(long.MaxValue)
    {
    }

    internal SequenceCounter(long maximum)
    {
        _maximum = maximum;
    }

    internal long Get()
    {
        return Interlocked.Read(ref _value);
    }

    internal void Set(long value)
    {
        Interlocked.Exchange(ref _value, value);
    }

    internal long Exchange(long value)
    {
        return Interlocked.Exchange(ref _value, value);
    }

    internal long Next()
    {
        long current, next;
        do
        {
            current = Interlocked.Read(ref _value);
            next = current >= _maximum ? 0 : current + 1;
        }
        while (Interlocked.CompareExchange(ref _value, next, current) != current);

        return next;
    }
}
