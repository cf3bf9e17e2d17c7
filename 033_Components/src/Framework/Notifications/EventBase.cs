namespace Components.Framework.Notifications
{
    /// <summary>
    /// Base of the events sent through the event aggregator.
    /// </summary>
    public abstract class EventBase
    {
    }
}
