using System;
using System.Globalization;
using IXRIREL.Config;
using IXRIREL.Utilities;

namespace IXRIREL.PanelManager
{
    /// <summary>
    /// The IXRIREL panel manager (joined from the EvteTix family's PanelManager): only the members
    /// this family's code calls.
    /// </summary>
    public sealed partial class PanelManager
    {
        /// <summary>
        /// Null when a template of this database version can be used; else the error to report.
        /// </summary>
        public static Exception CheckSupportedTemplateVersion(string templateVersion)
        {
            int version;
            if (!int.TryParse(templateVersion, NumberStyles.None, CultureInfo.InvariantCulture, out version))
            {
                return new System.IO.FileLoadException(CultureResources.GetString("TemplateVersionInvalid"));
            }
            if (!PanelModelData.IsDatabaseSupported(version))
            {
                return new System.IO.FileLoadException(CultureResources.GetString("TemplateVersionNotSupported"));
            }
            return null;
        }
    }
}
