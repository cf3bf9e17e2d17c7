// Written: the part's named resource texts (the DGP forms' SQL, parameter names and messages: RegionNAC, TimeZoneNAC) and
// DCommon's named SQL and table names (the UIDC editors). The part's resources are not in the tree: a name with no text
// comes back as itself, as BraleNix.Config.CultureResources does.
using System.Globalization;
using System.Resources;

namespace BraleNix.ConfigurationControl
{
    /// <summary>
    /// Texts of the part's resources by name.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resources =
            new ResourceManager("BraleNix.ConfigurationControl.Resources", typeof(Resources).Assembly);

        internal static string GetText(string name)
        {
            try
            {
                return resources.GetString(name, CultureInfo.CurrentUICulture) ?? name;
            }
            catch (MissingManifestResourceException)
            {
                return name;
            }
        }

        internal static string SQLExportRegions => GetText("SQLExportRegions");
        internal static string SQLExportRegionByEntity => GetText("SQLExportRegionByEntity");
        internal static string SQLExportTimeZones => GetText("SQLExportTimeZones");
        internal static string SQLParamIdEntity => GetText("SQLParamIdEntity");
        internal static string SQLParamId => GetText("SQLParamId");
        internal static string RegionNAC_None => GetText("RegionNAC_None");
        internal static string RegionNAC_InvalidRegion => GetText("RegionNAC_InvalidRegion");
        internal static string RegionNAC_EntityUpdateError => GetText("RegionNAC_EntityUpdateError");
        internal static string NeutralFormatPattern200 => GetText("NeutralFormatPattern200");
    }

    /// <summary>
    /// Named SQL and table names of the DGP editors.
    /// </summary>
    internal static class DCommon
    {
        internal static class SQL
        {
            internal static string dbSelectForNACList => Resources.GetText("dbSelectForNACList");
            internal static string ParmNamePanelInstance => Resources.GetText("ParmNamePanelInstance");
        }

        internal static class TableNames
        {
            internal static string RegionList => Resources.GetText("RegionList");
            internal static string DeviceList => Resources.GetText("DeviceList");
        }
    }
}
