using System.Globalization;
using System.Resources;

namespace IXRIREL.PanelManager.Properties
{
    /// <summary>
    /// The part's resource texts (IXRIREL.PanelManager.Properties.Resources); the resource file is
    /// not in the tree, so a missing text gives its name.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("IXRIREL.PanelManager.Properties.Resources", typeof(Resources).Assembly);

        internal static string DefaultLocationDescription
        {
            get { return GetString("DefaultLocationDescription"); }
        }

        internal static string DefaultAlarmcentralDescription
        {
            get { return GetString("DefaultAlarmcentralDescription"); }
        }

        private static string GetString(string name)
        {
            try
            {
                return resourceManager.GetString(name, CultureInfo.CurrentUICulture) ?? name;
            }
            catch (MissingManifestResourceException)
            {
                return name;
            }
        }
    }
}
