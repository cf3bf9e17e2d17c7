/// <summary>
/// Immutable pair of two values with value equality: two pairs are equal when both parts are equal
/// by their types' default comparers, and the hash code combines both parts the same way, so pairs
/// work as dictionary or set keys.
/// </summary>
internal sealed class Pair<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;

    [System.Diagnostics.DebuggerHidden]
    public Pair(T0 first, T1 second)
    {
        this.first = first;
        this.second = second;
    }

    public T0 GetFirst()
    {
        return this.first;
    }

    public T1 GetSecond()
    {
        return this.second;
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        Pair<T0, T1> other = obj as Pair<T0, T1>;
        // The as cast accepts only a Pair with the same type arguments, so null or any other
        // object gives false; null parts compare equal to null.
        return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.first, other.first) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.second, other.second);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Seeds with one constant, adds the first hash, multiplies by another constant and adds
        // the second, so swapping the parts usually changes the result; the arithmetic wraps on
        // overflow in the default unchecked context.
        return (-1743382927 + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.second);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // Null parts are passed to the format as null.
        return string.Format(StringLookup.Lookup(653568808), new object[]
        {
            (this.first != null) ? this.first.ToString() : null,
            (this.second != null) ? this.second.ToString() : null
        });
    }
}
