/*
 * Describes one field entry: a name index, a value count and the positions of its key and value
 * tables. The static helpers walk the descriptor list found at the driver's GetEntryCount
 * position, reading one slice per descriptor until the cursor is null. Instance methods search the
 * key or value table through driver.SearchSection, read the last key, and build a property info
 * whose footer lists every label with its key.
 */
using  System;

internal struct TableFieldDescriptor {
    private readonly int nameIndex;
    private readonly int count;
    private readonly int keyTableIndex;
    private readonly int valueTableIndex;
    internal TableFieldDescriptor(ByteCursor cursor) {
        nameIndex = cursor.ReadCheckedInt(false);
        // The count is bounded to 1 through int.MaxValue, so ToInt32 cannot overflow and count - 1
        // in ReadKey is never negative.
        count = decimal.ToInt32(cursor.ReadBoundedNumber(decimal.One, new decimal(int.MaxValue)));
        keyTableIndex = cursor.ReadCheckedInt(false);
        valueTableIndex = cursor.ReadCheckedInt(false);
    }
    internal int NameIndex() {
        return nameIndex;
    }
    internal static int FindIndexByName(TableProtocolDriver driver, int targetName) {
        ByteCursor cursor = driver.GetTableView(driver.GetEntryCount());
        while (!cursor.IsNull()) {
            ByteCursor entry = cursor.ReadSlice();
            // The position is taken before the descriptor is read, so the returned value is where
            // the matching entry starts; no match gives -1.
            int position = entry.GetPosition();
            TableFieldDescriptor descriptor = new TableFieldDescriptor(entry);
            if (descriptor.NameIndex() == targetName) {
                return position;
            }
        }
        return -1;
    }
    internal static System.Collections.Generic.IEnumerator<TableFieldDescriptor> Enumerate(TableProtocolDriver driver) {
        ByteCursor cursor = driver.GetTableView(driver.GetEntryCount());
        while (!cursor.IsNull()) {
            ByteCursor entry = cursor.ReadSlice();
            yield return
            new TableFieldDescriptor(entry);
        }
    }
    internal ulong ReadKey(TableProtocolDriver driver) {
        ByteCursor keys = driver.GetTableView(keyTableIndex);
        // Reads the entry at index count - 1, the last one in the key table.
        ValueReader reader = new ValueReader(keys.Offset(3, count - 1).ReadSlice());
        return reader.GetKey();
    }
    internal int FindValueIndex(TableProtocolDriver driver, int value) {
        // CompareValue orders entries by their label index, so the value table is searched by that
        // label.
        return driver.SearchSection<int>(valueTableIndex, count, value, CompareValue);
    }
    internal int FindIndexByKey(TableProtocolDriver driver, ulong key) {
        return driver.SearchSection<ulong>(keyTableIndex, count, key, CompareKey);
    }
    internal Ace.IPropertyInfo BuildPropertyInfo(TableProtocolDriver driver) {
        string name = driver.GetTableView(nameIndex).ReadString();
        AttributeMap attributes = new AttributeMap().WithLabel(StringTable.we(126762796)).
        WithCount(StringTable.we(126761440)).
        WithFooter(DescribeValues(driver));
        return new NamedPropertyInfo(name, attributes);
    }
    private static int CompareValue(ByteCursor cursor, int value) {
        ValueReader reader = new ValueReader(cursor.ReadSlice());
        return reader.GetLabel().CompareTo(value);
    }
    private static int CompareKey(ByteCursor cursor, ulong key) {
        ValueReader reader = new ValueReader(cursor.ReadSlice());
        return reader.GetKey().CompareTo(key);
    }
    private string DescribeValues(TableProtocolDriver driver) {
        int index;
        System.Text.StringBuilder builder;
        ByteCursor keys = driver.GetTableView(keyTableIndex);
        builder = new System.Text.StringBuilder();
        // A separator goes before every entry except the first, and each entry is formatted from
        // its label string and key.
        for (index = 0; index < count; ++index) {
            if (index > 0) builder.Append(StringTable.we(126759328));
            ulong key;
            string label;
            ByteCursor entry = keys.Offset(3, index).ReadSlice();
            ValueReader reader = new ValueReader(entry);
            key = reader.GetKey();
            label = 
            driver.GetTableView(reader.GetLabel()).ReadString();
            builder.AppendFormat(StringTable.we(126759337), label, key);
        }
        return builder.ToString();
    }
}
