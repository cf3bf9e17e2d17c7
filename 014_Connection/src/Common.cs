/*
 * SegmentTable keeps last − first + 1 integers, addressed from 1, where slots with no stored row
 * hold a default value. LoadValues resets the array and fills it from a query, and SaveValue
 * writes one slot back. It also groups slots into blocks of 16 over several levels and hands the
 * whole array to AdvancedControlPanel to compute a stamp for each block. RangeArray<T> is a fixed
 * array addressed by indexes from start to end inclusive.
 */
using System;
using System.Data;
using Ace.Ats;
using EvteTix.Config;
using EvteTix.Panel.Connection;
using ZalvaRel;
using ZalvaRel.Extensions;

internal sealed class SegmentTable {
    private readonly int[] values;
    private readonly int defaultValue;

    internal SegmentTable(int first, int last, int defaultValue) {
        this.values = new int[(last - first) + 1];
        this.defaultValue = defaultValue;
        // A new int array is already all zeros, so filling is needed only for a nonzero default.
        if (defaultValue != 0) Reset();
    }

    /// <summary>
    /// Index 1 maps to values[0] whatever first was, so valid indexes run from 1 to the slot count.
    /// </summary>
    internal int this[int index] {
        get { return this.values[index - 1]; }

        set { this.values[index - 1] = value; }
    }

    /// <summary>
    /// Counts the hex digits of Length − 1. With 300 slots, 299 → 18 → 1 → 0 gives 3 digits, and 1
    /// slot gives 0.
    /// </summary>
    internal int GetDigitCount() {
        int remaining = this.values.Length - 1;
        int digits = 0;
        for (; remaining > 0; remaining /= 16) digits++;
        return digits;
    }

    /// <summary>
    /// Applies a rounded-up division by 16 once per level. With 300 slots, level 0 gives 300, level
    /// 1 gives 315/16 = 19, and level 2 gives 34/16 = 2.
    /// </summary>
    internal int CountBlocks(int level) {
        int count = this.values.Length;
        while (level-- > 0) {
            count += 15;
            count /= 16;
        }

        return count;
    }

    internal void LoadValues(IDbConnection connection, int ownerId, int tableId) {
        using (IDbCommand command = connection.CreateCommand()) {
            command.CommandText = StringLookup.abh(1514096912);
            command.AddParameter(StringLookup.abh(1514096460), DbType.Int32).Value = ownerId;
            command.AddParameter(StringLookup.abh(1514097035), DbType.Int32).Value = tableId;
            command.AddParameter(StringLookup.abh(1514097055), DbType.Int32).Value = 1;
            command.AddParameter(StringLookup.abh(1514097058), DbType.Int32).Value = this.values.Length;
            command.Prepare();
            using (IDataReader reader = command.ExecuteReader()) {
                // The reset happens only once the query has run. Slots with no row end up at the
                // default, column 0 is a 1-based slot index, and an index outside the range
                // throws.
                this.Reset();
                while (reader.Read()) this.values[reader.GetInt32(0) - 1] = reader.GetInt32(1);
            }
        }
    }

    internal void SaveValue(IDbConnection connection, int ownerId, int tableId, int index) {
        using (IDbCommand command = connection.CreateCommand()) {
            int value = this.values[index - 1];
            // A default value runs a command bound to owner, table and index only. Any other value
            // runs a command that also carries the value.
            if (value == this.defaultValue) {
                command.CommandText = StringLookup.abh(1514097077);
                command.AddParameter(StringLookup.abh(1514096460), DbType.Int32).Value = ownerId;
                command.AddParameter(StringLookup.abh(1514097035), DbType.Int32).Value = tableId;
                command.AddParameter(StringLookup.abh(1514096654), DbType.Int32).Value = index;
                command.Prepare();
                command.ExecuteNonQuery();
            } else {
                command.CommandText = StringLookup.abh(1514096659);
                command.AddParameter(StringLookup.abh(1514096460), DbType.Int32).Value = ownerId;
                command.AddParameter(StringLookup.abh(1514097035), DbType.Int32).Value = tableId;
                command.AddParameter(StringLookup.abh(1514096654), DbType.Int32).Value = index;
                command.AddParameter(StringLookup.abh(1514096763), DbType.Int32).Value = value;
                command.Prepare();
                // If the value command affects no rows, the second text is prepared and run on the
                // same command with the same four parameters still bound.
                if (command.ExecuteNonQuery() == 0) {
                    command.CommandText = StringLookup.abh(1514096776);
                    command.Prepare();
                    command.ExecuteNonQuery();
                }
            }
        }
    }

    /// <summary>
    /// The level is ignored here, so block 3 starts at slot 33. The end is clipped to the block
    /// count one level down: with 300 slots, level 1, block 19 gives min(304, 300) = 300.
    /// </summary>
    internal int GetBlockStart(int level, int block) { return ((block - 1) * 16) + 1; }

    internal int GetBlockEnd(int level, int block) { return Math.Min(block * 16, this.CountBlocks(level - 1)); }

    /// <summary>
    /// The whole values array is passed in, not only the slots of the block.
    /// </summary>
    internal int ComputeSyncStamp(int level, int block) { return AdvancedControlPanel.CalculateSynchronizationStamp(level, block, this.values); }

    private void Reset() {
        for (int i = 0; i < this.values.Length; i++) this.values[i] = this.defaultValue;
    }
}

internal sealed class RangeArray<T> {
    internal readonly int start;
    internal readonly int end;
    private readonly T[] items;

    internal RangeArray(int start, int end) {
        this.start = start;
        // Indexes are shifted by start: for start 5 and end 9 there are 5 items, and index 7 reads
        // items[2].
        this.items = new T[(end - start) + 1];
        this.end = end;
    }

    internal RangeArray(int start, int end, T initialValue) : this(start, end) {
        for (int i = 0; i < this.items.Length; i++) this.items[i] = initialValue;
    }

    internal T this[int index] {
        get { return this.items[this.ToIndex(index)]; }

        set { this.items[this.ToIndex(index)] = value; }
    }

    private int ToIndex(int index) { return index - this.start; }
}
