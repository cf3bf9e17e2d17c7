internal sealed partial class C4bExporter {
    /// <summary>
    /// Basic writes the standard C4B document and refuses panels from protocol 3000; Full writes
    /// the extended one.
    /// </summary>
    internal enum ExportMode {
        Basic,
        Full
    }
}
