namespace IXRIREL.Log
{
    /// <summary>
    /// Kinds of event log export file.
    /// </summary>
    internal enum ExportFileType
    {
        Xml,
        Csv
    }
}
