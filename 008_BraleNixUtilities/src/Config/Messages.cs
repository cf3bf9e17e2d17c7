namespace BraleNix.Config
{
    /// <summary>
    /// Message texts of the utilities, from the culture resources.
    /// </summary>
    public static class Messages
    {
        public static string Id1021 { get { return CultureResources.GetString("Id1021"); } }

        // The log upload's message names (joined with LogUploadOperation from EvteTix 016).
        public const string RetrieveLogsRequest = "RetrieveLogsRequest";
        public const string LogUploadStartNotice = "LogUploadStartNotice";
        public const string LogUploadEndNotice = "LogUploadEndNotice";
        public const string RetrieveMultipleCommand = "RetrieveMultipleCommand";
        public const string ErrorAccomplished = "ErrorAccomplished";
        public const string ProgressMessageFetchLogCount = "ProgressMessageFetchLogCount";
    }
}
