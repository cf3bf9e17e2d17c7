namespace EvteTix.Config
{
    /// <summary>
    /// Message texts of the utilities, from the culture resources.
    /// </summary>
    public static class Messages
    {
        public static string Id1000 { get { return CultureResources.GetString("Id1000"); } }
        public static string Id1001 { get { return CultureResources.GetString("Id1001"); } }
        public static string Id1003 { get { return CultureResources.GetString("Id1003"); } }
        public static string Id1021 { get { return CultureResources.GetString("Id1021"); } }
        public static string Id2011 { get { return CultureResources.GetString("Id2011"); } }
        public static string Id2021 { get { return CultureResources.GetString("Id2021"); } }
        public static string Id2022 { get { return CultureResources.GetString("Id2022"); } }
        public static string Id2023 { get { return CultureResources.GetString("Id2023"); } }
        public static string Id2024 { get { return CultureResources.GetString("Id2024"); } }
        public static string Ufe001 { get { return CultureResources.GetString("Ufe001"); } }

        // The log upload's (014 LogUploadOperation) message ids and its progress text's resource name,
        // which no part declares: each its own name.
        public const string RetrieveLogsRequest = "RetrieveLogsRequest";
        public const string LogUploadStartNotice = "LogUploadStartNotice";
        public const string LogUploadEndNotice = "LogUploadEndNotice";
        public const string RetrieveMultipleCommand = "RetrieveMultipleCommand";
        public const string ErrorAccomplished = "ErrorAccomplished";
        public const string ProgressMessageFetchLogCount = "ProgressMessageFetchLogCount";
    }
}
