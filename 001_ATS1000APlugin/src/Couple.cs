/*
 * Holds two read-only values and compares instances by value. Equals and GetHashCode both go
 * through the default equality comparers, so a Couple can serve as a dictionary or set key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Couple<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 _first;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 _second;

    [DebuggerHidden]
    public Couple(T0 first, T1 second)
    {
        _first = first;
        _second = second;
    }

    public T0 GetFirst() => _first;

    public T1 GetSecond() => _second;

    [DebuggerHidden]
    public override bool Equals(object that)
    {
        // The as-cast gives null for null or for any other type, including a Couple with other
        // type arguments, so those compare unequal.
        var thatTyped = that as Couple<T0, T1>;

        return thatTyped != null
            && EqualityComparer<T0>.Default.Equals(_first, thatTyped._first)
            && EqualityComparer<T1>.Default.Equals(_second, thatTyped._second);
    }

    [DebuggerHidden]
    public override int GetHashCode() => (-81410696
        + EqualityComparer<T0>.Default.GetHashCode(_first))
        * -1521134295
        + EqualityComparer<T1>.Default.GetHashCode(_second);

    [DebuggerHidden]
    public override string ToString() => string.Format((IFormatProvider)null, ResourceKeys.rb(1258784351), _first?.ToString(), _second?.ToString());
}
