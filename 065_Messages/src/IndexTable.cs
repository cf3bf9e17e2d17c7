/*
 * Reads a small index header from the table image at the offset given by GetSecondaryCount. The
 * header holds a count, the offset of a sorted name section and, optionally, a key-range section
 * with a matching value section. Each lookup reads the header afresh, so nothing is cached.
 * FindIndex binary-searches the name entries, FindByKey turns a key into its position across the
 * listed ranges and reads the value there, and EnumerateEntries yields every name entry in order.
 */
using System;
using System.Collections.Generic;

using Ace;

internal struct IndexTable {
	private readonly int count;
	private readonly int nameOffset;
	private readonly int keyOffset;
	private readonly int valueOffset;

	private IndexTable(TableProtocolDriver metadata) {
		var information = metadata.GetTableView(metadata.GetSecondaryCount());
		count = information.ReadInt32();

		// With a count of zero no offsets follow, so all three stay zero.
		if (count == 0) {
			nameOffset = 0;
			keyOffset = 0;
			valueOffset = 0;
			return;
		}

		nameOffset = information.ReadCheckedInt(false);

		keyOffset = information.ReadCheckedInt(true);

		// A zero key offset means there is no key section, so the value offset is not read.
		if (keyOffset == 0) {
			valueOffset = 0;
			return;
		}

		valueOffset = information.ReadCheckedInt(false);
	}

	internal static int FindIndex(TableProtocolDriver metadata, int value) {
		IndexTable indexes = new IndexTable(metadata);

		// Integrity: zero indicates no index section
		if (indexes.count == 0) return -1;

		// Entries are three bytes wide, and CompareEntry compares the name of the record each
		// entry points to, so the section must be sorted by that name.
		int index = metadata.BinarySearchSection<int>(indexes.nameOffset, indexes.count, 3, value, CompareEntry);

		if (index < 0) return -1;

		return metadata.GetTableView(indexes.nameOffset).Offset(3, index).ReadCheckedInt(false);
	}

	internal static int FindByKey(TableProtocolDriver metadata, ulong value) {
		IndexTable indexes = new IndexTable(metadata);
		// Integrity: zero indicates no key section
		if (indexes.keyOffset == 0) return -1;

		int first = TableProtocolDriver.FindRangeValue(metadata.GetTableView(indexes.keyOffset), value);
		if (first < 0) return -1;

		// The range position picks the entry with that number in the value section, using the same
		// three-byte stride as the name section.
		return metadata.GetTableView(indexes.valueOffset).Offset(3, first).ReadCheckedInt(false);
	}

	internal static IEnumerator<ByteCursor> EnumerateEntries(TableProtocolDriver metadata) {
		IndexTable indexes = new IndexTable(metadata);

		if (indexes.count > 0) {
			ByteCursor section = metadata.GetTableView(indexes.nameOffset);

			for (int n = 0; n < indexes.count; n++) yield return section.Offset(3, n).ReadSlice();
		}
	}

	private static int CompareEntry(ByteCursor item, int value) {
		MessageHeader record = new MessageHeader(item.ReadSlice());

		return record.GetName().CompareTo(value);
	}
}
