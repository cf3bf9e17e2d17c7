/// <summary>
/// The string table of this assembly; its decoder and data are not in the sources, so a string is
/// given as its number.
/// </summary>
internal static class StringResolver
{
    internal static string GetString(int id)
    {
        return "#" + id;
    }
}
