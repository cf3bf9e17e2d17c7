/*
 * Keeps one panel device's configuration in the database in step with XML documents. It backs the
 * device up to XML, and it restores, imports, upgrades and converts data by loading XML back in.
 * It also adjusts stored PINs and builds comparison and XML/HTML reports. Most paths use the same
 * pipeline: Backup asks the template manager to write the device's rows as XML into a memory
 * stream. An XSLT, ConfigXmlWriter or ReportRenderer then rewrites that XML in memory, and a
 * LoadPanel overload writes the result back through the manager's Load or LoadPartially. Native
 * files are gzip-compressed XML wrapped in the scrambler's cipher; ExportDevice and ExportBackup
 * build that layering, and LoadDevice and ProbeNativeFile take it apart. The device id and failure
 * log are fixed at construction, while the template manager and template provider are resolved
 * from the context on every access.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using BraleNix.Config;
using BraleNix.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.C4;
using ZalvaRel.Configuration;
using ZalvaRel.Export;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using ZalvaRel.Templates;

namespace BraleNix.PanelManager
{
	public partial class PanelManager
	{
		// The largest decompressed backup that is accepted.
		private const long MaximumBackupSize = 64L * 1024 * 1024;

		// The plugin context.
		private readonly IUdContext context;

		// The unique device ID of the panel we are working with.
		private readonly int deviceId;

		// The reference to the failure log.
		private readonly IUdFailureLog failureLog;

		// This constructor accepts only one argument, the plugin context.
		public PanelManager(IUdContext context)
		{
			// The device id is read once here and cached, so every query and load made by this
			// instance targets the same CFGRECID. The template manager and provider properties at
			// the end of the class, by contrast, resolve again on each use.
			this.context = context;
			deviceId = context.Resolve<IUdContextInfo>().DeviceIdentifier;
			failureLog = context.Resolve<IUdFailureLog>();
		}

		// Private accessor for Int device id.
		private int GetDeviceId()
		{
			// Returns the id cached by the constructor; it never queries the context again.
			return deviceId;
		}

		// Private accessor for IUdFailureLog.
		private IUdFailureLog GetFailureLog()
		{
			// Returns the log resolved in the constructor; callers still check LogOn before each
			// Write.
			return failureLog;
		}

		/// <summary>
		/// Checks if the given templateVersion is a supported database version.
		/// </summary>
		/// <returns>An Exception or null.</returns>
		/// <summary>
		/// The family's device templates (joined from EvteTix's PanelManager): every language.
		/// </summary>
		public static IEnumerable<IUdTemplateInfo> ListAvailableTemplates()
		{
			// A new enumerator object is constructed on every call, with the argument -2 passed
			// through unchanged.
			return new TemplateEnumerator(-2);
		}

		/// <summary>
		/// Returns the problem instead of throwing it, so the caller decides whether to raise it;
		/// null means the version is accepted.
		/// </summary>
		public static Exception CheckSupportedTemplateVersion(string templateVersion)
		{
			int protocolVersion;
			// NumberStyles.None accepts digits only, so "12" parses, while " 12", "+12" and "-1"
			// fail. A number that parses must also be a defined ProtocolVersion value, or the
			// result is the unknown-version exception.
			if (!int.TryParse(templateVersion, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out protocolVersion) ||
				!Enum.IsDefined(typeof(ProtocolVersion), protocolVersion))
			{
				return new FileLoadException(FormatHelper.UnknownTemplateVersion);
			}
			else if (!PanelModelData.IsDatabaseSupported((ProtocolVersion)protocolVersion))
			{
				// The version is a known enum value, but PanelModelData reports that the database
				// does not support it.
				return new FileLoadException(FormatHelper.UnsupportedTemplateVersion);
			}
			return null;
		}

		// This function reads the defined panel pins and then changes the pin lengths of all the users.
		public void AdjustPins(int pinLength)
		{
			// Each PIN is padded with zeros and then cut to the new length. With pinLength 6,
			// "1234" becomes "1234000000" and then "123400", and "12345678" becomes "123456". A
			// pinLength of 0 turns every stored PIN into an empty string, and a negative length
			// throws here.
			string padding = new string('0', pinLength);

			// Changes are collected in memory and written only after the reader is closed, because
			// the same command object is reused for the updates. Keys are USERRIF values, and Add
			// throws if one user id appears twice in the result.
			Dictionary<int, byte[]> changedPrimary = new Dictionary<int, byte[]>();
			Dictionary<int, byte[]> changedDuress = new Dictionary<int, byte[]>();
			IUdPocketCipher pocketCipher = context.Resolve<IUdPocketCipher>();

			// The SELECT, the PINLEN update and both PIN updates all run on this one connection
			// and this one command object, in that order.
			using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = String.Concat(
					"SELECT USERRIF, USRPIN, DURESSPIN FROM USER_T ",
					"WHERE CFGRECID = @CFGRECID");
				command.AddParameter("@CFGRECID", DbType.Int32).Value = GetDeviceId();
				using (IDataReader reader = command.ExecuteReader())
				{
					// Stored PINs are read as 16-byte encrypted blocks, the same size as the
					// binary parameter used when they are written back below.
					byte[] buffer = new byte[16];
					while (reader.Read())
					{
						int userID = reader.GetInt32(0);
						// A NULL USRPIN is left alone and never rewritten, whatever the new
						// length.
						if (!reader.IsDBNull(1))
						{
							reader.GetBytes(1, 0, buffer, 0, buffer.Length);
							// Trailing NUL characters are trimmed from the decrypted text, so the
							// length compared below is the logical PIN length.
							string pin = pocketCipher.DecryptData(buffer).TrimEnd('\0');
							// Only PINs whose length differs are re-encrypted and written, so a
							// user already at the right length causes no update.
							if (pin.Length != pinLength)
							{
								string newPin = (pin + padding).Substring(0, pinLength);
								byte[] newBuffer = pocketCipher.EncryptData(newPin);
								changedPrimary.Add(userID, newBuffer);
							}
						}
						// The duress PIN is handled the same way as the primary PIN, but its
						// changes go into a separate dictionary.
						if (!reader.IsDBNull(2))
						{
							reader.GetBytes(2, 0, buffer, 0, buffer.Length);
							string duress = pocketCipher.DecryptData(buffer).TrimEnd('\0');
							if (duress.Length != pinLength)
							{
								string newDuress = (duress + padding).Substring(0, pinLength);
								byte[] newBuffer = pocketCipher.EncryptData(newDuress);
								changedDuress.Add(userID, newBuffer);
							}
						}
					}
				} // using reader

				// Change the stored pin length.
				command.Parameters.Clear();
				// The PINLEN setting in SYSTEM_T is updated even when no user PIN had to change.
				command.CommandText = String.Concat(
					"UPDATE SYSTEM_T SET PINLEN = @PINLEN ",
					"WHERE CFGRECID = @CFGRECID");
				command.AddParameter("@PINLEN", DbType.Int32).Value = pinLength;
				command.AddParameter("@CFGRECID", DbType.Int32).Value = GetDeviceId();
				command.ExecuteNonQuery();

				// Store the user pin values.
				command.Parameters.Clear();
				command.CommandText = String.Concat(
					"UPDATE USER_T ",
					"SET USRPIN = @PIN WHERE USERRIF = @USERRIF");
				// One parameterized, prepared command is reused for every user; only the two
				// parameter values change on each row.
				IDbDataParameter binaryParameter = command.AddParameter("@PIN", DbType.Binary, 16);
				IDbDataParameter userIdParameter = command.AddParameter("@USERRIF", DbType.Int32);
				command.Prepare();

				// First the captains codes
				foreach (KeyValuePair<int, byte[]> pair in changedPrimary)
				{
					// Each entry issues one UPDATE, keyed by USERRIF alone.
					userIdParameter.Value = pair.Key;
					binaryParameter.Value = pair.Value;
					command.ExecuteNonQuery();
				}

				// Then the duress codes
				command.CommandText = String.Concat(
					"UPDATE USER_T ",
					"SET DURESSPIN = @PIN WHERE USERRIF = @USERRIF");
				// After the command text is swapped, the statement is prepared again. The @PIN and
				// @USERRIF parameter objects carry over because Parameters is not cleared this
				// time.
				command.Prepare();
				foreach (KeyValuePair<int, byte[]> pair in changedDuress)
				{
					userIdParameter.Value = pair.Key;
					binaryParameter.Value = pair.Value;
					command.ExecuteNonQuery();
				}
			} // using command
		}

		/// <summary>
		/// This function is used to convert classic panels DeviceGateway
		/// into a new XML format ready for transition and then imports it.
		/// </summary>
		/// <param name="removeOldData">Delegate to call to remove old data just before we import the panel data.</param>
		public void ConvertDGPS(int dgpIndex, Action removeOldData)
		{
			// Do not modify existing panel data. We are doing the conversion in three steps:
			// 1. Save existing panel data using Backup() method.
			// 2. Convert and additionally prune the saved panel XML data using an Xslt.
			// 3. Import the converted XML data using LoadPanel() method.
			try
			{
				// Even though it is slightly costlier, we read the existing data into memory in case
				// if we fail midway and decide not to import.
				// Do not remove existing data and insert extracted data, until the data has been validated.
				using (MemoryStream stream = new MemoryStream())
				{
					// The current device is backed up at the protocol version stored in SYSTEM_T,
					// using default template options. The connection is closed again before any
					// conversion starts.
					using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
						Backup(CurrentTemplateManager, connection, stream, GetDeviceId(), default(UdDeviceTemplateOptions));

					// The backup left the stream positioned at its end, so it must be rewound
					// before the DOM can read it.
					stream.Seek(0, SeekOrigin.Begin);

					// Load the XML into a DOM
					XmlDocument xdoc = new XmlDocument();
					xdoc.PreserveWhitespace = true;
					xdoc.Load(stream);

					// The stylesheet is loaded from embedded resources through EmbeddedResolver.
					// The same resolver is passed to Load, so any include or import inside the
					// stylesheet is resolved through it too.
					const string styleSheetFile = "convert_dgp_5000.xslt";
					EmbeddedResolver resolver = new EmbeddedResolver();
					// Resolve the style-sheet combination
					Uri transformUri = resolver.ResolveUri(EmbeddedResolver.BaseUri, styleSheetFile);

					// Load the combined style sheet
					XslCompiledTransform transform = new XslCompiledTransform();
					transform.Load(transformUri.ToString(), XsltSettings.Default, resolver);

					// Clear everything for use
					stream.Seek(0, SeekOrigin.Begin);
					// Truncating the stream matters here. Without it, a shorter transform output
					// would overwrite only the start of the old backup and leave stale bytes after
					// it.
					stream.SetLength(0);

					// Set the variable we need for the transformation
					XsltArgumentList args = new XsltArgumentList();
					// The stylesheet receives the caller's dgpIndex as the panelIndex parameter,
					// in the empty namespace.
					args.AddParam("panelIndex", String.Empty, dgpIndex);
					// An empty handler is attached, so any xsl:message output from the stylesheet
					// is discarded.
					args.XsltMessageEncountered += delegate { };

					// Perform transformation to convert the input XML into Panel XML in a new memory stream
					transform.Transform(xdoc, args, stream);

					stream.Seek(0, SeekOrigin.Begin);

					// Re-Load the XML into a new DOM
					xdoc = new XmlDocument();
					// The converted XML is parsed again without PreserveWhitespace, unlike the
					// backup document loaded above.
					xdoc.Load(stream);

					// removeOldData runs only after the backup, the transform and the re-parse
					// have all succeeded. A failure in any of those steps therefore leaves the
					// existing data untouched.
					try
					{
						// Safety, now that we are finished reading the file and about to start writing.
						if (removeOldData != null)
						{
							removeOldData();
						}
					}
					catch (Exception ex)
					{
						if (failureLog.LogOn)
						{
							failureLog.Write(String.Format("Failed to remove Device Gateway {0}.", ex));
						}

						// If removal fails, the error is logged and the method returns without
						// importing and without throwing, so the caller sees no exception.
						return;
					}

					try
					{
						// The four-argument LoadPanel overload is used here, which hands the
						// document to the manager's LoadPartially rather than Load.
						using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
							LoadPanel(CurrentTemplateManager, xdoc, connection, GetDeviceId());
					}
					catch (Exception ex)
					{
						if (failureLog.LogOn)
						{
							failureLog.Write(String.Format("Failed to import Device Gateway index {0} {1}.", dgpIndex, ex));
						}
						// As we are already within a transaction, it is safe to throw an exception here and expect the action to get undone.
						throw;
					}
				} // using MemoryStream
			}
			catch (Exception)
			{
				throw;
			}
		}

		// Upgrades a device to a newer firmware revision.
		public void UpgradeDevice(IDeviceDiscoveryData deviceInfo, int? panelDefaults)
		{
			// Backup existing panel settings.
			byte[] buffer = null;
			// The backup is kept as a byte array so it can be read twice: once as the input to the
			// upgrade and again as the rollback source if loading the upgraded data fails.
			using (MemoryStream stream = new MemoryStream())
			{
				using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
					Backup(CurrentTemplateManager, connection, stream, GetDeviceId(), default(UdDeviceTemplateOptions));
				buffer = stream.ToArray();
			}

			// Apply the new firmware config
			DeviceTemplate newTemplate = ResolveDeviceTemplate(failureLog, TemplateProvider, deviceInfo, panelDefaults);
			// No template exists for the reported model, so nothing has been changed yet when this
			// exception is thrown.
			if (newTemplate == null)
			{
				throw new NotSupportedException(String.Format(System.Globalization.CultureInfo.CurrentCulture,
					FormatHelper.ConfigurationUnavailable, deviceInfo.Version));
			}
			XmlDocument newDocument = null;
			using (MemoryStream stream = new MemoryStream(buffer))
			{
				// Perform the upgrade.
				Dictionary<string, string> parameters = new Dictionary<string, string>()
				{
					{"firmwareVersion", deviceInfo.Version}
				};
				// The template stream is fully read into an immutable XPathDocument and closed
				// before the merge starts.
				XPathDocument updatedTemplateDocument;
				using (Stream updatedTemplateStream = newTemplate.OpenTemplate(deviceInfo.Version))
				{
					updatedTemplateDocument = new XPathDocument(updatedTemplateStream);
				}
				// The parameters dictionary is the only way the static LoadPanel learns the
				// firmware version.
				newDocument = LoadPanel(failureLog, TemplateProvider, stream, updatedTemplateDocument, parameters);
			} // using MemoryStream
			// A null result gets the same NotSupportedException as a missing template.
			if (newDocument == null)
			{
				throw new NotSupportedException(String.Format(System.Globalization.CultureInfo.CurrentCulture,
					FormatHelper.ConfigurationUnavailable, deviceInfo.Version));
			}

			// Update the panel configuration in the database
			try
			{
				// The device's lookup tables are cleared first, then the upgraded document is
				// loaded with update set to false.
				RemoveDevice();
				using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
					LoadPanel(CurrentTemplateManager, newDocument, connection, false, GetDeviceId());
			}
			catch (Exception error)
			{
				if (failureLog.LogOn)
				{
					failureLog.Write(String.Format("Failed to upgrade panel {0} \"{1}\" {2}\n{3}",
						deviceInfo.Model, deviceInfo.Name, deviceInfo.Version, error));
				}
				// Rollback clears the tables again and reloads the original backup bytes. If
				// rollback fails too, that second error is only logged, together with the first
				// one, and then dropped.
				try
				{
					RemoveDevice();
					using (MemoryStream stream = new MemoryStream(buffer))
					{
						XmlDocument xdoc = new XmlDocument();
						xdoc.Load(stream);
						using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
							LoadPanel(CurrentTemplateManager, xdoc, connection, false, GetDeviceId());
					}
				}
				catch (Exception)
				{
					if (failureLog.LogOn)
					{
						failureLog.Write(String.Format("Failed to upgrade panel {0} \"{1}\" {2}\n{3}",
							deviceInfo.Model, deviceInfo.Name, deviceInfo.Version, error));
					}
				}
				// The original upgrade error is rethrown whether or not the rollback succeeded.
				throw;
			}
		}

		/// <summary>
		/// The saved backup in input is merged with the new firmware template by ConfigXmlWriter,
		/// targeting the highest database version PanelModelData knows. The result is then reshaped
		/// by ExportToLatestDatabase. Any error is logged and rethrown.
		/// </summary>
		private static XmlDocument LoadPanel(IUdFailureLog failureLog, IUdDeviceTemplateProvider templateProvider, Stream input, XPathDocument upgradeData, IDictionary<string, string> parameters)
		{
			try
			{
				// Write new panel data to the first memory stream.
				using (MemoryStream buffer = new MemoryStream())
				{
					// Create XmlWriter
					XmlWriterSettings settings = new XmlWriterSettings();
					using (XmlWriter writer = XmlWriter.Create(buffer, settings))
					{
						// Determine latest DB version.
						ProtocolVersion targetDatabaseVersion = PanelModelData.GetHighestDatabaseVersion();

						// Determine current firmware version.
						string panelVersion = null;
						// If the firmwareVersion entry is missing, TryGetValue leaves panelVersion
						// null and the writer receives null.
						parameters.TryGetValue("firmwareVersion", out panelVersion);

						// Write the upgraded configuration.
						ConfigXmlWriter upgrader = new ConfigXmlWriter(upgradeData, input, writer, panelVersion);
						upgrader.WriteDocument(parameters, targetDatabaseVersion);
					}

					// The XmlWriter has been disposed at this point, so all of its output is
					// flushed into the buffer before it is rewound and parsed.
					buffer.Seek(0, SeekOrigin.Begin);
					XmlDocument xdoc = new XmlDocument();
					xdoc.PreserveWhitespace = true;
					xdoc.Load(buffer);
					// The merged document goes through the XmlDocument overload, which renders it
					// for its model through ReportRenderer.
					return ExportToLatestDatabase(templateProvider, xdoc);
				}
			}
			catch (Exception error)
			{
				if (failureLog.LogOn)
				{
					failureLog.Write(String.Format(
						"PanelManager.LoadPanel(): Got exception.\n{0}",
						error));
				}
				// The error is logged here and rethrown unchanged; UpgradeDevice's rollback is
				// what handles it.
				throw;
			}
		}

		/// <summary>
		/// Picks a template for the device in a fixed order of preference. First, a template whose
		/// PanelDefaults equals panelDefaults is returned at once. When panelDefaults is null, the
		/// first language match is returned at once. Otherwise the first language match wins, then
		/// the first template of the right model, and the result is null if the model has no
		/// template. For example, with templates A (English) and B (German) for the same model, a
		/// German device and panelDefaults 5 that match neither, the result is B.
		/// </summary>
		private static DeviceTemplate ResolveDeviceTemplate(IUdFailureLog failureLog, IUdDeviceTemplateProvider templateProvider, IDeviceDiscoveryData deviceInfo, int? panelDefaults)
		{
			try
			{
				// The synchronization definition is requested only to check the model and
				// subvariant; its value is discarded. Any failure here becomes a
				// NotSupportedException that keeps the original error as its inner exception.
				string subvariant = PanelModelData.MakeSubvariant(deviceInfo.Version, deviceInfo.FlexibleNumbering, deviceInfo.ExtendedMode);
				PanelModelData.ValueOf(deviceInfo.Model).GetSynchronizationDefinition(subvariant);
			}
			catch (Exception error)
			{
				if (failureLog.LogOn)
				{
					failureLog.Write(String.Format(StringTable.Get(-700305898),
						deviceInfo.Model, deviceInfo.Name, deviceInfo.Version, error));
				}
				throw new NotSupportedException(String.Format(FormatHelper.UnsupportedPanel, deviceInfo.Model, deviceInfo.Version), error);
			}

			DeviceTemplate languageMatch = null;
			DeviceTemplate modelMatch = null;
			// Templates are checked in the order DeviceTemplate.All yields them, so "first match"
			// means first in that sequence.
			foreach (DeviceTemplate template in DeviceTemplate.All)
			{
				if (template.Model != deviceInfo.Model)
					continue;

				using (LoaderStream stream = new LoaderStream(template.Content))
				{
					// The metadata of each candidate template is parsed with partial matching and
					// no connection, so no template version check against the database runs here.
					LoadedPanel panel = ExportToLatestDatabase(templateProvider, new XPathDocument(stream).CreateNavigator(), null, true);
					// This check comes before the language check, so a defaults match wins even
					// when the language differs.
					if (panelDefaults.HasValue && panel.PanelDefaults == panelDefaults)
						return template;

					if (panel.Language == deviceInfo.Language)
					{
						if (!panelDefaults.HasValue)
							return template;
						if (languageMatch == null)
							languageMatch = template;
					}
				}
				// The first template of the right model is remembered as the last fallback, even
				// if its language does not match.
				if (modelMatch == null)
					modelMatch = template;
			}
			return languageMatch ?? modelMatch;
		}

		/// <summary>
		/// Reads from input's current position, so callers must rewind first. The result is a new
		/// stream over a copy of the bytes, positioned at 0 and independent of the buffer disposed
		/// here.
		/// </summary>
		private static Stream CreateDeltaReport(UdDeviceTemplateManager manager, Stream input)
		{
			using (MemoryStream buffer = new MemoryStream())
			{
				using (XmlReader reader = XmlReader.Create(input))
				{
					XmlWriterSettings settings = new XmlWriterSettings();
					settings.Indent = true;
					using (XmlWriter writer = XmlWriter.Create(buffer, settings))
						manager.ConvertToDeltaReport(reader, writer);
				}
				return new MemoryStream(buffer.ToArray());
			}
		}

		/// <summary>
		/// Turns each side into a report, compares the two reports into one XML document, and
		/// converts that comparison to HTML. It then asks the user for a file, writes the
		/// translated HTML there as indented UTF-8, and opens the file. If the dialog is cancelled,
		/// the HTML is simply discarded.
		/// </summary>
		private static void ShowHtmlComparison(UdDeviceTemplateManager manager, bool differencesOnly, string leftInfo, string rightInfo, Stream left, Stream right)
		{
			using (MemoryStream html = new MemoryStream())
			{
				using (MemoryStream comparison = new MemoryStream())
				{
					using (Stream leftReport = CreateReport(manager, left))
					using (Stream rightReport = CreateReport(manager, right))
					using (XmlReader leftReader = XmlReader.Create(leftReport))
					using (XmlReader rightReader = XmlReader.Create(rightReport))
					using (XmlWriter writer = XmlWriter.Create(comparison))
						UdDeviceTemplateManager.CompareReports(leftReader, rightReader, writer);

					// The comparison bytes are copied into a fresh stream, because the writer
					// above has already been disposed and the data must be read from position 0.
					using (MemoryStream input = new MemoryStream(comparison.ToArray()))
					using (XmlReader reader = XmlReader.Create(input))
					using (XmlWriter writer = XmlWriter.Create(html))
						manager.ConvertToHtml(reader, writer, differencesOnly, leftInfo, rightInfo);
				}

				// The dialog's default extension is ".xml", although the filter offers HTML files.
				using (SaveFileDialog sfd = new SaveFileDialog())
				{
					sfd.DefaultExt = ".xml";
					sfd.Filter = FormatHelper.HtmlFiles;
					if (sfd.ShowDialog() == DialogResult.OK)
					{
						using (Stream output = sfd.OpenFile())
						using (MemoryStream input = new MemoryStream(html.ToArray()))
						using (XmlReader reader = XmlReader.Create(input))
						{
							XmlWriterSettings settings = new XmlWriterSettings();
							settings.Encoding = Encoding.UTF8;
							settings.Indent = true;
							settings.IndentChars = StringTable.Get(-700305745);
							using (XmlWriter writer = XmlWriter.Create(output, settings))
								manager.TranslateHtml(reader, writer, !differencesOnly);
						}
						// Process.Start with a file name asks the shell to open the saved file in
						// its default program.
						Process.Start(sfd.FileName);
					}
				}
			}
		}

		/// <summary>
		/// Works the same way as CreateDeltaReport, but calls ConvertToReport and writes without
		/// indentation. The returned stream is an independent copy positioned at 0.
		/// </summary>
		private static Stream CreateReport(UdDeviceTemplateManager manager, Stream input)
		{
			using (MemoryStream buffer = new MemoryStream())
			{
				using (XmlReader reader = XmlReader.Create(input))
				using (XmlWriter writer = XmlWriter.Create(buffer))
					manager.ConvertToReport(reader, writer);
				return new MemoryStream(buffer.ToArray());
			}
		}

		/// <summary>
		/// Decrypts and decompresses a native file, then parses it. If convert is false, or the
		/// metadata names neither a model nor a version, it only checks the template version
		/// against the database and returns the raw document. Otherwise it applies the model's
		/// import stylesheet and runs NodeListReader and PostProcessor over the result, which
		/// collect their warnings into the caller's list.
		/// </summary>
		private XmlDocument ConvertNativeFile(Stream input, bool convert, ICollection<LogRecord> warnings)
		{
			MessageState state = new MessageState();
			// Warnings is shared by reference, so the stylesheet's messages and the later
			// processors all add to the caller's collection.
			state.Items = warnings;
			try
			{
				using (MemoryStream buffer = new MemoryStream())
				{
					// This call throws FileLoadException once the decompressed data grows past the
					// size limit. That exception passes through unchanged, because only
					// InvalidDataException is caught below.
					LoadDevice(context.Resolve<IUdScrambler>(), input, buffer);
					buffer.Seek(0, SeekOrigin.Begin);
					XmlDocument xdoc = new XmlDocument();
					xdoc.PreserveWhitespace = true;
					xdoc.Load(buffer);

					KeyValuePair<string, string> detailedFirmwareVersion = GetPanelFirmwareVersion(xdoc.DocumentElement.CreateNavigator());
					// "unknown" is the key GetPanelFirmwareVersion returns when both the Model and
					// the version metadata are missing.
					if (!convert || StringComparer.Ordinal.Equals("unknown", detailedFirmwareVersion.Key))
					{
						using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
							TemplateProvider.CheckTemplateVersion(connection, detailedFirmwareVersion.Key, detailedFirmwareVersion.Value);
						return xdoc;
					}

					// The stylesheet is chosen by the model key taken from the file's own
					// metadata.
					string styleSheetFile = PanelModelData.GetImportConverter(detailedFirmwareVersion.Key);
					EmbeddedResolver resolver = new EmbeddedResolver();
					Uri transformUri = resolver.ResolveUri(EmbeddedResolver.BaseUri, styleSheetFile);
					XslCompiledTransform transform = new XslCompiledTransform();
					transform.Load(transformUri.ToString(), XsltSettings.Default, resolver);

					buffer.Seek(0, SeekOrigin.Begin);
					// The buffer is emptied before the transform writes to it, so the output fully
					// replaces the decompressed input.
					buffer.SetLength(0);

					XsltArgumentList args = new XsltArgumentList();
					// Plugin settings are loaded on each conversion. They supply three of the five
					// stylesheet parameters; the other two are the error message texts.
					PluginSettings settings = PluginSettings.Load(context.Resolve<IUdEnvironmentInfo>());
					args.AddParam(StringTable.Get(-700305738), String.Empty, FormatHelper.InvalidBackupFile);
					args.AddParam(StringTable.Get(-700306087), String.Empty, FormatHelper.UnsupportedPanel);
					args.AddParam(StringTable.Get(-700306051), String.Empty, settings.GenerateCardType);
					args.AddParam(StringTable.Get(-700306166), String.Empty, settings.GenerateCardMethod);
					args.AddParam(StringTable.Get(-700306159), String.Empty, settings.MakeStandardDoors);
					// Stylesheet messages are routed to the MessageState, whose Items point at the
					// caller's warnings.
					args.XsltMessageEncountered += state.OnMessageEncountered;
					transform.Transform(xdoc, args, buffer);

					buffer.Seek(0, SeekOrigin.Begin);
					xdoc = new XmlDocument();
					xdoc.Load(buffer);

					// The PIN length limit for classic data comes from the same plugin settings
					// object that was passed to the stylesheet.
					new NodeListReader(context.Resolve<IUdPocketCipher>(), xdoc, state.Items, settings.MaximumPinLengthFromClassic).Process();
					new PostProcessor(context.Resolve<TypeMaker>(), xdoc, state.Items).Process();
					return xdoc;
				}
			}
			catch (InvalidDataException error)
			{
				if (GetFailureLog().LogOn)
				{
					GetFailureLog().Write(String.Format(StringTable.Get(-700306114), input, convert, error));
				}
				// Corrupt compressed data is logged and reported as an invalid backup file; the
				// original exception is not attached.
				throw new FileLoadException(FormatHelper.InvalidBackupFile);
			}
		}

		/// <summary>
		/// Starts from the highest database version PanelModelData knows and replaces it with the
		/// protocol of the SITEFMW value when SYSTEM_T has a row for the device. ExecuteScalar
		/// returns null when no row matches, so that case keeps the fallback.
		/// </summary>
		private static ProtocolVersion GetProtocolVersion(IDbConnection connection, int deviceId)
		{
			// Determine latest DB version.
			ProtocolVersion databaseVersion = PanelModelData.GetHighestDatabaseVersion();
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT SITEFMW FROM SYSTEM_T WHERE CFGRECID = @CID";
				command.AddParameter("@CID", DbType.Int32).Value = deviceId;
				object version = command.ExecuteScalar();
				if (version != null)
				{
					PanelVersion panelVersion = new PanelVersion(version.ToString());
					databaseVersion = panelVersion.Protocol;
				}
			}
			return databaseVersion;
		}

		private void RemoveLookupData()
		{
			// SQL commands to remove the data, for local lookup objects
			string[] sqlLookupCommands = new string[]{
				"U_ENTENT", "U_EXTENT", "U_CONENT", "U_CONEXT", "U_DTEMP", "U_DCHT_T", "U_PCDAT_T", "U_DT_T", "U_DES_T", "U_CENT_T", "U_F_T"
			};
			using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
			using (IDbCommand command = connection.CreateCommand())
			{
				command.AddParameter("@CFGRECID", DbType.Int32).Value = GetDeviceId();

				foreach (string sqlName in sqlLookupCommands)
				{
					// Table names cannot be bound as parameters, so the fixed names from the array
					// are formatted into the text; only the device id is bound.
					command.CommandText = String.Format(System.Globalization.CultureInfo.InvariantCulture, "DELETE FROM {0} WHERE CFGRECID = @CFGRECID", sqlName);
					command.ExecuteNonQuery();
				}
			}
		}
		
		/// <summary>
		/// Writes the device's configuration as XML to destination, at the protocol version stored
		/// for it, with "unknown" passed to Save. The XML first goes through an XmlDocument and is
		/// then saved to destination.
		/// </summary>
		private static void Backup(UdDeviceTemplateManager manager, IDbConnection connection, Stream destination, int configId, UdDeviceTemplateOptions options)
		{
			// This version comes from the device's own SYSTEM_T row, not from the highest version
			// PanelModelData knows.
			ProtocolVersion targetDatabaseVersion = GetProtocolVersion(connection, configId);
			XmlDocument xdoc = new XmlDocument();
			using (MemoryStream buffer = new MemoryStream())
			{
				using (TextWriter writer = new StreamWriter(buffer))
				{
					// Use high level API to retrieve and save XML.
					manager.Save(connection, writer, configId, "unknown", (int)targetDatabaseVersion, options);
					// StreamWriter buffers its output, so without this flush the rewound buffer
					// could be missing the end of the XML when it is parsed.
					writer.Flush();
					buffer.Seek(0, SeekOrigin.Begin);
					xdoc.Load(buffer);
				}
			}

			// Save the XML file with low-level API because we don't want CDATA sections replaced with escapes.
			xdoc.Save(destination);
		}

		/// <summary>
		/// The DOM is serialized to memory and read back as text, because manager.Load takes a
		/// TextReader. update is inverted before it reaches Load, so CreateDevice, which passes
		/// true, sends false, and every other caller sends true.
		/// </summary>
		private static void LoadPanel(UdDeviceTemplateManager manager, XmlDocument xdoc, IDbConnection connection, bool update, int deviceId)
		{
			using (MemoryStream buffer = new MemoryStream())
			{
				// Set up formatting on write
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = false;
				settings.CloseOutput = false;
				// Output the doc to the memory stream
				using (XmlWriter writer = XmlWriter.Create(buffer))
					xdoc.Save(writer);
				// reset stream for reading back
				buffer.Seek(0, SeekOrigin.Begin);
				// Create the reader object.
				using (StreamReader reader = new StreamReader(buffer))
					manager.Load(connection, reader, deviceId, !update);
			}
		}
		/// <summary>
		/// Serializes the document the same way as the overload above, but hands it to
		/// LoadPartially. ConvertDGPS is the only caller in this file.
		/// </summary>
		private static void LoadPanel(UdDeviceTemplateManager manager, XmlDocument xdoc, IDbConnection connection, int deviceId)
		{
			using (MemoryStream buffer = new MemoryStream())
			{
				// Set up formatting on write
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = false;
				settings.CloseOutput = false;
				// Output the doc to the memory stream
				using (XmlWriter writer = XmlWriter.Create(buffer))
					xdoc.Save(writer);
				// reset stream for reading back
				buffer.Seek(0, SeekOrigin.Begin);
				// Create the reader object.
				using (StreamReader reader = new StreamReader(buffer))
					manager.LoadPartially(connection, reader, deviceId);
			}
		}

		/// <summary>
		/// Creates a new device.
		/// If deviceInfo is null, the user gets UI
		/// Else a panel for the version with which it advertises itself is chosen automatically
		/// Returns false if no template was chosen.
		/// </summary>
		/// <param name="deviceInfo">The discovered device. If null, the user gets UI</param>
		public bool CreateDevice(IDeviceDiscoveryData deviceInfo)
		{
			// fwVersion is used both to pick the template and to open it, so in the automatic path
			// it is the version the device reports about itself.
			string fwVersion = null;
			DeviceTemplate panelDesc = null;
			if (deviceInfo != null)
			{
				// automatic selection according to deviceInfo
				fwVersion = deviceInfo.Version;
				// With no defaults requested, the first template matching the device's language is
				// used, or else the first one for its model.
				panelDesc = ResolveDeviceTemplate(failureLog, TemplateProvider, deviceInfo, null);
			}
			else
			{
				// no device information, we must get from the user
				using (DeviceSelectionDialog dialog = new DeviceSelectionDialog(DeviceTemplate.All))
				{
					// Any dialog result other than OK leaves panelDesc null, and the method
					// returns false.
					if (dialog.ShowDialog() == DialogResult.OK)
					{
						fwVersion = dialog.FirmwareVersion;
						panelDesc = dialog.Template;
					}
				}
			}

			if (panelDesc == null)
			{
				return false;	// User has canceled!
			}
			// The template is opened for the chosen firmware version, then loaded with update
			// true. Unlike the import and upgrade paths, this does not clear lookup data first.
			using (Stream inputStream = panelDesc.OpenTemplate(fwVersion))
			{
				XmlDocument newTemplate = new XmlDocument();
				newTemplate.Load(inputStream);
				using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
				{
					LoadPanel(CurrentTemplateManager, newTemplate, connection, true, GetDeviceId());
				}
			}
			return true;
		}

		/// <summary>
		///	Removes current panel from the database.
		/// </summary>
		public void RemoveDevice()
		{
			// Only the lookup tables listed in RemoveLookupData are emptied; USER_T and SYSTEM_T
			// rows are not touched by this call.
			RemoveLookupData();
		}

		/// <summary>
		/// Tries to open the input stream as a native file.
		/// Returns the model value as string, or null if not found/supported.
		/// </summary>
		public static string ProbeNativeFile(IUdFailureLog failureLog, IUdScrambler scrambler, IUdDeviceTemplateProvider templateProvider, Stream inputStream)
		{
			// Layers are peeled in the reverse order of ExportDevice: decryption first, then gzip
			// decompression, then XML parsing. Any failure along the way, such as a wrong key,
			// corrupt data or an unexpected layout, is logged and reported as null. Otherwise the
			// result is the Model of the LoadedPanel built from the document's metadata.
			try
			{
				using (CryptoStream decrypted = new CryptoStream(inputStream, scrambler.CreateDecryptor(), CryptoStreamMode.Read))
				using (GZipStream decompress = new GZipStream(decrypted, CompressionMode.Decompress))
				{
					XmlDocument newTemplate = new XmlDocument();
					newTemplate.Load(decompress);
					return ExportToLatestDatabase(templateProvider, newTemplate.CreateNavigator(), null, false).Model;
				}
			}
			catch (Exception error)
			{
				if (failureLog.LogOn)
				{
					failureLog.Write(String.Format(
						"PanelManager.ProbeNativeFile(): Got exception trying to import.\n{0}",
						error));
				}
				return null;
			}
		}

		public static void ExportBackup(IUdScrambler scrambler, Stream backupStream, Stream outputStream)
		{
			// Compress and encrypt
			using (CryptoStream encrypted = new CryptoStream(outputStream, scrambler.CreateEncryptor(), CryptoStreamMode.Write))
			using (GZipStream compress = new GZipStream(encrypted, CompressionMode.Compress))
			{
				// Disposal order matters: the GZipStream is disposed first and writes its trailer
				// into the CryptoStream, which is then disposed and writes its final block. The
				// result is the same layering that LoadDevice reads back.
				byte[] buffer = new byte[8192];
				int bytes;
				while ((bytes = backupStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					compress.Write(buffer, 0, bytes);
				}
			}
		}

		/// <summary>
		/// Imports a native file into the current device.
		/// </summary>
		/// <param name="inputStream">Native file input.</param>
		/// <returns>The name of the imported panel, or null if nothing was imported.</returns>
		public string ImportDevice(Stream inputStream)
		{
			// Every field gets an explicit starting value. Among them, PanelId is -1 and the
			// document and source fields are null. The context is passed through LoadNativeData to
			// WaitForm.Run along with the wait message.
			ImportContext importContext = new ImportContext();
			importContext.Owner = this;
			importContext.InputStream = inputStream;
			importContext.Warnings = new List<LogRecord>();
			importContext.Document = null;
			importContext.SourceNode = null;
			importContext.SourceName = null;
			importContext.SourceInfo = null;
			importContext.PanelId = -1;
			WaitForm.Run(FormatHelper.PleaseWaitImportingNativeData, importContext.LoadNativeData);

			// Give the user a chance to save the import warnings.
			if (importContext.Warnings.Count > 0)
			{
				// Cancel is the default button. No continues without saving, Yes offers to save
				// the warnings and then continues, and Cancel or any other result stops the import
				// and returns null.
				switch (MessageBox.Show(FormatHelper.BackupBeforeImportingMessage, FormatHelper.BackupBeforeImporting,
						MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3))
				{
					case System.Windows.Forms.DialogResult.No:
						break;
					case System.Windows.Forms.DialogResult.Cancel:
						return null;
					case System.Windows.Forms.DialogResult.Yes:
						{
							using (SaveFileDialog sfd = new SaveFileDialog())
							{
								sfd.DefaultExt = ".xml";
								sfd.Filter = FormatHelper.BackupFiles;
								// FilterIndex is 1-based; the second filter is preselected, and
								// choosing it gives an XML report, while any other filter gives an
								// HTML report.
								sfd.FilterIndex = 2;
								if (sfd.ShowDialog() == DialogResult.OK)
								{
									IReportWriter writer;
									if (sfd.FilterIndex == 2)
									{
										writer = new XmlReportWriter();
									}
									else
									{
										writer = new HtmlReportWriter();
									}

									using (Stream stream = sfd.OpenFile())
									{
										// The default file name depends on whether a source node
										// was found, which is also what decides the panel name
										// format below.
										string defaultFilename =
											(importContext.SourceNode == null) ? FormatHelper.DefaultDeviceXml : FormatHelper.DefaultBackupNewXml;
										writer.WriteReport(stream, defaultFilename, importContext.SourceName, importContext.SourceInfo, importContext.Warnings);
									}
									// The saved report is opened in its default program, and then
									// the import continues.
									Process.Start(sfd.FileName);
								}
							}
							break;
						}
					default:
						return null;
				} // switch
			} // if

			// Import and overwrite existing device, if there is one
			ImportSession session = new ImportSession();
			session.Context = importContext;
			// The dialog is created before the try, so the finally block always sees a non-null
			// ImportDialog and disposes it on every exit path.
			session.ImportDialog = new FirmwareUpgradeDialog(GetFailureLog(), context.Resolve<IUdScrambler>(), TemplateProvider);
			try
			{
				session.ImportDialog.ModelName = importContext.SourceName;
				session.ImportDialog.FirmwareName = importContext.SourceInfo;
				session.ImportDialog.PanelIndex = importContext.PanelId;
				if (importContext.SourceNode != null)
				{
					// The protocol stays at its default unless the root's firmwareVersion child
					// parses as an integer that is a defined ProtocolVersion. Unlike
					// CheckSupportedTemplateVersion, this uses int.TryParse's default number
					// style.
					ProtocolVersion nativeVersion = default(ProtocolVersion);
					XmlNode fwVersionNode = importContext.Document.DocumentElement.SelectSingleNode("firmwareVersion");
					int temp;
					if (fwVersionNode != null && int.TryParse(fwVersionNode.InnerText, out temp) && Enum.IsDefined(typeof(ProtocolVersion), temp))
						nativeVersion = (ProtocolVersion)temp;

					session.ImportDialog.RequestedModel = importContext.SourceNode.InnerText;
					session.ImportDialog.Protocol = nativeVersion;
				}

				// Only Cancel aborts here; any other dialog result goes on with the import.
				if (session.ImportDialog.ShowDialog() == DialogResult.Cancel)
					return null;

				string panelName = String.Format(importContext.SourceNode != null ? FormatHelper.ImportedPanelName : FormatHelper.ImportedDeviceName,
					importContext.SourceName);

				// Without the override, the document from LoadNativeData is loaded as is, with
				// update false.
				if (!session.ImportDialog.IsOverrideEnabled)
				{
					using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
						LoadPanel(CurrentTemplateManager, importContext.Document, connection, false, GetDeviceId());

					return panelName;
				}

				// With the override, ConvertNativeData runs under a wait form. If Document is null
				// afterwards, nothing is loaded and the method falls through to return null.
				WaitForm.Run(CultureResources.GetString(StringTable.Get(-700306666)), session.ConvertNativeData);

				if (importContext.Document != null)
				{
					using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
						LoadPanel(CurrentTemplateManager, importContext.Document, connection, false, GetDeviceId());

					return panelName;
				}
			}
			finally
			{
				if (session.ImportDialog != null)
				{
					session.ImportDialog.Dispose();
				}
			}

			// Reached only when the override path leaves no document to load.
			return null;
		}

		/// <summary>
		/// Either returns true or throws, so callers never see false. Corrupt compressed data is
		/// logged and wrapped in a FileLoadException with the cause attached. The private
		/// overload's own size-limit FileLoadException passes through without being logged.
		/// </summary>
		public static bool LoadDevice(IUdFailureLog failureLog, IUdScrambler scrambler, Stream inputStream, Stream outputStream)
		{
			try
			{
				LoadDevice(scrambler, inputStream, outputStream);
				return true;
			}
			catch (InvalidDataException error)
			{
				if (failureLog.LogOn)
				{
					failureLog.Write(String.Format(
						"PanelManager.LoadDevice(): Got exception when importing from backup file {0}.", error));
				}
				throw new System.IO.FileLoadException(FormatHelper.InvalidBackupFile, error);
			}
		}

		/// <summary>
		/// Reads the backup's metadata with partial matching and no connection, so no template
		/// version check runs. The resulting panel info supplies the XML and synchronization data
		/// that ReportRenderer uses to transform the backup into a new document.
		/// </summary>
		private static XmlDocument ExportToLatestDatabase(IUdDeviceTemplateProvider provider, XmlDocument backupDoc)
		{
			LoadedPanel syncInfo = ExportToLatestDatabase(provider, backupDoc.CreateNavigator(), null, true);

			ReportRenderer resolver = new ReportRenderer(syncInfo.XmlContents);
			using (MemoryStream buffer = new MemoryStream())
			{
				// The rendered output is parsed into a new document, and the input backupDoc
				// itself is not changed.
				resolver.TransformForModel(backupDoc, buffer, syncInfo.SynchronizationData);
				XmlDocument newTemplate = new XmlDocument();
				buffer.Seek(0, SeekOrigin.Begin);
				newTemplate.Load(buffer);

				return newTemplate;
			}
		}

		/// <summary>
		/// Opens a new connection on each call and writes plain XML with the caller's options;
		/// ExportDevice, ExportC4B, GetC4Users, CompareDevice and GetDeltaReport all build on it.
		/// </summary>
		public void BackupDevice(Stream destination, UdDeviceTemplateOptions options)
		{
			using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
				Backup(CurrentTemplateManager, connection, destination, GetDeviceId(), options);
		}

		/// <summary>
		/// The plain XML backup is written through gzip and then encryption, which is the layering
		/// LoadDevice and ProbeNativeFile expect.
		/// </summary>
		public void ExportDevice(Stream outputStream, UdDeviceTemplateOptions options)
		{
			// Compress and encrypt
			using (CryptoStream encrypted = new CryptoStream(outputStream, context.Resolve<IUdScrambler>().CreateEncryptor(), CryptoStreamMode.Write))
			using (GZipStream compress = new GZipStream(encrypted, CompressionMode.Compress))
			{
				BackupDevice(compress, options);
			}
		}

		/// <summary>
		/// The backup is buffered as bytes and opened as a read-only XPathDocument for the
		/// exporter. Variant 2 gives the Basic export mode, variant 3 gives Full, and any other
		/// value throws NotSupportedException.
		/// </summary>
		public void ExportC4B(Stream appDeviceData, Stream outputStream, int variant)
		{
			byte[] backup;
			using (MemoryStream buffer = new MemoryStream())
			{
				BackupDevice(buffer, default(UdDeviceTemplateOptions));
				backup = buffer.ToArray();
			}

			XPathDocument document;
			using (MemoryStream input = new MemoryStream(backup, false))
			{
				document = new XPathDocument(input);
			}

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = false;
			using (XmlWriter writer = XmlWriter.Create(outputStream, settings))
			{
				switch (variant)
				{
					case 2:
						new C4bExporter(GetFailureLog(), context.Resolve<IUdAppDeviceDataHelper>(), appDeviceData, document, writer, C4bExporter.ExportMode.Basic).WriteDocument();
						break;
					case 3:
						new C4bExporter(GetFailureLog(), context.Resolve<IUdAppDeviceDataHelper>(), appDeviceData, document, writer, C4bExporter.ExportMode.Full).WriteDocument();
						break;
					default:
						throw new NotSupportedException();
				}
				// Flushing before the writer is disposed ensures all exporter output reaches
				// outputStream.
				writer.Flush();
			}
		}

		/// <summary>
		/// The users come from C4CardReader parsing a fresh XML backup of the device, not from a
		/// direct database query.
		/// </summary>
		public IEnumerable<UdC4UserData> GetC4Users()
		{
			byte[] backup;
			using (MemoryStream buffer = new MemoryStream())
			{
				BackupDevice(buffer, default(UdDeviceTemplateOptions));
				backup = buffer.ToArray();
			}
			return new C4CardReader(backup).ParsePanelToCards();
		}

		public void RestoreDevice(Stream source)
		{
			// Existing lookup rows are removed before the restored XML is loaded, and only after
			// the XML has been parsed.
			XmlDocument xdoc = new XmlDocument();
			xdoc.Load(source);
			RemoveLookupData();
			// The load uses update false, the same call the upgrade and rollback paths make after
			// clearing lookup data.
			using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
				LoadPanel(CurrentTemplateManager, xdoc, connection, false, GetDeviceId());
		}

		/// <summary>
		/// The current device's backup is the left side and source is the right side. Both are
		/// shown in full rather than as differences only, with the save dialog as the last step.
		/// </summary>
		public void CompareDevice(string info, Stream source, string sourceInfo)
		{
			Stream current = null;
			using (MemoryStream buffer = new MemoryStream())
			{
				BackupDevice(buffer, default(UdDeviceTemplateOptions));
				// A new stream over the copied bytes starts at position 0, ready to be read as a
				// report input.
				current = new MemoryStream(buffer.ToArray());
			}
			ShowHtmlComparison(CurrentTemplateManager, false, info, sourceInfo, current, source);
		}

		public string GetBackupVersion()
		{
			using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
			{
				// The version is read from the device's SYSTEM_T row, falling back to the highest
				// known version.
				ProtocolVersion version = GetProtocolVersion(connection, GetDeviceId());
				// Enum.ToString gives the member name, or the plain number as text when the value
				// is not a defined member.
				return version.ToString();
			}
		}

		public Stream GetDeltaReport()
		{
			using (MemoryStream buffer = new MemoryStream())
			{
				BackupDevice(buffer, default(UdDeviceTemplateOptions));
				// BackupDevice leaves the buffer positioned at its end, so it must be rewound
				// first. CreateDeltaReport returns its own copy, so disposing the buffer
				// afterwards does no harm.
				buffer.Seek(0, SeekOrigin.Begin);
				return CreateDeltaReport(CurrentTemplateManager, buffer);
			}
		}

		public void GenerateXmlReport(Stream input, Stream output)
		{
			// The whole input is read into memory, because it is parsed twice: once for the model,
			// and once for the delta report.
			byte[] data = ReadAllBytes(input);
			int model = GetModelOfBackup(GetFailureLog(), data);
			// GetModelOfBackup returns 0 for any failure, such as missing metadata, an unknown
			// model name or invalid XML.
			if (model == 0)
			{
				throw new MissingFieldException(StringTable.Get(-700306498), StringTable.Get(-700306867));
			}

			using (MemoryStream buffer = new MemoryStream(data, false))
			using (Stream report = CreateDeltaReport(CurrentTemplateManager, buffer))
			using (XmlReader reader = XmlReader.Create(report))
			{
				XmlDocument xdoc = new XmlDocument();
				// Whitespace is dropped, so only the indentation written below appears in the
				// output.
				xdoc.PreserveWhitespace = false;
				xdoc.Load(reader);
				// Post-processing looks up device names in the database for this manager's device
				// id, not for any id taken from the input backup.
				PostprocessXmlReport(context.Resolve<TypeMaker>(), context.Resolve<IValueTranslator>(), xdoc, (PanelModel)model,
					context.Resolve<IUdDbConnectionFactory>(), GetDeviceId());

				// Encoding.Default depends on the platform, so the byte encoding of the saved
				// report is not fixed by this code.
				using (XmlTextWriter textWriter = new XmlTextWriter(output, Encoding.Default))
				{
					textWriter.Formatting = Formatting.Indented;
					xdoc.Save(textWriter);
				}
			}
		}

		public void ReportPostProcessing(ProcessedReportType reportType, string reportFileName)
		{
			using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
			using (IDbCommand command = connection.CreateCommand())
			{
				// The postprocessor receives a command on a fresh connection and this device's id,
				// and it runs on the named report file as XML.
				PluginReportsPostprocessor postprocessor = new PluginReportsPostprocessor(command, GetDeviceId());
				postprocessor.Process(ProcessedReportType.xml, reportFileName);
			}
		}

		public void CompareHtmlReport(string leftInfo, string rightInfo, Stream left, Stream right, Stream output, UdComparisonFlags flags)
		{
			byte[] comparison;
			using (MemoryStream buffer = new MemoryStream())
			{
				using (Stream leftReport = CreateReport(CurrentTemplateManager, left))
				using (Stream rightReport = CreateReport(CurrentTemplateManager, right))
				using (XmlReader leftReader = XmlReader.Create(leftReport))
				using (XmlReader rightReader = XmlReader.Create(rightReport))
				using (XmlWriter writer = XmlWriter.Create(buffer))
				{
					// When CompareReports returns true and the flag bit with value 2 is set, the
					// method returns early and writes nothing to output. For example, flags 3 with
					// a true result leaves output empty.
					if (UdDeviceTemplateManager.CompareReports(leftReader, rightReader, writer) && ((int)flags & 2) == 2)
						return;
				}
				// This runs after the writer's using block has closed, so the comparison XML is
				// complete in the buffer.
				comparison = buffer.ToArray();
			}

			// The flag bit with value 1 limits the HTML to differences. TranslateHtml receives the
			// opposite value.
			bool differencesOnly = ((int)flags & 1) == 1;
			byte[] html;
			using (MemoryStream buffer = new MemoryStream())
			{
				using (MemoryStream input = new MemoryStream(comparison, false))
				using (XmlReader reader = XmlReader.Create(input))
				using (XmlWriter writer = XmlWriter.Create(buffer))
					CurrentTemplateManager.ConvertToHtml(reader, writer, differencesOnly, leftInfo, rightInfo);
				html = buffer.ToArray();
			}

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			settings.Indent = true;
			// The indentation string comes from the string table, as in ShowHtmlComparison, so
			// both paths format their HTML the same way.
			settings.IndentChars = StringTable.Get(-700305745);
			using (MemoryStream input = new MemoryStream(html, false))
			using (XmlReader reader = XmlReader.Create(input))
			using (XmlWriter writer = XmlWriter.Create(output, settings))
				CurrentTemplateManager.TranslateHtml(reader, writer, !differencesOnly);
		}

		public void CompareXmlReport(string leftInfo, string rightInfo, Stream left, Stream right, Stream output)
		{
			// Both inputs are buffered, because each is parsed once for its model and again for
			// its delta report.
			byte[] leftData = ReadAllBytes(left);
			byte[] rightData = ReadAllBytes(right);
			int leftModel = GetModelOfBackup(GetFailureLog(), leftData);
			int rightModel = GetModelOfBackup(GetFailureLog(), rightData);
			// If either side's model cannot be read, NotSupportedException is thrown before any
			// report is built.
			if (leftModel == 0 || rightModel == 0)
			{
				throw new NotSupportedException(FormatHelper.UnsupportedPanel);
			}

			using (MemoryStream leftBuffer = new MemoryStream(leftData))
			using (MemoryStream rightBuffer = new MemoryStream(rightData))
			using (Stream leftReport = CreateDeltaReport(CurrentTemplateManager, leftBuffer))
			using (Stream rightReport = CreateDeltaReport(CurrentTemplateManager, rightBuffer))
			using (XmlReader leftReader = XmlReader.Create(leftReport))
			using (XmlReader rightReader = XmlReader.Create(rightReport))
			{
				XmlDocument leftDoc = new XmlDocument();
				leftDoc.PreserveWhitespace = false;
				leftDoc.Load(leftReader);
				// Each side is post-processed with its own model's latest firmware, but both use
				// database lookups for this manager's device id.
				PostprocessXmlReport(context.Resolve<TypeMaker>(), context.Resolve<IValueTranslator>(), leftDoc, (PanelModel)leftModel,
					context.Resolve<IUdDbConnectionFactory>(), GetDeviceId());

				XmlDocument rightDoc = new XmlDocument();
				rightDoc.PreserveWhitespace = false;
				rightDoc.Load(rightReader);
				PostprocessXmlReport(context.Resolve<TypeMaker>(), context.Resolve<IValueTranslator>(), rightDoc, (PanelModel)rightModel,
					context.Resolve<IUdDbConnectionFactory>(), GetDeviceId());

				// The comparer writes directly to output. The two display names come from
				// localized resources, separate from leftInfo and rightInfo.
				XmlReportComparer comparer = new XmlReportComparer(GetFailureLog(), leftInfo, rightInfo, leftDoc, rightDoc, output)
				{
					panelLeftName = CultureResources.GetString(StringTable.Get(-700306849)),
					panelRightName = CultureResources.GetString(StringTable.Get(-700306837))
				};
				// The first argument is a single key/value pair, followed by a list of pairs. Most
				// pairs repeat the same string on both sides; a few pair different strings, and
				// some use literal table names that also appear in RemoveLookupData.
				comparer.Process(
					new KeyValuePair<string, string>(StringTable.Get(-700305050), StringTable.Get(-700305050)),
					new KeyValuePair<string, string>[]
					{
						new KeyValuePair<string, string>(StringTable.Get(-700304912), StringTable.Get(-700304912)),
						new KeyValuePair<string, string>(StringTable.Get(-700301698), StringTable.Get(-700301698)),
						new KeyValuePair<string, string>(StringTable.Get(-700302044), StringTable.Get(-700302044)),
						new KeyValuePair<string, string>(StringTable.Get(-700306832), StringTable.Get(-700306942)),
						new KeyValuePair<string, string>(StringTable.Get(-700302525), StringTable.Get(-700302525)),
						new KeyValuePair<string, string>(StringTable.Get(-700302347), StringTable.Get(-700302347)),
						new KeyValuePair<string, string>(StringTable.Get(-700306925), StringTable.Get(-700306925)),
						new KeyValuePair<string, string>(StringTable.Get(-700306884), StringTable.Get(-700306884)),
						new KeyValuePair<string, string>(StringTable.Get(-700306889), StringTable.Get(-700306889)),
						new KeyValuePair<string, string>(StringTable.Get(-700306723), StringTable.Get(-700306723)),
						new KeyValuePair<string, string>(StringTable.Get(-700306711), StringTable.Get(-700306711)),
						new KeyValuePair<string, string>(StringTable.Get(-700306702), StringTable.Get(-700306702)),
						new KeyValuePair<string, string>(StringTable.Get(-700306814), StringTable.Get(-700306814)),
						new KeyValuePair<string, string>(StringTable.Get(-700306775), StringTable.Get(-700306775)),
						new KeyValuePair<string, string>("U_DCHT_T", "U_DCHT_T"),
						new KeyValuePair<string, string>("U_PCDAT_T", "U_PCDAT_T"),
						new KeyValuePair<string, string>("U_DT_T", "U_DT_T"),
						new KeyValuePair<string, string>(StringTable.Get(-700308060), StringTable.Get(-700308060)),
						new KeyValuePair<string, string>("U_CENT_T", StringTable.Get(-700306753)),
						new KeyValuePair<string, string>(StringTable.Get(-700307124), StringTable.Get(-700301449)),
						new KeyValuePair<string, string>(StringTable.Get(-700307134), StringTable.Get(-700305365)),
						new KeyValuePair<string, string>(StringTable.Get(-700307114), StringTable.Get(-700307100)),
						new KeyValuePair<string, string>(StringTable.Get(-700307079), StringTable.Get(-700307190)),
						new KeyValuePair<string, string>(StringTable.Get(-700307973), StringTable.Get(-700307174)),
						new KeyValuePair<string, string>(StringTable.Get(-700307157), StringTable.Get(-700307144)),
						new KeyValuePair<string, string>(StringTable.Get(-700306993), StringTable.Get(-700306993)),
						new KeyValuePair<string, string>(StringTable.Get(-700307005), StringTable.Get(-700306961))
					});
			}
		}

		/// <summary>
		/// Copies the stream in 8 KB chunks until Read returns 0, starting from the stream's
		/// current position; there is no size limit.
		/// </summary>
		private static byte[] ReadAllBytes(Stream input)
		{
			using (MemoryStream buffer = new MemoryStream())
			{
				byte[] chunk = new byte[8192];
				int bytes;
				while ((bytes = input.Read(chunk, 0, chunk.Length)) > 0)
				{
					buffer.Write(chunk, 0, bytes);
				}
				return buffer.ToArray();
			}
		}

		// Helper to generate a new file name for an existing file name.
		private static string GenerateUniqueFilename(string filename, string directory)
		{
			// If the name is free, it is returned unchanged. Otherwise the existing name_* files
			// with the same extension are counted, and the result is name_ followed by count plus
			// 2. For example, if report.xml and report_2.xml exist, the count is 1 and the result
			// is report_3.xml; with no numbered copies it is report_2.xml.
			string extension = Path.GetExtension(filename);
			string name = Path.GetFileNameWithoutExtension(filename);
			if (File.Exists(Path.Combine(directory, filename)))
			{
				int count = Directory.GetFiles(directory, name + "_*" + extension, SearchOption.TopDirectoryOnly).Count();
				return Path.ChangeExtension(String.Format("{0}_{1}", name, count + 2), extension);
			}
			else
				return filename;
		}

		/// <summary>
		/// Uses the last entry of the model's firmware list as the version, or an empty string if
		/// the list is empty. The HostNameHandling metadata can still override it inside the main
		/// overload.
		/// </summary>
		private static void PostprocessXmlReport(TypeMaker fullTypeMaker, IValueTranslator valueTranslator, XmlDocument xdoc, PanelModel model, IUdDbConnectionFactory dbConnectionFactory, int panelId)
		{
			string fwVersion = LatestFirmware(model);
			PostprocessXmlReport(fullTypeMaker, valueTranslator, xdoc, fwVersion, dbConnectionFactory, panelId);
		}

		// Translates a resource key, optionally followed by ':'-separated format arguments.
		private static string TranslateResourceString(string text)
		{
			// The text is split on ':', and the first part is translated as a resource key. For
			// "Key:5:A", the translated template for "Key" is formatted with "5" and "A". Text
			// without ':' returns just the translation.
			string[] parts = text.Split(':');
			parts[0] = CultureResources.GetString(parts[0]);
			try
			{
				if (parts.Length > 1)
				{
					object[] args = new object[parts.Length - 1];
					Array.Copy(parts, 1, args, 0, args.Length);
					return String.Format(System.Globalization.CultureInfo.CurrentCulture, parts[0], args);
				}
			}
			catch (FormatException)
			{
				// A template whose placeholders do not fit the arguments falls back to the
				// untranslated input text. Errors from the resource lookup itself are not caught,
				// because that call sits outside the try.
				return text;
			}
			return parts[0];
		}

		/// <summary>
		/// Rewrites a report DOM in place, in a fixed order of stages: firmware attribute, boolean
		/// values, enum names, passback descriptions, function device descriptions, event device
		/// descriptions, event type names, temperatures, software options, and finally removal of
		/// gmissing nodes. The order matters. Booleans typed BOOL become "True" or "False" first,
		/// so the later software option pass cannot parse them as numbers and leaves them alone.
		/// Empty BOOL nodes become "False" and are therefore not removed in that later pass.
		/// </summary>
		public static void PostprocessXmlReport(TypeMaker fullTypeMaker, IValueTranslator valueTranslator, XmlDocument xdoc, string fwVersion, IUdDbConnectionFactory dbConnectionFactory, int panelId)
		{
			try
			{
				// Returns null when the child path is missing or has no content; otherwise the
				// child's text is converted by the ToInt extension.
				Func<XmlNode, string, int?> GetIntNode = (node, path) =>
					{
						XmlNode selectNode = node.SelectSingleNode(path);
						if (selectNode == null || selectNode.FirstChild == null)
							return new Nullable<int>();
						return selectNode.InnerText.ToInt();
					};

				// Use the host firmware version when it is given.
				XmlNode hostNameHandlingNode = xdoc.SelectSingleNode("/panel/Metadata/HostNameHandling");
				// A HostNameHandling value replaces the firmware version unless it is empty or
				// contains '*'.
				if (hostNameHandlingNode != null)
				{
					string temp = hostNameHandlingNode.InnerText;
					if (!String.IsNullOrEmpty(temp) && !temp.Contains('*'))
						fwVersion = temp;
				}

				// Store the firmware version on the panel element.
				XmlNode panelNode = xdoc.SelectSingleNode("/panel");
				if (panelNode != null)
				{
					// Appending an attribute whose name already exists on the element replaces the
					// old one, so the panel node ends up with exactly one firmwareVersion
					// attribute.
					XmlAttribute attr = xdoc.CreateAttribute("firmwareVersion");
					attr.Value = fwVersion;
					panelNode.Attributes.Append(attr);
				}

				// convert boolean values to text
				foreach (XmlNode node in xdoc.SelectNodes("//*/boolean"))
				{
					// Only elements whose type attribute is BOOL in any case are rewritten; an
					// element without content becomes "False".
					if (((XmlElement)node).GetAttribute("type").Equals("BOOL", StringComparison.InvariantCultureIgnoreCase))
						node.InnerText = node != null && node.FirstChild != null && node.InnerText.Equals("1", StringComparison.InvariantCultureIgnoreCase) ? "True" : "False";
				}

				// translate the (enum) attribute names
				foreach (XmlNode node in xdoc.SelectNodes("//*/enum[@name]"))
				{
					// Names are rewritten only when the translated result does not start with ">>"
					// or "<<"; in that case the original attribute value is kept.
					string name = TranslateResourceString(node.Attributes["name"].Value);
					if (!(name.StartsWith(">>") || name.StartsWith("<<")))
					{
						((XmlElement)node).SetAttribute("name", name);
					}
				}

				// S0011 derived settings
				foreach (XmlNode passback in xdoc.SelectNodes("/panel//devices"))
				{
					// Only passback elements with a role child whose value is not '0' are selected
					// here; role-0 passbacks are handled in the next loop.
					foreach (XmlNode DGP in passback.SelectNodes("passback[role!='0']"))
					{
						// The values are read by element name: interface2 from DGP_CardMethod,
						// bitLength from DGP_Interface2, and interface1 from DGP_CardType.
						int? role = GetIntNode(DGP, "role");
						int? interface2 = GetIntNode(DGP, "DGP_CardMethod");
						int? bitLength = GetIntNode(DGP, "DGP_Interface2");
						int? interface1 = GetIntNode(DGP, "DGP_CardType");
						int? programOrder = GetIntNode(DGP, "DGP_ProgramOrder");

						// A passback without a DGP_Interface2 value gets no description and is
						// removed from the report at the else branch.
						if (bitLength.HasValue)
						{
							string S0011Value;
							// The formatted text is reordered by character position as 3, 4, 1, 2,
							// 0, so it must be at least five characters long. For example, "abcde"
							// would become "debca".
							string pinMode = String.Format(StringTable.Get(-700311722), bitLength.Value);
							pinMode = String.Concat(new string[]
							{
								pinMode[3].ToString(), pinMode[4].ToString(), pinMode[1].ToString(), pinMode[2].ToString(), pinMode[0].ToString()
							});

							if (interface2.HasValue)
							{
								// A program order of exactly 0 uses the Standard enum for the card
								// method name; any other value, or none, uses Addendum.
								if (programOrder.HasValue && programOrder.Value == 0)
									pinMode = pinMode + " " + Enum.GetName(fullTypeMaker.GetDefType("PassbackS0011Standard"), interface2.Value);
								else
									pinMode = pinMode + " " + Enum.GetName(fullTypeMaker.GetDefType("PassbackS0011Addendum"), interface2.Value);
							}

							// The card type name is appended only when DGP_CardType is present.
							if (interface1.HasValue)
								S0011Value = String.Format("{0} {1} {2}", pinMode, CultureResources.GetString("CardFormat"), Enum.GetName(fullTypeMaker.GetDefType(StringTable.Get(-700311600)), interface1.Value));
							else
								S0011Value = String.Format("{0} {1}", pinMode, CultureResources.GetString("CardFormat"));

							// The new string element is appended as the last child of the parent,
							// so it does not take the old passback's position.
							XmlElement DGP_CardTypeElement = xdoc.CreateElement("string");
							XmlAttribute funcAttr = xdoc.CreateAttribute("func");
							funcAttr.Value = String.Format("passback{0}wiegandDesc2", role.Value);
							DGP_CardTypeElement.Attributes.Append(funcAttr);
							XmlAttribute nameAttr = xdoc.CreateAttribute("name");
							nameAttr.Value = String.Format(FormatHelper.FormatS0011PassbackRole, role.Value);
							DGP_CardTypeElement.Attributes.Append(nameAttr);
							DGP_CardTypeElement.InnerText = S0011Value;

							XmlNode parentNode = DGP.ParentNode;
							parentNode.RemoveChild(DGP);
							parentNode.AppendChild(DGP_CardTypeElement);
						}
						else
						{
							// Passbacks with no bit length value are dropped entirely.
							DGP.ParentNode.RemoveChild(DGP);
						}
					}

					// explicit card methods are used for role 0
					foreach (XmlNode DGP in passback.SelectNodes("passback[role='0']"))
					{
						// Role-0 passbacks use two card method and width pairs, A and B, plus an
						// optional card order.
						int? role = GetIntNode(DGP, "role");
						int? cardOrder = GetIntNode(DGP, StringTable.Get(-700311975));
						int? bitLength = GetIntNode(DGP, "DGP_Interface2");
						int? interface2 = GetIntNode(DGP, "DGP_CardMethod");
						int? methodA = GetIntNode(DGP, StringTable.Get(-700311958));
						int? widthA = GetIntNode(DGP, StringTable.Get(-700311943));
						int? methodB = GetIntNode(DGP, StringTable.Get(-700312055));
						int? widthB = GetIntNode(DGP, StringTable.Get(-700312040));
						int? programOrder = GetIntNode(DGP, "DGP_ProgramOrder");

						// Unlike the branch above, a role-0 passback with no bit length is kept
						// unchanged.
						if (bitLength.HasValue)
						{
							string S0011Value = String.Empty;
							string pinMode = String.Format(StringTable.Get(-700311722), bitLength);
							pinMode = String.Concat(new string[]
							{
								pinMode[3].ToString(), pinMode[4].ToString(), pinMode[1].ToString(), pinMode[2].ToString(), pinMode[0].ToString()
							});

							if (interface2.HasValue)
							{
								if (programOrder.HasValue && programOrder.Value == 0)
									pinMode = pinMode + " " + Enum.GetName(fullTypeMaker.GetDefType("PassbackS0011Standard"), interface2.Value);
								else
									pinMode = pinMode + " " + Enum.GetName(fullTypeMaker.GetDefType("PassbackS0011Addendum"), interface2.Value);
							}

							String wiegandDesc = String.Empty, wiegandDescAlt = String.Empty;
							// A method value of 2 leaves that side's description empty.
							if (methodA != 2)
							{
								wiegandDesc = Enum.GetName(fullTypeMaker.GetDefType("S0011CardMethod"), methodA);
							}
							if (methodB != 2)
							{
								wiegandDescAlt = Enum.GetName(fullTypeMaker.GetDefType("S0011CardMethod"), methodB);
							}
							// Four cases: both A and B present use one table format with both
							// widths; neither present uses a format with only the mode; otherwise
							// only the side that is present is appended with its width.
							if (!String.IsNullOrEmpty(wiegandDesc) && !String.IsNullOrEmpty(wiegandDescAlt))
							{
								S0011Value = String.Format(StringTable.Get(-700312005), pinMode, wiegandDesc, widthA, wiegandDescAlt, widthB);
							}
							else if (String.IsNullOrEmpty(wiegandDesc) && String.IsNullOrEmpty(wiegandDescAlt))
							{
								S0011Value = String.Format(StringTable.Get(-700311847), pinMode);
							}
							else if (!String.IsNullOrEmpty(wiegandDesc) && String.IsNullOrEmpty(wiegandDescAlt))
							{
								S0011Value = String.Format("{0} {1} {2}", pinMode, wiegandDesc, widthA);
							}
							else
							{
								S0011Value = String.Format("{0} {1} {2}", pinMode, wiegandDescAlt, widthB);
							}

							// The card order text is appended after whichever of the four forms
							// was chosen.
							if (cardOrder.HasValue)
							{
								S0011Value = String.Format("{0} {1}", S0011Value, String.Format(StringTable.Get(-700311853), cardOrder));
							}

							XmlElement DGP_CardTypeElement = xdoc.CreateElement("string");
							XmlAttribute funcAttr = xdoc.CreateAttribute("func");
							// Both the func and name attributes use role-0 specific formats, which
							// differ from the ones used for the other roles.
							funcAttr.Value = String.Format(StringTable.Get(-700311840), role.Value);
							DGP_CardTypeElement.Attributes.Append(funcAttr);
							XmlAttribute nameAttr = xdoc.CreateAttribute("name");
							nameAttr.Value = String.Format(FormatHelper.FormatS0011DefaultPassbackRole, role.Value);
							DGP_CardTypeElement.Attributes.Append(nameAttr);
							DGP_CardTypeElement.InnerText = S0011Value;

							XmlNode parentNode = DGP.ParentNode;
							parentNode.RemoveChild(DGP);
							parentNode.AppendChild(DGP_CardTypeElement);
						}
					}
				}

				// One connection serves every function device, and the device lists are prepared
				// once for this panel id before the loop.
				using (IDbConnection connection = dbConnectionFactory.CreateConnection())
				using (IDbCommand command = connection.CreateCommand())
				{
					Dictionary<string, List<ItemData>> deviceLists = FunctionDataUtility.PrepareDeviceList(panelId, command, fullTypeMaker);

					// function device
					foreach (XmlNode funcDevNode in xdoc.SelectNodes("//function/funcDev"))
					{
						try
						{
							string funcHexDesc = string.Empty;
							// The function type name starts the description; a missing funcType
							// leaves the description empty at this point.
							int? nodeType = GetIntNode(funcDevNode, "funcType");
							if (nodeType.HasValue)
								funcHexDesc = Enum.GetName(fullTypeMaker.GetDefType("FunctionType"), nodeType);

							int value;
							XmlNode tempNode = funcDevNode.SelectSingleNode("funcMode");
							// A numeric mode is named through the mode enum that belongs to the
							// function type. If that type has no mode enum, or the mode is not
							// numeric, the funcMode node is removed instead.
							if (int.TryParse(tempNode.FirstChild.Value, out value))
							{
								bool isCustomMode = false;
								Type otherModeEnum = FunctionDataUtility.GetFunctionModeType((FunctionType)nodeType.Value, out isCustomMode, fullTypeMaker);
								if (otherModeEnum != null)
									funcHexDesc = funcHexDesc + " " + Enum.GetName(otherModeEnum, value);
								else
									funcDevNode.RemoveChild(tempNode);
							}
							else
							{
								funcDevNode.RemoveChild(tempNode);
							}

							int areaMask;
							XmlNode areaMaskNode = funcDevNode.SelectSingleNode("funcMaskA");
							// An area mask of 0 is removed, and a non-zero mask is appended as an
							// area list.
							if (int.TryParse(areaMaskNode.FirstChild.Value, out areaMask))
							{
								if (areaMask == 0)
									funcDevNode.RemoveChild(areaMaskNode);
								else
									funcHexDesc = funcHexDesc + " " + FunctionDataUtility.GetAreasString(areaMask);
							}
							else
							{
								funcDevNode.RemoveChild(areaMaskNode);
							}

							// Function types without a mapping get null here, which is handled the
							// same as an empty list: every funcDev2 node is removed.
							List<ItemData> itemDataList = GetFunctionNodeType((FunctionType)nodeType.Value, deviceLists);
							XmlNodeList nodeList = funcDevNode.SelectNodes("funcDev2");
							if (itemDataList == null || itemDataList.Count == 0)
							{
								foreach (XmlNode node in nodeList)
									funcDevNode.RemoveChild(node);
							}
							else
							{
								foreach (XmlNode node in nodeList)
								{
									int nodeIndex;
									// Index 0 is removed, and non-numeric entries are removed too.
									// Any other index is looked up in the list; if it is not
									// found, a placeholder ItemData built from the number provides
									// the caption.
									if (int.TryParse(node.FirstChild.Value, out nodeIndex))
									{
										if (nodeIndex == 0)
											funcDevNode.RemoveChild(node);
										else
										{
											ItemData itemData = itemDataList.Where(o => o.hid == nodeIndex)
												.DefaultIfEmpty(new ItemData(nodeIndex.ToString(), nodeIndex, false)).First();
											funcHexDesc = funcHexDesc + " " + itemData.caption;
										}
									}
									else
									{
										funcDevNode.RemoveChild(node);
									}
								}
							}

							//replace func
							funcDevNode.InnerText = funcHexDesc;
						}
						catch (Exception ex)
						{
							throw ex;
						}
					}
				}

				// eventDev1
				foreach (XmlNode eventdevice in xdoc.SelectNodes("/panel/events/eventspan/eventdevice"))
				{
					// int.Parse throws if the idx attribute is missing or not numeric, and that
					// stops the whole post-processing run.
					int deviceValue = int.Parse(eventdevice.Attributes["idx"].Value);
					string desc = String.Empty;

					// The descriptions of all sub-devices are joined into one desc string for the
					// event device.
					foreach (XmlNode tempNode in eventdevice.SelectNodes("eventsubspan/eventsubdevice"))
					{
						XmlNode devTypeNode = tempNode.SelectSingleNode("appDevType");
						if (devTypeNode != null)
						{
							if (devTypeNode.FirstChild != null)
							{
								int appDevType;
								if (int.TryParse(devTypeNode.FirstChild.Value, out appDevType))
								{
									// The source type name is followed by ">", and the event type
									// name below is appended right after it without a space.
									desc = desc + " " + Enum.GetName(fullTypeMaker.GetDefType("EventSrcTypes"), appDevType) + ">";
									tempNode.RemoveChild(devTypeNode);
								}
							}
							else
							{
								tempNode.RemoveChild(devTypeNode);
							}
						}

						XmlNode eventSrcType = tempNode.SelectSingleNode("eventType");
						// A missing or non-numeric eventType leaves srcTypeIndex at 0.
						int srcTypeIndex = 0;
						if (eventSrcType != null)
						{
							if (eventSrcType.FirstChild != null)
							{
								if (int.TryParse(eventSrcType.FirstChild.Value, out srcTypeIndex))
								{
									desc += Enum.GetName(fullTypeMaker.GetDefType(StringTable.Get(-700312471)), srcTypeIndex);
									tempNode.RemoveChild(eventSrcType);
								}
							}
							else
							{
								tempNode.RemoveChild(eventSrcType);
							}
						}

						// A new connection is opened, and the device lists are rebuilt, for every
						// sub-device.
						using (IDbConnection connection = dbConnectionFactory.CreateConnection())
						using (IDbCommand command = connection.CreateCommand())
						{
							List<List<ItemData>> eventNodeTypeList = FilterUtility.BuildDeviceLists(command, panelId, deviceValue, CultureResources.GetString, fullTypeMaker);
							Type[] eventLogicalSrcTypes = FilterUtility.BuildDeviceTypes(fullTypeMaker);
							int index = 0;
							// A defined source type value is turned into its position in
							// Enum.GetValues order, which is what the type and list arrays are
							// indexed by. For example, if the defined values were 0, 2 and 5, a
							// value of 5 would become index 2. An undefined value stays raw, skips
							// the node type step, and is then checked against the list count
							// before use.
							if (Enum.IsDefined(typeof(EventSrcType), srcTypeIndex))
							{
								foreach (int srcType in Enum.GetValues(typeof(EventSrcType)))
								{
									if (srcType == srcTypeIndex)
									{
										srcTypeIndex = index;
										break;
									}
									index++;
								}

								XmlNode eventNodeType = tempNode.SelectSingleNode("eventNodeType");
								if (eventNodeType != null)
								{
									if (eventNodeType.FirstChild != null && eventSrcType != null && eventSrcType.FirstChild != null)
									{
										int nodeIdx;
										if (int.TryParse(eventNodeType.FirstChild.Value, out nodeIdx))
										{
											desc = desc + " " + Enum.GetName(eventLogicalSrcTypes[srcTypeIndex], nodeIdx);
											tempNode.RemoveChild(eventNodeType);
										}
									}
									else
									{
										tempNode.RemoveChild(eventNodeType);
									}
								}
							}

							XmlNode eventNodeIndex = tempNode.SelectSingleNode("eventNodeIdx");
							if (eventNodeIndex != null)
							{
								// An index lookup happens only when the event type was present and
								// the device list exists at that position; otherwise the node is
								// removed.
								if (eventNodeIndex.FirstChild != null && eventSrcType != null && eventSrcType.FirstChild != null && eventNodeTypeList != null && eventNodeTypeList.Count > srcTypeIndex && eventNodeTypeList[srcTypeIndex] != null)
								{
									int devIndex;
									if (int.TryParse(eventNodeIndex.FirstChild.Value, out devIndex))
									{
										// A device index that is not in the list falls back to a
										// placeholder ItemData built from the number.
										ItemData itemData = eventNodeTypeList[srcTypeIndex].Where(o => o.hid == devIndex)
											.DefaultIfEmpty(new ItemData(devIndex.ToString(), devIndex, false)).First();
										desc = desc + " " + itemData.caption;
										tempNode.RemoveChild(eventNodeIndex);
									}
								}
								else
								{
									tempNode.RemoveChild(eventNodeIndex);
								}
							}
						}

						XmlNode isSystem = tempNode.SelectSingleNode("eventIsSystem");
						if (isSystem != null)
						{
							if (isSystem.FirstChild != null && eventSrcType != null && eventSrcType.FirstChild != null)
							{
								int v;
								if (int.TryParse(isSystem.FirstChild.Value, out v))
								{
									// Only a non-zero system flag adds text; the flag node is
									// removed either way once it has been parsed.
									if (v != 0)
										desc = desc + " " + CultureResources.GetString(StringTable.Get(-700312383));
									tempNode.RemoveChild(isSystem);
								}
							}
							else
								tempNode.RemoveChild(isSystem);
						}

						// Each sub-device is removed after it is described, so only the combined
						// description element remains under the event device.
						tempNode.ParentNode.RemoveChild(tempNode);
					}

					// The description element is added only when at least one sub-device
					// contributed text.
					if (!String.IsNullOrEmpty(desc))
					{
						XmlNode typeNode = xdoc.CreateNode(XmlNodeType.Element, "string", String.Empty);
						XmlAttribute funcAttr = xdoc.CreateAttribute("func");
						funcAttr.Value = "eventDeviceDesc";
						typeNode.Attributes.Append(funcAttr);
						XmlAttribute nameAttr = xdoc.CreateAttribute("name");
						nameAttr.Value = CultureResources.GetString(StringTable.Get(-700312435));
						typeNode.Attributes.Append(nameAttr);
						typeNode.InnerText = desc;
						eventdevice.AppendChild(typeNode);
					}
				}

				// eventDev2
				foreach (XmlNode eventdevice in xdoc.SelectNodes("/panel/events/eventdevice"))
				{
					// This pass uses event devices directly under events, not the ones under
					// eventspan handled above. Each gets a new element naming its idx as an
					// EventTypes value.
					int secondDeviceValue = int.Parse(eventdevice.Attributes["idx"].Value);

					XmlElement xmlNode = xdoc.CreateElement(StringTable.Get(-700312760));
					XmlAttribute funcAttr = xdoc.CreateAttribute("func");
					funcAttr.Value = "eventDevice2Desc";
					xmlNode.Attributes.Append(funcAttr);
					XmlAttribute typeAttr = xdoc.CreateAttribute("type");
					typeAttr.Value = "EventTypes";
					xmlNode.Attributes.Append(typeAttr);
					XmlAttribute nameAttr = xdoc.CreateAttribute("name");
					nameAttr.Value = CultureResources.GetString(StringTable.Get(-700312824));
					xmlNode.Attributes.Append(nameAttr);
					xmlNode.InnerText = Enum.GetName(fullTypeMaker.GetDefType("EventTypes"), secondDeviceValue);
					eventdevice.AppendChild(xmlNode);
				}

				// translate temperature values, remove the empty ones
				foreach (XmlNode node in xdoc.SelectNodes("*//temperature"))
				{
					// Empty temperature nodes are removed. A type of "value" is formatted by the
					// value translator, and any other type names an enum that the number is
					// converted to.
					if (node.FirstChild == null)
						node.ParentNode.RemoveChild(node);
					else if (StringComparer.Ordinal.Equals("value", node.Attributes["type"].Value))
					{
						node.InnerText = valueTranslator.FormatValue("value", node.FirstChild.Value);
					}
					else
					{
						int value;
						if (int.TryParse(node.FirstChild.Value, out value))
						{
							node.InnerText = Enum.GetName(fullTypeMaker.GetDefType(node.Attributes["type"].Value), value);
						}
					}
				}

				// translate software options, remove the empty ones
				foreach (XmlNode node in xdoc.SelectNodes("//*/boolean"))
				{
					// At this point, BOOL-typed booleans already hold "True" or "False", so the
					// integer parse fails and they keep that text. Only other numeric booleans
					// become SoftwareOption names.
					if (node.FirstChild == null)
						node.ParentNode.RemoveChild(node);
					else
					{
						int value;
						if (int.TryParse(node.FirstChild.Value, out value))
						{
							node.InnerText = Enum.GetName(fullTypeMaker.GetDefType("SoftwareOption"), value);
						}
					}
				}

				// remove empty nodes as a result of the panelmodel pruning 
				XmlNodeList nodeListToRemove;
				// Selection repeats until a pass finds no gmissing nodes; each pass removes every
				// match from its parent.
				do
				{
					nodeListToRemove = xdoc.SelectNodes("//gmissing");
					foreach (XmlNode node in nodeListToRemove)
					{
						node.ParentNode.RemoveChild(node);
					}
				}
				while (nodeListToRemove.Count > 0);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Maps groups of function type numbers to device list keys from the string table. Types
		/// that are not listed return null. The dictionary indexer throws if the prepared lists
		/// lack one of the keys.
		/// </summary>
		private static List<ItemData> GetFunctionNodeType(FunctionType functionNodeType, Dictionary<string, List<ItemData>> dictionaryTypeToList)
		{
			switch ((int)functionNodeType)
			{
				case 1:
				case 2:
				case 4:
				case 13:
				case 14:
				case 15:
				case 16:
				case 22:
					return dictionaryTypeToList[StringTable.Get(-700312605)];
				case 3:
					return dictionaryTypeToList[StringTable.Get(-700312591)];
				case 5:
					return dictionaryTypeToList[StringTable.Get(-700312702)];
				case 6:
				case 12:
					return dictionaryTypeToList[StringTable.Get(-700312658)];
				case 23:
					return dictionaryTypeToList[StringTable.Get(-700312669)];
				case 24:
					return dictionaryTypeToList[StringTable.Get(-700312653)];
				case 34:
				case 35:
				case 36:
					return dictionaryTypeToList[StringTable.Get(-700313021)];
			}
			return null;
		}
		
		/// <summary>
		/// Resolved from the context on every access, not cached.
		/// </summary>
		private IUdDeviceTemplateProvider TemplateProvider
		{
			get
			{
				return context.Resolve<IUdDeviceTemplateProvider>();
			}
		}

		/// <summary>
		/// Resolved from the context on every access, so each call site gets whatever instance the
		/// context returns at that moment.
		/// </summary>
		private UdDeviceTemplateManager CurrentTemplateManager
		{
			get
			{
				return context.Resolve<UdDeviceTemplateManager>();
			}
		}

		/// <summary>
		/// Decrypts, then decompresses, copying 64 KB chunks into outputStream. The size check runs
		/// after each write, so up to one chunk may land beyond the limit of 67,108,864 bytes
		/// before the exception. A length of exactly 67,108,864 passes, and one more byte throws.
		/// </summary>
		private static void LoadDevice(IUdScrambler scrambler, Stream inputStream, Stream outputStream)
		{
			using (CryptoStream decrypted = new CryptoStream(inputStream, scrambler.CreateDecryptor(), CryptoStreamMode.Read))
			using (GZipStream decompress = new GZipStream(decrypted, CompressionMode.Decompress))
			{
				byte[] buffer = new byte[65536];
				int bytes;
				while ((bytes = decompress.Read(buffer, 0, buffer.Length)) > 0)
				{
					outputStream.Write(buffer, 0, bytes);
					// Reading Length requires a seekable output stream, and the check counts any
					// bytes the stream already held before this call.
					if (outputStream.Length > MaximumBackupSize)
					{
						throw new FileLoadException(FormatHelper.InvalidBackupFile);
					}
				}
			}
		}

		/// <summary>
		/// Gathers the model key, BaseVersion, Language and the two optional integer settings from
		/// the backup's metadata. The template version check runs only with a connection and no
		/// partial matching, and every call in this file passes a null connection. A missing or
		/// non-numeric setting becomes null, because int.TryParse returns false for null input.
		/// </summary>
		internal static LoadedPanel ExportToLatestDatabase(IUdDeviceTemplateProvider provider, XPathNavigator backupNavigator, DbConnection connection, bool supportPartialMatch)
		{
			KeyValuePair<string, string> detailedFirmwareVersion = GetPanelFirmwareVersion(backupNavigator);
			if (connection != null && !supportPartialMatch)
			{
				provider.CheckTemplateVersion(connection, detailedFirmwareVersion.Key, detailedFirmwareVersion.Value);
			}

			string panelType = detailedFirmwareVersion.Key;
			string firmwareVersion = backupNavigator.SelectSingleNode("/panel/Metadata/BaseVersion")?.Value;
			string language = backupNavigator.SelectSingleNode("/panel/Metadata/Language")?.Value;

			int flexibleVersion, extendedMode;
			int? flexibleVersionValue = (
				int.TryParse(backupNavigator.SelectSingleNode("/panel/Metadata/FlexInterpForV")?.Value, out flexibleVersion)
				) ? (int?)flexibleVersion : (int?)null;

			int? extendedModeValue = (
				int.TryParse(backupNavigator.SelectSingleNode("/panel/Metadata/ExtendInterpForV")?.Value, out extendedMode)
				) ? (int?)extendedMode : (int?)null;

			return new LoadedPanel(panelType, firmwareVersion, language, flexibleVersionValue, extendedModeValue);
		}

		/// <summary>
		/// Reads /panel/Metadata/Model and parses it as a PanelModel name or number. Any failure is
		/// logged and returned as 0, including a missing node, invalid XML or an unknown name. A
		/// model that really parses to 0 is therefore indistinguishable from a failure for callers.
		/// </summary>
		private static int GetModelOfBackup(IUdFailureLog failureLog, byte[] backupBuffer)
		{
			try
			{
				using (MemoryStream buffer = new MemoryStream(backupBuffer, false))
				{
					string modelStr = new XPathDocument(buffer).CreateNavigator().SelectSingleNode("/panel/Metadata/Model").Value;
					return (int)Enum.Parse(typeof(PanelModel), modelStr);
				}
			}
			catch (Exception ex)
			{
				if (failureLog.LogOn)
					failureLog.Write(String.Format("PanelManager.ModelOfBackup(): Got exception: {0}.", ex));
				return 0;
			}
		}

		/// <summary>
		/// Xpath to extract details about the panel in the metadata.
		/// </summary>
		private static KeyValuePair<string, string> GetPanelFirmwareVersion(XPathNavigator backupNavigator)
		{
			// The key is "unknown" only when both Model and version are missing. A missing Model
			// with a version present uses a fallback from the string table. The value prefers
			// fwVersion and falls back to BaseVersion; for example, with only BaseVersion present,
			// the pair is the fallback key and the BaseVersion text.
			string match = backupNavigator.SelectSingleNode("/panel/Metadata/Model")?.Value;
			string fwVersion = (backupNavigator.SelectSingleNode("/panel/Metadata/fwVersion") ??
				backupNavigator.SelectSingleNode("/panel/Metadata/BaseVersion"))?.Value;
			return new KeyValuePair<string,string>(match == null && fwVersion == null ? "unknown" : match ?? StringTable.Get(-700313127), fwVersion);
		}

		private static string LatestFirmware(PanelModel model)
		{
			IEnumerable<string> firmwareList = PanelModelData.ValueOf(model).FirmwareList;
			// Count() enumerates the list first; an empty list gives an empty string instead of
			// letting Last() throw.
			return firmwareList.Count() == 0 ? String.Empty : firmwareList.Last();
		}

		private sealed partial class MessageState
		{
			/// <summary>
			/// ConvertNativeFile sets this to the caller's warnings collection, subscribes the
			/// state's OnMessageEncountered to the transform, and passes the same collection on to
			/// NodeListReader and PostProcessor.
			/// </summary>
			public ICollection<LogRecord> Items;
		}

		private sealed partial class ImportContext
		{
			/// <summary>
			/// ImportDevice sets every field before LoadNativeData is handed to the wait form.
			/// PanelId starts at -1, and Document, SourceNode, SourceName and SourceInfo start as
			/// null.
			/// </summary>
			public XmlDocument Document;
			public PanelManager Owner;
			public Stream InputStream;
			public List<LogRecord> Warnings;
			public XmlNode SourceNode;
			public string SourceName;
			public string SourceInfo;
			public int PanelId;
		}

		private sealed partial class ImportSession
		{
			/// <summary>
			/// ImportDevice creates the dialog and disposes it in its finally block. Context is the
			/// same ImportContext that the native-data loading step used.
			/// </summary>
			public FirmwareUpgradeDialog ImportDialog;
			public ImportContext Context;
		}
	}
}
