using SYTELOR.PanelManager;
using System;
using System.Collections.Generic;
using System.IO;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Export;
using ZalvaRel.Templates;

/// <summary>
/// The manager class used to export and import user configuration settings. Each CDC-4 
/// plugin must implement this class for UD to support exporting and importing user 
/// configuration files for that device.
/// </summary>
internal sealed class ExportManager : IUdExportManager
{
    private readonly Func<IUdScrambler> scramblerFactory;

    internal ExportManager(Func<IUdScrambler> scramblerFactory)
    {
        this.scramblerFactory = scramblerFactory;
    }

    #region IUdExportManager Members

    /// <summary>
    /// Gets the file extensions, names, and file type identifiers used to export a user
    /// configuration file.
    /// </summary>
    IEnumerable<IUdManagerFormatInfo> IUdExportManager.GetExportFileFilters()
    {
        // The order here is the order of the filters the host shows.
        yield return new CdcDeviceConfigFormatInfo();
        yield return new EmptyFormatInfo();
        yield return new C4BFileFormat();
    }

    /// <summary>
    /// Gets the file extensions, names, and file type identifiers used to export a backup is 
    /// supported.
    /// </summary>
    IEnumerable<IUdManagerFormatInfo> IUdExportManager.GetExportBackupFileFilters()
    {
        yield return new ConfigBackupFormatInfo();
    }

    /// <summary>
    /// Exports a user configuration file to the underlying stream. The exported file should
    /// contain all configurable user settings.
    /// </summary>
    /// <param name="context">The host application context.</param>
    /// <param name="sourceStream">The stream from which to read data used in the export. If 
    /// only the source stream is required, then a <c>null</c> value is returned from the 
    /// IUdImportManager.GetTargetStream method.</param>
    /// <param name="targetStream">The stream to which data is exported.</param>
    /// <param name="formatId">The unique identifier for the file import format.</param>
    void IUdExportManager.Export(IUdContext context, Stream sourceStream, Stream targetStream, Guid formatId)
    {
        // CdcDeviceConfigFormatInfo.FormatId is compared here for the device format that
        // DeviceConfigFormatInfo lists.
        if (CdcDeviceConfigFormatInfo.FormatId == formatId)
        {
            var panelManager = new PanelManager(context);

            panelManager.ExportDevice(targetStream, UdDeviceTemplateOptions.Device);
        }
        else if (((IUdManagerFormatInfo)new EmptyFormatInfo()).FormatIdentifier == formatId)
        {
            var panelManager = new PanelManager(context);

            panelManager.ExportDevice(targetStream, UdDeviceTemplateOptions.Template);
        }
        else if (((IUdManagerFormatInfo)new C4BFileFormat()).FormatIdentifier == formatId)
        {
            var panelManager = new PanelManager(context);
            panelManager.ExportC4B(sourceStream, targetStream);
        }
        else
        {
            // Any format id not listed by GetExportFileFilters lands here.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Exports a user configuration backup file to the underlying stream. The exported file 
    /// should contain all configurable user settings.
    /// </summary>
    /// <param name="sourceStream">The stream from which to read data used in the export. If 
    /// only the source stream is required, then a <c>null</c> value is returned from the 
    /// IUdImportBackupManager.GetTargetStream method.</param>
    /// <param name="targetStream">The stream to which data is exported.</param>
    /// <param name="formatId">The unique identifier for the backup file format.</param>
    void IUdExportManager.ExportBackup(Stream sourceStream, Stream targetStream, Guid formatId)
    {
        // Backups are matched on the device configuration format id, not on a separate backup id.
        if (CdcDeviceConfigFormatInfo.FormatId == formatId)
        {
            // A new scrambler is taken from the factory for each backup.
            PanelManager.ExportBackup(scramblerFactory.Invoke(), sourceStream, targetStream);
        }
        else
        {
            throw new NotImplementedException();
        }
    }

    #endregion
}
