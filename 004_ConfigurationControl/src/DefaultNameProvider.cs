/// <summary>
/// Gives the base constructor one StringTable entry and returns another from GetName.
/// </summary>
internal sealed class DefaultNameProvider : NamedComponentBase
{
    public DefaultNameProvider()
        : base(StringTable.bdb(-1941990363))
    {
    }

    protected override string GetName()
    {
        return StringTable.bdb(-1941979543);
    }
}
