using System.Collections.Generic;
using System.Linq;

namespace Components.Framework.Mvvm.Implementations
{
    /// <summary>
    /// Sends region messages to the subscribers implementing IRegionMessageHandler of the message
    /// type. The container gives each screen its own instance, so the subscribers are kept in one
    /// list shared by all instances.
    /// </summary>
    internal sealed class RegionService : IRegionService
    {
        private static readonly List<object> Subscribers = new List<object>();

        public void NotifyRegion<TMessage>(TMessage message) where TMessage : class
        {
            List<IRegionMessageHandler<TMessage>> handlers;
            lock (Subscribers)
            {
                handlers = Subscribers.OfType<IRegionMessageHandler<TMessage>>().ToList();
            }
            foreach (var handler in handlers)
            {
                handler.HandleRegionMessage(message);
            }
        }

        public void SubscribeToRegion(object subscriber)
        {
            lock (Subscribers)
            {
                if (!Subscribers.Contains(subscriber))
                {
                    Subscribers.Add(subscriber);
                }
            }
        }

        public void UnsubscribeFromRegion(object subscriber)
        {
            lock (Subscribers)
            {
                Subscribers.Remove(subscriber);
            }
        }
    }
}
