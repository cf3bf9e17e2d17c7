using System.Globalization;
using System.Resources;

namespace EvteTix.Config
{
    /// <summary>
    /// Localized texts of the EvteTix family, looked up by resource name.
    /// </summary>
    public static partial class CultureResources
    {
        private static readonly ResourceManager Resources =
            new ResourceManager("EvteTix.Config.CultureResources", typeof(CultureResources).Assembly);

        /// <summary>
        /// Returns the text stored under <paramref name="name"/>; the name itself when the table has none.
        /// </summary>
        public static string GetString(string name)
        {
            try
            {
                return Resources.GetString(name, CultureInfo.CurrentUICulture) ?? name;
            }
            catch (MissingManifestResourceException)
            {
                return name;
            }
        }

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

        public static string TActionType { get { return GetString("TActionType"); } }
        public static string TActionClass { get { return GetString("TActionClass"); } }
        public static string TActionNumber { get { return GetString("TActionNumber"); } }
        public static string TExtendGround1 { get { return GetString("TExtendGround1"); } }
        public static string TExtendGround2 { get { return GetString("TExtendGround2"); } }

        public static string Format(string name, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, GetString(name), args);
        }
    }
}
