internal static partial class StringResolver
{
    /// <summary>
    /// The decoding half of the table is not in the tree: the number itself stands for the string.
    /// </summary>
    private static string Decode(int id, bool store)
    {
        return "#" + id;
    }
}
