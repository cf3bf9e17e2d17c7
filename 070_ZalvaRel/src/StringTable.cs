/// <summary>
/// The string table is not in the tree: each string is returned as its number.
/// </summary>
internal static class StringTable
{
    internal static string Get(int key)
    {
        return "#" + key;
    }

    internal static string mp(int key)
    {
        return "#" + key;
    }
}

/// <summary>
/// The string table is not in the tree: each string is returned as its number.
/// </summary>
internal static class StringResources
{
    internal static string GetString(int key)
    {
        return "#" + key;
    }

    internal static string mp(int key)
    {
        return "#" + key;
    }
}
