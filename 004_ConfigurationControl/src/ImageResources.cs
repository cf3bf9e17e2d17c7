/*
 * Loads images embedded in the assembly and builds an ImageList from them. Each resource name is a
 * common prefix from StringTable joined to a file name. ImageEntries pairs a StringTable id for
 * each image key with a StringTable id for its file name. Some file ids appear in more than one
 * row, so several keys can share one file. BuildImageList loads a separate copy for each row.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

/// <summary>Images embedded in the assembly and the image list built from them</summary>
internal static class ImageResources
{
    /// <summary>Pairs of image key and resource file name</summary>
    private static readonly int[,] ImageEntries =
    {
        { -1941991975, -1941991995 },
        { -1941992011, -1941992030 },
        { -1941992045, -1941992030 },
        { -1942075492, -1941992057 },
        { -1941992095, -1941992112 },
        { -1941992120, -1941992138 },
        { -1941992152, -1941992169 },
        { -1941992187, -1941992203 },
        { -1942076361, -1941992220 },
        { -1941992234, -1941992249 },
        { -1941992265, -1941992281 },
        { -1942055240, -1941992289 },
        { -1941992307, -1941992323 },
        { -1941992340, -1941992353 },
        { -1941992398, -1941992416 },
        { -1942054876, -1941992431 },
        { -1941992418, -1941991437 },
        { -1941991454, -1941991471 },
        { -1941991488, -1941991473 },
        { -1941991490, -1941992249 },
        { -1941991535, -1941991547 },
        { -1941991561, -1941991584 },
        { -1941991599, -1941991585 },
        { -1941991632, -1941991620 },
        { -1941991636, -1941991651 },
        { -1941991695, -1941991711 },
        { -1941991723, -1941991738 },
        { -1941991745, -1941991792 },
        { -1941991799, -1941991814 },
        { -1941991853, -1941991863 },
        { -1942054469, -1941991901 },
        { -1941991918, -1941991935 },
        { -1941992976, -1941992987 },
        { -1941993001, -1941993015 },
        { -1941993026, -1941993048 },
        { -1941993066, -1941993085 },
        { -1942076336, -1941993104 },
        { -1941993115, -1941993131 },
        { -1941993148, -1941993137 },
        { -1941993158, -1941993177 },
        { -1941993196, -1941993212 },
        { -1941993225, -1941993237 },
        { -1941993279, -1941993294 },
        { -1941993306, -1941993320 },
        { -1941993331, -1941993352 },
        { -1942053353, -1941993370 },
        { -1942067917, -1941993383 },
        { -1942068644, -1941993398 },
        { -1942053374, -1941993434 },
        { -1941993447, -1941993467 },
        { -1942076377, -1941992459 },
        { -1942054891, -1941992473 },
        { -1941992492, -1941992503 },
        { -1941992516, -1941993320 },
        { -1941992559, -1941993294 },
        { -1942056362, -1941992571 },
        { -1941992584, -1941992601 },
        { -1941992615, -1941992631 },
        { -1942054501, -1941992642 },
        { -1942054518, -1941992683 },
        { -1942054598, -1941992690 },
        { -1942054586, -1941992733 },
        { -1942054558, -1941992738 },
        { -1942054569, -1941992777 },
        { -1941992790, -1941992826 },
        { -1941992842, -1941992854 },
        { -1941992865, -1941992884 },
        { -1942053669, -1941992897 },
    };

    /// <summary>
    /// Returns a copy that stays valid after the stream is closed; a missing resource makes the
    /// stream null, and the Bitmap constructor then throws.
    /// </summary>
    internal static Image LoadImage(string pName)
    {
        // The resource stream is disposed as soon as the bitmap is built, so the bitmap is
        // copied first and the copy does not read the stream later.
        using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.Get(-1942064629) + pName))
        using (var source = new Bitmap(stream))
        {
            return new Bitmap(source);
        }
    }

    /// <summary>
    /// Uses the same lookup and copy as LoadImage, typed as Bitmap for callers that need one.
    /// </summary>
    internal static Bitmap LoadBitmap(string pName)
    {
        using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.Get(-1942064629) + pName))
        using (var source = new Bitmap(stream))
        {
            return new Bitmap(source);
        }
    }

    /// <summary>
    /// Each call creates a new ImageList and a new image for every row, in array order, keyed by
    /// the resolved key string.
    /// </summary>
    internal static ImageList BuildImageList()
    {
        var list = new ImageList();
        // GetLength(0) is the number of rows, one per image.
        for (var i = 0; i < ImageEntries.GetLength(0); i++)
            list.Images.Add(StringTable.Get(ImageEntries[i, 0]), LoadImage(StringTable.Get(ImageEntries[i, 1])));
        return list;
    }
}
