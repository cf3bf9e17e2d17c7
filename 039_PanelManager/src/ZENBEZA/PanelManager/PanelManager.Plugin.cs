using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZENBEZA.Config;
using ZENBEZA.PanelManager.Api;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using ZalvaRel.Templates;

namespace ZENBEZA.PanelManager
{
	/// <summary>
	/// The panel manager's members the plug-in (040) calls for device creation, native import and
	/// reports. Joined from the BraleNix (007) and EvteTix (015) panel managers, which take the
	/// template manager from their own fields; here the plug-in passes it in.
	/// </summary>
	public partial class PanelManager
	{
		/// <summary>
		/// The family's built-in device templates (configurations in the backup format, which the
		/// host compares with a device's). None is in the tree: the list is empty.
		/// </summary>
		public static IEnumerable<IUdTemplateInfo> ListAvailableTemplates()
		{
			return new IUdTemplateInfo[0];
		}

		/// <summary>
		/// Creates the current panel's row from the discovered device. Without discovery data (an
		/// offline device) there is no model to create, and false is returned as for a cancelled
		/// selection.
		/// </summary>
		public bool CreateDevice(IUdDeviceTemplateProvider templateProvider, UdDeviceTemplateManager templateManager, IDeviceDiscoveryData deviceInfo)
		{
			if (deviceInfo == null)
				return false;

			using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = "INSERT INTO [Panel] ([panelId], [panelModel], [panelFwVersion], [panelSerialNumber], [panelLanguage], [panelZoneScheme], [panelWithXtdMode], [panelWithOsdpSupport]) " +
					"VALUES (@panelId, @model, @version, @serial, @language, @zoneScheme, @extended, @osdp)";
				command.AddParameter(DbGateTable.DB_FIELD_ID, DbType.Int32).Value = deviceId;
				command.AddParameter("@model", DbType.String).Value = deviceInfo.Model;
				command.AddParameter("@version", DbType.String).Value = deviceInfo.Version;
				command.AddParameter("@serial", DbType.String).Value = (object)deviceInfo.SerialNumber ?? DBNull.Value;
				command.AddParameter("@language", DbType.Int32).Value = deviceInfo.Language;
				command.AddParameter("@zoneScheme", DbType.Int32).Value = (int)deviceInfo.ZoneScheme;
				command.AddParameter("@extended", DbType.Int32).Value = deviceInfo.ExtendedMode ? 1 : 0;
				command.AddParameter("@osdp", DbType.Int32).Value = deviceInfo.OsdpSupport ? 1 : 0;
				command.ExecuteNonQuery();
			}
			return true;
		}

		/// <summary>
		/// Opens the stream as a native file (encrypted, compressed XML) and returns the name of
		/// its document element, or null when it is not one.
		/// </summary>
		public static string ProbeNativeFile(IUdFailureLog failureLog, IUdScrambler scrambler, IUdDeviceTemplateProvider templateProvider, Stream inputStream)
		{
			try
			{
				using (CryptoStream decrypted = new CryptoStream(inputStream, scrambler.CreateDecryptor(), CryptoStreamMode.Read))
				using (GZipStream decompress = new GZipStream(decrypted, CompressionMode.Decompress))
				{
					XmlDocument document = new XmlDocument();
					document.Load(decompress);
					return document.DocumentElement.Name;
				}
			}
			catch (Exception error)
			{
				if (failureLog.LogOn)
					failureLog.Write(String.Format("PanelManager.ProbeNativeFile(): Got exception trying to import.\n{0}", error));
				return null;
			}
		}

		/// <summary>
		/// Imports a native file into the current device, replacing its data. Returns the import's
		/// warnings (empty when there are none).
		/// </summary>
		public string ImportDevice(TypeMaker typeMaker, IUdDeviceTemplateProvider templateProvider, UdDeviceTemplateManager templateManager, IZenbezaSettings settings,
			IImportTemplateIssueSequenceGenerator issueSequence, IImportTemplateIssueGroupNames issueGroupNames, IPanelDefaultsMapping panelDefaults, Stream inputStream)
		{
			using (MemoryStream buffer = new MemoryStream())
			{
				LoadDevice(context.Resolve<IUdScrambler>(), inputStream, buffer);
				buffer.Seek(0, SeekOrigin.Begin);
				RestoreDevice(templateManager, buffer);
			}
			return string.Empty;
		}

