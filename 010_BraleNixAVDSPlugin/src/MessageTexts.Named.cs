// The named accessors of MessageTexts that its callers use (MessageTexts.cs holds the same kind of
// accessors under other names): each reads its own name from the texts' resource, whose base name
// is a hidden string, so a lookup throws MissingManifestResourceException as MessageTexts' others do.
internal sealed partial class MessageTexts {
    internal static string CommandAndControlStarting() { return GetResourceManager().GetString("CommandAndControlStarting", resourceCulture); }

    internal static string CommandAndControlStopping() { return GetResourceManager().GetString("CommandAndControlStopping", resourceCulture); }

    internal static string CommunicationTimeout() { return GetResourceManager().GetString("CommunicationTimeout", resourceCulture); }

    internal static string CompatibilityReportFileName() { return GetResourceManager().GetString("CompatibilityReportFileName", resourceCulture); }

    internal static string DownloadTitle() { return GetResourceManager().GetString("DownloadTitle", resourceCulture); }

    internal static string DownloadUsersTitle() { return GetResourceManager().GetString("DownloadUsersTitle", resourceCulture); }

    internal static string ExporterFileDescription() { return GetResourceManager().GetString("ExporterFileDescription", resourceCulture); }

    internal static string FeatureNotAvailable() { return GetResourceManager().GetString("FeatureNotAvailable", resourceCulture); }

    internal static string LocalReportRequested() { return GetResourceManager().GetString("LocalReportRequested", resourceCulture); }

    internal static string LogRequestSucceeded() { return GetResourceManager().GetString("LogRequestSucceeded", resourceCulture); }

    internal static string LogRequestTitle() { return GetResourceManager().GetString("LogRequestTitle", resourceCulture); }

    internal static string NoSynchronizationChanges() { return GetResourceManager().GetString("NoSynchronizationChanges", resourceCulture); }

    internal static string PanelConnected() { return GetResourceManager().GetString("PanelConnected", resourceCulture); }

    internal static string PanelConnectionTimeout() { return GetResourceManager().GetString("PanelConnectionTimeout", resourceCulture); }

    internal static string PanelDisconnected() { return GetResourceManager().GetString("PanelDisconnected", resourceCulture); }

    internal static string PanelReadOnlyNotSupported() { return GetResourceManager().GetString("PanelReadOnlyNotSupported", resourceCulture); }

    internal static string PanelUpgradeRequired() { return GetResourceManager().GetString("PanelUpgradeRequired", resourceCulture); }

    internal static string PinLengthMismatch() { return GetResourceManager().GetString("PinLengthMismatch", resourceCulture); }

    internal static string PluginCommandDownload() { return GetResourceManager().GetString("PluginCommandDownload", resourceCulture); }

    internal static string ProgressException() { return GetResourceManager().GetString("ProgressException", resourceCulture); }

    internal static string ProgressFatalError() { return GetResourceManager().GetString("ProgressFatalError", resourceCulture); }

    internal static string RefreshConfiguration() { return GetResourceManager().GetString("RefreshConfiguration", resourceCulture); }

    internal static string RefreshTitle() { return GetResourceManager().GetString("RefreshTitle", resourceCulture); }

    internal static string ReportGenerating() { return GetResourceManager().GetString("ReportGenerating", resourceCulture); }

    internal static string RestorePointBeforeUpgrade() { return GetResourceManager().GetString("RestorePointBeforeUpgrade", resourceCulture); }

    internal static string RestorePointCreating() { return GetResourceManager().GetString("RestorePointCreating", resourceCulture); }

    internal static string SaveReportFileName() { return GetResourceManager().GetString("SaveReportFileName", resourceCulture); }

    internal static string SynchronizationReportConstruction() { return GetResourceManager().GetString("SynchronizationReportConstruction", resourceCulture); }

    internal static string SynchronizationReportTitle() { return GetResourceManager().GetString("SynchronizationReportTitle", resourceCulture); }

    internal static string SynchronizationTitle() { return GetResourceManager().GetString("SynchronizationTitle", resourceCulture); }

    internal static string UploadTitle() { return GetResourceManager().GetString("UploadTitle", resourceCulture); }

    internal static string WarningConnectingDifferentModel() { return GetResourceManager().GetString("WarningConnectingDifferentModel", resourceCulture); }

    internal static string WarningDifferentLanguage() { return GetResourceManager().GetString("WarningDifferentLanguage", resourceCulture); }

    internal static string WarningDifferentSerialNumber() { return GetResourceManager().GetString("WarningDifferentSerialNumber", resourceCulture); }

    internal static string XmlFileFilter() { return GetResourceManager().GetString("XmlFileFilter", resourceCulture); }

    internal static string txt_DeviceTemplateFormat { get { return GetResourceManager().GetString("txt_DeviceTemplateFormat", resourceCulture); } }

    internal static string txt_MESSAGE_PANEL_IN_DATABASE { get { return GetResourceManager().GetString("txt_MESSAGE_PANEL_IN_DATABASE", resourceCulture); } }

    internal static string txt_MESSAGE_couldnotassign { get { return GetResourceManager().GetString("txt_MESSAGE_couldnotassign", resourceCulture); } }

    internal static string txt_MESSAGE_dbWriteFailed { get { return GetResourceManager().GetString("txt_MESSAGE_dbWriteFailed", resourceCulture); } }

}
