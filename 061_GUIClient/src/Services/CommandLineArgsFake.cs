/*
 * Supplies command-line arguments in which every switch reads false and every path or code reads
 * null. Code that consults the arguments therefore always takes its no-arguments branches, and no
 * batch job or panel lookup runs.
 */
namespace GUIClient.Services
{
    /// <summary>
    /// Empty object used instead of the real command line arguments.
    /// </summary>
    internal class CommandLineArgsFake : Api.ICommandLineArgs
    {
        bool Api.ICommandLineArgs.Enabled => false;

        bool Api.ICommandLineArgs.AnyMode => false;

        bool Api.ICommandLineArgs.OfflineMode => false;

        bool Api.ICommandLineArgs.OnlineMode => false;

        string Api.ICommandLineArgs.PanelCode => null;

        bool Api.ICommandLineArgs.PanelLockMode => false;

        bool Api.ICommandLineArgs.ReadOnlyMode => false;

        string Api.ICommandLineArgs.TaskPath => null;

        bool Api.ICommandLineArgs.ShouldCommonUsersBeEnabled => false;

        string Api.ICommandLineArgs.StatusPath => null;
    }
}
