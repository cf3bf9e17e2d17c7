namespace ATS1000APlugin
{
    /// <summary>
    /// The C4B file filter the obsolete C4B formats show: description and pattern, as ZalvaRel's
    /// C4BFileFormat (070) gives them. (Written from its callers; the class was not in the tree.)
    /// </summary>
    internal static class C4bFile
    {
        internal const string ExtB = "C4B (*.c4b)";
        internal const string ExtB2 = "*.c4b";
    }
}
