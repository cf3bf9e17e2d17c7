namespace GUIClient.Api
{
    /// <summary>
    /// Runs the plug-ins' data anonymization in the background.
    /// </summary>
    internal interface IAnonymizer
    {
        void Start();

        void Close();
    }
}
