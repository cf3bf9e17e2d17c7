/*
 * Brings a plug-in database schema up to date by running SQL scripts embedded in this assembly in
 * version order. The interface properties report the class GUID, version, database name suffix and
 * product name. Install takes the schema version already present and runs every later script
 * through ExecuteLocalSqlScript on the caller's connection.
 */
using System;
using System.Reflection;
using UdSetupApi;

namespace BraleNixASetup
{
	public class DatabaseSetup : IUdDatabaseSetup
	{
		Guid IUdDatabaseSetup.Class
		{
			get
			{
				// Same value as UdPlugin.Class; the version, suffix and product name below
				// likewise repeat the UdPlugin constants.
				return new Guid("DB7F20E8-4F2D-4d7a-8CF0-BD5C780CEF8F");
			}
		}

		string IUdDatabaseSetup.Version
		{
			get
			{
				return "4.12.1";
			}
		}

		string IUdDatabaseSetup.DatabaseNameSuffix
		{
			get
			{
				return "_BraleNix";
			}
		}

		string IUdDatabaseSetup.ProductName
		{
			get
			{
				return "BraleNixA(IP) plug-in";
			}
		}

		void IUdDatabaseSetup.Install(ISqlUtilities connection, string version)
		{
			// Each case runs the script that moves the schema one step forward, then jumps with
			// goto to the next case, so scripts run in order up to 4.12.1; for example "4.10.0"
			// runs 4.12 and then 4.12_1.
			switch(version)
			{
			// Null or empty means there is no schema yet, so the whole chain runs from the 1.0
			// script.
			case null:
			case "":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.1.0.sql.gz");
				goto case "1.0.8";
			case "1.0.8":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.1.1.sql.gz");
				goto case "1.1.6";
			case "1.1.6":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.3.0.sql.gz");
				goto case "3.0.0";
			// The chain from 1.1.6 never reaches this case; 2.1.0 runs 3.0 and the 4.0 variant,
			// then rejoins at 4.0.4, skipping the plain 4.0 script.
			case "2.1.0":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.3.0.sql.gz");
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.0_without_2.1.sql.gz");
				goto case "4.0.4";
			case "3.0.0":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.0.sql.gz");
				goto case "4.0.4";
			case "4.0.4":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.1.sql.gz");
				goto case "4.1.1";
			case "4.1.1":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.1_2.sql.gz");
				goto case "4.1.2";
			case "4.1.2":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.2.sql.gz");
				goto case "4.2.0";
			case "4.2.0":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.3.sql.gz");
				goto case "4.3.0";
			case "4.3.0":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.4.sql.gz");
				goto case "4.4.0";
			case "4.4.0":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.5.sql.gz");
				goto case "4.4.9994";
			case "4.4.9994":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.5_2.sql.gz");
				goto case "4.5.0";
			case "4.5.0":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.6.sql.gz");
				goto case "4.6.0";
			case "4.6.0":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.7.sql.gz");
				goto case "4.7.0";
			case "4.7.0":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.8.sql.gz");
				goto case "4.8.0";
			case "4.8.0":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.9.sql.gz");
				goto case "4.9.0";
			case "4.9.0":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.10.sql.gz");
				goto case "4.10.0";
			case "4.10.0":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.12.sql.gz");
				goto case "4.12.0";
			case "4.12.0":
				ExecuteLocalSqlScript(connection, "BraleNixASetup.Scripts.4.12_1.sql.gz");
				break;
			// Already current, so no script runs.
			case "4.12.1":
				break;
			// Any version not listed here, including a later one, throws.
			default:
				throw new NotSupportedException();
			}
		}

		[Obsolete("This function need to be implemented in other manner, currently there is no database uninstall functionality in setup (by design).", true)]
		void IUdDatabaseSetup.Uninstall(ISqlUtilities connection, string version)
		{
			throw new NotSupportedException();
		}

		private static void ExecuteLocalSqlScript(ISqlUtilities connection, string scriptResourceName)
		{
			// Looks up the script by manifest resource name in this setup assembly; the using
			// block disposes the stream once ExecuteScript returns.
			using(var scriptStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(scriptResourceName))
			{
				connection.ExecuteScript(scriptStream, true);
			}
		}
	}
}
