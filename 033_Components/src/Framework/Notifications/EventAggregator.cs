using System.Collections.Generic;
using System.Linq;

namespace Components.Framework.Notifications
{
    /// <summary>
    /// Delivers each event to the subscribers implementing IEventHandler of its type.
    /// </summary>
    internal sealed class EventAggregator : IEventAggregator
    {
        private readonly List<object> subscribers = new List<object>();

        public void Publish<TEvent>(TEvent @event) where TEvent : EventBase
        {
            // A copy, so handlers may subscribe or unsubscribe while the event is delivered.
            foreach (var handler in subscribers.OfType<IEventHandler<TEvent>>().ToList())
            {
                handler.HandleEvent(@event);
            }
        }

        public void Subscribe(object subscriber)
        {
            if (!subscribers.Contains(subscriber))
            {
                subscribers.Add(subscriber);
            }
        }

        public void Unsubscribe(object subscriber)
        {
            subscribers.Remove(subscriber);
        }

        public bool HandlerExistsFor<TEvent>(TEvent eventType) where TEvent : EventBase
        {
            return subscribers.OfType<IEventHandler<TEvent>>().Any();
        }
    }
}
