using System.Collections.Generic;

/// <summary>
/// Collection test of the batch queries (BatchQueries.WriteBatch/ClearBatch send their last partial batch when it has items).
/// </summary>
internal static class ArrayHelper
{
    internal static bool bgn<T>(ICollection<T> items)
    {
        return items != null && items.Count > 0;
    }
}
