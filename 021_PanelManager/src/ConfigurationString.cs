/// <summary>
/// The name of this family's device template: the family that backups are written with
/// (PanelManager.BackupDevice) and that a loaded template must carry.
/// </summary>
internal static class ConfigurationString
{
   internal static readonly string name = StringDecoder.GetString(265205095);
}
