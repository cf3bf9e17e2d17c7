/// <summary>
/// Rules of group names.
/// </summary>
internal static class GroupModel
{
    /// <summary>
    /// No group name is reserved in this database; the pattern matches no name.
    /// </summary>
    internal static class ReservedName
    {
        internal const string Pattern = "(?!)";
    }
}
