namespace GUIClient.Api
{
    /// <summary>
    /// The working panels list as seen by its filter handler.
    /// </summary>
    internal interface IWorkingPanelsView
    {
        string FilterText { get; }
    }
}
