using System;
using System.Collections.Generic;
using System.Drawing;
using IXRIREL.Utilities.common;

// Moved here from PictureDownload.cs (left out: its camera operations need the missing CameraOperation
// framework), since PirCamDlg keeps its pictures in it.
internal sealed class ImageCache
{
    private readonly IDictionary<int, KeyValuePair<DateTime, Image>> images;

    public ImageCache()
    {
        images = new Dictionary<int, KeyValuePair<DateTime, Image>>();
    }

    private static int CalculateKey(int cameraId, PictureData sp)
    {
        // This multiplies cameraId by 65536 and adds the picture Id, so cameraId 2 and Id 5 give 131077. Keys
        // stay distinct only while Id is within 0..65535.
        return cameraId * 256 * 256 + sp.Id;
    }

    internal Image TryGetCached(int cameraId, PictureData sp)
    {
        int key = CalculateKey(cameraId, sp);

        lock (images)
        {
            KeyValuePair<DateTime, Image> entry;
            if (images.TryGetValue(key, out entry))
            {
                // An entry counts only if its stored date equals the picture's date. A mismatch
                // returns null and leaves the old entry in place.
                if (entry.Key.Equals(sp.Date))
                {
                    return entry.Value;
                }
            }
            return null;
        }
    }

    internal void StoreImage(int cameraId, Image image, PictureData sp)
    {
        int key = CalculateKey(cameraId, sp);

        lock (images)
        {
            // This overwrites any earlier image for the same key, so a newer date replaces the
            // stale one.
            images[key] = new KeyValuePair<DateTime, Image>(sp.Date, image);
        }
    }

    internal void Clear()
    {
        lock (images)
        {
            images.Clear();
        }
    }
}
