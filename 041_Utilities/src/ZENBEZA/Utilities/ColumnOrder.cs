/*
 * Pairs a column index with its display position. Compare orders by display position and fits a
 * Comparison<ColumnOrder>.
 */
using System;

namespace ZENBEZA.Utilities
{
    [Serializable]
    public class ColumnOrder
    {
        public ColumnOrder(int index, int dispIndex)
        {
            DisplayOrder = dispIndex;
            Index = index;
        }

        public int DisplayOrder { get; set; }
        public int Index { get; set; }

        public static int Compare(ColumnOrder x, ColumnOrder y)
        {
            return x.DisplayOrder - y.DisplayOrder;
        }
    }
}
