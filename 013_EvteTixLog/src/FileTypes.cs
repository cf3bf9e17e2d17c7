namespace EvteTix.Log
{
    /// <summary>
    /// Kinds of event log export file.
    /// </summary>
    internal enum FileTypes
    {
        TXT,
        XML
    }
}
