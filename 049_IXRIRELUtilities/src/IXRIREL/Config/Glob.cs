namespace IXRIREL.Config
{
    /// <summary>
    /// Names of the family's embedded definition files (read through LoaderStream) and the XPaths
    /// of the log-events classification (prefix "ge" = BridaFen\ATS).
    /// </summary>
    public static class Glob
    {
        public const string PanelModelMaster = "PanelModel.xml";
        public const string GetDeviceLocationMaster = "LocationDevice.xml";
        public const string GetEnumsMaster = "Enums.xml";
        public const string LogEventsClassification = "LogEventsClassification.xml";
        public const string LecItemXPath = "/ge:LogEvents/ge:Item";
        public const string LecRecordGroupXPath = "ge:RecordGroup";
        public const string LecCaptionXPath = "ge:Caption";
    }
}
