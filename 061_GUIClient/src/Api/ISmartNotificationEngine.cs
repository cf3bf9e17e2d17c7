namespace GUIClient.Api
{
    /// <summary>
    /// Looks for smart messages in the background and tells the reader when there are some.
    /// </summary>
    internal interface ISmartNotificationEngine
    {
        void SetMessageReader(ISmartMessageReader reader);

        void Start();

        void Stop();

        void Show();
    }
}
