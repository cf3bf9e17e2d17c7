/*
 * Builds a keyed ImageList from images embedded in this assembly, each read from the manifest
 * resource named by a fixed prefix plus the given name. LoadImage and LoadBitmap do the same work
 * and differ only in their declared return type.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

internal static class ImageResources
{
    /// <summary>
    /// GetManifestResourceStream returns null when no resource has the combined name, and the
    /// Bitmap constructor then throws, so a wrong name fails at this call.
    /// </summary>
    internal static Image LoadImage(string name)
    {
        using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringLookup.Lookup(653525536) + name))
        {
            return new Bitmap(manifestResourceStream);
        }
    }

    /// <summary>
    /// Same as LoadImage but typed as Bitmap, so callers that need Bitmap members avoid a cast.
    /// </summary>
    internal static Bitmap LoadBitmap(string name)
    {
        using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringLookup.Lookup(653525536) + name))
        {
            return new Bitmap(manifestResourceStream);
        }
    }

    /// <summary>
    /// Loads every image each time it is called, so each call yields a new list holding new
    /// bitmaps. No ImageSize is set, so images are stored at the ImageList default size.
    /// </summary>
    internal static ImageList BuildImageList()
    {
        // The initializer calls Images.Add(key, image) per entry, so an image is found by key or
        // by position, and reordering entries shifts every later index. Some resources appear
        // under two keys; each occurrence is read and decoded again into a separate bitmap.
        return new ImageList
        {
            Images = 
            {
                { StringLookup.Lookup(653525521), LoadImage(StringLookup.Lookup(653525605)) },
                { StringLookup.Lookup(653560988), LoadImage(StringLookup.Lookup(653525621)) },
                { StringLookup.Lookup(653525572), LoadImage(StringLookup.Lookup(653525621)) },
                { StringLookup.Lookup(653525584), LoadImage(StringLookup.Lookup(653525684)) },
                { StringLookup.Lookup(653536734), LoadImage(StringLookup.Lookup(653525636)) },
                { StringLookup.Lookup(653525742), LoadImage(StringLookup.Lookup(653525759)) },
                { StringLookup.Lookup(653525703), LoadImage(StringLookup.Lookup(653525717)) },
                { StringLookup.Lookup(653525287), LoadImage(StringLookup.Lookup(653525300)) },
                { StringLookup.Lookup(653561023), LoadImage(StringLookup.Lookup(653525258)) },
                { StringLookup.Lookup(653561007), LoadImage(StringLookup.Lookup(653525275)) },
                { StringLookup.Lookup(653525349), LoadImage(StringLookup.Lookup(653525364)) },
                { StringLookup.Lookup(653525316), LoadImage(StringLookup.Lookup(653525332)) },
                { StringLookup.Lookup(653560975), LoadImage(StringLookup.Lookup(653525436)) },
                { StringLookup.Lookup(653525426), LoadImage(StringLookup.Lookup(653525378)) },
                { StringLookup.Lookup(653525395), LoadImage(StringLookup.Lookup(653525500)) },
                { StringLookup.Lookup(653525449), LoadImage(StringLookup.Lookup(653525471)) },
                { StringLookup.Lookup(653560920), LoadImage(StringLookup.Lookup(653525038)) },
                { StringLookup.Lookup(653525053), LoadImage(StringLookup.Lookup(653525000)) },
                { StringLookup.Lookup(653525017), LoadImage(StringLookup.Lookup(653525102)) },
                { StringLookup.Lookup(653525119), LoadImage(StringLookup.Lookup(653525068)) },
                { StringLookup.Lookup(653525085), LoadImage(StringLookup.Lookup(653525364)) },
                { StringLookup.Lookup(653525166), LoadImage(StringLookup.Lookup(653525178)) },
                { StringLookup.Lookup(653525124), LoadImage(StringLookup.Lookup(653525151)) },
                { StringLookup.Lookup(653525230), LoadImage(StringLookup.Lookup(653525244)) },
                { StringLookup.Lookup(653525199), LoadImage(StringLookup.Lookup(653525187)) },
                { StringLookup.Lookup(653525203), LoadImage(StringLookup.Lookup(653526818)) },
                { StringLookup.Lookup(653526798), LoadImage(StringLookup.Lookup(653526814)) },
                { StringLookup.Lookup(653526890), LoadImage(StringLookup.Lookup(653526901)) },
                { StringLookup.Lookup(653526876), LoadImage(StringLookup.Lookup(653526959)) },
                { StringLookup.Lookup(653526966), LoadImage(StringLookup.Lookup(653526913)) },
                { StringLookup.Lookup(653527016), LoadImage(StringLookup.Lookup(653527030)) },
                { StringLookup.Lookup(653558632), LoadImage(StringLookup.Lookup(653527000)) },
                { StringLookup.Lookup(653526569), LoadImage(StringLookup.Lookup(653526590)) },
                { StringLookup.Lookup(653526543), LoadImage(StringLookup.Lookup(653526554)) },
                { StringLookup.Lookup(653526628), LoadImage(StringLookup.Lookup(653526646)) },
                { StringLookup.Lookup(653526621), LoadImage(StringLookup.Lookup(653526615)) },
                { StringLookup.Lookup(653526693), LoadImage(StringLookup.Lookup(653526712)) },
                { StringLookup.Lookup(653536538), LoadImage(StringLookup.Lookup(653526671)) },
                { StringLookup.Lookup(653526682), LoadImage(StringLookup.Lookup(653526762)) },
                { StringLookup.Lookup(653526779), LoadImage(StringLookup.Lookup(653526732)) },
                { StringLookup.Lookup(653526721), LoadImage(StringLookup.Lookup(653526740)) },
                { StringLookup.Lookup(653526315), LoadImage(StringLookup.Lookup(653526331)) },
                { StringLookup.Lookup(653526276), LoadImage(StringLookup.Lookup(653526288)) },
                { StringLookup.Lookup(653526398), LoadImage(StringLookup.Lookup(653526345)) },
                { StringLookup.Lookup(653526357), LoadImage(StringLookup.Lookup(653526439)) },
                { StringLookup.Lookup(653526450), LoadImage(StringLookup.Lookup(653526407)) },
                { StringLookup.Lookup(653561036), LoadImage(StringLookup.Lookup(653526421)) },
                { StringLookup.Lookup(653529034), LoadImage(StringLookup.Lookup(653526502)) },
                { StringLookup.Lookup(653525798), LoadImage(StringLookup.Lookup(653526513)) },
                { StringLookup.Lookup(653561025), LoadImage(StringLookup.Lookup(653526485)) },
                { StringLookup.Lookup(653526054), LoadImage(StringLookup.Lookup(653526074)) },
                { StringLookup.Lookup(653536631), LoadImage(StringLookup.Lookup(653526026)) },
                { StringLookup.Lookup(653558271), LoadImage(StringLookup.Lookup(653526036)) },
                { StringLookup.Lookup(653526123), LoadImage(StringLookup.Lookup(653526134)) },
                { StringLookup.Lookup(653526083), LoadImage(StringLookup.Lookup(653526439)) },
                { StringLookup.Lookup(653526190), LoadImage(StringLookup.Lookup(653526345)) },
                { StringLookup.Lookup(653564686), LoadImage(StringLookup.Lookup(653526202)) },
                { StringLookup.Lookup(653526151), LoadImage(StringLookup.Lookup(653526164)) },
                { StringLookup.Lookup(653526246), LoadImage(StringLookup.Lookup(653526262)) },
                { StringLookup.Lookup(653558600), LoadImage(StringLookup.Lookup(653526237)) },
                { StringLookup.Lookup(653558617), LoadImage(StringLookup.Lookup(653531946)) },
                { StringLookup.Lookup(653558681), LoadImage(StringLookup.Lookup(653531917)) },
                { StringLookup.Lookup(653558669), LoadImage(StringLookup.Lookup(653531935)) },
                { StringLookup.Lookup(653558689), LoadImage(StringLookup.Lookup(653532010)) }
            }
        };
    }
}
