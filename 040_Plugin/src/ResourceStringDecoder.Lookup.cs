/// <summary>
/// Lookup of this assembly's hidden string table. The table and the decoding half of
/// ResourceStringDecoder.cs are not in the tree: each call gives the number itself as text.
/// </summary>
internal static class ResourceStringDecoder
{
    internal static string GetString(int id)
    {
        return "#" + id;
    }
}
