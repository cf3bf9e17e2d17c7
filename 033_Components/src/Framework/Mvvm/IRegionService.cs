/*
 * Sends messages to subscribers and lets objects subscribe and unsubscribe.
 */
namespace Components.Framework.Mvvm
{
    public interface IRegionService
    {
        void NotifyRegion<TMessage>(TMessage message) where TMessage : class;

        /// <summary>
        /// Subscribers receive messages only after they subscribe, so each should unsubscribe when
        /// it is done.
        /// </summary>
        void SubscribeToRegion(object subscriber);

        void UnsubscribeFromRegion(object subscriber);
    }
}
