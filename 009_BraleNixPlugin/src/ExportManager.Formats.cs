using System;
using UdPluginApi.Data;

/// <summary>
/// The rest of ExportManager (written from its callers): the native format, the only one its backup
/// export offers (GetExportBackupFileFilters), is the one ExportBackup and Export check first.
/// </summary>
internal sealed partial class ExportManager
{
    private static Guid cTypeOfC4BFileFormat => ((IUdManagerFormatInfo)new NativeManagerInfo()).FormatIdentifier;
}
