// The connection's own string decoder (BraleNix's session, controls and reports call it by number):
// its table is not in the tree (hidden strings), so a lookup answers the number as text.
internal static class StringTable
{
    internal static string aeq(int id)
    {
        return "#" + id;
    }

    internal static string Get(int id)
    {
        return "#" + id;
    }

    internal static string GetString(int id)
    {
        return "#" + id;
    }
}
