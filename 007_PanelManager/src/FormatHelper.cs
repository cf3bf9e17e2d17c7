using BraleNix.Config;

/// <summary>
/// Message and format texts of the panel manager, from the culture resources.
/// </summary>
internal static class FormatHelper
{
    internal static string BackupBeforeImporting { get { return CultureResources.GetString("BackupBeforeImporting"); } }
    internal static string BackupBeforeImportingMessage { get { return CultureResources.GetString("BackupBeforeImportingMessage"); } }
    internal static string BackupFiles { get { return CultureResources.GetString("BackupFiles"); } }
    internal static string ConfigurationUnavailable { get { return CultureResources.GetString("ConfigurationUnavailable"); } }
    internal static string DefaultBackupNewXml { get { return CultureResources.GetString("DefaultBackupNewXml"); } }
    internal static string DefaultDeviceXml { get { return CultureResources.GetString("DefaultDeviceXml"); } }
    internal static string FormatS0011DefaultPassbackRole { get { return CultureResources.GetString("FormatS0011DefaultPassbackRole"); } }
    internal static string FormatS0011PassbackRole { get { return CultureResources.GetString("FormatS0011PassbackRole"); } }
    internal static string HtmlFiles { get { return CultureResources.GetString("HtmlFiles"); } }
    internal static string ImportedDeviceName { get { return CultureResources.GetString("ImportedDeviceName"); } }
    internal static string ImportedPanelName { get { return CultureResources.GetString("ImportedPanelName"); } }
    internal static string InvalidBackupFile { get { return CultureResources.GetString("InvalidBackupFile"); } }
    internal static string PleaseWaitImportingNativeData { get { return CultureResources.GetString("PleaseWaitImportingNativeData"); } }
    internal static string UnknownTemplateVersion { get { return CultureResources.GetString("UnknownTemplateVersion"); } }
    internal static string UnsupportedPanel { get { return CultureResources.GetString("UnsupportedPanel"); } }
    internal static string UnsupportedTemplateVersion { get { return CultureResources.GetString("UnsupportedTemplateVersion"); } }

    internal static string di() { return CultureResources.GetString("di"); }
    internal static string dm() { return CultureResources.GetString("dm"); }
    internal static string dp() { return CultureResources.GetString("dp"); }
    internal static string dq() { return CultureResources.GetString("dq"); }
    internal static string dr() { return CultureResources.GetString("dr"); }
}
