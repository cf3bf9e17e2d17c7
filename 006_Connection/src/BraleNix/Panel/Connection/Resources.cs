using System.Globalization;
using System.Resources;

namespace BraleNix.Panel.Connection
{
    /// <summary>
    /// The part's resource texts (BraleNix.Panel.Connection.Resources); the resource file is not in
    /// the tree, so a missing text gives its name.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("BraleNix.Panel.Connection.Resources", typeof(Resources).Assembly);

        internal static string NOT_SUPPORTED_PANEL_EXCEPTION_FORMAT { get { return GetString("NOT_SUPPORTED_PANEL_EXCEPTION_FORMAT"); } }

        internal static string MODEL { get { return GetString("MODEL"); } }

        internal static string FIRMWARE_VERSION { get { return GetString("FIRMWARE_VERSION"); } }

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
