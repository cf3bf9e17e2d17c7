/// <summary>
/// Lookup of this assembly's hidden string table (C4UserReader's XPaths, the report styles). The
/// table and its decoder are not in the tree: each call gives the number itself as text.
/// </summary>
internal static class StringTable
{
    internal static string Get(int id)
    {
        return "#" + id;
    }
}
