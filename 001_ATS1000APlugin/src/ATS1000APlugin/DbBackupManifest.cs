namespace ATS1000APlugin
{
    /// <summary>
    /// Names the plug-in's database backup manifest: DbBackup reads the resource
    /// "ATS1000APlugin.DbBackupManifest.xml(.gz)" from the plug-in assembly (the project's
    /// DbBackupManifest.xml).
    /// </summary>
    internal static class DbBackupManifest
    {
    }
}
