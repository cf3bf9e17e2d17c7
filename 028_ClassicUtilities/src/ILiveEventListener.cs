/*
 * Contract for a receiver handed live event data as an object array.
 */
namespace Classic.Utilities
{
    public interface ILiveEventListener
    {
        void SetEventData(object[] data);
    }
}
