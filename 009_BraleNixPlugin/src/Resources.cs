// The plug-in's SQL resource PanelEventHandler reads (Resources.PluginInterface_ConfigurationSearch),
// which is not in the tree: written from its reader's columns (the stored firmware version and the
// panel's id for @device) over the family's panel tables, as 008's PanelModelData.GetPanelData
// reads them.
internal static class Resources
{
    internal const string PluginInterface_ConfigurationSearch = @"
        SELECT CONVERT(nvarchar, v.Version) AS firmware_revision_, i.ItemID AS system_identifier
            FROM dbo.Items AS i
            LEFT OUTER JOIN dbo.VersionInfo AS v ON v.ItemID = i.ItemID
            WHERE i.ItemID = CONVERT(int, @device)";
}
