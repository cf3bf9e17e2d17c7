using System;
using System.Drawing;
using System.IO;

/// <summary>
/// The view's images from this assembly's resources; a missing image is a blank placeholder.
/// </summary>
internal static class ImageLoader
{
    internal static Image GetEmbeddedImage(Type caller, string name)
    {
        using (Stream stream = caller.Assembly.GetManifestResourceStream(caller, name))
        {
            if (stream == null)
                return new Bitmap(16, 16);
            // The bitmap keeps reading its source, so it gets an in-memory copy that stays open.
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            return new Bitmap(copy);
        }
    }
}
