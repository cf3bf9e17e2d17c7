/// <summary>
/// The configuration editor's string table, called by number. The table and its decoder are not in
/// the tree: each call gives the number itself as text.
/// </summary>
internal static class StringLookup
{
    internal static string Lookup(int id)
    {
        return "#" + id;
    }
}
