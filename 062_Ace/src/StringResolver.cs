/*
 * Maps an integer id to a string by checking a shared dictionary cache and, on a miss, calling
 * Decode, with every lookup serialized under one lock.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal static partial class StringResolver
{
	static readonly Dictionary<int, string> _cache;

	[MethodImpl(MethodImplOptions.NoInlining)]
	static StringResolver()
	{
		_cache = new Dictionary<int, string>(14);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string GetString(int id)
	{
		string value;
		// Dictionary is not safe for concurrent use, so the cache check and Decode run inside this
		// lock.
		lock (_cache)
		{
			if (_cache.TryGetValue(id, out value))
				return value;

			return Decode(id, true);
		}
	}
}
