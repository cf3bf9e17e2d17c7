/// <summary>
/// The service's string table. The table and its decoder are not part of the sources; every
/// lookup yields the number itself.
/// </summary>
internal static class StringLookup
{
    internal static string GetString(int id)
    {
        return "#" + id;
    }
}
