/*
 * Maps integer identifiers to named boolean flags and can produce a copy in which each inner
 * dictionary keeps only the entries a key filter accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class FlagMap : Dictionary<int, IDictionary<string, bool>>
{
    public FlagMap()
    {
    }

    /// <summary>
    /// Builds a new map with the same outer keys, but outer entries whose dictionary is null are
    /// dropped rather than copied. The filter predicate is created on first use and reused for
    /// every inner dictionary. Each filtered result is a new dictionary using the default string
    /// comparer, whatever comparer the source used.
    /// </summary>
    internal FlagMap FilterByKeys(string[] keys)
    {
        FilterContext context = new FilterContext {
            AllowedKeys = keys
        };
        FlagMap result = new FlagMap();
        foreach (KeyValuePair<int, IDictionary<string, bool>> pair in this)
        {
            if (pair.Value != null)
            {
                IDictionary<string, bool> selectedButtons = pair.Value;
                Func<KeyValuePair<string, bool>, bool> predicate = context.Predicate;
                if (context.Predicate == null)
                {
                    context.Predicate = predicate = new Func<KeyValuePair<string, bool>, bool>(context.IsAllowed);
                }
                IDictionary<string, bool> dictionary = selectedButtons.Where(predicate).ToDictionary<KeyValuePair<string, bool>, string, bool>(DelegateCache.KeySelector ?? (DelegateCache.KeySelector = new Func<KeyValuePair<string, bool>, string>(DelegateCache.Instance.SelectKey)), DelegateCache.ValueSelector ?? (DelegateCache.ValueSelector = new Func<KeyValuePair<string, bool>, bool>(DelegateCache.Instance.SelectValue)));
                result.Add(pair.Key, dictionary);
            }
        }
        return result;
    }

    [Serializable]
    private sealed partial class DelegateCache
    {
        /// <summary>
        /// Selector delegates are created on first use and kept in static fields, so every
        /// FilterByKeys call on any map shares them.
        /// </summary>
        public static readonly DelegateCache Instance;
        public static Func<KeyValuePair<string, bool>, string> KeySelector;
        public static Func<KeyValuePair<string, bool>, bool> ValueSelector;

        static DelegateCache()
        {
            Instance = new DelegateCache();
        }

        public DelegateCache()
        {
        }
    }

    private sealed partial class FilterContext
    {
        /// <summary>
        /// Holds the keys passed to FilterByKeys for use by the filter predicate.
        /// </summary>
        public string[] AllowedKeys;
        public Func<KeyValuePair<string, bool>, bool> Predicate;

        public FilterContext()
        {
        }
    }
}
