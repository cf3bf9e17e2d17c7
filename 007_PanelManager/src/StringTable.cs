/// <summary>
/// Protected texts of the panel manager, looked up by number. The table is not in the tree: the
/// number itself is returned as text.
/// </summary>
internal static class StringTable
{
    internal static string ki(int id)
    {
        return "#" + id;
    }

    internal static string Get(int id)
    {
        return "#" + id;
    }
}
