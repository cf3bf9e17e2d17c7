/// <summary>
/// The string table of this part; its table and decoder are not in the tree, so a string is shown by its number.
/// </summary>
internal static class StringTable
{
    internal static string Get(int id) => "#" + id;

    internal static string GetString(int id) => "#" + id;

    internal static string tg(int id) => "#" + id;

    /// <summary>The lookup of the control joined from BraleNix (CdcController).</summary>
    internal static string aeq(int id) => "#" + id;
}
