/// <summary>
/// The string table of the joined C4B export code (C4ExportWriter), called by number. The table and its
/// decoder are not in the tree: each call gives the number itself as text.
/// </summary>
internal static class StringTable
{
    internal static string ki(int id)
    {
        return "#" + id;
    }
}
