/// <summary>
/// The part's string table, called by number (StringPool.Resolve). The table and its decoder are
/// not in the tree: each call gives the number itself as text.
/// </summary>
internal static class StringPool
{
    internal static string Resolve(int id)
    {
        return "#" + id;
    }
}
