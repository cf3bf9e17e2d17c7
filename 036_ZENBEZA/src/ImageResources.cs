// Joined from IXRIREL 045 (src/ImageResources.cs), the copy with the members 036 calls (LoadBitmap for GridToolbar,
// CreateImageList for DeviceConfigService). 036's callers give the complete manifest resource name
// ("ZENBEZA.ConfigurationControl.bitmaps.expand.bmp"), so no assembly prefix is put before it. The image list's keys and
// file names stay IXRIREL's hidden numbers (StringTable.qj there, 036's GetString2 here) and stop there.
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Loads images that are embedded in this assembly.
/// </summary>
internal static class ImageResources
{
    /// <summary>
    /// Loads the embedded resource of that complete (case-sensitive) name as a bitmap, typed as an Image.
    /// </summary>
    internal static Image LoadImage(string resourceName)
    {
        using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
        using (var source = new Bitmap(stream))
        {
            // Returns null input to Bitmap when no resource has the name, which throws instead of
            // giving an empty image. The bitmap is copied, so the copy does not read the disposed
            // stream later.
            return new Bitmap(source);
        }
    }

    /// <summary>
    /// Same lookup as LoadImage, returned typed as Bitmap.
    /// </summary>
    internal static Bitmap LoadBitmap(string resourceName)
    {
        using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
        using (var source = new Bitmap(stream))
        {
            return new Bitmap(source);
        }
    }

    /// <summary>
    /// Builds the image list of icons for the device editor.
    /// </summary>
    internal static ImageList CreateImageList()
    {
        // Each image is added with a key, and callers choose an icon by that key; two keys may
        // point to the same embedded file. Every file is loaded once per call, so each call builds
        // a new list.
        ImageList retImageList = new ImageList()
        {
            Images =
            {
                { StringTable.GetString2(-877440997), LoadImage(StringTable.GetString2(-877440977)) },
                { StringTable.GetString2(-877440961), LoadImage(StringTable.GetString2(-877440050)) },
                { StringTable.GetString2(-877430721), LoadImage(StringTable.GetString2(-877440063)) },
                { StringTable.GetString2(-877440025), LoadImage(StringTable.GetString2(-877440012)) },
                { StringTable.GetString2(-877440100), LoadImage(StringTable.GetString2(-877440082)) },
                { StringTable.GetString2(-877440068), LoadImage(StringTable.GetString2(-877440079)) },
                { StringTable.GetString2(-877434744), LoadImage(StringTable.GetString2(-877440189)) },
                { StringTable.GetString2(-877430611), LoadImage(StringTable.GetString2(-877440176)) },
                { StringTable.GetString2(-877440130), LoadImage(StringTable.GetString2(-877440143)) },
                { StringTable.GetString2(-877440255), LoadImage(StringTable.GetString2(-877440239)) },
                { StringTable.GetString2(-877430632), LoadImage(StringTable.GetString2(-877440199)) },
                { StringTable.GetString2(-877440309), LoadImage(StringTable.GetString2(-877440296)) },
                { StringTable.GetString2(-877440283), LoadImage(StringTable.GetString2(-877440265)) },
                { StringTable.GetString2(-877430929), LoadImage(StringTable.GetString2(-877440378)) },
                { StringTable.GetString2(-877440359), LoadImage(StringTable.GetString2(-877440348)) },
                { StringTable.GetString2(-877440331), LoadImage(StringTable.GetString2(-877440442)) },
                { StringTable.GetString2(-877440425), LoadImage(StringTable.GetString2(-877440408)) },
                { StringTable.GetString2(-877440391), LoadImage(StringTable.GetString2(-877440143)) },
                { StringTable.GetString2(-877440506), LoadImage(StringTable.GetString2(-877440494)) },
                { StringTable.GetString2(-877440480), LoadImage(StringTable.GetString2(-877440457)) },
                { StringTable.GetString2(-877439546), LoadImage(StringTable.GetString2(-877439528)) },
                { StringTable.GetString2(-877439513), LoadImage(StringTable.GetString2(-877439493)) },
                { StringTable.GetString2(-877439605), LoadImage(StringTable.GetString2(-877439590)) },
                { StringTable.GetString2(-877439578), LoadImage(StringTable.GetString2(-877439562)) },
                { StringTable.GetString2(-877439678), LoadImage(StringTable.GetString2(-877439663)) },
                { StringTable.GetString2(-877439624), LoadImage(StringTable.GetString2(-877439737)) },
                { StringTable.GetString2(-877439698), LoadImage(StringTable.GetString2(-877439683)) },
                { StringTable.GetString2(-877439804), LoadImage(StringTable.GetString2(-877439762)) },
                { StringTable.GetString2(-877430178), LoadImage(StringTable.GetString2(-877439756)) },
                { StringTable.GetString2(-877439867), LoadImage(StringTable.GetString2(-877439850)) },
                { StringTable.GetString2(-877439833), LoadImage(StringTable.GetString2(-877439822)) },
                { StringTable.GetString2(-877439936), LoadImage(StringTable.GetString2(-877439890)) },
                { StringTable.GetString2(-877439879), LoadImage(StringTable.GetString2(-877439985)) },
                { StringTable.GetString2(-877439999), LoadImage(StringTable.GetString2(-877439980)) },
                { StringTable.GetString2(-877430529), LoadImage(StringTable.GetString2(-877439961)) },
                { StringTable.GetString2(-877439950), LoadImage(StringTable.GetString2(-877439029)) },
                { StringTable.GetString2(-877439012), LoadImage(StringTable.GetString2(-877439021)) },
                { StringTable.GetString2(-877439006), LoadImage(StringTable.GetString2(-877438990)) },
                { StringTable.GetString2(-877439101), LoadImage(StringTable.GetString2(-877439057)) },
                { StringTable.GetString2(-877439047), LoadImage(StringTable.GetString2(-877439164)) },
                { StringTable.GetString2(-877439152), LoadImage(StringTable.GetString2(-877439106)) },
                { StringTable.GetString2(-877431176), LoadImage(StringTable.GetString2(-877439219)) },
                { StringTable.GetString2(-877430125), LoadImage(StringTable.GetString2(-877439201)) },
                { StringTable.GetString2(-877437148), LoadImage(StringTable.GetString2(-877439188)) },
                { StringTable.GetString2(-877440542), LoadImage(StringTable.GetString2(-877439173)) },
                { StringTable.GetString2(-877430108), LoadImage(StringTable.GetString2(-877439265)) },
                { StringTable.GetString2(-877439252), LoadImage(StringTable.GetString2(-877439264)) },
                { StringTable.GetString2(-877430595), LoadImage(StringTable.GetString2(-877439248)) },
                { StringTable.GetString2(-877430146), LoadImage(StringTable.GetString2(-877439330)) },
                { StringTable.GetString2(-877430266), LoadImage(StringTable.GetString2(-877439323)) },
            }
        };
        // The caller owns the list and its images.
        return retImageList;
    }
}
