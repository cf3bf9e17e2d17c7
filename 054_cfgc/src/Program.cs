/*
 * Command-line tool that writes application configuration files from embedded XML templates, fills
 * in a connection string and other arguments, and encrypts each file's connectionStrings section.
 * Main dispatches on the first argument: listing SQL Server instances to servers.log, reading back
 * and decrypting a saved connection string, adding an appSettings entry, or, with eight or nine
 * arguments, generating the files selected by the bits of a numeric type. Each Generate method
 * loads a template through XmlResourceToXml, appends an add element, saves indented XML, then
 * calls Protect, which reopens the file through the configuration API to encrypt it. Failures are
 * raised as IntException carrying an ExitCode, which Main returns as the process exit code.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Configuration;
using System.Data;
using System.Data.Sql;
using System.Diagnostics;

namespace cfgc {

	/// <summary>
	/// Process exit codes.
	/// </summary>
	[Flags]
	public enum ExitCode : int {
		/// <summary>
		/// Main returns these as the process exit code; any exception that is not an IntException
		/// becomes UnknownError there.
		/// </summary>
		Success = 0,
		ErrLoadingResource = 1,
		ErrConnectionStringNotFound = 3,
		ErrEndPointNotFound = 4,
		ErrConfigSave = 5,
		ErrProtectingSec = 8,
		ErrUnProtectingSec = 9,
		ErrNoArgs = 10,
		ErrInvalidType = 11,
		ErrInvalidPath = 12,
		ErrInvalidCS = 13,
		ErrInvalidEndPointOrDNS = 14,
		ErrInvalidEndDiscoveryAddr = 15,
		ErrInvalidArgs = 16,
		ErrServerSettingsSave = 17,
		UnknownError = 50
	}

	/// <summary>
	/// Configuration Types.
	/// </summary>
	[Flags]
	public enum ConfigType : int {
		/// <summary>
		/// Each member is one bit, so the numeric type argument combines components: 3 selects
		/// GuiClient and Service, and 66 selects Service and DbBackupConfig.
		/// </summary>
		GuiClient = 1 << 0,
		Service = 1 << 1,
		Monitor = 1 << 2,
		Scheduler = 1 << 3,
		SchedulerConfig = 1 << 4,
		OperatorConfig = 1 << 5,
		DbBackupConfig = 1 << 6
	}

	class Program {
		/// <summary>
		/// Output file names, combined with the output directory argument; each is written only
		/// when its ConfigType bit, or for the service variants the download mode, selects it.
		/// </summary>
		static string bakConfigName = "DbBackup.exe.config";
		static string guiConfigName = "GUIClient.exe.config";
		static string srvConfigName = "ATS8550CommService.exe.config";
		static string srvAppConfigName = "CommServiceApplication.exe.config";
		static string srvToolConfigName = "ATS8550ToolApp.exe.config";
		static string serverSettingsName = "ATS8550CommServiceSettings.xml";
		static string monConfigName = "CommunicationMonitor.exe.config";
		static string schConfigName = "ATS8550SchedulerService.exe.config";
		static string schCConfigName = "Scheduler.exe.config";
		static string operatorConfigName = "OperatorManager.exe.config";
		static string schSettingsName = "ATS8550SchedulerServiceSettings.xml";

		/// <summary>
		/// Returns an ExitCode as int. Every exception is turned into a code here: an IntException
		/// keeps its own code and anything else becomes UnknownError.
		/// </summary>
		static int Main(string[] args) {
			try {
				if (args.Length == 0) {
					return (int)ExitCode.ErrNoArgs;
				}

				if (args.Length == 1 && args[0].Equals("/smoservers")) {
					ListSQLServersUsingDMO();
					return (int)ExitCode.Success;
				}

                // Unlike /smoservers this accepts extra arguments after the switch, and the list
                // comes from the ADO.NET SQL Server enumerator instead of SMO.
                if (args.Length >= 1 && args[0].Equals("/nservers")) {
                    SaveServersLog(SqlDataSourceEnumerator.Instance.GetDataSources());
                    return (int)ExitCode.Success;
                }

				// /readconnection takes the config file and then an output file, and writes the
				// decrypted connection string to the output file. If the output path contains
				// invalid path characters, nothing is written and Success is still returned.
				if (args.Length == 3 && args[0].Equals("/readconnection")) {
					if (args[2].IndexOfAny(Path.GetInvalidPathChars()) == -1) {
						using (StreamWriter sw = new StreamWriter(args[2])) {
							sw.AutoFlush = true;
							sw.Write(GetSavedConnectionString(args[1]));
						}
					}
					return (int)ExitCode.Success;
				}

				// /addAppSettings takes the config file, the key and the value, in that order.
				if (args.Length == 4 && args[0].Equals("/addAppSettings")) {
					return (int)InsertAppSettings("add", args[1], args[2], args[3]);
				}

				// Any other call with eight or nine arguments is treated as a generation request
				// whose first argument is the numeric ConfigType.
				if (args.Length >= 8 && args.Length <= 9) {
					return (int)CreateConfigFiles(args);
				}

				return (int)ExitCode.ErrInvalidArgs;
			} catch (IntException iex) {
				return (int)iex.ExceptionCode;
			} catch {
				return (int)ExitCode.UnknownError;
			}
		}

		/// <summary>
		/// Appends an add element with the given key, plus the value when it is not null, to
		/// /configuration/appSettings, creating that section under the root if it is absent.
		/// Existing entries with the same key are left in place, so repeating the call adds
		/// duplicates. The file is saved as plain XML and nothing is encrypted here.
		/// </summary>
		private static ExitCode InsertAppSettings(string nodeName, string configFile, string key, string value) {
			if (string.IsNullOrEmpty(configFile) || configFile.IndexOfAny(Path.GetInvalidPathChars()) >= 0) {
				return ExitCode.ErrInvalidPath;
			}

			if (key == null) {
				return ExitCode.ErrInvalidArgs;
			}

			XmlDocument doc = new XmlDocument();
			try {
				doc.Load(configFile);
			} catch (Exception) {
				return ExitCode.ErrLoadingResource;
			}

			XmlNode node = doc.SelectSingleNode("/configuration/appSettings");
			if (node == null) {
				node = doc.CreateElement("appSettings");
				XmlNode root = doc.SelectSingleNode("/configuration");
				// A file without a configuration root cannot hold the section, so this is reported
				// as a load failure.
				if (root == null) {
					return ExitCode.ErrLoadingResource;
				}

				try {
					root.AppendChild(node);
				} catch(Exception) {
					return ExitCode.ErrConfigSave;
				}
			}
			XmlElement element = doc.CreateElement("add");
			// Key
			XmlAttribute attr = doc.CreateAttribute("key");
			attr.Value = key;
			element.Attributes.Append(attr);
			// Value
			if (value != null) {
				attr = doc.CreateAttribute("value");
				attr.Value = value;
				element.Attributes.Append(attr);
			}

			node.AppendChild(element);
			try {
				doc.Save(configFile);
			} catch(Exception) {
				return ExitCode.ErrConfigSave;
			}

			return ExitCode.Success;
		}

		/// <summary>
		/// Argument positions are: 1 output directory, 2 connection string, 3 service endpoint base
		/// address, 5 DNS identity, 7 download mode, 8 settings version. Files are written in the
		/// order of the checks below, not in bit order. An exception from one file stops the rest
		/// but leaves earlier files on disk.
		/// </summary>
		private static ExitCode CreateConfigFiles(string[] args) {
			int passedType;
			if (!int.TryParse(args[0], out passedType)) {
				return ExitCode.ErrInvalidType;
			}

			// Any integer is accepted. Bits with no ConfigType member are ignored, and 0 writes
			// nothing yet still returns Success.
			ConfigType type = (ConfigType)passedType;

			if (string.IsNullOrEmpty(args[1]) || args[1].IndexOfAny(Path.GetInvalidPathChars()) >= 0) {
				return ExitCode.ErrInvalidPath;
			}
			string outputPath = args[1];

			if (string.IsNullOrEmpty(args[2])) {
				return ExitCode.ErrInvalidCS;
			}
			// The endpoint address and DNS identity are required even for types that never use
			// them.
			if (string.IsNullOrEmpty(args[3]) || string.IsNullOrEmpty(args[5])) {
				return ExitCode.ErrInvalidEndPointOrDNS;
			}

			if ((type & ConfigType.GuiClient) == ConfigType.GuiClient) {
				GenerateGuiConfig(Path.Combine(outputPath, guiConfigName), args[2], args[5], args[7]);
			}

			if ((type & ConfigType.Monitor) == ConfigType.Monitor) {
				GenerateMonConfig(Path.Combine(outputPath, monConfigName), args[2], args[5], args[7]);
			}

			if ((type & ConfigType.Scheduler) == ConfigType.Scheduler) {
				GenerateSchedulerConfig(Path.Combine(outputPath, schConfigName), args[2], args[5], args[7]);
				// The Scheduler bit also writes the settings file, copied unchanged from its
				// template.
				GenerateSchedulerSettings(Path.Combine(outputPath, schSettingsName));
			}

			if ((type & ConfigType.SchedulerConfig) == ConfigType.SchedulerConfig) {
				GenerateSchCConfig(Path.Combine(outputPath, schCConfigName), args[2], args[5]);
			}

			if ((type & ConfigType.OperatorConfig) == ConfigType.OperatorConfig) {
				GenerateOperatorConfig(Path.Combine(outputPath, operatorConfigName), args[2], args[5], args[7]);
			}

			if ((type & ConfigType.Service) == ConfigType.Service) {
				GenerateSrvConfig(Path.Combine(outputPath, srvConfigName), args[2], args[3], args[5], args[7]);
				// Download mode "1" also writes the same service configuration under the
				// application file name and registers an event source in the Application log.
				if (args[7].Equals("1")) {
					GenerateSrvConfig(Path.Combine(outputPath, srvAppConfigName), args[2], args[3], args[5], args[7]);
					RegisterEventSource("MINETEC");
				}

                GenerateSrvToolConfig(Path.Combine(outputPath, srvToolConfigName), args[2]);
				
				// Mode "2" reads args[8], so the call must then have nine arguments; with only
				// eight, the index error reaches Main as UnknownError.
				if (args[7].Equals("2")) {
					GenerateServerConfig(Path.Combine(outputPath, serverSettingsName), args[8]);
				}
			}

			if ((type & ConfigType.DbBackupConfig) == ConfigType.DbBackupConfig) {
				GenerateBackupConfig(Path.Combine(outputPath, bakConfigName), args[2], args[7]);
			}

			return ExitCode.Success;
		}

		/// <summary>
		/// Any error while checking or creating the source is ignored, so registration never
		/// changes the exit code.
		/// </summary>
		private static void RegisterEventSource(string source) {
			try {
				if (!EventLog.SourceExists(source)) {
					EventLog.CreateEventSource(source, "Application");
				}
			} catch (Exception) {}
		}

		/// <summary>
		/// Loads SMO by reflection, so no compile-time reference is needed, and requests available
		/// servers with the local-only flag set to false. If the assembly cannot be found, the null
		/// result throws and Main returns UnknownError. Each row is written to servers.log beside
		/// the executable as server or server\instance, and the file is overwritten on every call.
		/// </summary>
		private static void ListSQLServersUsingDMO() {
			Type typeSmoApp = Assembly.LoadWithPartialName("Microsoft.SqlServer.Smo, Version=10.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91").GetType("Microsoft.SqlServer.Management.Smo.SmoApplication");
			object obj = Activator.CreateInstance(typeSmoApp);
			DataTable dt = typeSmoApp.GetMethod("EnumAvailableSqlServers", new Type[] { typeof(bool) }).Invoke(obj, new object[] { false }) as DataTable;

			using (StreamWriter dataFile = File.CreateText(Path.Combine(Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]), "servers.log"))) {
				foreach (DataRow row in dt.Rows) {
					string svr = row["Server"].ToString();
					string ins = row["Instance"].ToString();

					dataFile.WriteLine("{0}{1}{2}",
									   svr,
									   string.IsNullOrEmpty(ins) ? string.Empty : "\\",
									   ins);
				}
			}
		}

        /// <summary>
        /// Writes one line per row and appends a backslash and the instance name only when
        /// InstanceName is non-empty; for example, a row SRV1 with instance SQLEXPRESS gives
        /// SRV1\SQLEXPRESS. It uses the same servers.log path as the SMO listing and overwrites it.
        /// </summary>
        private static void SaveServersLog(DataTable dataSourceTable)
        {
            using (StreamWriter dataFile = File.CreateText(Path.Combine(Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]), "servers.log")))
            {
                foreach (DataRow row in dataSourceTable.Rows)
                {
                    string svr = row["ServerName"].ToString();
                    string ins = "";
                    if (row["InstanceName"].ToString() != "")
                        ins = @"\" + row["InstanceName"].ToString();
                    dataFile.WriteLine(svr + ins);
                }
                dataFile.Flush();
            }
        }

		/// <summary>
		/// Adds the Downloader connection string and sets customOptions dlmode to the download
		/// mode. For any mode other than "1" it also removes the modemInitializationStrings section
		/// from the template. A missing customOptions node or dlmode attribute throws a null
		/// reference, which becomes UnknownError.
		/// </summary>
		private static void GenerateGuiConfig(string configFile, string connectionString, string identityDns, string dt) {
			try {
				XmlDocument doc = XmlResourceToXml("cfgc.configFiles.GuiClient.config");
				XmlElement element = doc.CreateElement("add");

				XmlAttribute attr = doc.CreateAttribute("name");
				attr.Value = "Downloader";
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("connectionString");
				attr.Value = connectionString;
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("providerName");
				attr.Value = "System.Data.SqlClient";
				element.Attributes.Append(attr);

				doc.SelectSingleNode(@"configuration/customOptions").Attributes["dlmode"].Value = dt;

				XmlNode node = doc.SelectSingleNode(@"configuration/connectionStrings");
				if (node == null) {
					throw new IntException(ExitCode.ErrConnectionStringNotFound);
				}
				node.AppendChild(element);

				if (!dt.Equals("1")) {
					node = doc.SelectSingleNode(@"configuration/modemInitializationStrings");
					if (node == null) {
						throw new IntException(ExitCode.ErrConnectionStringNotFound);
					}

					// The section is removed through its parent, since removal is done on the node
					// that contains it.
					XmlNode parent = node.ParentNode;
					parent.RemoveChild(node);
				}

				// The file must be on disk before Protect runs, because Protect reopens it from
				// that path through the configuration API.
				try {
					using (XmlTextWriter writer = new XmlTextWriter(configFile, null)) {
						writer.Formatting = Formatting.Indented;
						doc.Save(writer);
					}
				} catch {
					throw new IntException(ExitCode.ErrConfigSave);
				}
				Protect(configFile);
			} catch (IntException iex) {
				throw iex;
			} catch {
				throw new IntException(ExitCode.UnknownError);
			}
		}

		/// <summary>
		/// Same steps as the client configuration, except the modem section is always kept.
		/// </summary>
		private static void GenerateSchedulerConfig(string configFile, string connectionString, string identityDns, string dt) {
			try {
				XmlDocument doc = XmlResourceToXml("cfgc.configFiles.Scheduler.config");
				XmlElement element = doc.CreateElement("add");

				XmlAttribute attr = doc.CreateAttribute("name");
				attr.Value = "Downloader";
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("connectionString");
				attr.Value = connectionString;
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("providerName");
				attr.Value = "System.Data.SqlClient";
				element.Attributes.Append(attr);

				doc.SelectSingleNode(@"configuration/customOptions").Attributes["dlmode"].Value = dt;

				XmlNode node = doc.SelectSingleNode(@"configuration/connectionStrings");
				if (node == null) {
					throw new IntException(ExitCode.ErrConnectionStringNotFound);
				}
				node.AppendChild(element);

				try {
					using (XmlTextWriter writer = new XmlTextWriter(configFile, null)) {
						writer.Formatting = Formatting.Indented;
						doc.Save(writer);
					}
				} catch {
					throw new IntException(ExitCode.ErrConfigSave);
				}
				Protect(configFile);
			} catch (IntException iex) {
				throw iex;
			} catch {
				throw new IntException(ExitCode.UnknownError);
			}
		}

		/// <summary>
		/// Copies the template without changes. Any failure, including a missing resource, is
		/// reported as ErrServerSettingsSave rather than ErrLoadingResource, and the file is not
		/// encrypted.
		/// </summary>
		private static void GenerateSchedulerSettings(string configFile) {
			try {
				XmlDocument doc = XmlResourceToXml("cfgc.configFiles.SchedulerSettings.config");
				using (XmlTextWriter writer = new XmlTextWriter(configFile, null)) {
					writer.Formatting = Formatting.Indented;
					doc.Save(writer);
				}
			} catch {
				throw new IntException(ExitCode.ErrServerSettingsSave);
			}
		}

		/// <summary>
		/// The monitor template gets no dlmode setting; only the connection string is filled in.
		/// </summary>
		private static void GenerateMonConfig(string configFile, string connectionString, string identityDns, string dt) {
			try {
				XmlDocument doc = XmlResourceToXml("cfgc.configFiles.Monitor.config");
				XmlElement element = doc.CreateElement("add");

				XmlAttribute attr = doc.CreateAttribute("name");
				attr.Value = "Downloader";
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("connectionString");
				attr.Value = connectionString;
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("providerName");
				attr.Value = "System.Data.SqlClient";
				element.Attributes.Append(attr);

				XmlNode node = doc.SelectSingleNode(@"configuration/connectionStrings");
				if (node == null) {
					throw new IntException(ExitCode.ErrConnectionStringNotFound);
				}
				node.AppendChild(element);

				try {
					using (XmlTextWriter writer = new XmlTextWriter(configFile, null)) {
						writer.Formatting = Formatting.Indented;
						doc.Save(writer);
					}
				} catch {
					throw new IntException(ExitCode.ErrConfigSave);
				}
				Protect(configFile);
			} catch (IntException iex) {
				throw iex;
			} catch {
				throw new IntException(ExitCode.UnknownError);
			}
		}

		/// <summary>
		/// An existing settings file is kept, and the new one goes to a versioned name instead; for
		/// example, Settings.xml with version 5 becomes Settings.5.xml, and any old file at that
		/// name is deleted first. Errors while checking or deleting are ignored, so a failed delete
		/// surfaces later as a write failure. The result is not encrypted.
		/// </summary>
		private static void GenerateServerConfig(string configFile, string version) {
			try {
				string cfgFile = configFile;
				try {
					if (File.Exists(configFile)) {
						cfgFile = Path.ChangeExtension(configFile, version + ".xml");
					}

					if (File.Exists(cfgFile)) {
						File.Delete(cfgFile);
					}
				} catch (Exception) { }

				XmlDocument doc = XmlResourceToXml("cfgc.configFiles.ServerSettings.config");
				using (XmlTextWriter writer = new XmlTextWriter(cfgFile, null)) {
					writer.Formatting = Formatting.Indented;
					doc.Save(writer);
				}
			} catch {
				throw new IntException(ExitCode.ErrServerSettingsSave);
			}
		}

		/// <summary>
		/// Fills three places in the service template: the Downloader connection string, a base
		/// address added under the service host, and the value of the endpoint's DNS identity. The
		/// XPath lookups take the first matching service and endpoint, so only the first one in the
		/// template is filled in.
		/// </summary>
		private static void GenerateSrvConfig(string configFile, string connectionString, string endPointAddress, string identityDns, string dt) {
			try {
				XmlDocument doc = XmlResourceToXml("cfgc.configFiles.Service.config");
				XmlElement element = doc.CreateElement("add");

				XmlAttribute attr = doc.CreateAttribute("name");
				attr.Value = "Downloader";
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("connectionString");
				attr.Value = connectionString;
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("providerName");
				attr.Value = "System.Data.SqlClient";
				element.Attributes.Append(attr);

				doc.SelectSingleNode(@"configuration/customOptions").Attributes["dlmode"].Value = dt.ToString();

				XmlNode node = doc.SelectSingleNode(@"configuration/connectionStrings");
				if (node == null) {
					throw new IntException(ExitCode.ErrConnectionStringNotFound);
				}
				node.AppendChild(element);

				element = doc.CreateElement("add");
				attr = doc.CreateAttribute("baseAddress");
				attr.Value = endPointAddress;
				element.Attributes.Append(attr);

				node = doc.SelectSingleNode(@"configuration/system.serviceModel/services/service/host/baseAddresses");
				if (node == null) {
					throw new IntException(ExitCode.ErrEndPointNotFound);
				}
				node.AppendChild(element);

				// A dns element without a value attribute throws a null reference below, which
				// ends as UnknownError.
				node = doc.SelectSingleNode(@"configuration/system.serviceModel/services/service/endpoint/identity/dns");
				if (node == null) {
					throw new IntException(ExitCode.ErrEndPointNotFound);
				}

				// Replace the "value" attribute of the node with the passed dns identity.
				node.Attributes["value"].Value = identityDns;

				try {
					using (XmlTextWriter writer = new XmlTextWriter(configFile, null)) {
						writer.Formatting = Formatting.Indented;
						doc.Save(writer);
					}
				} catch {
					throw new IntException(ExitCode.ErrConfigSave);
				}

				Protect(configFile);
			} catch (IntException iex) {
				throw iex;
			} catch {
				throw new IntException(ExitCode.UnknownError);
			}
		}

		/// <summary>
		/// Only the connection string is filled in. This file is written for every request with the
		/// Service bit, whatever the download mode.
		/// </summary>
		private static void GenerateSrvToolConfig(string configFile, string connectionString) {
			try {
				XmlDocument doc = XmlResourceToXml("cfgc.configFiles.ServiceTool.config");
				XmlElement element = doc.CreateElement("add");

				XmlAttribute attr = doc.CreateAttribute("name");
				attr.Value = "Downloader";
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("connectionString");
				attr.Value = connectionString;
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("providerName");
				attr.Value = "System.Data.SqlClient";
				element.Attributes.Append(attr);

				XmlNode node = doc.SelectSingleNode(@"configuration/connectionStrings");
				if (node == null) {
					throw new IntException(ExitCode.ErrConnectionStringNotFound);
				}
				node.AppendChild(element);

				try {
					using (XmlTextWriter writer = new XmlTextWriter(configFile, null)) {
						writer.Formatting = Formatting.Indented;
						doc.Save(writer);
					}
				} catch {
					throw new IntException(ExitCode.ErrConfigSave);
				}

				Protect(configFile);
			} catch (IntException iex) {
				throw iex;
			} catch {
				throw new IntException(ExitCode.UnknownError);
			}
		}

		/// <summary>
		/// Same pattern with no dlmode; only the connection string is filled in.
		/// </summary>
		private static void GenerateSchCConfig(string configFile, string connectionString, string identityDns) {
			try {
				XmlDocument doc = XmlResourceToXml("cfgc.configFiles.SchedulerCfg.config");
				XmlElement element = doc.CreateElement("add");

				XmlAttribute attr = doc.CreateAttribute("name");
				attr.Value = "Downloader";
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("connectionString");
				attr.Value = connectionString;
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("providerName");
				attr.Value = "System.Data.SqlClient";
				element.Attributes.Append(attr);

				XmlNode node = doc.SelectSingleNode(@"configuration/connectionStrings");
				if (node == null) {
					throw new IntException(ExitCode.ErrConnectionStringNotFound);
				}
				node.AppendChild(element);

				try {
					using (XmlTextWriter writer = new XmlTextWriter(configFile, null)) {
						writer.Formatting = Formatting.Indented;
						doc.Save(writer);
					}
				} catch {
					throw new IntException(ExitCode.ErrConfigSave);
				}
				Protect(configFile);
			} catch (IntException iex) {
				throw iex;
			} catch {
				throw new IntException(ExitCode.UnknownError);
			}
		}

		/// <summary>
		/// Sets dlmode before building the connection entry, so a template without customOptions
		/// fails before anything else changes.
		/// </summary>
		private static void GenerateOperatorConfig(string configFile, string connectionString, string identityDns, string dt) {
			try {
				XmlDocument doc = XmlResourceToXml("cfgc.configFiles.OperatorCfg.config");
				doc.SelectSingleNode(@"configuration/customOptions").Attributes["dlmode"].Value = dt;
				XmlElement element = doc.CreateElement("add");
				XmlAttribute attr = doc.CreateAttribute("name");
				attr.Value = "Downloader";
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("connectionString");
				attr.Value = connectionString;
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("providerName");
				attr.Value = "System.Data.SqlClient";
				element.Attributes.Append(attr);

				XmlNode node = doc.SelectSingleNode(@"configuration/connectionStrings");
				if (node == null) {
					throw new IntException(ExitCode.ErrConnectionStringNotFound);
				}
				node.AppendChild(element);

				try {
					using (XmlTextWriter writer = new XmlTextWriter(configFile, null)) {
						writer.Formatting = Formatting.Indented;
						doc.Save(writer);
					}
				} catch {
					throw new IntException(ExitCode.ErrConfigSave);
				}
				Protect(configFile);
			} catch (IntException iex) {
				throw iex;
			} catch {
				throw new IntException(ExitCode.UnknownError);
			}
		}

		/// <summary>
		/// The backup configuration gets the connection string and dlmode, and nothing else.
		/// </summary>
		private static void GenerateBackupConfig(string configFile, string connectionString, string dt) {
			try {
				XmlDocument doc = XmlResourceToXml("cfgc.configFiles.DbBackup.config");
				XmlElement element = doc.CreateElement("add");

				XmlAttribute attr = doc.CreateAttribute("name");
				attr.Value = "Downloader";
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("connectionString");
				attr.Value = connectionString;
				element.Attributes.Append(attr);
				attr = doc.CreateAttribute("providerName");
				attr.Value = "System.Data.SqlClient";
				element.Attributes.Append(attr);

				doc.SelectSingleNode(@"configuration/customOptions").Attributes["dlmode"].Value = dt;

				XmlNode node = doc.SelectSingleNode(@"configuration/connectionStrings");
				if (node == null) {
					throw new IntException(ExitCode.ErrConnectionStringNotFound);
				}
				node.AppendChild(element);

				try {
					using (XmlTextWriter writer = new XmlTextWriter(configFile, null)) {
						writer.Formatting = Formatting.Indented;
						doc.Save(writer);
					}
				} catch {
					throw new IntException(ExitCode.ErrConfigSave);
				}
				Protect(configFile);
			} catch (IntException iex) {
				throw iex;
			} catch {
				throw new IntException(ExitCode.UnknownError);
			}
		}

		/// <summary>
		/// Reads the named embedded resource from this assembly into a new document. A missing
		/// resource yields a null stream, which makes the StreamReader constructor throw, and that
		/// is reported as ErrLoadingResource.
		/// </summary>
		private static XmlDocument XmlResourceToXml(string resourceName) {
			try {
				StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName));
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(sr.ReadToEnd());
				return doc;
			} catch {
				throw new IntException(ExitCode.ErrLoadingResource);
			}
		}

		/// <summary>
		/// Opens the written file as an exe configuration mapped to that path, so any file name
		/// works, and encrypts its connectionStrings section. Errors from encryption keep their
		/// ErrProtectingSec code; any other error becomes ErrConfigSave.
		/// </summary>
		private static void Protect(string configFile) {
			try {
				Configuration conf = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configFile }, ConfigurationUserLevel.None);

				ProtectSection(conf);
				conf.Save();
			} catch (IntException iex) {
				throw iex;
			} catch {
				throw new IntException(ExitCode.ErrConfigSave);
			}
		}

		private static string GetSavedConnectionString(string configFile) {
			// The file is decrypted as a copy in the temp folder so the original is never
			// rewritten; the temp name is an underscore plus a GUID with its dashes removed.
			string tempFile = Path.Combine(Path.GetTempPath(), "_" + Guid.NewGuid().ToString().Replace("-", ""));
			try {
				File.Copy(configFile, tempFile);

				Configuration conf = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = tempFile }, ConfigurationUserLevel.None);
				UnProtectSection(conf);
				// Only the last entry in connectionStrings is returned. Inherited machine-level
				// entries come first, and this tool appends its entry at the end of the section.
				ConnectionStringSettingsCollection csc = conf.ConnectionStrings.ConnectionStrings;
				// If the collection is empty, the index is -1 and the resulting exception is
				// reported as ErrConfigSave.
				string cString = csc[csc.Count - 1].ConnectionString;
				// The temp copy is encrypted again before return, and it is deleted in finally
				// whether or not reading succeeded.
				ProtectSection(conf);

				return cString;
			} catch (IntException iex) {
				throw iex;
			} catch {
				throw new IntException(ExitCode.ErrConfigSave);
			} finally {
				if (File.Exists(tempFile)) {
					File.Delete(tempFile);
				}
			}
		}

		/// <summary>
		/// Encrypts with the DPAPI-based provider and saves at once. A missing section, or one that
		/// is already protected, is left as it is.
		/// </summary>
		private static void ProtectSection(Configuration configuration) {
			try {
				ConnectionStringsSection cs = configuration.GetSection(@"connectionStrings") as ConnectionStringsSection;
				if (cs != null && !cs.SectionInformation.IsProtected) {
					cs.SectionInformation.ProtectSection(@"DataProtectionConfigurationProvider");
					configuration.Save();
				}
			} catch {
				throw new IntException(ExitCode.ErrProtectingSec);
			}
		}

		/// <summary>
		/// Mirror of ProtectSection: decrypts only when the section is protected, then saves the
		/// change to the file behind the configuration, which GetSavedConnectionString points at
		/// its temp copy.
		/// </summary>
		private static void UnProtectSection(Configuration configuration) {
			try {
				ConnectionStringsSection cs = configuration.GetSection(@"connectionStrings") as ConnectionStringsSection;
				if (cs != null && cs.SectionInformation.IsProtected) {
					cs.SectionInformation.UnprotectSection();
					configuration.Save();
				}
			} catch {
				throw new IntException(ExitCode.ErrUnProtectingSec);
			}
		}
	}

	/// <summary>
	/// Carries an ExitCode from the Generate methods up to Main, which returns it unchanged; the
	/// exception message is left at its default.
	/// </summary>
	public class IntException : Exception {
		ExitCode exceptionCode;
		public ExitCode ExceptionCode {
			get { return exceptionCode; }
			set { exceptionCode = value; }
		}

		public IntException(ExitCode exitCode) {
			exceptionCode = exitCode;
		}
	}
}

namespace Minetec {

    /// <summary>
    /// Holds compile-time string constants; because they are const fields, their values are copied
    /// into any code that uses them when that code is compiled.
    /// </summary>
    internal static class UdPlugin {
        internal const string Class = "afff4abe-bc41-43f8-bd27-60bbd039f467";
        internal const string DBSuffix = @"_Application";
        internal const string Version = @"0.16";
    }
}
