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

        /// <summary>
        /// The resources themselves (ConfigValues.GetResourceManager: the report exporter's XHTML translator).
        /// </summary>
        public static ResourceManager ResourceManager => resources;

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
    
        // Joined from EvteTix 016 (read by the log upload joined into 006).
        /// <summary>
        /// Returns statement <paramref name="index"/> of the SQL file embedded under <paramref name="file"/>
        /// (statements separated by lines holding only GO). Throws when no assembly carries the file.
        /// </summary>
        public static string GetFormatedSql(string file, int index)
        {
            foreach (var assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                var name = System.Array.Find(assembly.GetManifestResourceNames(), n => n.EndsWith(file, System.StringComparison.OrdinalIgnoreCase));
                if (name == null) continue;
                using (var reader = new System.IO.StreamReader(assembly.GetManifestResourceStream(name)))
                {
                    var parts = System.Text.RegularExpressions.Regex.Split(reader.ReadToEnd(), @"^\s*GO\s*$", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    return parts[index].Trim();
                }
            }
            throw new MissingManifestResourceException(file);
        }
    }
}
