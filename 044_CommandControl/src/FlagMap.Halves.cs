using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The filter and selector halves FlagMap.FilterByKeys calls (they were not in the tree): a flag is
/// kept when its name is among the allowed keys, and is copied with its name and value.
/// </summary>
internal sealed partial class FlagMap
{
    private sealed partial class DelegateCache
    {
        internal string SelectKey(KeyValuePair<string, bool> pair)
        {
            return pair.Key;
        }

        internal bool SelectValue(KeyValuePair<string, bool> pair)
        {
            return pair.Value;
        }
    }

    private sealed partial class FilterContext
    {
        internal bool IsAllowed(KeyValuePair<string, bool> pair)
        {
            return AllowedKeys != null && AllowedKeys.Contains(pair.Key);
        }
    }
}
