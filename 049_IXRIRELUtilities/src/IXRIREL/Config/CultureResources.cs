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

        /// <summary>
        /// The index-th batch (split at GO lines) of an embedded SQL file, found by the end of its resource name in the
        /// loaded assemblies (joined from EvteTix 016's CultureResources, for the log upload).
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
