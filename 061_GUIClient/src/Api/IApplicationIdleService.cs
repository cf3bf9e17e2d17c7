namespace GUIClient.Api
{
    /// <summary>
    /// Watches user input and raises the idle warning on the attached main window.
    /// </summary>
    internal interface IApplicationIdleService
    {
        void Setup();

        void Cleanup();

        void Attach(IPanelExplorer panelExplorer);

        void Detach(IPanelExplorer panelExplorer);
    }
}
