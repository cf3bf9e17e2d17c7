/*
 * Backs up, restores, imports and exports the panel data of one device, which is kept in database
 * tables keyed by the device identifier taken from the context. Backups are XML written and read
 * by the lazily resolved template manager. Exports compress that XML with gzip and then encrypt it
 * through the scrambler. Imports reverse this, decrypting and then decompressing into a byte array
 * capped at 100 MB. Every import path checks the header's format element in ParseBackupHeader
 * before loading anything. The working variant comes from the target table's firmware column,
 * falling back to the highest supported variant, and creating a panel writes that row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using SYTELOR.Config;
using SYTELOR.Utilities;
using SYTELOR.Utilities.Configuration;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Export;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using ZalvaRel.Templates;

namespace SYTELOR.PanelManager
{
    public partial class PanelManager
    {
        private readonly IUdContext context;
        private readonly int deviceId;
        /// <summary>
        /// Resolved on first use, so constructing a PanelManager does not resolve the template
        /// manager; every Save, Load and Convert call then shares this one instance.
        /// </summary>
        private readonly Lazy<UdDeviceTemplateManager> templateManager;

        public PanelManager(IUdContext context)
        {
            this.context = context;
            // Captured once; every SQL statement and template call in this class is scoped to this
            // device.
            deviceId = context.Resolve<IUdContextInfo>().DeviceIdentifier;
            templateManager = new Lazy<UdDeviceTemplateManager>(() => context.Resolve<UdDeviceTemplateManager>());
        }

        #region Device Backup and Restore

        /// <summary>
        /// The GZipStream wraps the CryptoStream, so data is compressed first and then encrypted.
        /// Disposing the compressor first writes the gzip trailer into the encryptor, whose own
        /// disposal then writes the final padded block and also closes outputStream.
        /// </summary>
        public static void ExportBackup(IUdScrambler scrambler, Stream backupStream, Stream outputStream)
        {
            using (var encryptor = new CryptoStream(outputStream, scrambler.CreateEncryptor(), CryptoStreamMode.Write))
            {
                using (var compressor = new System.IO.Compression.GZipStream(encryptor, System.IO.Compression.CompressionMode.Compress))
                {
                    var buffer = new byte[8192];
                    int count;
                    // Copies in 8 KB chunks until Read returns 0, so the backup is never held
                    // whole in memory.
                    while ((count = backupStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        compressor.Write(buffer, 0, count);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the minor part of the stored firmware version, or the highest supported variant
        /// when the device has no usable target row.
        /// </summary>
        public string GetBackupVersion()
        {
            // Find working version
            using (var connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
            {
                var currentWorkingVersion = QueryPanelVersion(connection, deviceId);
                return currentWorkingVersion.ToString();
            }
        }

        /// <summary>
        /// Reads the working variant on its own connection, which is closed before the export opens
        /// a second one. The format string passed to Save is the same value ParseBackupHeader
        /// requires, so backups written here pass that check on import.
        /// </summary>
        public void BackupDevice(Stream destination, UdDeviceTemplateOptions options)
        {
            int devWorkingVariant;
            using (var connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
            {
                devWorkingVariant = QueryPanelVersion(connection, deviceId);
            }
            // Disposing the StreamWriter also closes destination. For example, in ExportDevice
            // this disposal is what closes the GZipStream.
            using (var writer = new StreamWriter(destination))
            {
                try
                {
                    // Export device
                    using (var connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
                    {
                        templateManager.Value.Save(connection, writer, deviceId, StringDecoder.GetString(265205095), devWorkingVariant, options);
                    }
                }
                catch (ArgumentException x)
                {
                    // BuildErrorMessage turns macro details stored in exception.Data into readable
                    // text. When it yields nothing, the failure is logged and the original
                    // exception is rethrown. Otherwise a new ArgumentException carries that text
                    // and keeps the original as its inner exception.
                    var msg = BuildErrorMessage(x);
                    if (string.IsNullOrWhiteSpace(msg))
                    {
                        var log = context.Resolve<IUdFailureLog>();
                        if (log.LogOn)
                            log.Write(string.Format("Failed to generate backup for unknown model. WorkingVersion = {0}, DeviceId = {1}, Message = {2}", devWorkingVariant, deviceId, x.Message));
                        throw; //preserves original stack trace

                    }
                    else
                        throw new ArgumentException(msg, x);
                }
                // Only reached when Save succeeded.
                writer.Flush();
            }
        }

        /// <summary>
        /// Same compress-then-encrypt pipeline as ExportBackup, but the backup XML is produced
        /// straight into the compressor rather than copied from an existing stream.
        /// </summary>
        public void ExportDevice(Stream outputStream, UdDeviceTemplateOptions options)
        {
            using (var encryptor = new CryptoStream(outputStream, context.Resolve<IUdScrambler>().CreateEncryptor(), CryptoStreamMode.Write))
            {
                using (var compressor = new System.IO.Compression.GZipStream(encryptor, System.IO.Compression.CompressionMode.Compress))
                {
                    BackupDevice(compressor, options);
                }
            }
        }

        /// <summary>
        /// Builds an unencrypted backup in memory with no template options, parses it, and hands it
        /// with appDeviceData to C4bExporter, which writes unindented XML to outputStream.
        /// </summary>
        public void ExportC4B(Stream appDeviceData, Stream outputStream)
        {
            // Get the device data
            byte[] data;
            using (var dataStream = new MemoryStream())
            {
                BackupDevice(dataStream, UdDeviceTemplateOptions.None);
                // BackupDevice's StreamWriter has already closed dataStream; MemoryStream.ToArray
                // still returns the contents of a closed stream.
                data = dataStream.ToArray();
            }

            var docStream = new MemoryStream(data, false);
            XPathDocument document;
            try
            {
                // XPathDocument reads the whole input while it is being built, so the stream can
                // be disposed right afterwards.
                document = new XPathDocument(docStream);
            }
            finally
            {
                docStream.Dispose();
            }

            var settings = new XmlWriterSettings { Indent = false };
            using (var writer = XmlWriter.Create(outputStream, settings))
            {
                var export = new C4bExporter(context.Resolve<IUdAppDeviceDataHelper>(), appDeviceData, document, writer);
                export.ExecuteExport();
                writer.Flush();
            }
        }

        /// <summary>
        /// The source is read as plain text, without the decryption used by ImportDevice.
        /// RemovePanel commits its delete on its own connection before Load starts; the two steps
        /// do not share a transaction.
        /// </summary>
        public void RestoreDevice(Stream source)
        {
            // Clear existing data
            RemovePanel();

            // Restore from .CDCLIC file
            using (var reader = new StreamReader(source))
            using (var connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
            {
                templateManager.Value.Load(connection, reader, deviceId, true);
            }
        }

        /// <summary>
        /// Yields exactly one template description.
        /// </summary>
        public static IEnumerable<IUdTemplateInfo> ListAvailableTemplates()
        {
            yield return new TemplateInfo();
        }

        /// <summary>
        /// Returns the exception instead of throwing it, and returns null when the version is
        /// supported. NumberStyles.None accepts digits only. For example, "12" is parsed and
        /// checked against the supported variants, giving null or a load-error exception. " 12",
        /// "-1", "1.2" and null (treated as "") fail to parse and give the version-mismatch
        /// exception.
        /// </summary>
        public static Exception CheckSupportedTemplateVersion(string templateVersion)
        {
            int workingVariant;
            if (int.TryParse(templateVersion??"", NumberStyles.None, CultureInfo.InvariantCulture, out workingVariant))
            {
                return PanelModelData.IsVariantSupported(workingVariant)
                    ? null
                    : new FileLoadException(ResourceStrings.GetLoadErrorMessage());
            }
            return new FileLoadException(ResourceStrings.GetVersionMismatchMessage());
        }

        #endregion

        #region Creating new device

        /// <summary>
        /// Non interactive method to create a new panel with specified model and version.
        /// </summary>
        /// <param name="info">The model and version information to use to create the panel</param>
        public void CreatePanel(IUdDeviceInfo info)
        {
            string panelVersion;
            try
            {
                // Enum.Parse is case-sensitive. An unknown, empty or null model throws here, and
                // the catch below converts that into a NotSupportedException.
                var model = (PanelModel)Enum.Parse(typeof(PanelModel), info.Model);
                panelVersion = PanelModelData.ValueOf(model).FindFirmwareVersion(info.Version);
                // An empty firmware result is turned into an exception only so that the catch
                // below reports it with the same model and version message.
                if (string.IsNullOrEmpty(panelVersion))
                    throw new Exception("Unsupported model and version combination");
            }
            catch (Exception x)
            {
                throw new NotSupportedException(string.Format(ResourceStrings.GetSaveErrorMessage(), info.Model, info.Version), x);
            }

            // Kept outside the try, so database or template failures from InsertPanel are not
            // reported as an unsupported model.
            InsertPanel(info.Model, panelVersion);
        }

        #endregion

        #region Import and Load

        /// <summary>
        /// Decrypts, decompresses and parses the header without buffering or a size cap. Any
        /// exception means false, and the stream is left wherever reading stopped.
        /// </summary>
        public static bool ProbeNativeFile(IUdFailureLog failureLog, IUdScrambler scrambler, Stream inputStream)
        {
            try
            {
                ReadEncryptedBackup(scrambler, inputStream);
                return true;
            }
            catch (Exception e)
            {
                if (failureLog.LogOn)
                    failureLog.Write(string.Format("Failed while reading the input data stream to probe a .CDCLIC " +
                                                   "file. InputStream = {0}, Exception = {1}", inputStream, e));
                return false;
            }
        }

        /// <summary>
        /// Decrypts the input once into bytes. The header is parsed from one MemoryStream for the
        /// confirmation dialog, and a second MemoryStream feeds Load, because disposing the first
        /// reader closes the first stream. Unlike RestoreDevice, existing fragments are not removed
        /// first and Load receives false.
        /// </summary>
        public bool ImportDevice(Stream inputStream)
        {
            PanelInfo ctorInfo;
            var bytes = DecryptAndDecompress(context.Resolve<IUdFailureLog>(), context.Resolve<IUdScrambler>(), inputStream);
            using (var bytesStream = new MemoryStream(bytes, false))
            {
                using (var bytesReader = new StreamReader(bytesStream))
                    ctorInfo = ParseBackupHeader(bytesReader);
            }

            using (var ctorWindow = new ConfirmationDialog())
            {
                ctorWindow.SetValue(ctorInfo.GetTemplateName());
                ctorWindow.SetStatus(ctorInfo.GetVersion().ToString());
                ctorWindow.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                // Cancel returns before anything is written to the database. Any other dialog
                // result continues to the load.
                if (ctorWindow.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                    return false;
            }

            using (var bytesStream = new MemoryStream(bytes, false))
            {
                using (var bytesReader = new StreamReader(bytesStream))
                using (var connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
                {
                    templateManager.Value.Load(connection, bytesReader, deviceId, false);
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the header, then writes the decrypted, decompressed backup XML to outputStream.
        /// It always returns true; failures surface as exceptions from DecryptAndDecompress or
        /// ParseBackupHeader.
        /// </summary>
        public bool LoadDevice(Stream inputStream, Stream outputStream)
        {
            var bytes = DecryptAndDecompress(context.Resolve<IUdFailureLog>(), context.Resolve<IUdScrambler>(), inputStream);
            using (var bytesStream = new MemoryStream(bytes, false))
            {
                using (var bytesReader = new StreamReader(bytesStream))
                    ParseBackupHeader(bytesReader);
            }
            outputStream.Write(bytes, 0, bytes.Length);
            return true;
        }

        #endregion

        #region Interactive Creation

        /// <summary>
        /// Interactive method to create a new panel through the create panel dialog box.
        /// </summary>
        public bool CreatePanelInteractive()
        {
            using (var create = new NewPanelDialog())
            {
                // Any result other than OK returns false before the database is touched.
                if (create.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return false;

                InsertPanel(create.GetSelectedModel(), create.GetSelectedVersion());

                return true;
            }
        }

        #endregion

        #region Removal

        /// <summary>
        /// Deletes every fragments row for this device; the target row holding model and firmware
        /// is not touched here.
        /// </summary>
        public void RemovePanel()
        {
            using (var conn = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
            using (var cmd = conn.CreateCommand())
            {
                cmd.Parameters.Clear();
                cmd.CommandText = "DELETE FROM fragments WHERE device_id = @deviceId";
                cmd.AddParameter("@deviceId", DbType.Int32).Value = deviceId;
                cmd.ExecuteNonQuery();
            }
        }

        #endregion

        #region Utility

        /// <summary>
        /// Retrieves the detailed exception information encoded in the specified <paramref name="exception"/>.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns><see langword="null"/> on failure, otherwise an human readable string.</returns>
        /// <remarks>
        /// See <see cref="UdDeviceTemplateManager"/> for details on exception data formation.
        /// </remarks>
        private static string BuildErrorMessage(Exception exception)
        {
            // Needs both the macroName and macroPropertyId entries, plus a menu name and a field
            // name looked up from them. If any of these is missing it returns null, and
            // BackupDevice then rethrows the original exception.
            try
            {
                if (!exception.Data.Contains("macroName") || !exception.Data.Contains("macroPropertyId"))
                    return null;

                var macroName = exception.Data["macroName"] as string;
                var macroPropId = exception.Data["macroPropertyId"] as string;

                var macroMenuName = PanelModelData.GetMenuNameForTable(macroName);
                if (string.IsNullOrWhiteSpace(macroMenuName))
                    return null;

                var field = PanelModelData.GetFieldNameForTable(macroName, macroPropId);
                if (string.IsNullOrWhiteSpace(field))
                    return null;

                var hasIndex = exception.Data.Contains("macroIndex");
                // The format receives {0} the menu name, {1} the field and {2} the index, which is
                // null when there is no macroIndex entry. The result is the formatted line, a
                // newline, then the original message in square brackets.
                var fmt = hasIndex ? ResourceStrings.GetInfoText() : ResourceStrings.GetConfirmText();
                var propIndex = hasIndex ? exception.Data["macroIndex"] : null;
                return new StringBuilder()
                    .AppendFormat(fmt, macroMenuName, field, propIndex)
                    .AppendLine()
                    .Append('[')
                    .Append(exception.Message)
                    .Append(']')
                    .ToString();
            }
            catch (Exception)
            {
                // Do nothing, just eat the exception
            }

            // Also reached when any step above throws, so a failure while building the message
            // falls back to the caller's rethrow.
            return null;
        }

        /// <summary>
        /// Reads the prototype construction info from the specified decrypted source.
        /// </summary>
        /// <param name="scrambler">The cryptographic data transformer to use.</param>
        /// <param name="source">The input binary stream containing the encrypted (scrambled) data.</param>
        /// <returns>The construction parameters on the device to be constructed.</returns>
        private static PanelInfo ReadEncryptedBackup(IUdScrambler scrambler, Stream source)
        {
            // Used only to probe a file: the header is parsed straight from the decrypting and
            // decompressing streams.
            using (var decryptor = new CryptoStream(source, scrambler.CreateDecryptor(), CryptoStreamMode.Read))
            using (var decompressor = new System.IO.Compression.GZipStream(decryptor, System.IO.Compression.CompressionMode.Decompress))
            using (var reader = new StreamReader(decompressor))
                return ParseBackupHeader(reader);
        }

        /// <summary>
        /// Reads the whole decrypted and decompressed payload into memory for callers that parse it
        /// twice. InvalidDataException from gzip becomes a FileLoadException. Other exceptions,
        /// including the size-cap FileLoadException, propagate unchanged.
        /// </summary>
        private static byte[] DecryptAndDecompress(IUdFailureLog failureLog, IUdScrambler scrambler, Stream source)
        {
            try
            {
                using (var decryptor = new CryptoStream(source, scrambler.CreateDecryptor(), CryptoStreamMode.Read))
                using (var decompressor = new System.IO.Compression.GZipStream(decryptor,
                    System.IO.Compression.CompressionMode.Decompress))
                using (var tempStream = new MemoryStream())
                {
                    var buffer = new byte[8192];
                    int count;
                    while ((count = decompressor.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        tempStream.Write(buffer, 0, count);
                        // The cap of 104857600 bytes is 100 × 1024 × 1024 and is checked after
                        // each write, so the buffer can exceed it by up to one 8192-byte chunk.
                        // After 12800 full chunks the length equals the cap exactly, which is not
                        // greater, so reading continues and the next chunk throws.
                        if (tempStream.Length > 104857600) // 100 MB
                            throw new FileLoadException(ResourceStrings.GetTitleText());
                        
                    }
                    return tempStream.ToArray();
                }
            }
            catch (InvalidDataException e) // This is the exception we get when we fail to unzip a file (likely not a zip at all)
            {
                if (failureLog.LogOn)
                    failureLog.Write(string.Format("Failed while reading the input .CDCLIC file." +
                                                   " From Stream = {0}, Exception = {1}", source, e));
                throw new FileLoadException(ResourceStrings.GetTitleText());
            }
        }

        /// <summary>
        /// Loads the addBackup.dat content through the template manager, then records model and
        /// firmware in the target table.
        /// </summary>
        private void InsertPanel(string model, string version)
        {
            using (var stream = new LoaderStream("addBackup.dat"))
            using (var reader = new StreamReader(stream))
            {
                using (var connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
                    templateManager.Value.Load(connection, reader, deviceId, false);
            }
            using (var connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
            using (var command = connection.CreateCommand())
            {
                // With a blank model or version no target row is written. QueryPanelVersion then
                // falls back to the highest supported variant for this device.
                if (!string.IsNullOrWhiteSpace(model) && !string.IsNullOrWhiteSpace(version))
                {
                    command.Parameters.Clear();
                    command.CommandText = "INSERT INTO target(device_id, model, firmware) VALUES(@deviceId, @model, @firmware)";
                    command.AddParameter("@deviceId", DbType.Int32).Value = deviceId;
                    // The declared sizes, 16 for model and 20 for firmware, bound the lengths
                    // stored in the target table.
                    command.AddParameter("@model", DbType.String, 16).Value = model;
                    command.AddParameter("@firmware", DbType.String, 20).Value = version;
                    command.ExecuteNonQuery();
                }
            }
        }

        #endregion

        #region Validation

        public void GenerateXmlReport(Stream input, Stream output)
        {
        }

        public void ReportPostProcessing(UdReportType reportType, string reportFileName)
        {
        }

        /// <summary>
        /// Works in three in-memory passes. First, both inputs are converted to report XML and
        /// diffed. Second, the diff is turned into HTML in validation or comparison form. Third,
        /// that HTML is translated and written to output indented as UTF-8.
        /// </summary>
        public void CompareHtmlReport(string leftInfo, string rightInfo, Stream left, Stream right, Stream output, UdComparisonFlags flags)
        {
            byte[] diffData;
            using (var diff = new MemoryStream())
            {
                using (var leftMem = ConvertToReportStream(left))
                using (var rightMem = ConvertToReportStream(right))
                using (var leftReader = XmlReader.Create(leftMem))
                using (var rightReader = XmlReader.Create(rightMem))
                using (var diffWriter = XmlWriter.Create(diff))
                {
                    var identical = UdDeviceTemplateManager.CompareReports(leftReader, rightReader, diffWriter);
                    // The flag tests require every bit of the named flag. When the reports are
                    // identical and ShowNothing is fully set, the method returns and output
                    // receives nothing.
                    if (identical && ((flags & UdComparisonFlags.ShowNothing) == UdComparisonFlags.ShowNothing))
                        return; // No need to produce a comparison
                }
                // Taken only after the inner using block has disposed diffWriter, so everything
                // the XmlWriter buffered is already in diff.
                diffData = diff.ToArray();
            }

            // ShowAll selects validation form. TranslateHtml then receives the opposite value.
            bool asValidation = ((flags & UdComparisonFlags.ShowAll) == UdComparisonFlags.ShowAll);
            byte[] repData;
            using (var report = new MemoryStream())
            {
                using (var diffStream = new MemoryStream(diffData, false))
                using (var diffReader = XmlReader.Create(diffStream))
                using (var reportWriter = XmlWriter.Create(report))
                    templateManager.Value.ConvertToHtml(diffReader, reportWriter, asValidation, leftInfo, rightInfo);

                repData = report.ToArray();
            }

            var pretty = new XmlWriterSettings { Encoding = System.Text.Encoding.UTF8, Indent = true, IndentChars = "  " };
            using (var repStream = new MemoryStream(repData, false))
            using (var reportReader = XmlReader.Create(repStream))
            using (var prettyWriter = XmlWriter.Create(output, pretty))
                templateManager.Value.TranslateHtml(reportReader, prettyWriter, !asValidation);
        }

        public void CompareXmlReport(string leftInfo, string rightInfo, Stream left, Stream right, Stream output)
        {
        }

        /// <summary>
        /// XmlWriter.Create over a stream leaves that stream open, so tempStream is still at its
        /// end here. The copy returned starts at position 0, ready for XmlReader, and the caller
        /// owns it.
        /// </summary>
        private Stream ConvertToReportStream(Stream xmlReport)
        {
            var tempStream = new MemoryStream();
            try
            {
                using (var reader = XmlReader.Create(xmlReport))
                using (var writer = XmlWriter.Create(tempStream))
                    templateManager.Value.ConvertToReport(reader, writer);
                return new MemoryStream(tempStream.ToArray());
            }
            finally
            {
                tempStream.Dispose();
            }
        }

        /// <summary>
        /// Loads the entire document. The format node's text must match the backup format string
        /// ordinally; a missing node gives null, which fails the match and throws
        /// FileLoadException. Missing dvctype or dvcversion nodes are passed on as null.
        /// </summary>
        internal static PanelInfo ParseBackupHeader(TextReader source)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(source);

            var formatNode = xmlDocument.SelectSingleNode("panels/session/info/format");
            var format = formatNode?.InnerText;
            if (!StringComparer.Ordinal.Equals(format, StringDecoder.GetString(265205095)))
                throw new FileLoadException(ResourceStrings.GetTitleText());

            var dvcTypeNode = xmlDocument.SelectSingleNode("panels/session/auxsrc/protodeviceadd/dvctype");
            var dvcVersionNode = xmlDocument.SelectSingleNode("panels/session/auxsrc/protodeviceadd/dvcversion");
            var dvcType = dvcTypeNode?.InnerText;
            var dvcVer = dvcVersionNode?.InnerText;
            return new PanelInfo(dvcType, new PanelVersion(dvcVer));
        }

        /// <summary>
        /// Takes the firmware of the first target row for the device and returns its Minor part. No
        /// row returns null, and a NULL column returns DBNull, whose ToString is empty. Both are
        /// blank, so the highest supported variant is returned.
        /// </summary>
        private static int QueryPanelVersion(IDbConnection connection, int devId)
        {
            string workingVariant;
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = "SELECT firmware FROM target WHERE device_id = @devId LIMIT 1";
                cmd.AddParameter("@devId", DbType.Int32).Value = devId;
                workingVariant = cmd.ExecuteScalar()?.ToString();
                if (!string.IsNullOrWhiteSpace(workingVariant))
                    return new PanelVersion(workingVariant).Minor;
            }
            return PanelModelData.GetHighestVariant();
        }

        #endregion
    }

}
