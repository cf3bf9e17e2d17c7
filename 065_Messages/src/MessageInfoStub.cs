/*
 * Record writer that reads one checked integer from its cursor and otherwise does nothing: Write
 * is empty, ReadText returns a fixed table string and Measure reports zero size.
 */
using System;

using Ace;

internal struct MessageInfoStub : IRecordWriter {
	private readonly int value;

	internal MessageInfoStub(ByteCursor metadata) {
		value = metadata.ReadCheckedInt(true);
	}

	internal int GetValue() {
		return value;
	}

	public void Write(TableProtocolDriver metadata, AttributeMap values) {
	}

	public String ReadText(TableProtocolDriver metadata) {
		return StringTable.we(126761186);
	}

	public int Measure(TableProtocolDriver metadata) {
		return 0;
	}
}
