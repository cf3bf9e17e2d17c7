using System.Globalization;
using System.Resources;

namespace EvteTix.Config
{
    /// <summary>
    /// Localized texts of the EvteTix family, looked up by resource name.
    /// </summary>
    public static class CultureResources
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

        public static string Format(string name, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, GetString(name), args);
        }
    }
}
