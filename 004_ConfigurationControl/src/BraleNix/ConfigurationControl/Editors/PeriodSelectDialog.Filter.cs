// Written: the filter PeriodSelectDialog (004) fills its boxes with, as EvteTix 012's PairSelectionDialog filters its entries.

internal sealed partial class PeriodSelectDialog
{
    private sealed partial class ComboFillContext
    {
        /// <summary>
        /// Keeps the records other than the one chosen in the other box; ids of zero or less (the
        /// "none" entry) are never offered.
        /// </summary>
        internal bool IsOffered(AdditionalRecord record)
        {
            return record != Target && record.GetId() > 0;
        }
    }
}
