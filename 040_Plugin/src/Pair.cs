/*
 * An immutable two-value pair with value equality. Equals and GetHashCode compare both members
 * through their default EqualityComparer, so null members compare equal and a pair of another
 * generic type never matches.
 */
using System;
using System.Collections.Generic;

internal sealed class Pair<T0, T1>
{
    private readonly T0 first;
    private readonly T1 second;

    public Pair(T0 firstValue, T1 secondValue)
    {
        first = firstValue;
        second = secondValue;
    }

    public T0 GetFirst()
    {
        return first;
    }

    public T1 GetSecond()
    {
        return second;
    }

    public override bool Equals(object obj)
    {
        Pair<T0, T1> other = obj as Pair<T0, T1>;
        return other != null && EqualityComparer<T0>.Default.Equals(first, other.first)
            && EqualityComparer<T1>.Default.Equals(second, other.second);
    }

    public override int GetHashCode()
    {
        return (1910384936
            + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295
            + EqualityComparer<T1>.Default.GetHashCode(second);
    }

    public override string ToString()
    {
        // Null members are passed to the format string as null rather than as text.
        return string.Format((IFormatProvider)null, ResourceStringDecoder.GetString(-523749361),
            first?.ToString(), second?.ToString());
    }
}
