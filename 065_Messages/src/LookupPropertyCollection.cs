/*
 * Exposes the field descriptors of a TableProtocolDriver as property infos. The indexer turns a
 * name into a string code, finds the descriptor for that code, and builds its property info.
 * Enumeration builds one info per descriptor, in the order TableFieldDescriptor.Enumerate yields
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Ace;

internal sealed class LookupPropertyCollection: IPropertyInfoCollection, IEnumerable<IPropertyInfo> {
	private readonly TableProtocolDriver partition;

	internal LookupPropertyCollection(TableProtocolDriver partition) {
		this.partition = partition;
	}

	IPropertyInfo IPropertyInfoCollection.this[String name] {
		get {
			int code = partition.FindStringIndex(name);

			// FindStringIndex returns 0 only for a null name. An empty name gives 1 and an unknown
			// name gives -1, and both of those go on to the descriptor search.
			if (code == 0) throw new ArgumentNullException(StringTable.we(126758937), ErrorMessages2.xc());

			int position = TableFieldDescriptor.FindIndexByName(partition, code);

			// A negative position means no descriptor carries this code.
			if (position < 0) throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, ErrorMessages2.xp(), name), StringTable.we(126758956));

			TableFieldDescriptor entry = new TableFieldDescriptor(partition.GetTableView(position));

			return entry.BuildPropertyInfo(partition);
		}
	}

	IEnumerator<IPropertyInfo> IEnumerable<IPropertyInfo>.GetEnumerator() {
		return EnumerateProperties();
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return EnumerateProperties();
	}

	private IEnumerator<IPropertyInfo> EnumerateProperties() {
		IEnumerator<TableFieldDescriptor> entries = TableFieldDescriptor.Enumerate(partition);

		while (entries.MoveNext()) {
			yield return entries.Current.BuildPropertyInfo(partition);
		}
	}
}
