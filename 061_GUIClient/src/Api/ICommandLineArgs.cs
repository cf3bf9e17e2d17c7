namespace GUIClient.Api
{
    /// <summary>
    /// The command line of a batch or panel-bound start (/panel, /mode, /task, /status).
    /// </summary>
    internal interface ICommandLineArgs
    {
        bool Enabled { get; }

        bool AnyMode { get; }

        bool OfflineMode { get; }

        bool OnlineMode { get; }

        string PanelCode { get; }

        bool PanelLockMode { get; }

        bool ReadOnlyMode { get; }

        string TaskPath { get; }

        bool ShouldCommonUsersBeEnabled { get; }

        string StatusPath { get; }
    }
}
