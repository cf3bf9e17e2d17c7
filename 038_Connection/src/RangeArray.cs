// Joined from EvteTix 014 (Common.cs: RangeArray<T>) into ZENBEZA: SynchronizeReport's record ranges, with the
// bounds under the names SynchronizeReport reads (MinRangeInclusive, MaxRangeExclusive: EvteTix's start and end).
/// <summary>
/// Array addressed by any index from start to end inclusive; indexes outside that range throw from
/// the underlying array.
/// </summary>
internal sealed class RangeArray<T> {
    internal readonly int start;
    internal readonly int end;
    private readonly T[] items;

    internal RangeArray(int start, int end) {
        this.start = start;
        this.items = new T[(end - start) + 1];
        this.end = end;
    }

    internal RangeArray(int start, int end, T initialValue) : this(start, end) {
        for (int i = 0; i < this.items.Length; i++) this.items[i] = initialValue;
    }

    internal int MinRangeInclusive { get { return this.start; } }

    internal int MaxRangeExclusive { get { return this.end; } }

    internal int MinimumIndex { get { return this.start; } }

    internal int MaximumIndex { get { return this.end; } }

    internal T this[int index] {
        get { return this.items[this.ToIndex(index)]; }

        set { this.items[this.ToIndex(index)] = value; }
    }

    private int ToIndex(int index) { return index - this.start; }
}
