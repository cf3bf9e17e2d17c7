/*
 * Lists the property infos of one record in a MetadataReader, identified by a code; code 0 means
 * there are no properties. The indexer maps a name to a label, and the label to an entry id within
 * the record, and throws ArgumentException when the code or either lookup is zero. Enumeration
 * reads a 24-bit count and then label and entry-id pairs from the record, skipping entries marked
 * logical. Both paths build a fresh NamedPropertyInfo whose attributes come from the entry's
 * layout and codec records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Ace;

internal sealed class PropertyInfoCollection: IPropertyInfoCollection, IEnumerable<IPropertyInfo> {
	private readonly MetadataReader protocol;
	private readonly int code;

	internal PropertyInfoCollection(MetadataReader protocol, int code) {
		this.protocol = protocol;
		this.code = code;
	}

	public IPropertyInfo this[String name] {
		get {
			if (name == null) throw new ArgumentNullException(StringTable.we(126761415), ErrorMessages2.xc());
			// With no record every name is unknown, so the name is reported instead of being
			// looked up.
			if (code == 0) throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, ErrorMessages2.xp(), name));

			int label = protocol.FindNameIndex(name);
			if (label == 0) throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, ErrorMessages2.xp(), name), StringTable.we(126761418));

			// The indexer does not check IsLogical, so an entry that enumeration skips is still
			// returned when asked for by name.
			int entryId = protocol.FindIndexInTable(code, label);
			if (entryId == 0) throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, ErrorMessages2.xp(), name), StringTable.we(126761437));

			return CreatePropertyInfo(label, entryId);
		}
	}

	public IEnumerator<IPropertyInfo> GetEnumerator() {
		// Code 0 yields an empty sequence.
		if (code != 0) {
			BufferReader buffer = protocol.GetRecordView(code);
			int count = buffer.ReadUInt24();

			while (count-- > 0) {
				int label = buffer.ReadUInt24();
				int entryId = buffer.ReadUInt24();
				FixupReference entry = protocol.GetMethodInfo(entryId);

				// Skip logical property
				if (entry.IsLogical()) continue;

				yield return CreatePropertyInfo(label, entryId);
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}

	private IPropertyInfo CreatePropertyInfo(int label, int entryId) {
		String id = protocol.GetRecordView(label).ReadZeroTerminatedString();
		FixupReference entry = protocol.GetMethodInfo(entryId);
		AttributeMap attributes = new AttributeMap();
		// The first 24-bit value of the layout record decides which of two count attributes is
		// attached, and the codec built from the codec record then adds its own attributes to the
		// same map.
		FixupRecord type = new FixupRecord(protocol.GetRecordView(entry.LayoutRecord).ReadUInt24());

		AttributeMap result = attributes.WithCount(type.oz() ? StringTable.we(126761461) : StringTable.we(126761440));
		protocol.CreateValueType(entry.CodecRecord, null).Describe(result, protocol.GetRecordView(entry.LayoutRecord));

		return new NamedPropertyInfo(id, result);
	}
}
