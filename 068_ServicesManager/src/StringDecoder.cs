/// <summary>
/// The library's string table. The table and its decoder are not part of the sources; every lookup
/// yields the number itself.
/// </summary>
internal static class StringDecoder
{
    internal static string LookupString(int id)
    {
        return "#" + id;
    }
}
