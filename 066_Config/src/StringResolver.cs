/// <summary>
/// The string table behind LocalizedStrings is not in the tree: Resolve gives the number itself
/// as text ("#" + n).
/// </summary>
internal static class StringResolver
{
    internal static string Resolve(int n)
    {
        return "#" + n;
    }
}
