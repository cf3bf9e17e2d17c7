/*
 * Handles one event type published through an aggregator.
 */
namespace Components.Framework.Notifications
{
    public interface IEventHandler<TEvent> where TEvent : EventBase
    {
        void HandleEvent(TEvent @event);
    }
}
