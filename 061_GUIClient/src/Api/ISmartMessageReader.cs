namespace GUIClient.Api
{
    /// <summary>
    /// Is told by the smart notification engine that messages are waiting; true when the
    /// notification was taken.
    /// </summary>
    internal interface ISmartMessageReader
    {
        bool Notify(ISmartNotificationEngine smartNotificationEngine);
    }
}
