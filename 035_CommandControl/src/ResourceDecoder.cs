// The part's string table, called by number (ResourceDecoder.GetString): its table and decoder are in no
// part (hidden strings), so each call gives the number itself as text.
internal static class ResourceDecoder
{
    internal static string GetString(int id)
    {
        return "#" + id;
    }
}
