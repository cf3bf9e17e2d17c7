namespace EvteTix.Utils
{
    /// <summary>
    /// The second (obsolete) C4B export format of the plug-in (010 C4BFileFormatObsolete2). Its GUID
    /// is in no part of the tree: this one is written here and a real installation's may differ.
    /// </summary>
    public static class M2ExportHelper
    {
        public const string EXPORTER_IDENTIFIER = "9f6c1243-12f9-4080-9ac0-aa9e1577240b";
    }
}
