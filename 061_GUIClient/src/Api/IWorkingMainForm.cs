namespace GUIClient.Api
{
    /// <summary>
    /// Gives access to the main window while it is running.
    /// </summary>
    internal interface IWorkingMainForm
    {
        bool TryGetPanelExplorer(out IPanelExplorer panelExplorer);
    }
}
