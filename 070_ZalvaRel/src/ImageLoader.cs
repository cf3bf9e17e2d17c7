using System.Drawing;
using System.IO;
using System.Reflection;

internal static class ImageLoader {
    internal static System.Drawing.Bitmap LoadImage(string name) {
        // Throws if no embedded resource has this name, because the stream is then null.
        using (System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.Get(-649235218) + name)) {
            // The stream is disposed after the bitmap is built from it.
            return new System.Drawing.Bitmap(stream);
        }
    }
}
