/*
 * Stores a left and a right value immutably and defines value equality over both. The hash is
 * built from the two default-comparer hashes, and ToString formats the pair.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Pair<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 _t0;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 _t1;

    [DebuggerHidden]
    public Pair(T0 t0, T1 t1)
    {
        _t0 = t0;
        _t1 = t1;
    }

    public T0 GetLeft() => _t0;

    public T1 GetRight() => _t1;

    [DebuggerHidden]
    public override bool Equals(object that)
    {
        var thatTyped = that as Pair<T0, T1>;

        return thatTyped != null
            && EqualityComparer<T0>.Default.Equals(_t0, thatTyped._t0)
            && EqualityComparer<T1>.Default.Equals(_t1, thatTyped._t1);
    }

    /// <summary>
    /// The seed is added to the left hash before multiplying, then the right hash is added, so
    /// swapping the two values usually changes the result.
    /// </summary>
    [DebuggerHidden]
    public override int GetHashCode() => (1910384936
        + EqualityComparer<T0>.Default.GetHashCode(_t0))
        * -1521134295
        + EqualityComparer<T1>.Default.GetHashCode(_t1);

    [DebuggerHidden]
    public override string ToString() => string.Format((IFormatProvider)null, ResourceKeys.rb(1258784375), _t0?.ToString(), _t1?.ToString());
}
