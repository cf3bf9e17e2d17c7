namespace GUIClient.Api
{
    /// <summary>
    /// Location of the application help file.
    /// </summary>
    internal interface IHelpFile
    {
        string Location { get; }
    }
}
