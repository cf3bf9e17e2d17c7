/*
 * Maps view indexes to page numbers in a dictionary built once; an unknown index reads as page 0,
 * and DistinctValues lists each page once.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class CategoryLinks
{
    private readonly Dictionary<int, int> _pageMap;

    internal CategoryLinks(IEnumerable<KeyValuePair<int, int>> pages)
    {
        // ToDictionary throws if the input repeats a key.
        _pageMap = pages.ToDictionary(kv => kv.Key, kv => kv.Value);
    }

    internal int this[int viewIndex]
    {
        get
        {
            int page;
            return _pageMap.TryGetValue(viewIndex, out page) ? page : 0;
        }
    }

    internal IEnumerable<int> DistinctValues()
    {
        return _pageMap.Values.Distinct();
    }
}
