using System.Globalization;
using System.Resources;

namespace Classic.Config
{
    /// <summary>
    /// The localized texts of the Classic family; a text that is not found is shown by its name.
    /// </summary>
    public static class CultureResources
    {
        public const string Classic_MELLENIA_ATS_DESCRIPTION = "Classic_MELLENIA_ATS_DESCRIPTION";

        private static readonly ResourceManager Resources =
            new ResourceManager("Classic.Config.CultureResources", typeof(CultureResources).Assembly);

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
