/*
 * Publishes events to subscribers and checks whether a handler exists.
 */
namespace Components.Framework.Notifications
{
    public interface IEventAggregator
    {
        void Publish<TEvent>(TEvent @event) where TEvent : EventBase;
        void Subscribe(object subscriber);
        void Unsubscribe(object subscriber);
        /// <summary>
        /// Lets a publisher test whether any handler is registered before it publishes an event.
        /// </summary>
        bool HandlerExistsFor<TEvent>(TEvent eventType) where TEvent : EventBase;
    }
}
