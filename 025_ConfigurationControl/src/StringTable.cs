/// <summary>
/// The string table of this part; its table and decoder are not in the tree, so a string is shown by its number.
/// </summary>
internal static class StringTable
{
    internal static string ni(int id) => "#" + id;
}
