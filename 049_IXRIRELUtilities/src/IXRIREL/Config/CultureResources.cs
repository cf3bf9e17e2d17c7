using System.Globalization;
using System.Resources;

namespace IXRIREL.Config
{
    /// <summary>
    /// Localized texts of the IXRIREL family, looked up by resource name; the name itself when the
    /// table has no text for it.
    /// </summary>
    public static class CultureResources
    {
        private static readonly ResourceManager Resources =
            new ResourceManager("IXRIREL.Config.CultureResources", typeof(CultureResources).Assembly);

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
