namespace ZENBEZA.Log.Controls.EventLog
{
    /// <summary>
    /// File kind of an event-log export: XML report or plain text.
    /// </summary>
    public enum ExportLogType
    {
        XmlFile,
        TxtFile
    }
}
