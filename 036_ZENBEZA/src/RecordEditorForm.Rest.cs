// The halves of RecordEditorForm and NavigatedNodeSource that no part holds, written from their
// calls: the catalog filters the form opens the link catalog with, the catalog entry's values under
// the names the form reads them by (in the catalog's attribute order), the combo items (value, text, their names' lookup) and the used outputs' filters, and the parameters its statements take.
using System;
using System.Collections.Generic;

internal sealed partial class NavigatedNodeSource
{
    /// <summary>
    /// Which channel catalog the form's record kind uses.
    /// </summary>
    internal enum CatalogFilter
    {
        Standard,
        Alternate,
        Extended
    }

    internal sealed partial class CatalogEntry
    {
        internal int GetId() { return Index; }
        internal string GetKind() { return SourceKind; }
        internal string GetSourceName() { return SourceName; }
        internal string GetFirstAlias() { return SourceCode; }
        internal string GetTableName() { return SourceTitle; }
        internal string GetSecondAlias() { return TargetCode; }
        internal string GetModeField() { return TargetTitle; }
        internal string GetItemField() { return TargetKind; }
        internal string GetNumberField() { return TargetName; }
        internal string GetJoinField() { return TargetScope; }
    }
}

internal sealed partial class RecordEditorForm
{
    /// <summary>
    /// The parameters a statement of the form takes: the record's owner (port), the selected item
    /// and the record's key.
    /// </summary>
    [Flags]
    private enum ParameterFlags
    {
        None = 0,
        Owner = 1,
        Item = 2,
        Key = 4
    }

    private sealed partial class NameHolder
    {
        /// <summary>
        /// The combo item of a number, named by the lookup where it has a name.
        /// </summary>
        internal ComboItem CreateItem(int number)
        {
            string name;
            return new ComboItem(number, NameLookup.TryGetValue(number, out name) ? name : null);
        }
    }

    private sealed partial class DelegateCache
    {
        /// <summary>
        /// A used output's item (its value's second part) and number (its third).
        /// </summary>
        internal int SelectPairKey(KeyValuePair<Tuple<string, int, string, int>, Tuple<int, int, int>> used) { return used.Value.Item2; }
        internal int SelectPairValue(KeyValuePair<Tuple<string, int, string, int>, Tuple<int, int, int>> used) { return used.Value.Item3; }

        /// <summary>
        /// Only set items and numbers (above 0) count as used.
        /// </summary>
        internal bool FilterPairKey(int item) { return item > 0; }
        internal bool FilterPairValue(int number) { return number > 0; }
    }

    private sealed partial class ComboItem
    {
        internal int GetValue() { return value; }
        internal string GetText() { return text; }
    }
}
