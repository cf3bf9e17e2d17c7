/*
 * Returns the string for a numeric id, from the cache if present and otherwise from Decode(id,
 * true); the lock serializes these lookups.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal static partial class StringResolver
{
    private static readonly Dictionary<int, string> cache = new Dictionary<int, string>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string Lookup(int id)
    {
        lock (cache)
        {
            if (cache.TryGetValue(id, out string value))
            {
                return value;
            }

            return Decode(id, true);
        }
    }
}
