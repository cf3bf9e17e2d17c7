using System.Globalization;
using System.Resources;

namespace SYTELOR.Config
{
    /// <summary>
    /// The localized texts of the SYTELOR family; a text that is not found is shown by its name.
    /// </summary>
    public static class CultureResources
    {
        public const string REGION_0_NAME_SHORT = "REGION_0_NAME_SHORT";

        private static readonly ResourceManager Resources =
            new ResourceManager("SYTELOR.Config.CultureResources", typeof(CultureResources).Assembly);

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
