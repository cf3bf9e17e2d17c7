namespace RalroLin.Errors
{
    /// <summary>
    /// Messages of the application errors.
    /// </summary>
    internal static class Errors
    {
        internal const string ErrorMessage_CommandConnectionVersionMismatch = "The database version {0} does not match the expected version {1}.";
    }
}
