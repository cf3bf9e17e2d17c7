/*
 * Implements the database setup interface by reporting the plug-in's identity constants and by
 * bringing a database schema up to the current version. Install runs embedded, compressed SQL
 * scripts through the supplied connection, chaining with goto case so that an older version
 * applies every later script in order.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using AtsClassic;
using UdSetupApi;

namespace AtsClassicSetup
{
	public class DatabaseSetup : IUdDatabaseSetup
	{
		Guid IUdDatabaseSetup.Class
		{
			get
			{
				return new Guid(UdPlugin.Class);
			}
		}

		string IUdDatabaseSetup.Version
		{
			get
			{
				return UdPlugin.Version;
			}
		}

		string IUdDatabaseSetup.DatabaseNameSuffix
		{
			get
			{
				return UdPlugin.DBSuffix;
			}
		}

		string IUdDatabaseSetup.ProductName
		{
			get
			{
				return UdPlugin.Product;
			}
		}

		/// <summary>
		/// For example, "04.11.09" runs the 04_11_11, 04_11_11_1 and 04_11_11_2 scripts and then
		/// returns; any unrecognised version throws NotSupportedException.
		/// </summary>
		void IUdDatabaseSetup.Install(ISqlUtilities connection, string version)
		{
			switch (version)
			{
				default:
					throw new NotSupportedException();

				// With no recorded version, the tables are created first and then every upgrade is
				// applied.
				case null:
				case "":
				{
					DatabaseSetup.ExecuteLocalSqlScript(connection, "AtsClassicSetup.Scripts.ClassicCreateTables.sql.gz");
					goto case "0.0.1";
				}

				case "0.0.1":
				{
					DatabaseSetup.ExecuteLocalSqlScript(connection, "AtsClassicSetup.Scripts.04_11_01.sql.gz");
					goto case "04.11.01";
				}

				case "04.11.01":
				{
					DatabaseSetup.ExecuteLocalSqlScript(connection, "AtsClassicSetup.Scripts.04_11_09.sql.gz");
					goto case "04.11.09";
				}

				case "04.11.09":
				{
					DatabaseSetup.ExecuteLocalSqlScript(connection, "AtsClassicSetup.Scripts.04_11_11.sql.gz");
					goto case "04.11.11";
				}

				case "04.11.11":
				{
					DatabaseSetup.ExecuteLocalSqlScript(connection, "AtsClassicSetup.Scripts.04_11_11_1.sql.gz");
					goto case "04.11.11_1";
				}

				case "04.11.11_1":
				{
					DatabaseSetup.ExecuteLocalSqlScript(connection, "AtsClassicSetup.Scripts.04_11_11_2.sql.gz");
					return;
				}

				// Equal to UdPlugin.Version, so the schema is current and no script runs.
				case "04.11.11_2":
					return;
			}
		}

		[Obsolete("This function need to be implemented in other manner, currently there is no database uninstall functionality in setup (by design).", true)]
		void IUdDatabaseSetup.Uninstall(ISqlUtilities connection, string version)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Opens the named resource embedded in this assembly, passes its stream to the connection
		/// and disposes the stream afterwards.
		/// </summary>
		private static void ExecuteLocalSqlScript(ISqlUtilities connection, string scriptResourceName)
		{
			using (Stream manifestResourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(scriptResourceName))
			{
				connection.ExecuteScript(manifestResourceStream, true);
			}
		}
	}
}
