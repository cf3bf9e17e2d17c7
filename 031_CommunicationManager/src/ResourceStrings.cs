/// <summary>
/// A second string table called by number. The table and its decoder are not part of the sources;
/// every lookup yields the number itself.
/// </summary>
internal static class ResourceStrings
{
    internal static string GetString(int id)
    {
        return "#" + id;
    }
}
