using System.Collections.Generic;
using System.Drawing;
using BraleNix.Utilities.common;

/// <summary>
/// Picture cache mechanism
/// </summary>
internal sealed class PictureCache
{
    /// <summary>
    /// Picture cache
    /// </summary>
    private readonly IDictionary<int, KeyValuePair<System.DateTime, Image>> _cache = new Dictionary<int, KeyValuePair<System.DateTime, Image>>();

    /// <summary>
    /// Default constructor
    /// </summary>
    public PictureCache()
    {
    }

    /// <summary>
    /// Loads picture from cache
    /// </summary>
    /// <param name="line">Line identifier</param>
    /// <param name="info">Picture identifier</param>
    /// <returns></returns>
    internal Image? GetCached(int line, PictureData info)
    {
        Image value;
        var key = ComputeKey(line, info);

        // The dictionary is not thread safe, so every access locks on it.
        lock (_cache)
            if (_cache.TryGetValue(key, out var pair))
            {
                var date = pair.Key;

                // A cached picture is returned only when its stored date equals the requested
                // date; a newer picture under the same id counts as a miss.
                if (date.Equals(info.Date))
                    value = pair.Value;
                else
                    value = default;
            } 
            else
                value = default;

        return value;
    }

    /// <summary>
    /// Saves picture into cache
    /// </summary>
    /// <param name="line">Line identifier</param>
    /// <param name="picture">Picture</param>
    /// <param name="info">Picture description</param>
    internal void StoreCached(int line, Image picture, PictureData info)
    {
        var key = ComputeKey(line, info);

        lock (_cache)
            _cache[key] = new KeyValuePair<System.DateTime, Image>(info.Date, picture);
    }

    /// <summary>
    /// Clears the cache
    /// </summary>
    internal void ClearCache()
    {
        lock (_cache)
            _cache.Clear();
    }

    /// <summary>
    /// Calculates a key of the <see cref="T:System.Drawing.Image"/> object by <see cref="P:BraleNix.Utilities.common.PictureData.Id"/> and <paramref name="line"/>.
    /// </summary>
    /// <param name="line">Line identifier</param>
    /// <param name="info">Picture description</param>
    /// <returns>Calculated key.</returns>
    private static int ComputeKey(int line, PictureData info) => line * 65536 + info.Id;
}
