/*
 * Immutable pair of two values with value equality: two pairs are equal when both elements are
 * equal under their types' default comparers. The hash code uses those same comparers, so equal
 * pairs always hash alike.
 */
using System;

internal sealed class Pair2<T0, T1> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;
    [System.Diagnostics.DebuggerHidden]
    public Pair2(T0 first, T1 second) {
        this.first = first;
        this.second = second;
    }
    public T0 GetFirst() {
        return this.first;
    }
    public T1 GetSecond() {
        return this.second;
    }
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        // The as cast yields null for anything that is not a Pair2 with exactly these type
        // arguments, so such objects are never equal; null elements compare equal to null.
        Pair2<T0, T1> other = obj as Pair2<T0, T1>;
        return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.first, other.first) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.second, other.second);
    }
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // The first element's hash is offset and scaled before the second is added, so swapping
        // the two elements usually changes the hash.
        return (-487023944 + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.second);
    }
    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        string format = StringTable.Get(-649239434);
        object[] args = new object[2];
        T0 firstValue = this.first;
        // Each element is turned into text here, and a null element is passed to the format as a
        // null argument.
        args[0] = firstValue != null ? firstValue.ToString() : null;
        T1 secondValue = this.second;
        args[1] = secondValue != null ? secondValue.ToString() : null;
        return string.Format(format, args);
    }
}
