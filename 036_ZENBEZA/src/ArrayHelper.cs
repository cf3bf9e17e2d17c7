using System.Collections.Generic;

/// <summary>
/// Collection test of the batch queries (BatchQueries.WriteBatch/ClearBatch send their last partial batch when it has items)
/// and of DeviceConfigService (registered devices are looked up only when it has query items).
/// </summary>
internal static class ArrayHelper
{
    internal static bool HasItems<T>(ICollection<T> items)
    {
        return items != null && items.Count > 0;
    }
}
