/// <summary>
/// The plug-in's string table by number. Its table and decoder are not in the tree (hidden strings):
/// every lookup answers "#" + n.
/// </summary>
internal static class ResourceKeys
{
    internal static string rb(int id)
    {
        return "#" + id;
    }

    internal static string ToAbonentString(this int id)
    {
        return rb(id);
    }
}
