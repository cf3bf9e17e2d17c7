// Joined from EvteTix 012 (Triple.cs): the three values ValueConstraint hands to DeviceConfigurator's selectors (DelegateCache).
/// <summary>
/// Holds three mutable values of one type; nothing ties them together.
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
        return this.third;
    }

    public void SetThird(T0 a)
    {
        this.third = a;
    }
}
