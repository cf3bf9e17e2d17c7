// Joined from BraleNix 006 (Synchronization/ChangeRange.cs): SynchronizeReport's record ranges.
namespace EvteTix.Panel.Connection.Synchronization
{
    /// <summary>
    /// The states of the records Start..Stop (inclusive), addressed by record index; indexes outside
    /// the range throw from the underlying array (as EvteTix's RangeArray).
    /// </summary>
    internal sealed class ChangeRange<T>
    {
        private readonly T[] items;

        internal ChangeRange(int start, int stop)
        {
            Start = start;
            Stop = stop;
            items = new T[(stop - start) + 1];
        }

        internal int Start { get; private set; }

        internal int Stop { get; private set; }

        internal T this[int index]
        {
            get { return items[index - Start]; }
            set { items[index - Start] = value; }
        }
    }
}
