/*
 * Runs one database installation step chosen by the /tp switch and returns 0 on success or -1 on
 * failure as the process exit code. Main parses the arguments and hands the step to Invoke, which
 * builds a SQL Server utility object from the server and login settings, runs the step and logs
 * any exception. The database steps create or back up the system database and install the UD
 * tables. They then install plugins through InstallPlugin, which grants setup access, runs the
 * plugin's Install in a switched context and records its version.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using InstallApi;
using UdSetupApi;
using IDbCommand = System.Data.IDbCommand;
using System.Data.Common;

namespace InstallStandalone
{
	internal class Program
	{
		private const string ProductName = "MINETEC";

		/// <summary>
		/// Used for standaloneTypical instead of the real arguments: drop is off, so an existing
		/// database is kept, and wa=on makes CreateDatabaseTool pass no login or password.
		/// </summary>
		private static readonly string[] typicalParameters = new string[] { "/database=DownloaderDB", "/s=.\\ATS8550", "/wa=on", "/drop=off" };

		private static int Main(string[] args)
		{
			var parameters = new InstallApi.CommandLineParameters(args);
			switch (parameters.GetParam("type"))
			{
				case "database":
					return Invoke(parameters, delegate (InstallApi.ISqlUtilities3 tool)
					{
						CreateDatabase(parameters, tool);
					});
				case "dbplugin":
					return Invoke(parameters, delegate (InstallApi.ISqlUtilities3 tool)
					{
						CreatePlugin(parameters, tool);
					});
				case "dbuser":
					return Invoke(parameters, delegate (InstallApi.ISqlUtilities3 tool)
					{
						CreateUser(parameters, tool);
					});
				case "standaloneTypical":
					// The whole parameter set is replaced, so any server, login or database given
					// on the command line is ignored for this step.
					parameters = new InstallApi.CommandLineParameters(typicalParameters);
					return Invoke(parameters, delegate (InstallApi.ISqlUtilities3 tool)
					{
						CreateAdvanced(parameters, tool);
					});
				case "standaloneAdvanced":
					return Invoke(parameters, delegate (InstallApi.ISqlUtilities3 tool)
					{
						CreateAdvanced(parameters, tool);
					});
			}
			// An unknown or missing type also yields -1, the same code as a failed step.
			return -1;
		}

		private static void CreateDatabase(InstallApi.CommandLineParameters param, InstallApi.ISqlUtilities3 databaseConnection)
		{
			string databaseName = param.GetParam("database");
			// Only the exact value "on" enables dropping; any other value or an absent switch
			// keeps the existing database.
			bool dropIfExists = param.GetParam("drop") == "on";
			databaseConnection.CheckConnection();
			databaseConnection.Open();
			// The query in getStandaloneVerion names no database, so switching first lets it read
			// the existing database's plugin table.
			if (databaseConnection.DatabaseExists(databaseName))
			{
				databaseConnection.SwitchDatabase(databaseName);
			}
			// The finally block brings the database back online even when the backup, the creation
			// or a table install throws, so a failure never leaves it offline.
			try
			{
				CreateSystemDatabase(databaseConnection, databaseName, dropIfExists);
				databaseConnection.OfflineDatabase(databaseName);
				databaseConnection.InstallUdPluginsTable("UD");
				databaseConnection.InstallUdDevicesTable("UD");
				databaseConnection.InstallUdLogTable("UD");
			}
			finally
			{
				databaseConnection.OnlineDatabase(databaseName);
			}
		}

		private static void CreatePlugin(InstallApi.CommandLineParameters param, InstallApi.ISqlUtilities3 databaseConnection)
		{
			string databaseName = param.GetParam("database");
			string param3 = param.GetParam("assembly");
			string param4 = param.GetParam("class");
			databaseConnection.Open();
			databaseConnection.SwitchDatabase(databaseName);
			try
			{
				databaseConnection.OfflineDatabase(databaseName);
				IUdDatabaseSetup setup;
				// The assembly and class names come from the /assembly and /class switches, and
				// the file is resolved next to the executable.
				TryLoadPlugin(param3, param4, out setup);
				InstallPlugin(databaseConnection, setup, databaseName);
			}
			finally
			{
				databaseConnection.OnlineDatabase(databaseName);
			}
		}

		private static void CreateUser(InstallApi.CommandLineParameters param, InstallApi.ISqlUtilities3 databaseConnection)
		{
			string databaseName = param.GetParam("database");
			string userName = param.GetParam("user");
			databaseConnection.Open();
			databaseConnection.SwitchDatabase(databaseName);
			databaseConnection.CreateUser(userName);
		}

		private static void CreateAdvanced(InstallApi.CommandLineParameters param, InstallApi.ISqlUtilities3 databaseConnection)
		{
			string databaseName = param.GetParam("database");
			bool dropIfExists = param.GetParam("drop") == "on";
			databaseConnection.CheckConnection();
			databaseConnection.Open();
			if (databaseConnection.DatabaseExists(databaseName))
			{
				databaseConnection.SwitchDatabase(databaseName);
			}

			// As in CreateDatabase, the system database creation sits inside the try, so the
			// database is brought online again even if the backup or creation step fails.
			try
			{
				CreateSystemDatabase(databaseConnection, databaseName, dropIfExists);
				databaseConnection.OfflineDatabase(databaseName);
				databaseConnection.InstallUdPluginsTable("UD");
				databaseConnection.InstallUdLogTable("UD");
				databaseConnection.InstallUdDevicesTable("UD");
				// The built-in standalone setup is installed first; each of the seven assemblies
				// after it is optional and is skipped if it cannot be loaded.
				InstallPlugin(databaseConnection, new StandaloneSetup(), databaseName);

				IUdDatabaseSetup setup;
				if (TryLoadPlugin("AtsAdvancedSetup.dll", "AtsAdvancedSetup.DatabaseSetup", out setup))
				{
					InstallPlugin(databaseConnection, setup, databaseName);
				}
				IUdDatabaseSetup x500ASetup;
				if (TryLoadPlugin("BraleNixASetup.dll", "BraleNixASetup.DatabaseSetup", out x500ASetup))
				{
					InstallPlugin(databaseConnection, x500ASetup, databaseName);
				}
				IUdDatabaseSetup x500AVDSSetup;
				if (TryLoadPlugin("BraleNixAVDSSetup.dll", "BraleNixAVDSSetup.DatabaseSetup", out x500AVDSSetup))
				{
					InstallPlugin(databaseConnection, x500AVDSSetup, databaseName);
				}
				IUdDatabaseSetup classicSetup;
				if (TryLoadPlugin("AtsClassicSetup.dll", "AtsClassicSetup.DatabaseSetup", out classicSetup))
				{
					InstallPlugin(databaseConnection, classicSetup, databaseName);
				}
				IUdDatabaseSetup cdc4Setup;
				if (TryLoadPlugin("CDC4Setup.dll", "CDC4Setup.DatabaseSetup", out cdc4Setup))
				{
					InstallPlugin(databaseConnection, cdc4Setup, databaseName);
				}
				IUdDatabaseSetup zenbezaSetup;
				if (TryLoadPlugin("ZENBEZA.Setup.dll", "ZENBEZA.Setup.DatabaseSetup", out zenbezaSetup))
				{
					InstallPlugin(databaseConnection, zenbezaSetup, databaseName);
				}
				IUdDatabaseSetup axonSetup;
				if (TryLoadPlugin("AXON.Setup.dll", "AXON.Setup.DatabaseSetup", out axonSetup))
				{
					InstallPlugin(databaseConnection, axonSetup, databaseName);
				}
			}
			finally
			{
				databaseConnection.OnlineDatabase(databaseName);
			}
		}

		private static bool TryLoadPlugin(string assembly, string @class, out IUdDatabaseSetup setup)
		{
			try
			{
				// The assembly is looked up in the executable's directory, taken from the first
				// command-line argument, not in the working directory.
				string path = Path.Combine(Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]), assembly);
				// GetType returns null for an unknown class and CreateInstance then throws, which
				// the catch turns into false; a type that is not an IUdDatabaseSetup gives null
				// from the cast and also false.
				Type type = Assembly.LoadFrom(path).GetType(@class);
                setup = Activator.CreateInstance(type) as IUdDatabaseSetup;
				return setup != null;
			}
			catch (Exception)
			{
				setup = null;
				return false;
			}
		}

		private static int Invoke(InstallApi.CommandLineParameters param, Action<InstallApi.ISqlUtilities3> action)
		{
			try
			{
				action(CreateDatabaseTool(param));
				return 0;
			}
			catch (Exception ex)
			{
				// File.CreateText overwrites dberror.log in the current working directory, so only
				// the latest failure is kept.
				using (StreamWriter streamWriter = File.CreateText("dberror.log"))
				{
					streamWriter.WriteLine("{0}", ex);
				}
				return -1;
			}
		}

		private static InstallApi.ISqlUtilities3 CreateDatabaseTool(InstallApi.CommandLineParameters param)
		{
			string dbType = param.GetParam("dbtype");
			// An absent dbtype comes back as an empty string and selects SQL Server, as does
			// "mssql"; any other value throws.
			if (dbType == null || (dbType.Length == 0 || dbType == "mssql"))
			{
				// With wa=on the login and password are passed as null; otherwise the /login and
				// /pass values are used, which are empty strings if not given.
				return new InstallApi.MsSqlUtilities(new SqlConnection((param.GetParam("wa") == "on") ? InstallApi.MsSqlUtilities.BuildSqlConnectionString(param.GetParam("server"), null, null) : InstallApi.MsSqlUtilities.BuildSqlConnectionString(param.GetParam("server"), param.GetParam("login"), param.GetParam("password"))));
			}
			throw new ArgumentOutOfRangeException("dbtype", dbType, "Unrecognized database type");
		}

		/// <summary>
		/// Install the plugin payload and commit the new database version if it was a successfull.
		/// </summary>
		private static void InstallPlugin(InstallApi.ISqlUtilities3 databaseConnection, IUdDatabaseSetup setup, string context)
		{
			string text = string.Empty;
			try
			{
				// An empty Version is treated as a first install, so the plugin environment is
				// created before setup runs.
				InstallApi.PluginInfo registeredPlugin = InstallApi.PluginInfo.GetRegisteredPlugin(databaseConnection, "UD", setup.Class, context);
				if (string.IsNullOrEmpty(registeredPlugin.Version))
				{
					registeredPlugin.CreatePluginEnviroment(databaseConnection);
				}
				// text holds the version recorded before this run; it is passed to Install and
				// used in the unsupported-version message.
				text = registeredPlugin.Version;
				registeredPlugin.GrantSetupAccess(databaseConnection);
				try
				{
					// SwitchContext returns a token that RevertContext needs to restore the
					// previous context, and the inner finally reverts even when Install throws.
					byte[] establisher = databaseConnection.SwitchContext(registeredPlugin.Context);
					try
					{
						setup.Install(databaseConnection, text);
					}
					finally
					{
						databaseConnection.RevertContext(establisher);
					}
					registeredPlugin.UpdatePluginDatabaseVersion(databaseConnection, setup.Version);
				}
				finally
				{
					registeredPlugin.RevokeSetupAccess(databaseConnection);
				}
			}
			catch (InstallApi.ATSSetupException)
			{
				throw;
			}
			catch (NotSupportedException)
			{
				// Reported as an unsupported version; text is still empty if the failure came
				// before the recorded version was read.
				throw new InstallApi.ATSSetupException($"The database vesion {text} is not supported", setup.ProductName);
			}
			catch (Exception ex)
			{
				throw new InstallApi.ATSSetupException(ex.Message, setup.ProductName, ex);
			}
		}

		private static void CreateSystemDatabase(ISqlUtilities3 databaseConnection, string context, bool dropIfExists)
		{
			bool flag = databaseConnection.DatabaseExists(context);
			if (flag)
			{
				// Read before the database is taken offline; an empty result means the version
				// could not be found or read.
				string standaloneVerion = getStandaloneVerion(databaseConnection);

				// The timestamp goes down to the second, so each run makes a new copy named like
				// "DownloaderDB_BACKUP_ON_" followed by fourteen digits.
				string backupName = $"{context}_BACKUP_ON_{DateTime.Now.ToString("yyyyMMddHHmmss")}";
				databaseConnection.OfflineDatabase(context);
				databaseConnection.BackupDatabase(context, backupName);
				databaseConnection.OnlineDatabase(backupName);

				// The per-day copy is made at most once a day, and only when the stored version is
				// "0.2", in addition to the timestamped one.
				string backupNameDay = $"{context} BACKUP ({DateTime.Now.ToString("yyyy-MM-dd")})";
				if (standaloneVerion.Equals("0.2", StringComparison.InvariantCultureIgnoreCase) && !databaseConnection.DatabaseExists(backupNameDay))
				{
					databaseConnection.BackupDatabase(context, backupNameDay);
					databaseConnection.OnlineDatabase(backupNameDay);
				}
			}
			// The backups are taken before the drop, so with drop=on an existing database still
			// survives as a copy.
			if (dropIfExists & flag)
			{
				databaseConnection.DropDatabase(context);
				flag = false;
			}
			// A new or dropped database gets a fresh UD schema; an existing one is kept only if
			// IsUdDatabase accepts it, otherwise the step fails with an exception.
			if (!flag)
			{
				databaseConnection.CreateDatabaseEx(context);
				databaseConnection.SwitchDatabase(context);
				databaseConnection.CreateTableSchema("UD");
			}
            else if (!databaseConnection.IsUdDatabase("UD", false))
			{
				throw new InstallApi.ATSSetupException($"The database {context} is not supported!", Program.ProductName);
			}
		}

        private static string getStandaloneVerion(ISqlUtilities3 databaseConnection)
        {
			try
			{
				// Any error here, such as a missing UD.PLUGINS table, is swallowed and reported as
				// an empty version.
				using (IDbCommand cmd = databaseConnection.CreateCommand())
				{
					cmd.CommandText = "SELECT [VERSION] FROM [UD].[PLUGINS] WHERE [CLASS] = @class";
					IDbDataParameter p = cmd.CreateParameter();
					p.ParameterName = "@class";
					p.DbType = DbType.Guid;
					p.Value = new Guid("afff4abe-bc41-43f8-bd27-60bbd039f467");
					cmd.Parameters.Add(p);

					object val = cmd.ExecuteScalar();
					// No matching row gives null and a NULL column gives DBNull; both become an
					// empty string.
					return val == null || val == DBNull.Value ? string.Empty : val.ToString();
				}
			}
			catch (Exception) { }

			return string.Empty;
		}
	}


	internal class StandaloneSetup : Ats8550Setup.DatabaseSetup
	{
		internal const string Schema = "UD";

		/// <summary>
		/// Passes the same "UD" schema name that the tables above are installed into.
		/// </summary>
		internal StandaloneSetup() : base("UD") { }
    }
}
