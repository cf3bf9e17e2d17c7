/// <summary>
/// The part's string table, called by number (it holds SQL text and names); its table and decoder
/// are not in the tree, so each lookup gives the number itself.
/// </summary>
internal static class StringTable
{
    internal static string qj(int id)
    {
        return "#" + id;
    }
}
