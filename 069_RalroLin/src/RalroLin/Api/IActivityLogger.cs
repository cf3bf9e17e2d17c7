/*
 * Contract for storing one activity event at a time.
 */
namespace RalroLin.Api
{
    public interface IActivityLogger
    {
        void StoreEvent(ActivityEvent @event);
    }
}
