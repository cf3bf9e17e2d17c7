/// <summary>
/// Lookup of this assembly's hidden string table. The table and its decoder are not in the tree:
/// each call gives the number itself as text.
/// </summary>
internal static class StringTable
{
    internal static string GetString(int id)
    {
        return "#" + id;
    }
}
