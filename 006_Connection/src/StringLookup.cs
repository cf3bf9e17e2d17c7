// Joined from EvteTix 014 (StringLookup.cs) into the BraleNix family.
// The connection's string decoder: its table is not in the tree (hidden strings), so a lookup
// answers the number as text.
internal static class StringLookup
{
    internal static string Get(int id)
    {
        return "#" + id;
    }

    internal static string abh(int id)
    {
        return "#" + id;
    }
}
