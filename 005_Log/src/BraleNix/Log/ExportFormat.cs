namespace BraleNix.Log
{
    /// <summary>
    /// File formats the event log is exported to.
    /// </summary>
    public enum ExportFormat
    {
        Rtf,
        Csv
    }
}
