using System.Globalization;
using System.Resources;

namespace ZENBEZA.PanelManager.Properties
{
    /// <summary>
    /// The assembly's text resources (settings captions and messages). Their texts are not in the
    /// tree: the embedded table is empty, so lookups give null.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("ZENBEZA.PanelManager.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceManager;
            }
        }

        internal static string InvalidSettingsMessage
        {
            get { return ResourceManager.GetString("InvalidSettingsMessage", CultureInfo.CurrentUICulture); }
        }

        internal static string DirectoryNotExistsSettingsMessage
        {
            get { return ResourceManager.GetString("DirectoryNotExistsSettingsMessage", CultureInfo.CurrentUICulture); }
        }
    }
}
