/// <summary>
/// The plug-in's string table by number. Its table and decoder are not in the tree (hidden strings):
/// every lookup answers "#" and the number.
/// </summary>
internal static class StringDecoder
{
    internal static string Decode(int id) => "#" + id;

    internal static string aap(int id) => "#" + id;
}
