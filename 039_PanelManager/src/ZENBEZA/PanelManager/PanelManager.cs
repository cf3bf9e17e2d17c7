using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using ZalvaRel.Templates;

namespace ZENBEZA.PanelManager
{
	/// <summary>
	/// The device side of the ZENBEZA plug-in: a panel's records in the database, their backup,
	/// restore and export. Joined from the BraleNix panel manager (007); the ZENBEZA callers (040)
	/// pass the template manager in, and the panel's firmware is read from its Panel row (041).
	/// </summary>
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
			this.context = context;
			deviceId = context.Resolve<IUdContextInfo>().DeviceIdentifier;
			failureLog = context.Resolve<IUdFailureLog>();
		}

		/// <summary>
		/// Checks if the given templateVersion is a supported database version.
		/// </summary>
		/// <returns>An Exception or null.</returns>
		public static Exception CheckSupportedTemplateVersion(string templateVersion)
		{
			int protocolVersion;
			if (!int.TryParse(templateVersion, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out protocolVersion) ||
				!Enum.IsDefined(typeof(ProtocolVersion), protocolVersion))
			{
				return new FileLoadException(CultureResources.GetString("UnknownTemplateVersion"));
			}
			else if (!PanelModelData.IsDatabaseSupported((ProtocolVersion)protocolVersion))
			{
				return new FileLoadException(CultureResources.GetString("UnsupportedTemplateVersion"));
			}
			return null;
		}

		/// <summary>
		///	Removes current panel from the database.
		/// </summary>
		public void RemoveDevice()
		{
			using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = "DELETE FROM [Panel] WHERE [panelId] = @panelId";
				command.AddParameter(DbGateTable.DB_FIELD_ID, DbType.Int32).Value = deviceId;
				command.ExecuteNonQuery();
			}
		}

		public static void ExportBackup(IUdScrambler scrambler, Stream backupStream, Stream outputStream)
		{
			// Compress and encrypt
			using (CryptoStream encrypted = new CryptoStream(outputStream, scrambler.CreateEncryptor(), CryptoStreamMode.Write))
			using (GZipStream compress = new GZipStream(encrypted, CompressionMode.Compress))
			{
				byte[] buffer = new byte[8192];
				int bytes;
				while ((bytes = backupStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					compress.Write(buffer, 0, bytes);
				}
			}
		}

		public static bool LoadDevice(IUdFailureLog failureLog, IUdScrambler scrambler, Stream inputStream, Stream outputStream)
		{
			try
			{
				LoadDevice(scrambler, inputStream, outputStream);
				return true;
			}
			catch (InvalidDataException error)
			{
				// Only InvalidDataException is wrapped. The FileLoadException for oversized data
				// passes through as it is.
				if (failureLog.LogOn)
				{
					failureLog.Write(String.Format(
						"PanelManager.LoadDevice(): Got exception when importing from backup file {0}.", error));
				}
				throw new FileLoadException(CultureResources.GetString("InvalidBackupFile"), error);
			}
		}

		public void BackupDevice(UdDeviceTemplateManager templateManager, Stream destination)
		{
			BackupDevice(templateManager, destination, default(UdDeviceTemplateOptions));
		}

		private void BackupDevice(UdDeviceTemplateManager templateManager, Stream destination, UdDeviceTemplateOptions options)
		{
			using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
				Backup(templateManager, connection, destination, deviceId, options);
		}

		public void ExportDevice(UdDeviceTemplateManager templateManager, Stream outputStream, UdDeviceTemplateOptions options)
		{
			// Compress and encrypt
			using (CryptoStream encrypted = new CryptoStream(outputStream, context.Resolve<IUdScrambler>().CreateEncryptor(), CryptoStreamMode.Write))
			using (GZipStream compress = new GZipStream(encrypted, CompressionMode.Compress))
			{
				BackupDevice(templateManager, compress, options);
			}
		}

		public void RestoreDevice(UdDeviceTemplateManager templateManager, Stream source)
		{
			// The panel's row is removed before the restored XML is loaded.
			RemoveDevice();
			XmlDocument xdoc = new XmlDocument();
			xdoc.Load(source);
			using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
				LoadPanel(templateManager, xdoc, connection, false, deviceId);
		}

		public string GetBackupVersion()
		{
			using (IDbConnection connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
			{
				ProtocolVersion version = GetProtocolVersion(connection, deviceId);
				return version.ToString();
			}
		}

		private static ProtocolVersion GetProtocolVersion(IDbConnection connection, int deviceId)
		{
			// Without a panel row or firmware version, the latest DB version is kept.
			using (IDbCommand command = connection.CreateCommand())
			{
				DeviceItemData panel = PanelModelData.GetPanelData(command, deviceId);
				return (panel != null && panel.Protocol.HasValue) ? (ProtocolVersion)panel.Protocol.Value : PanelModelData.GetHighestDatabaseVersion();
			}
		}

		private static void Backup(UdDeviceTemplateManager manager, IDbConnection connection, Stream destination, int configId, UdDeviceTemplateOptions options)
		{
			// The backup is written in the protocol version stored for this panel, not in the
			// newest one.
			ProtocolVersion targetDatabaseVersion = GetProtocolVersion(connection, configId);
			XmlDocument xdoc = new XmlDocument();
			using (MemoryStream buffer = new MemoryStream())
			{
				using (TextWriter writer = new StreamWriter(buffer))
				{
					// Use high level API to retrieve and save XML.
					manager.Save(connection, writer, configId, "unknown", (int)targetDatabaseVersion, options);
					writer.Flush();
					buffer.Seek(0, SeekOrigin.Begin);
					xdoc.Load(buffer);
				}
			}

			// Save the XML file with low-level API because we don't want CDATA sections replaced with escapes.
			xdoc.Save(destination);
		}

		/// <summary>
		/// update is passed inverted to Load: restore passes false over cleared data.
		/// </summary>
		private static void LoadPanel(UdDeviceTemplateManager manager, XmlDocument xdoc, IDbConnection connection, bool update, int deviceId)
		{
			using (MemoryStream buffer = new MemoryStream())
			{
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

		private static void LoadDevice(IUdScrambler scrambler, Stream inputStream, Stream outputStream)
		{
			// Decryption runs first and decompression second, the reverse of ExportDevice.
			using (CryptoStream decrypted = new CryptoStream(inputStream, scrambler.CreateDecryptor(), CryptoStreamMode.Read))
			using (GZipStream decompress = new GZipStream(decrypted, CompressionMode.Decompress))
			{
				byte[] buffer = new byte[65536];
				int bytes;
				while ((bytes = decompress.Read(buffer, 0, buffer.Length)) > 0)
				{
					outputStream.Write(buffer, 0, bytes);
					// Past 64 MiB the read stops with FileLoadException.
					if (outputStream.Length > MaximumBackupSize)
					{
						throw new FileLoadException(CultureResources.GetString("InvalidBackupFile"));
					}
				}
			}
		}
	}
}
