using System;
using System.Collections.Generic;
using System.Drawing;
using EvteTix.Utilities.common;

// Joined from IXRIREL 044 (ImageCache.cs, from its PictureDownload.cs) with PirCamDlg, which keeps its
// pictures in it.
internal sealed class ImageCache
{
    private readonly IDictionary<int, KeyValuePair<DateTime, Image>> d;

    public ImageCache()
    {
        d = new Dictionary<int, KeyValuePair<DateTime, Image>>();
    }

    private static int CalculateVarent(int dg, PictureData sp)
    {
        // This multiplies dg by 65536 and adds the picture Id, so dg 2 and Id 5 give 131077. Keys
        // stay distinct only while Id is within 0..65535.
        return dg * 256 * 256 + sp.Id;
    }

    internal Image TryGetCached(int dg, PictureData sp)
    {
        int varent = CalculateVarent(dg, sp);

        lock (d)
        {
            KeyValuePair<DateTime, Image> v;
            if (d.TryGetValue(varent, out v))
            {
                // An entry counts only if its stored date equals the picture's date. A mismatch
                // returns null and leaves the old entry in place.
                if (v.Key.Equals(sp.Date))
                {
                    return v.Value;
                }
            }
            return null;
        }
    }

    internal void StoreImage(int dg, Image image, PictureData sp)
    {
        int varent = CalculateVarent(dg, sp);

        lock (d)
        {
            // This overwrites any earlier image for the same key, so a newer date replaces the
            // stale one.
            d[varent] = new KeyValuePair<DateTime, Image>(sp.Date, image);
        }
    }

    internal void Clear()
    {
        lock (d)
        {
            d.Clear();
        }
    }
}
