/// <summary>
/// The string table of this part; its table and decoder are not in the tree, so a string is shown by its number.
/// </summary>
internal static class StringLookup
{
    internal static string kt(int id) => "#" + id;

    internal static string GetString(int id) => "#" + id;
}
