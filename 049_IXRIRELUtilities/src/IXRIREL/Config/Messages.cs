namespace IXRIREL.Config
{
    /// <summary>
    /// The log upload's (047 LogUploadOperation, joined from EvteTix 014) message ids and its progress text's resource
    /// name, which no part declares: each its own name (as EvteTix 016's Messages).
    /// </summary>
    public static class Messages
    {
        public const string RetrieveLogsRequest = "RetrieveLogsRequest";
        public const string LogUploadStartNotice = "LogUploadStartNotice";
        public const string LogUploadEndNotice = "LogUploadEndNotice";
        public const string RetrieveMultipleCommand = "RetrieveMultipleCommand";
        public const string ErrorAccomplished = "ErrorAccomplished";
        public const string ProgressMessageFetchLogCount = "ProgressMessageFetchLogCount";
    }
}
