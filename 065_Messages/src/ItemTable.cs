/*
 * Reads an item table header (a count plus three table positions) and searches or walks the
 * entries through a TableProtocolDriver. A count of 0 stops reading and leaves every position 0.
 * FindIndexByInt looks up the name-index table and FindIndexByUlong the key table, both through
 * driver.SearchSection with a comparator that reads one entry. The IRecordWriter members write
 * nothing, return a fixed string and measure 0.
 */
using System;
using  Ace;

internal struct ItemTable : IRecordWriter {
    private readonly int count;
    private readonly int keyTableIndex;
    private readonly int nameTableIndex;
    private readonly int tableOffset;
    internal ItemTable(ByteCursor cursor) {
        count = cursor.ReadInt32();
        if (count == 0) {
            keyTableIndex = 0;
            nameTableIndex = 0;
            tableOffset = 0;
            return;
        }
        keyTableIndex = cursor.ReadCheckedInt(false);
        nameTableIndex = cursor.ReadCheckedInt(false);
        tableOffset = cursor.ReadCheckedInt(true);
    }
    internal int GetTableOffset() {
        return tableOffset;
    }
    public void Write(TableProtocolDriver driver, AttributeMap attributes) {
    }
    public System.String ReadText(TableProtocolDriver driver) {
        return StringTable.we(126759036);
    }
    public int Measure(TableProtocolDriver driver) {
        return 0;
    }
    internal int FindIndexByInt(TableProtocolDriver driver, int nameIndex) {
        // SearchSection compares each probed entry through CompareNameIndex, which relies on the
        // table being ordered by name index.
        return driver.SearchSection<int>(nameTableIndex, count, nameIndex, CompareNameIndex);
    }
    internal int FindIndexByUlong(TableProtocolDriver driver, ulong handle) {
        return driver.SearchSection<ulong>(keyTableIndex, count, handle, CompareHandle);
    }
    internal System.Collections.Generic.IEnumerator<PropertyEntry> EnumerateItems(TableProtocolDriver driver) {
        ByteCursor entries = driver.GetTableView(nameTableIndex);
        int index = 0;
        // Items are yielded in the order they appear in the name-index table, each entry read as a
        // slice through Offset(3, index).
        while (index < count) {
            yield return
            new PropertyEntry(entries.Offset(3, index).ReadSlice());
            ++index;
        }
    }
    private static int CompareNameIndex(ByteCursor cursor, int nameIndex) {
        PropertyEntry entry = new PropertyEntry(cursor.ReadSlice());
        // The sign of the entry's name index compared to the target tells SearchSection which way
        // to continue.
        return entry.GetNameIndex().CompareTo(nameIndex);
    }
    private static int CompareHandle(ByteCursor cursor, ulong handle) {
        PropertyEntry entry = new PropertyEntry(cursor.ReadSlice());
        return entry.GetHandle().CompareTo(handle);
    }
}
