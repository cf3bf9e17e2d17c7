using System.Globalization;
using System.Resources;

namespace BraleNix.PanelManager.Properties
{
    /// <summary>
    /// The part's resource texts (BraleNix.PanelManager.Properties.Resources); the resource file is
    /// not in the tree, so a missing text gives its name.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("BraleNix.PanelManager.Properties.Resources", typeof(Resources).Assembly);

        internal static string fileSettingsXml
        {
            get { return GetString("fileSettingsXml"); }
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
