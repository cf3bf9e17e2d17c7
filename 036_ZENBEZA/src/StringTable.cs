/// <summary>
/// Lookup of this assembly's hidden string table (StringTable.GetString2, 1,515 calls). The table
/// and its decoder are not in the tree: each call gives the number itself as text.
/// </summary>
internal static class StringTable
{
    internal static string GetString2(int id)
    {
        return "#" + id;
    }
}
