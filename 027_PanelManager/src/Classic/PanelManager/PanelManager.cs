/*
 * Implements the device-side operations of a panel plugin: backing up, exporting, importing,
 * restoring and creating panel configurations held in the database for one device, plus comparing
 * reports. Every instance works on the single device identifier resolved from the context at
 * construction, and each database step opens its own connection from the resolved connection
 * factory. Backups are XML text produced by the template manager, which the export paths
 * gzip-compress and then encrypt with the resolved scrambler; import paths reverse those layers
 * and check the XML header with GetPanelModel before anything is loaded. Report comparison pipes
 * both inputs through three XML transforms held in memory before writing the final HTML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Classic.Utilities;
using Classic.Utilities.Common;
using Classic.Utilities.Configuration;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.C4;

using ZalvaRel.IoC;
using ZalvaRel.Templates;
using Extensions = Classic.Utilities.Extensions;

namespace Classic.PanelManager
{
    public partial class PanelManager
    {
        /// <summary>
        /// Service locator for every collaborator; the template manager, connection factory,
        /// scrambler and failure log are resolved from it on each use, not cached.
        /// </summary>
        private readonly IUdContext udContext;

        /// <summary>
        /// Captured once in the constructor, so every query and template load in this instance
        /// targets the same PNLDATA row.
        /// </summary>
        private readonly int deviceIdentifier;

        public PanelManager(IUdContext context)
        {
            udContext = context;
            deviceIdentifier = udContext.Resolve<IUdContextInfo>().DeviceIdentifier;
        }

        private int GetDeviceIdentifier()
        {
            return deviceIdentifier;
        }

        /// <summary>
        /// Streams a backup through gzip and then encryption into the output. The two using blocks
        /// fix the order on close: the gzip stream is disposed first so its final compressed block
        /// reaches the CryptoStream, whose disposal then writes the last padded cipher block.
        /// Disposing the CryptoStream also closes outputStream.
        /// </summary>
        public static void ExportBackup(IUdScrambler scrambler, Stream backupStream, Stream outputStream)
        {
            using (var cryptoStream = new CryptoStream(outputStream, scrambler.CreateEncryptor(), CryptoStreamMode.Write))
            {
                using (var gzipStream = new GZipStream(cryptoStream, CompressionMode.Compress))
                {
                    // Copies in 8 KB chunks until Read returns 0, so backups of any size pass
                    // through without being held in memory.
                    byte[] buffer = new byte[8192];
                    int bytesRead;
                    while ((bytesRead = backupStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        gzipStream.Write(buffer, 0, bytesRead);
                    }
                }
            }
        }

        /// <summary>
        /// Opens a short-lived connection only to read the stored revision for this device and
        /// returns it as text.
        /// </summary>
        public string GetBackupVersion()
        {
            using (IDbConnection connection = udContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
            {
                int version = GetStoredVersion(connection, GetDeviceIdentifier());
                return version.ToString();
            }
        }

        /// <summary>
        /// Writes this device's configuration as XML text to the destination via the template
        /// manager. The StreamWriter owns the destination and closes it on exit, so callers must
        /// not expect to write to it afterwards.
        /// </summary>
        public void BackupDevice(Stream destination, UdDeviceTemplateOptions options)
        {
            int revision;
            using (IDbConnection connection = udContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
            {
                // The revision is read on its own connection, which is disposed before the save
                // starts.
                revision = GetStoredVersion(connection, GetDeviceIdentifier());
            }

            using (var writer = new StreamWriter(destination))
            {
                try
                {
                    // The literal "1111" is the same value GetPanelModel requires in
                    // //Version/FileVersion when the data is read back.
                    templateManager.Save(
                        udContext.Resolve<IUdDbConnectionFactory>().CreateConnection(),
                        writer,
                        GetDeviceIdentifier(),
                        "1111",
                        revision,
                        options
                    );
                }
                catch (ArgumentException ex)
                {
                    // Turns a failure carrying Menu and Field entries in its Data into a readable
                    // message; null means no such details could be resolved.
                    string localizedMessage = GetExceptionDetails(ex);
                    if (string.IsNullOrWhiteSpace(localizedMessage))
                    {
                        var failureLog = udContext.Resolve<IUdFailureLog>();
                        if (failureLog.LogOn)
                        {
                            failureLog.Write(string.Format(ResourceStrings.LogFormatBackupDeviceFail(), revision, GetDeviceIdentifier(), ex.Message));
                        }
                        // Without details the original exception is rethrown unchanged after the
                        // optional log entry, keeping its stack trace.
                        throw;
                    }

                    // With details, the caller receives a new ArgumentException whose message
                    // names the menu and field, and the original becomes the inner exception.
                    throw new ArgumentException(localizedMessage, ex);
                }

                writer.Flush();
            }
        }

        /// <summary>
        /// Produces the encrypted export: XML from BackupDevice goes through gzip and then the
        /// scrambler's encryptor, the same layering ExportBackup uses and DecryptPayload undoes.
        /// </summary>
        public void ExportDevice(Stream outputStream, UdDeviceTemplateOptions options)
        {
            var scrambler = udContext.Resolve<IUdScrambler>();
            // The using declarations dispose in reverse order at the end of the method, so
            // compression is finished before encryption is finalised.
            using var cryptoStream = new CryptoStream(outputStream, scrambler.CreateEncryptor(), CryptoStreamMode.Write);
            using var gzipStream = new GZipStream(cryptoStream, CompressionMode.Compress);
            BackupDevice(gzipStream, options);
        }

        /// <summary>
        /// Builds a C4B document from this device's backup. The backup is rendered to bytes first
        /// and reloaded as a read-only XPathDocument, which UdDeviceExporter then walks while
        /// writing unindented XML to the output.
        /// </summary>
        public void ExportC4B(ZalvaRel.Export.IUdAppDeviceDataHelper helper, Stream appDeviceData, Stream outputStream, int variant)
        {
            byte[] data;
            using (var memoryStream = new MemoryStream())
            {
                BackupDevice(memoryStream, UdDeviceTemplateOptions.None);
                // MemoryStream.ToArray still works after BackupDevice has closed the stream
                // through its writer, which is why the bytes are taken here rather than while
                // writing.
                data = memoryStream.ToArray();
            }

            XPathDocument source;
            using (var reader = new MemoryStream(data, false))
            {
                source = new XPathDocument(reader);
            }

            var settings = new XmlWriterSettings { Indent = false };
            using var writer = XmlWriter.Create(outputStream, settings);
            // Variant 1 selects the Standard layout and 2 the Extended layout; any other value
            // throws NotImplementedException after the XmlWriter has already been created on the
            // output.
            switch (variant)
            {
                case 1:
                    new UdDeviceExporter(helper, appDeviceData, source, writer, UdDeviceExporter.ExportLayout.Standard).ExportDocument();
                    break;
                case 2:
                    new UdDeviceExporter(helper, appDeviceData, source, writer, UdDeviceExporter.ExportLayout.Extended).ExportDocument();
                    break;
                default:
                    throw new NotImplementedException();
            }
            writer.Flush();
        }

        /// <summary>
        /// Collects card-user data by rendering a full backup into memory and handing the bytes to
        /// C4CardLoader.
        /// </summary>
        public IEnumerable<UdC4UserData> GetC4Users()
        {
            var xml = new MemoryStream();
            byte[] data;
            try
            {
                BackupDevice(xml, UdDeviceTemplateOptions.None);
                // ToArray is valid here even though BackupDevice's writer has already closed the
                // MemoryStream.
                data = xml.ToArray();
            }
            finally
            {
                xml.Dispose();
            }

            return new C4CardLoader(data).GetUserData();
        }

        /// <summary>
        /// Replaces this device's configuration with the XML in source.
        /// </summary>
        public void RestoreDevice(Stream source)
        {
            // The existing PNLDATA row is deleted before loading, so if Load throws the device is
            // left without that row.
            RemovePanel();
            var streamReader = new StreamReader(source);
            try
            {
                // Passes true as the last Load argument, whereas ImportDevice and
                // LoadTemplateAndWords pass false.
                templateManager.Load(
                    udContext.Resolve<IUdDbConnectionFactory>().CreateConnection(),
                    streamReader,
                    GetDeviceIdentifier(),
                    true);
            }
            finally
            {
                streamReader.Dispose();
            }
        }

        public static IEnumerable<IUdTemplateInfo> ListAvailableTemplates()
        {
            return TemplateInfo;
        }

        /// <summary>
        /// Returns the exception instead of throwing it, leaving the decision to the caller; null
        /// means supported. NumberStyles.None rejects signs and surrounding whitespace, so "1" and
        /// "01" pass, while " 1", "+1" and "2" fail.
        /// </summary>
        public static Exception CheckSupportedTemplateVersion(string templateVersion)
        {
            if (!int.TryParse(templateVersion, NumberStyles.None, CultureInfo.InvariantCulture, out int version))
            {
                return new FileLoadException(ResourceStrings.ErrorInvalidVersion());
            }

            if (version != 1)
            {
                return new FileLoadException(ResourceStrings.ErrorUnsupportedVersion());
            }

            return null;
        }

        /// <summary>
        /// Creates a panel configuration for the given model and firmware. The model text must
        /// parse as a PanelModel value and map to a non-empty firmware string; failures in either
        /// step are reported as NotSupportedException with the cause as inner exception.
        /// </summary>
        public void CreatePanel(IUdDeviceInfo info)
        {
            string firmware;
            try
            {
                firmware = PanelModelData.ValueOf((PanelModel)Enum.Parse(typeof(PanelModel), info.Model)).FindFirmwareVersion(info.Version);
                if (string.IsNullOrEmpty(firmware))
                {
                    // Thrown only so that the catch below wraps an empty firmware result the same
                    // way as a parse failure.
                    throw new Exception("No firmware");
                }
            }
            catch (Exception ex)
            {
                throw new NotSupportedException(string.Format(ResourceStrings.ErrorPanelNotSupported(), info.Model, info.Version), ex);
            }

            string modelName = info.Model;
            // Only the first four characters are matched against templates, for example "1234.56"
            // becomes "1234".
            string firmwareVersion = info.Version.Substring(0, 4);

            // The first template whose IsMatch accepts the model and shortened version wins; none
            // found gives the same NotSupportedException as an unknown model.
            var templateDef = global::TemplateInfo.LoadTemplates()
                .Where(m => m.IsMatch(modelName, firmwareVersion))
                .FirstOrDefault();
            if (templateDef == null)
            {
                throw new NotSupportedException(string.Format(ResourceStrings.ErrorPanelNotSupported(), info.Model, info.Version),
                    new Exception("No firmware"));
            }

            string accCode;
            using (var connection = udContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
            using (var command = connection.CreateCommand())
            {
                // The device's custom identifier is read before the template load and handed to
                // LoadTemplateAndWords, which writes it back afterwards.
                accCode = AccCode.GetCustomIdentifier(deviceIdentifier, command);
            }

            LoadTemplateAndWords(templateDef.GetSource(), firmware, accCode);
        }

        /// <summary>
        /// Returns true when the stream decrypts, decompresses and carries a FileVersion of "1111";
        /// any exception is logged if logging is on and turns into false. The stream is read from
        /// its current position and closed by the CryptoStream, so callers need a fresh stream to
        /// use the data.
        /// </summary>
        public static bool ProbeNativeFile(IUdFailureLog failureLog, IUdScrambler scrambler, Stream inputStream)
        {
            try
            {
                DecryptPanelModel(scrambler, inputStream);
                return true;
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format(ResourceStrings.LogFormatUnknownFileLoadFail(), inputStream, ex));
                }
                return false;
            }
        }

        /// <summary>
        /// Imports an encrypted device file after the user confirms the model and version shown in
        /// a dialog; returns false on Cancel without touching the database.
        /// </summary>
        public bool ImportDevice(Stream inputStream)
        {
            // The payload is fully decrypted into memory so it can be read twice: once for the
            // header check and once for the actual load.
            byte[] bytes = DecryptPayload(udContext.Resolve<IUdFailureLog>(), udContext.Resolve<IUdScrambler>(), inputStream);

            TemplatePanelInfo deviceInfo = null;
            using (var mstream = new MemoryStream(bytes, false))
            using (var reader = new StreamReader(mstream))
            {
                deviceInfo = GetPanelModel(reader, false);
            }

            // Only DialogResult.Cancel aborts; any other result proceeds to the load.
            using (var dialog = new MessageDialog())
            {
                dialog.SetPrimaryText(deviceInfo.Model);
                dialog.SetSecondaryText(deviceInfo.Version.ToString());
                dialog.StartPosition = FormStartPosition.CenterParent;
                if (dialog.ShowDialog() == DialogResult.Cancel)
                {
                    return false;
                }
            }

            using (var mstream = new MemoryStream(bytes, false))
            using (var reader = new StreamReader(mstream))
            {
                templateManager.Load(
                    udContext.Resolve<IUdDbConnectionFactory>().CreateConnection(),
                    reader,
                    GetDeviceIdentifier(),
                    false);

                return true;
            }
        }

        /// <summary>
        /// Decrypts the input, validates its header through GetPanelModel and copies the plain XML
        /// bytes to outputStream. It either returns true or throws; nothing is written if
        /// decryption or validation fails.
        /// </summary>
        public bool LoadDevice(Stream inputStream, Stream outputStream)
        {
            byte[] bytes = DecryptPayload(udContext.Resolve<IUdFailureLog>(), udContext.Resolve<IUdScrambler>(), inputStream);

            using (var mstream = new MemoryStream(bytes, false))
            using (var reader = new StreamReader(mstream))
            {
                GetPanelModel(reader, false);
            }

            outputStream.Write(bytes, 0, bytes.Length);
            return true;
        }

        /// <summary>
        /// Lets the user pick a template and firmware. Returns false when the dialog is not
        /// confirmed or nothing is selected; otherwise the template is loaded with no custom
        /// identifier, so the identifier update is skipped.
        /// </summary>
        public bool CreatePanelInteractive()
        {
            using (var dialog = new SelectionDialog(global::TemplateInfo.LoadTemplates()))
            {
                dialog.StartPosition = FormStartPosition.CenterParent;
                if (dialog.ShowDialog() != DialogResult.OK || dialog.GetSelectedPanelName() == null)
                {
                    return false;
                }
                LoadTemplateAndWords(dialog.GetSelectedPanelName(), dialog.GetSelectedFirmware(), default(string));
                return true;
            }
        }

        /// <summary>
        /// Removes this device's PNLDATA row; no other table is touched here.
        /// </summary>
        public void RemovePanel()
        {
            using (IDbConnection connection = udContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.Parameters.Clear();
                command.CommandText = "DELETE FROM PNLDATA WHERE ID=@ID";
                Extensions.AddParameter(command, "@ID", DbType.Int32).Value = GetDeviceIdentifier();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Builds a user-facing message from the Data entries of a failure. Menu and Field must
        /// both be present, non-blank strings and resolvable to menu and field names, or null is
        /// returned. Value is optional and selects which resource format is used. The result is
        /// that format filled with menu name, field name and value, then a new line and the
        /// original message in square brackets. Any exception while building it also yields null.
        /// </summary>
        private static string GetExceptionDetails(Exception ex)
        {
            try
            {
                if (!ex.Data.Contains("Menu") || !ex.Data.Contains("Field"))
                {
                    return null;
                }

                string key = ex.Data["Menu"] as string;
                string field = ex.Data["Field"] as string;
                if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(field))
                {
                    return null;
                }

                string menuName = PanelModelData.GetMenuNameForTable(key);
                if (string.IsNullOrWhiteSpace(menuName))
                {
                    return null;
                }

                string fieldName = PanelModelData.GetFieldNameForTable(key, field);
                if (string.IsNullOrWhiteSpace(fieldName))
                {
                    return null;
                }

                bool haveValue = ex.Data.Contains("Value");
                string valueText = haveValue ? ResourceStrings.ErrorCustomDescMessageValue() : ResourceStrings.ErrorCustomDescMessageNoValue();
                object valueObj = haveValue ? ex.Data["Value"] : null;
                string message = new StringBuilder().AppendFormat(valueText, menuName, fieldName, valueObj).AppendLine().Append('[').Append(ex.Message).Append(']').ToString();

                return message;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads only enough of the encrypted stream to parse the XML header; decryption,
        /// decompression and parsing run as one streaming chain without buffering the payload.
        /// </summary>
        private static TemplatePanelInfo DecryptPanelModel(IUdScrambler scrambler, Stream inputStream)
        {
            using (var cryptoSource = new CryptoStream(inputStream, scrambler.CreateDecryptor(), CryptoStreamMode.Read))
            using (var zipSource = new GZipStream(cryptoSource, CompressionMode.Decompress))
            using (TextReader reader = new StreamReader(zipSource))
            {
                return GetPanelModel(reader, false);
            }
        }

        /// <summary>
        /// Decrypts and decompresses the whole input into a byte array. Corrupt gzip data surfaces
        /// as InvalidDataException, which is logged and replaced by FileLoadException with the
        /// invalid-file message.
        /// </summary>
        private static byte[] DecryptPayload(IUdFailureLog failureLog, IUdScrambler scrambler, Stream inputStream)
        {
            // 100 * 1024 * 1024 is 104857600 bytes. The size is checked after each chunk, so the
            // buffer can exceed the limit by less than one 8 KB read before the FileLoadException
            // is thrown.
            const int maxTemplateLen = 100 * 1024 * 1024; // 100mb
            try
            {
                using (var cryptoSource = new CryptoStream(inputStream, scrambler.CreateDecryptor(), CryptoStreamMode.Read))
                using (var zipSource = new GZipStream(cryptoSource, CompressionMode.Decompress))
                using (MemoryStream bufferStream = new MemoryStream())
                {
                    byte[] readBuffer = new byte[8192];
                    int bytesRead;
                    while ((bytesRead = zipSource.Read(readBuffer, 0, readBuffer.Length)) > 0)
                    {
                        bufferStream.Write(readBuffer, 0, bytesRead);
                        if (bufferStream.Length > maxTemplateLen)
                        {
                            throw new FileLoadException(ResourceStrings.ErrorInvalidFile());
                        }
                    }

                    return bufferStream.ToArray();
                }
            }
            catch (InvalidDataException ex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write("Unexpected error getting template text: [" + (inputStream != null ? inputStream.ToString() : null) + "]Exception: [" + (ex != null ? ex.ToString() : null));
                }
                // The FileLoadException thrown for an oversized payload is not an
                // InvalidDataException, so it bypasses this handler and is not logged.
                throw new FileLoadException(ResourceStrings.ErrorInvalidFile());
            }
        }

        /// <summary>
        /// Loads a template into this device and then adjusts its data. The template text is read
        /// through LoaderStream; afterwards, on a new connection, the custom identifier is written
        /// back when one is given, words marked IsModel are deleted from ENVMEN, and
        /// PNLDATA.defined_model is set to the firmware version. The steps after the load depend on
        /// rows the load has just written.
        /// </summary>
        private void LoadTemplateAndWords(string template, string firmwareVersion, string newIdentifier)
        {
            var streamReader = new Classic.Config.LoaderStream(template);
            try
            {
                var templateReader = new StreamReader(streamReader);
                try
                {
                    templateManager.Load(
                        udContext.Resolve<IUdDbConnectionFactory>().CreateConnection(),
                        templateReader,
                        GetDeviceIdentifier(), false);
                }
                finally
                {
                    templateReader.Dispose();
                }
            }
            finally
            {
                streamReader.Dispose();
            }

            using (var connection = udContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
            using (var command = connection.CreateCommand())
            {
                // Null, empty or whitespace identifiers skip this step, which is how
                // CreatePanelInteractive avoids changing the identifier.
                if (!string.IsNullOrWhiteSpace(newIdentifier))
                {
                    AccCode.UpdateCustomIdentifier(udContext.Resolve<IUdAccountValidatorHelper>(), GetDeviceIdentifier(), newIdentifier, command);
                }

                var wordSelector = new BaseWordSelector();
                var wordSource = wordSelector.GetBaseWords(command, GetDeviceIdentifier());

                // Only words whose IsModel flag is set are selected for deletion.
                var wordDeleter = wordSource.GetAll().Where(w => w.IsModel);

                command.Parameters.Clear();
                // One command and its parameters are prepared once; the loop only changes the
                // parameter values before each execution.
                command.CommandText = "DELETE FROM ENVMEN WHERE ID=@ID AND matched_word_id=@WORDID";
                Extensions.AddParameter(command, "@ID", DbType.Int32).Value = GetDeviceIdentifier();

                var idParameter = Extensions.AddParameter(command, "@WORDID", DbType.Int32);
                var wordParameter = Extensions.AddParameter(command, "@WORD", DbType.String, 80);

                foreach (BaseWord word in wordDeleter)
                {
                    idParameter.Value = word.ID;
                    wordParameter.Value = word.Word;
                    command.ExecuteNonQuery();
                }

                command.Parameters.Clear();
                // Parameters are cleared first because the same command object was used for the
                // deletes with different parameters.
                command.CommandText = "UPDATE PNLDATA SET defined_model=@DEF WHERE ID=@ID";
                Extensions.AddParameter(command, "@ID", DbType.Int32).Value = GetDeviceIdentifier();
                Extensions.AddParameter(command, "@DEF", DbType.String, 80).Value = firmwareVersion;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// For edit reports only, renames the file to the same name with a .txt extension, for
        /// example report.html becomes report.txt. Any existing file at the target is deleted first
        /// because File.Move fails when the destination exists.
        /// </summary>
        public void ReportPostProcessing(UdReportType reportType, string reportFileName)
        {
            if (reportType == UdReportType.Edit)
            {
                string newFileName = Path.ChangeExtension(reportFileName, "txt");
                if (File.Exists(newFileName))
                {
                    File.Delete(newFileName);
                }
                if (File.Exists(reportFileName))
                {
                    File.Move(reportFileName, newFileName);
                }
            }
        }

        /// <summary>
        /// Compares two stored reports and writes an HTML diff. Both inputs are converted to report
        /// XML, compared into diff XML, turned into an HTML table and finally translated into
        /// indented UTF-8 output; each stage is buffered in memory and re-read by the next.
        /// </summary>
        public void CompareHtmlReport(string leftInfo, string rightInfo, Stream left, Stream right, Stream output, UdComparisonFlags flags)
        {
            byte[] htmlDiff;
            using (var bufferStream = new MemoryStream())
            {
                byte[] leftData, rightData;
                using (Stream reportXmlLeft = ConvertToReportStream(templateManager, left))
                using (Stream reportXmlRight = ConvertToReportStream(templateManager, right))
                using (XmlReader readerLeft = XmlReader.Create(reportXmlLeft))
                using (XmlReader readerRight = XmlReader.Create(reportXmlRight))
                using (XmlWriter writer = XmlWriter.Create(bufferStream))
                {
                    // A flag test with mask equality requires every bit of ShowNothing to be set.
                    // When CompareReports returns true under that flag, the method returns and
                    // nothing is written to output.
                    if (UdDeviceTemplateManager.CompareReports(readerLeft, readerRight, writer) && (flags & UdComparisonFlags.ShowNothing) == UdComparisonFlags.ShowNothing)
                    {
                        return;
                    }
                }
                htmlDiff = bufferStream.ToArray();
            }

            // With ShowAll set, unchanged entries are kept in the HTML table, and TranslateHtml
            // below receives the opposite value.
            bool keepUnchanged = (flags & UdComparisonFlags.ShowAll) == UdComparisonFlags.ShowAll;

            byte[] htmlTable;
            using (var bufferStream = new MemoryStream())
            {
                using (var htmlReader = new MemoryStream(htmlDiff, writable: false))
                using (var xmlReader = XmlReader.Create(htmlReader))
                using (var xmlWriter = XmlWriter.Create(bufferStream))
                {
                    templateManager.ConvertToHtml(xmlReader, xmlWriter, keepUnchanged, leftInfo, rightInfo);
                }
                htmlTable = bufferStream.ToArray();
            }

            // Only the final stage is written with these settings; the intermediate writers use
            // the defaults.
            var outputSettings = new XmlWriterSettings();
            outputSettings.Encoding = Encoding.UTF8;
            outputSettings.Indent = true;
            outputSettings.IndentChars = "\t";

            using (var htmlReader = new MemoryStream(htmlTable, writable: false))
            using (var xmlReader = XmlReader.Create(htmlReader))
            using (var xmlWriter = XmlWriter.Create(output, outputSettings))
            {
                templateManager.TranslateHtml(xmlReader, xmlWriter, !keepUnchanged);
            }
        }

        public void CompareXmlReport(string leftInfo, string rightInfo, Stream left, Stream right, Stream output)
        {
        }

        /// <summary>
        /// Runs ConvertToReport into a buffer and returns a new MemoryStream over a copy of it,
        /// positioned at 0 so it can be read at once; the caller disposes it.
        /// </summary>
        private static Stream ConvertToReportStream(UdDeviceTemplateManager templateManager, Stream reportXml)
        {
            using (var bufferStream = new MemoryStream())
            {
                using (var xmlReader = XmlReader.Create(reportXml))
                using (var xmlWriter = XmlWriter.Create(bufferStream))
                {
                    templateManager.ConvertToReport(xmlReader, xmlWriter);
                }
                return new MemoryStream(bufferStream.ToArray());
            }
        }

        private IUdDeviceTemplateProvider GetTemplateProvider()
        {
            return udContext.Resolve<IUdDeviceTemplateProvider>();
        }

        /// <summary>
        /// Resolved from the context on every access, so each use gets whatever instance the
        /// container supplies.
        /// </summary>
        public UdDeviceTemplateManager templateManager
        {
            get
            {
                return udContext.Resolve<UdDeviceTemplateManager>();
            }
        }

        /// <summary>
        /// Parses the XML header of a panel file and returns its model, firmware and view
        /// interface. FileVersion must be exactly "1111" under ordinal comparison or
        /// FileLoadException is thrown; with buildIn true, EnvRevision must also pass
        /// CheckSupportedTemplateVersion. Missing DeviceName or UIVersion nodes leave those values
        /// null.
        /// </summary>
        public static TemplatePanelInfo GetPanelModel(TextReader reader, bool buildIn)
        {
            XmlNode node;
            string name = null;
            string firmware = null;
            int? viewInterface = null;

            var doc = new XmlDocument();
            // Clearing the resolver stops the document from fetching external DTDs or entities
            // while loading.
            doc.XmlResolver = null;
            doc.Load(reader);

            var root = doc.DocumentElement;
            var version = doc.SelectSingleNode("//Version/FileVersion")?.InnerText;

            // A missing FileVersion node gives null here, which fails the comparison like any
            // other value.
            if (!StringComparer.Ordinal.Equals(version, "1111"))
            {
                throw new FileLoadException(ResourceStrings.ErrorInvalidFile());
            }

            if (buildIn)
            {
                node = doc.SelectSingleNode("//Version/EnvRevision");
                Exception ex = CheckSupportedTemplateVersion(node != null ? node.InnerText : null);
                if (ex != null)
                {
                    throw ex;
                }
            }

            node = doc.SelectSingleNode("//System/DeviceName");
            if (node != null)
            {
                name = node.InnerText;
            }

            node = doc.SelectSingleNode("//Version/UIVersion");
            if (node != null)
            {
                firmware = node.InnerText;
            }

            node = doc.SelectSingleNode("//Version/ViewInterface");

            // Only the last two characters of the trimmed text are parsed, for example "IF-0712"
            // gives 12 and "V1.07" gives 7; text whose last two characters are not a number leaves
            // the value null.
            if (node != null && node.InnerText.Length > 0 && int.TryParse(node.InnerText.Trim().Substring(node.InnerText.Trim().Length - 2, 2), out int conDor))
            {
                viewInterface = conDor;
            }


            // The second PanelVersion argument is always empty here.
            return new TemplatePanelInfo(name, new PanelVersion(firmware, string.Empty), viewInterface);
        }

        private static string ReadXmlNodeValue(Stream stream)
        {
            try
            {
                var document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(stream);
                string writeVersion = document.SelectSingleNode("//Version/FileVersion").Value;

                stream.Seek(0L, SeekOrigin.Begin);
                return writeVersion;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Queries defined_model from this device's PNLDATA row on the caller's connection; the
        /// caller creates and disposes that connection.
        /// </summary>
        private static int GetStoredVersion(IDbConnection connection, int id)
        {
            int def = 1;
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT defined_model FROM PNLDATA WHERE ID=@ID";
                Extensions.AddParameter(command, "@ID", DbType.Int32).Value = id;
                if (command.ExecuteScalar() is object obj)
                {
                    PanelVersion panelVersion = new PanelVersion(obj.ToString(), string.Empty);
                }
            }
            return def;
        }
    }
}
