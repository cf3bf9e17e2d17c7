/*
 * Handles messages of one class type that arrive through a region.
 */
namespace Components.Framework.Mvvm
{
    public interface IRegionMessageHandler<TMessage> where TMessage : class
    {
        void HandleRegionMessage(TMessage message);
    }
}
