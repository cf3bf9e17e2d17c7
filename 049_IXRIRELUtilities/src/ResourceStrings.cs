namespace IXRIREL.Utilities
{
    /// <summary>
    /// The part's string table, called by number; its table and decoder are not in the tree, so
    /// each lookup gives the number itself.
    /// </summary>
    internal static class ResourceStrings
    {
        internal static string LookupString(int id)
        {
            return "#" + id;
        }
    }
}
