/// <summary>
/// The part's numbered message table; its texts are not in the tree, so each member gives its
/// number.
/// </summary>
internal static class ResourceStrings
{
    internal static string ResourceText05()
    {
        return "#" + 5;
    }
}