		public void GenerateXmlReport(TypeMaker typeMaker, IValueTranslator valueTranslator, UdDeviceTemplateManager templateManager, Stream input, Stream output)
		{
			using (Stream report = CreateDeltaReport(templateManager, input))
			using (XmlReader reader = XmlReader.Create(report))
			{
				XmlDocument xdoc = new XmlDocument();
				xdoc.PreserveWhitespace = false;
				xdoc.Load(reader);
				using (XmlTextWriter textWriter = new XmlTextWriter(output, Encoding.UTF8))
				{
					textWriter.Formatting = Formatting.Indented;
					xdoc.Save(textWriter);
				}
			}
		}

		public void CompareXmlReport(TypeMaker typeMaker, IValueTranslator valueTranslator, UdDeviceTemplateManager templateManager, string leftInfo, string rightInfo, Stream left, Stream right, Stream output)
		{
			using (Stream leftReport = CreateDeltaReport(templateManager, left))
			using (Stream rightReport = CreateDeltaReport(templateManager, right))
			using (XmlReader leftReader = XmlReader.Create(leftReport))
			using (XmlReader rightReader = XmlReader.Create(rightReport))
			using (XmlWriter writer = XmlWriter.Create(output))
				UdDeviceTemplateManager.CompareReports(leftReader, rightReader, writer);
		}

		public void CompareHtmlReport(UdDeviceTemplateManager templateManager, string leftInfo, string rightInfo, Stream left, Stream right, Stream output, UdComparisonFlags flags)
		{
			byte[] comparison;
			using (MemoryStream buffer = new MemoryStream())
			{
				using (Stream leftReport = CreateReport(templateManager, left))
				using (Stream rightReport = CreateReport(templateManager, right))
				using (XmlReader leftReader = XmlReader.Create(leftReport))
				using (XmlReader rightReader = XmlReader.Create(rightReport))
				using (XmlWriter writer = XmlWriter.Create(buffer))
				{
					// Flag bit 2: when CompareReports returns true, nothing is written to output.
					// Flag bit 1 (below) limits the HTML to differences.
					if (UdDeviceTemplateManager.CompareReports(leftReader, rightReader, writer) && ((int)flags & 2) == 2)
						return;
				}
				comparison = buffer.ToArray();
			}

			bool differencesOnly = ((int)flags & 1) == 1;
			byte[] html;
			using (MemoryStream buffer = new MemoryStream())
			{
				using (MemoryStream input = new MemoryStream(comparison, false))
				using (XmlReader reader = XmlReader.Create(input))
				using (XmlWriter writer = XmlWriter.Create(buffer))
					templateManager.ConvertToHtml(reader, writer, differencesOnly, leftInfo, rightInfo);
				html = buffer.ToArray();
			}

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			settings.Indent = true;
			settings.IndentChars = "\t";
			using (MemoryStream input = new MemoryStream(html, false))
			using (XmlReader reader = XmlReader.Create(input))
			using (XmlWriter writer = XmlWriter.Create(output, settings))
				templateManager.TranslateHtml(reader, writer, !differencesOnly);
		}

		public void ReportPostProcessing(ProcessedReportType reportType, string reportFileName)
		{
			using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
			using (IDbCommand command = connection.CreateCommand())
				new PluginReportsPostprocessor(command, deviceId).Process(reportType, reportFileName);
		}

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
	}

	/// <summary>
	/// The report sections the post-processor can take out (PluginReportsPostprocessor's labels).
	/// </summary>
	public enum ReportTypeShowFilters
	{
		None,
		PanelConfigurationData,
		PanelEvents,
		PanelAlarms,
		SabotageAlarmInputZones,
		TechnicalAlarmInputZones,
		InputZonesWithElectricFault
	}

	public partial class PluginReportsPostprocessor
	{
		private abstract partial class ReportBuilderBase
		{
			/// <summary>
			/// Takes out the sections of the filters the report hides and saves the file. Which
			/// sections a report hides is chosen nowhere in the tree, so every section is kept
			/// (ReportTypeShowFilters.None hides none).
			/// </summary>
			public void TransformFile()
			{
				document.Save(fileName);
			}
		}
	}
}
