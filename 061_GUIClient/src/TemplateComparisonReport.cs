/*
 * Produces comparison reports between two device configurations, each supplied through
 * IUdTemplateInfo: the live device, a universal template file, a stored restore point, or a native
 * backup file. CompareRestorePoint compares a given restore point with the live device, while
 * RunInteractive lets the user pick both sides in a dialog, including files found through
 * BrowseForFile. Both paths read the HTML and XML report folders from plug-in settings and skip
 * each report type whose folder is empty. CreateComparisonReport loads both templates, generates
 * the report in memory through IUdManager, asks for the target file name, and writes the file. A
 * produced HTML report is then opened with the shell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using UdPluginApi.Data;
using GUIClient.Api;
using GUIClient.Properties;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using UdPluginApi.Plugin;
using ZalvaRel;
using RalroLin.Api;

namespace GUIClient
{
    internal class TemplateComparisonReport
    {
        #region Inner types
        /// <summary>
        /// Each Load takes a fresh backup of the connected device, so repeated loads reflect the
        /// device as it is at that moment.
        /// </summary>
        private sealed class CurrentTemplateInfo : IUdTemplateInfo
        {
            private readonly IUdContext context;

            internal CurrentTemplateInfo(IUdContext context)
            {
                this.context = context;
            }

            string IUdTemplateInfo.Name
            {
                get { return Resources.Current; }
            }

            string IUdTemplateInfo.Description
            {
                get { return context.Resolve<IUdContextInfo>().GetDeviceDescription(false); }
            }

            Stream IUdTemplateInfo.Load()
            {
                using (var stream = new MemoryStream())
                {
                    context.Resolve<IUdManager>().BackupDevice(context, stream);
                    // ToArray copies the bytes, so the returned read-only stream stays usable
                    // after the temporary buffer is disposed.
                    return new MemoryStream(stream.ToArray(), false);
                }
            }
        }

        /// <summary>
        /// Holds template bytes already extracted in memory; every Load returns a new read-only
        /// stream over the same array. The description is the file path passed in by
        /// LoadFileTemplateInfo.
        /// </summary>
        private sealed class UniversalTemplateInfo : IUdTemplateInfo
        {
            private readonly byte[] data;
            private readonly string description;

            internal UniversalTemplateInfo(byte[] data, string description)
            {
                this.data = data;
                this.description = description;
            }

            string IUdTemplateInfo.Name
            {
                get { return Resources.UniversalTemplateFormatInfo; }
            }

            string IUdTemplateInfo.Description
            {
                get { return description; }
            }

            Stream IUdTemplateInfo.Load()
            {
                return new MemoryStream(data, false);
            }
        }

        /// <summary>
        /// Describes one stored restore point; the data is exported through the restore point
        /// helper only when Load is called.
        /// </summary>
        private sealed class RestorePointTemplateInfo : IUdTemplateInfo
        {
            private readonly IRestorePointHelper restorePointHelper;
            private readonly int deviceIdentifier, backupIdentifier;
            private readonly DateTime timestamp;
            private readonly string description;

            internal RestorePointTemplateInfo(IRestorePointHelper restorePointHelper, int deviceIdentifier, int backupIdentifier, DateTime timestamp, string description)
            {
                this.restorePointHelper = restorePointHelper;
                this.deviceIdentifier = deviceIdentifier;
                this.backupIdentifier = backupIdentifier;
                this.timestamp = timestamp;
                this.description = description;
            }

            string IUdTemplateInfo.Name
            {
                // The "f" format gives the local full date with short time.
                get { return timestamp.ToLocalTime().ToString("f"); }
            }

            string IUdTemplateInfo.Description
            {
                get { return description; }
            }

            Stream IUdTemplateInfo.Load()
            {
                using (var stream = new MemoryStream())
                {
                    restorePointHelper.Export(deviceIdentifier, backupIdentifier, stream);
                    return new MemoryStream(stream.ToArray());
                }
            }
        }

        /// <summary>
        /// Refers to a backup file on disk that is converted through the import manager each time
        /// it is loaded.
        /// </summary>
        private sealed class NativeFileTemplateInfo : IUdTemplateInfo
        {
            private readonly IUdContext context;
            private readonly string description;
            private readonly string filename;

            internal NativeFileTemplateInfo(IUdContext context, string description, string filename)
            {
                this.context = context;
                this.filename = filename;
                // With no format description, the file name without its folder becomes the display
                // name; Description always returns the full path.
                this.description = description ?? Path.GetFileName(this.filename);
            }

            string IUdTemplateInfo.Name
            {
                get { return description; }
            }

            string IUdTemplateInfo.Description
            {
                get { return filename; }
            }

            Stream IUdTemplateInfo.Load()
            {
                using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var stream = new MemoryStream())
                    return context.Resolve<IUdImportManager>().Load(context, file, stream) ? new MemoryStream(stream.ToArray(), false) : null;
            }
        }
        #endregion

        #region Members
        private readonly IHelpFile helpFile;
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly IRunningPlugins plugins;
        private readonly IUdFailureLog failureLog;
        private readonly ILog log;
        private readonly IUdContext context;
        #endregion

        #region Constructor
        internal TemplateComparisonReport(IHelpFile helpFile, IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, IUdFailureLog failureLog, ILog log, IUdContext context)
        {
            this.helpFile = helpFile;
            this.appDbFactory = appDbFactory;
            this.plugins = plugins;
            this.failureLog = failureLog;
            this.log = log;
            this.context = context;
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Creates and displays report about (current) contents of the target device and its restore point with specified backup ID.
        /// </summary>
        /// <remarks>This method is used to compare a restore point created immediately before programming and the current device configuration.</remarks>
        /// <param name="backupIdentifier">Restore point identifier.</param>
        internal void CompareRestorePoint(int backupIdentifier)
        {
            // If the settings are not IPluginSettingsData, both reports default to the user's
            // Personal folder. If they are present, an empty folder disables that report type.
            var pluginSettings = context.Resolve<IUdManager>().LoadPluginSettings() as IPluginSettingsData;
            var htmlLocation = pluginSettings != null ? pluginSettings.htmlReportsLocation : Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var xmlLocation = pluginSettings != null ? pluginSettings.xmlReportsLocation : Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (string.IsNullOrEmpty(htmlLocation) && string.IsNullOrEmpty(xmlLocation))
                return;
            // The restore point is the left (before) side and the live device is the right (after)
            // side.
            var before = CreateRestorePointInfo(backupIdentifier);
            var after = new CurrentTemplateInfo(context);
            string htmlFileName=null, xmlFileName = null;
            // Here the save dialogs appear before any report is generated. Cancelling one leaves
            // that name null, and that report type is skipped.
            if (!string.IsNullOrEmpty(htmlLocation))
                htmlFileName = SelectFileNameForReport(htmlLocation, ".html");
            if (!string.IsNullOrEmpty(xmlLocation))
                xmlFileName = SelectFileNameForReport(xmlLocation, ".xml");
            if (!string.IsNullOrEmpty(htmlFileName))
            {
                // This opens the report with the shell's default HTML handler, as in
                // RunInteractive.
                htmlFileName = CreateComparisonReport(before, after, false, () => htmlFileName, UdReportType.Html);
                if (htmlFileName != null)
                    try
                    {
                        // Process.Start on a file path opens it with the associated program; a
                        // failure is only shown as a warning.
                        System.Diagnostics.Process.Start(htmlFileName);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, Resources.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
            }
            if (!string.IsNullOrEmpty(xmlFileName))
            {
                // The XML result is not opened or checked further.
                CreateComparisonReport(before, after, false, () => xmlFileName, UdReportType.Xml);
            }
        }

        /// <summary>
        /// Runs interactive comparison report creation. Determines templates for the report by asking the user.
        /// </summary>
        internal void RunInteractive()
        {
            var pluginSettings = context.Resolve<IUdManager>().LoadPluginSettings() as IPluginSettingsData;
            var htmlLocation = pluginSettings != null ? pluginSettings.htmlReportsLocation : Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var xmlLocation = pluginSettings != null ? pluginSettings.xmlReportsLocation : Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (string.IsNullOrEmpty(htmlLocation) && string.IsNullOrEmpty(xmlLocation))
                return;
            var builtInTemplates = new List<IUdTemplateInfo>(context.Resolve<IUdManager>().BuildinTemplates(context));
            // The live device is placed first among the built-in choices.
            builtInTemplates.Insert(0, new CurrentTemplateInfo(context));
            // ListRestorePoints is a lazy iterator; copying it into a list runs the query now and
            // closes the connection before the dialog opens.
            var restorePoints = new List<IUdTemplateInfo>(ListRestorePoints());
            // BrowseForFile is handed to the dialog as the callback for picking a template from a
            // file.
            using (var dlg = new CompareTemplatesDialog(helpFile, builtInTemplates.ToArray(), restorePoints.ToArray(), BrowseForFile))
            {
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;
                var before = dlg.LeftInfo;
                var after = dlg.RightInfo;
                if (before == null || after == null)
                    return;
                // These delegates delay each save dialog until its report has been generated, so
                // the user is asked for a name only when there is something to save.
                Func<string> selectFileNameHtml = !string.IsNullOrEmpty(htmlLocation) ? new Func<string>(() => SelectFileNameForReport(htmlLocation, ".html")) : null;
                Func<string> selectFileNameXml = !string.IsNullOrEmpty(xmlLocation) ? new Func<string>(() => SelectFileNameForReport(xmlLocation, ".xml")) : null;
                if (selectFileNameHtml != null)
                {
                    // The dialog's ShowAll choice applies to the HTML report only; the XML report
                    // below always passes false.
                    string htmlFileName = CreateComparisonReport(before, after, dlg.ShowAll, selectFileNameHtml, UdReportType.Html);
                    if (htmlFileName != null)
                        try
                        {
                            System.Diagnostics.Process.Start(htmlFileName);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, Resources.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                }
                if (selectFileNameXml != null)
                {
                    CreateComparisonReport(before, after, false, selectFileNameXml, UdReportType.Xml);
                }
            }
        }

        /// <summary>
        /// Asks the user for the name of the file to store a report into.
        /// </summary>
        /// <param name="location">Default folder (for suggesting to the user.)</param>
        /// <param name="extension">Default extension (for suggesting to the user.)</param>
        /// <returns>Filename chosen by the user, null if none was chosen.</returns>
        private static string SelectFileNameForReport(string location, string extension)
        {
            // Example: extension ".xml" produces the filter "<ReportFiles text> (*.xml)|*.xml",
            // opening in the configured folder.
            using (var saveAs = new SaveFileDialog())
            {
                saveAs.InitialDirectory = location;
                saveAs.DefaultExt = ".html";
                saveAs.Filter = string.Format("{0} (*{1})|*{1}", Resources.ReportFiles, extension);
                if (saveAs.ShowDialog() == DialogResult.OK)
                    return saveAs.FileName;
            }
            return null;
        }

        /// <summary>
        /// Generates a comparison report of the specified type and stores it into a file.
        /// </summary>
        /// <param name="left">Template to be reported as the first one.</param>
        /// <param name="right">Template to be reported as the second one.</param>
        /// <param name="showAll">Indication whether the report shall reveal all settings, or just those that differ.</param>
        /// <param name="filename">Supplies the name of the file to store the report into.</param>
        /// <param name="report">Type of the report.</param>
        /// <returns>Filename of the stored report, if any was stored, null otherwise.</returns>
        private string CreateComparisonReport(IUdTemplateInfo left, IUdTemplateInfo right, bool showAll, Func<string> filename, UdReportType report)
        {
            // The streams are declared outside the try so that finally can dispose whichever were
            // created, even when the second Load throws.
            Stream leftStream = null, rightStream = null;
            try
            {
                leftStream = left.Load();
                rightStream = right.Load();
                // Either Load may return null (for instance a failed native import); the method
                // then returns null, and finally still disposes the other stream.
                if (leftStream == null || rightStream == null)
                    return null;
                using (var output = new MemoryStream())
                {
                    try
                    {
                        // Passes the templates' Description values as labels for the two sides,
                        // with ShowAll or no flags.
                        context.Resolve<IUdManager>().GenerateCompareReport(context, report, left.Description, leftStream, right.Description, rightStream, output, showAll ? UdComparisonFlags.ShowAll : 0);
                    }
                    catch (NotSupportedException)
                    {
                        return null;
                    }
                    // The name is requested only after generation succeeded; an empty or null
                    // answer discards the report.
                    var fileName = filename();
                    if (string.IsNullOrEmpty(fileName))
                        return null;
                    using (var outputStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        outputStream.Write(output.GetBuffer(), 0, (int)Math.Min(output.Length, int.MaxValue));
                    return fileName;
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged to the failure log (when enabled) and the
                // application log, and null is returned, so no exception reaches the caller.
                if (failureLog.LogOn) failureLog.Write(string.Format("GUIClient.TemplateComparisonReport.CreateComparisonReport( {0}, {1}, {2}, {3}, {4} ) FAILED. Exception: {5}", left, right, showAll, filename, report, ex));
                log.Add(new LogEvent(16192512, log.DefaultComponent, UdLogSeverity.Error, ex));
                return null;
            }
            finally
            {
                if (leftStream != null) leftStream.Dispose();
                if (rightStream != null) rightStream.Dispose();
            }
        }

        /// <summary>
        /// Builds load filters from the running plug-ins for the current plug-in type and validates
        /// the chosen file before the dialog closes. FilterIndex is 1-based while filterManager is
        /// indexed from 0, hence the -1. The result is loaded again from the full path.
        /// </summary>
        private IUdTemplateInfo BrowseForFile()
        {
            using (var ofd = new OpenFileDialog())
            {
                var filterManager = new FileFilterManager(plugins);
                filterManager.PrepareLoadFilters(context.GetPluginType());
                ofd.Filter = filterManager.Filter;
                ofd.FilterIndex = 1;
                // FileOk fires before the dialog closes; ProbeFile can cancel it to keep the
                // dialog open.
                ofd.FileOk += (_, e) => ProbeFile(ofd, filterManager, e);
                if (ofd.ShowDialog() == DialogResult.OK)
                    return LoadFileTemplateInfo(Path.GetFullPath(ofd.FileName), filterManager[ofd.FilterIndex - 1]);
            }
            return null;
        }

        /// <summary>
        /// Attempts the full template load on the chosen file. Any exception cancels the dialog's
        /// close, is logged when the failure log is on, and is shown to the user.
        /// </summary>
        private void ProbeFile(OpenFileDialog ofd, FileFilterManager filterManager, System.ComponentModel.CancelEventArgs args)
        {
            try
            {
                var file = ofd.FileName;
                var index = ofd.FilterIndex - 1;
                var format = filterManager[index];

                // Check whether the selected file may be loaded by the current plug-in
                LoadFileTemplateInfo(file, format);
            }
            catch (Exception ex)
            {
                args.Cancel = true;
                if (failureLog.LogOn) failureLog.Write(String.Format("GUIClient.TemplateComparisonReport.ProbeFile( {0}, {1}, {2} ) FAILED. Exception: {3}", ofd, filterManager, args, ex));
                MessageBox.Show(ex.Message, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Tries two formats in turn. A universal template is accepted if its plug-in type matches
        /// the current one and it yields device data, which UniversalTemplateInfo keeps in memory.
        /// Otherwise the file is probed as a native backup. A mismatched plug-in type or an
        /// unrecognised file throws NotSupportedException.
        /// </summary>
        private IUdTemplateInfo LoadFileTemplateInfo(string filename, UdManagerFormatInfo formatInfo)
        {
            // Try whether this may be a UDP. Load only device data, because
            // UDPs having different target device versions can be compared.
            using (var loader = new TemplateLoader(appDbFactory, plugins, failureLog, log, formatInfo, filename))
            {
                loader.Open();
                var pluginData = loader.Probe();
                // A universal template made for another plug-in type is rejected outright rather
                // than tried as a native backup.
                if (pluginData != null && pluginData.PluginType != context.GetPluginType())
                    throw new NotSupportedException(Resources.SelectedInvalidTemplate);
                var deviceData = pluginData != null ? loader.LoadDeviceDataFromUniversalTemplate() : null;
                if (deviceData != null)
                    return new UniversalTemplateInfo(deviceData, filename);
            }

            // Try whether this may be a generic device backup file
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The probe only detects the format; the stream is closed here, and
                // NativeFileTemplateInfo reopens the file on every Load.
                var format = context.Resolve<IUdImportManager>().Probe(file);
                if (format == null)
                    throw new NotSupportedException(Resources.SelectedInvalidTemplate);
                return new NativeFileTemplateInfo(context, format.Description, filename);
            }
        }

        /// <summary>
        /// Retrieves creation date of the most recent restore point.
        /// </summary>
        /// <param name="appDbFactory">Application database connection factory.</param>
        /// <param name="deviceIdentifier">Identifier of the target device.</param>
        /// <returns>Creation date of the most recent restore point, or current time if none exists.</returns>
        internal static DateTime GetRestorePointCreationDate(IUdDbConnectionFactory appDbFactory, int deviceIdentifier)
        {
            // Rows are ordered newest first, so the loop returns the first row's timestamp on its
            // first pass. With no rows the local current time is returned.
            using (var cn = appDbFactory.CreateConnection())
            using (var cm = cn.CreateCommand())
            {
                cm.Parameters.Clear();
                cm.CommandText = "SELECT B.[ID], B.[CREATION_DATE], B.[DESCRIPTION] FROM [SYS_DEVICE_BACKUP] B WHERE B.[PANEL_ID]=@ID ORDER BY B.[CREATION_DATE] DESC";
                cm.AddParameter("@ID", System.Data.DbType.Int32).Value = deviceIdentifier;
                using (var reader = cm.ExecuteReader())
                    while (reader.Read())
                    {
                        var backupIdentifier = reader.GetInt32(0);
                        var timestamp = reader.GetDateTime(1);
                        var description = reader.GetString(2);
                        return timestamp;
                    }
            }
            return DateTime.Now;
        }

        /// <summary>
        /// Loads ID's, creation timestamps and descriptions of *all* restore points currently existing on the target device.
        /// </summary>
        /// <returns>Template information of the restore points, newest first.</returns>
        internal IEnumerable<IUdTemplateInfo> ListRestorePoints()
        {
            // Runs lazily, so the query executes when enumeration starts and the connection stays
            // open until enumeration ends or the enumerator is disposed. Each row yields one
            // restore point, newest first, with the helper resolved per row.
            var deviceIdentifier = context.Resolve<IUdContextInfo>().DeviceIdentifier;
            using (var connection = appDbFactory.CreateConnection())
            using (var command = connection.CreateCommand())
            {
                command.Parameters.Clear();
                command.CommandText = "SELECT B.[ID], B.[CREATION_DATE], B.[DESCRIPTION] FROM [SYS_DEVICE_BACKUP] B WHERE B.[PANEL_ID]=@ID ORDER BY B.[CREATION_DATE] DESC";
                command.AddParameter("@ID", System.Data.DbType.Int32).Value = deviceIdentifier;
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var backupIdentifier = reader.GetInt32(0);
                        var timestamp = reader.GetDateTime(1);
                        var description = reader.GetString(2);
                        yield return new RestorePointTemplateInfo(context.Resolve<IRestorePointHelper>(), deviceIdentifier, backupIdentifier, timestamp, description);
                    }
            }
        }

        private IUdTemplateInfo CreateRestorePointInfo(int backupIdentifier)
        {
            // Reads the single backup row with the given ID. Its stored description and timestamp
            // are merged through Resources.RestorePointInfoForComparing into the label used in the
            // report, and the device identifier comes from the current context.
            using (var connection = appDbFactory.CreateConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT DESCRIPTION, CREATION_DATE FROM SYS_DEVICE_BACKUP WHERE ID=@ID";
                command.AddParameter("@ID", System.Data.DbType.Int32).Value = backupIdentifier;
                using (var reader = command.ExecuteReader())
                {
                    reader.Read();
                    var description = reader.GetString(0);
                    var timestamp = reader.GetDateTime(1);
                    var restorePointDescription = string.Format(Resources.RestorePointInfoForComparing, description, timestamp);
                    return new RestorePointTemplateInfo(context.Resolve<IRestorePointHelper>(), context.Resolve<IUdContextInfo>().DeviceIdentifier, backupIdentifier, timestamp, restorePointDescription);
                }
            }
        }
        #endregion
    }
}
