/// <summary>
/// Holds three values of one type in fields that paired Get/Set methods read and write; the
/// constructor stores its arguments through the setters in the order first, second, third.
/// </summary>
internal sealed class Triple<T0>
{
    private T0 first;
    private T0 second;
    private T0 third;

    public Triple(T0 a, T0 b, T0 c)
    {
        this.SetFirst(a);
        this.SetSecond(b);
        this.SetThird(c);
    }

    /// <summary>The first value is the range's start, the second its end.</summary>
    public T0 Start { get { return GetFirst(); } }
    public T0 End { get { return GetSecond(); } }

    public T0 GetFirst()
    {
        return this.first;
    }

    public void SetFirst(T0 a)
    {
        this.first = a;
    }

    public T0 GetSecond()
    {
        return this.second;
    }

    public void SetSecond(T0 a)
    {
        this.second = a;
    }

    public T0 GetThird()
    {
        // The third value has no range alias, so only GetThird and SetThird reach it.
        return this.third;
    }

    public void SetThird(T0 a)
    {
        this.third = a;
    }
}
