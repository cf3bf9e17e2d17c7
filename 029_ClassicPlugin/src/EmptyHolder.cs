/// <summary>
/// Stateless class with only a public parameterless constructor.
/// </summary>
internal sealed class EmptyHolder
{
    public EmptyHolder()
    {
    }
}
