using System;
using System.Drawing;
using System.Linq;

namespace EvteTix.Log
{
    /// <summary>
    /// Icons embedded in an assembly; a blank image stands in for one that is not there.
    /// </summary>
    internal static class IconResources
    {
        public static Image GetIcon(Type type, string name)
        {
            var assembly = type.Assembly;
            var resource = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.EndsWith("." + name, StringComparison.OrdinalIgnoreCase));
            if (resource == null)
                return new Bitmap(16, 16);
            using (var stream = assembly.GetManifestResourceStream(resource))
            using (var icon = new Icon(stream))
                return icon.ToBitmap();
        }
    }
}
