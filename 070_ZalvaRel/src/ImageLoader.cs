using System.Drawing;
using System.IO;
using System.Reflection;

internal static class ImageLoader {
    internal static System.Drawing.Bitmap LoadImage(string name) {
        // Throws if no embedded resource has this name, because the stream is then null.
        using (System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.Get(-649235218) + name)) {
            // The resource stream is copied into memory that stays open for the bitmap's lifetime, so the resource stream can be disposed.
            System.IO.MemoryStream copy = new System.IO.MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            return new System.Drawing.Bitmap(copy);
        }
    }
}
