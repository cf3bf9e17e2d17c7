/// <summary>
/// Attribute names of the location mapping document's revert and mapping elements.
/// </summary>
internal static class UniConfResources
{
    internal const string ElementAttribute = "element";
    internal const string KeyAttribute = "key";
    internal const string ApplicationAttribute = "application";
    internal const string PropertyAttribute = "property";
    internal const string TypeAttribute = "type";
}
