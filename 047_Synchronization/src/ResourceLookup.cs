/// <summary>
/// The part's string table, called by number (ResourceLookup.GetString). The table and its decoder
/// are not in the tree: each call gives the number itself as text.
/// </summary>
internal static class ResourceLookup
{
    internal static string GetString(int id)
    {
        return "#" + id;
    }
}
