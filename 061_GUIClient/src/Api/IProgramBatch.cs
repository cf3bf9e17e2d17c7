namespace GUIClient.Api
{
    /// <summary>
    /// The command-line batch jobs (task import, device export, status file), run before and after
    /// the login.
    /// </summary>
    internal interface IProgramBatch
    {
        bool WantExit { get; }

        int SuggestedExitCode { get; }

        void RunAnonymous();

        void RunAuthorized();
    }
}
