namespace GUIClient.Api
{
    /// <summary>
    /// Writes the status file named on the command line, once.
    /// </summary>
    internal interface IStatusFileMaker
    {
        void MakeStatusFile(string code, string message = null);
    }
}
