namespace ATS1000APlugin
{
    /// <summary>
    /// Names the plug-in's database backup manifest: DbBackup reads the resource
    /// "ATS1000APlugin.DbBackupManifest.xml(.gz)" from the plug-in assembly. The manifest itself is
    /// not in the tree.
    /// </summary>
    internal static class DbBackupManifest
    {
    }
}
