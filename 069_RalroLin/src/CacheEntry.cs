/*
 * Records a buffer slice and its creation time, one tick past UtcNow.
 */
using System;

internal sealed class CacheEntry
{
    public byte[] buffer;

    public int offset;

    public int length;

    public DateTime created = DateTime.UtcNow.AddTicks(1L);
}
