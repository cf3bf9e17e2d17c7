namespace GUIClient.Api
{
    /// <summary>
    /// Starts and stops the local communication service of a standalone client.
    /// </summary>
    internal interface ICommServiceFactory
    {
        void Start();

        void Stop();
    }
}
