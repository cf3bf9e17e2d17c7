/// <summary>
/// The plug-in's string table, called by number. The table and its decoder are not in the tree:
/// each call gives the number itself as text.
/// </summary>
internal static class StringTable
{
    internal static string sl(int id)
    {
        return "#" + id;
    }

    internal static string Get(int id)
    {
        return "#" + id;
    }
}
