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

        /// <summary>
        /// Resource names of the configuration editors (045), as they look them up here.
        /// </summary>
        public static class ResourcesConfig
        {
            public const string deviceEditorTitle = IXRIREL.Config.ResourcesConfig.deviceEditorTitle;
            public const string editEventConfigurationEditorEditValueFormatError = IXRIREL.Config.ResourcesConfig.editEventConfigurationEditorEditValueFormatError;
            public const string formatExceptionError = IXRIREL.Config.ResourcesConfig.formatExceptionError;
            public const string formatExceptionErrorTitle = IXRIREL.Config.ResourcesConfig.formatExceptionErrorTitle;
            public const string loCPLNumber = IXRIREL.Config.ResourcesConfig.loCPLNumber;
        }
    }

    /// <summary>
    /// Resource names of the configuration editors (045); the names the code uses, as no resource
    /// file of the family is in the tree.
    /// </summary>
    public static class ResourcesConfig
    {
        public const string deviceEditorTitle = "deviceEditorTitle";
        public const string editEventConfigurationEditorEditValueFormatError = "editEventConfigurationEditorEditValueFormatError {0} {1} {2} {3}";
        public const string formatExceptionError = "formatExceptionError";
        public const string formatExceptionErrorTitle = "formatExceptionErrorTitle";
        public const string loCPLNumber = "loCPLNumber";
    }
}
