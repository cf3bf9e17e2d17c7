// The part's string table, called by number (ManifestStringTable.ResolveString). Its decoder
// (ManifestStringTable.cs) is left out: its reader halves are missing, and the strings are hidden.
// Each call gives the number itself as text.
internal static class ManifestStringTable
{
    internal static string ResolveString(int id)
    {
        return "#" + id;
    }
}
