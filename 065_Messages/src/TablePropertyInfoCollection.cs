/*
 * Exposes the properties of one item table as IPropertyInfo objects. The indexer turns a name into
 * a string index, searches the item table by that index and builds the info from the entry at the
 * position found. Both GetEnumerator forms share EnumerateProperties, which builds one info per
 * item in table order.
 */
using  Ace;
using  System;
using  System.Globalization;
using  System.Collections.Generic;

internal sealed class TablePropertyInfoCollection : IPropertyInfoCollection, IEnumerable<IPropertyInfo>, System.Collections.IEnumerable {
    private readonly TableProtocolDriver driver;
    private readonly ItemTable items;
    internal TablePropertyInfoCollection(TableProtocolDriver source, int offset) {
        driver = source;
        items = new ItemTable(driver.GetTableView(offset));
    }
    IPropertyInfo IPropertyInfoCollection.this[string name] {
        get {
            int nameIndex = driver.FindStringIndex(name);
            // An unknown name comes back from FindStringIndex as 0 and is reported as
            // ArgumentNullException.
            if (nameIndex == 0) throw new System.ArgumentNullException(StringTable.we(126758967), ErrorMessages2.xc());
            ItemTable table = items;
            int entryIndex = table.FindIndexByInt(driver, nameIndex);
            // A negative search result means the name exists but no item uses it, which throws
            // ArgumentException.
            if (entryIndex < 0) throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages2.xp(), name), StringTable.we(126758970));
            // The search result is a table position, read directly as the property entry.
            PropertyEntry entry = new PropertyEntry(driver.GetTableView(entryIndex));
            return entry.CreateInfo(driver);
        }
    }
    System.Collections.Generic.IEnumerator<IPropertyInfo> System.Collections.Generic.IEnumerable<IPropertyInfo>.GetEnumerator() {
        return EnumerateProperties();
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return EnumerateProperties();
    }
    private System.Collections.Generic.IEnumerator<IPropertyInfo> EnumerateProperties() {
        IEnumerator<PropertyEntry> entries = items.EnumerateItems(driver);
        while (entries.MoveNext()) {
            yield return
            entries.Current.CreateInfo(driver);
        }
    }
}
