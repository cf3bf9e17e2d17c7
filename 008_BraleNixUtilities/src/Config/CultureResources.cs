using System;
using System.Globalization;
using System.Resources;

namespace BraleNix.Config
{
    /// <summary>
    /// Culture text of the BraleNix plug-in, looked up by resource name. The string resources of the
    /// BraleNix.Config assembly are not in the tree: a name with no text comes back as itself
    /// (GetStringDirect gives null).
    /// </summary>
    public static class CultureResources
    {
        private static readonly ResourceManager resources =
            new ResourceManager("BraleNix.Config.Strings", typeof(CultureResources).Assembly);

        public static string GetStringDirect(string name)
        {
            try
            {
                return resources.GetString(name, CultureInfo.CurrentUICulture);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }

        public static string GetString(string name)
        {
            return GetStringDirect(name) ?? name;
        }

        public static string GetString(EStringId id)
        {
            return GetString(id.ToString());
        }

        public static string Format(string name, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, GetString(name), args);
        }
    }
}
