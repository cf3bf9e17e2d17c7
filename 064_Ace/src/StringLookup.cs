/// <summary>
/// The string table of this assembly is not in the tree: each number stands for its hidden text.
/// </summary>
internal static class StringLookup
{
    internal static string Get(int id)
    {
        return "#" + id;
    }

    internal static string bx(int id)
    {
        return "#" + id;
    }
}
