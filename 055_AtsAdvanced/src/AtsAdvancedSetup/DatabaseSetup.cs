/*
 * Registers a product database with a setup framework: the identity properties pass through values
 * from UdPlugin, and Install upgrades a database by running SQL scripts embedded in this assembly.
 * Install starts at the script after the installed version and chains through every later script
 * with goto case, so upgrades always apply in order up to the 028 script.
 */
using System;
using System.IO;
using System.Reflection;

using UdSetupApi;

using AtsAdvanced;

namespace AtsAdvancedSetup
{
	public class DatabaseSetup: IUdDatabaseSetup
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
		/// Example: "025.025.0129" runs 026, 027, 027_1 and 028, then stops. Null or empty runs
		/// every script, "028.028.0000" runs none, and any other string throws
		/// NotSupportedException.
		/// </summary>
		void IUdDatabaseSetup.Install(ISqlUtilities connection, String version)
		{
			switch (version)
			{
			case null:
			case String v when string.IsNullOrEmpty(v):
				ExecuteLocalSqlScript(connection, "AtsAdvancedSetup.Scripts.019.019.0082.sql.gz");
				goto case "019.019.0082";
			case "019.019.0082":
				ExecuteLocalSqlScript(connection, "AtsAdvancedSetup.Scripts.020.sql.gz");
				goto case "TR_020.020.0088";
			case "TR_020.020.0088":
				ExecuteLocalSqlScript(connection, "AtsAdvancedSetup.Scripts.021.sql.gz");
				goto case "021.021.0107";
			case "021.021.0107":
				ExecuteLocalSqlScript(connection, "AtsAdvancedSetup.Scripts.022.sql.gz");
				goto case "022.022.0110";
			case "022.022.0110":
				ExecuteLocalSqlScript(connection, "AtsAdvancedSetup.Scripts.023.sql.gz");
				goto case "023.023.0118";
			// Both listed versions enter at the same point and get the same remaining scripts; the
			// 024 pair below works the same way.
			case "023.023.0119":
			case "023.023.0118":
				ExecuteLocalSqlScript(connection, "AtsAdvancedSetup.Scripts.024.sql.gz");
				goto case "024.024.0128";
			case "024.024.0121":
			case "024.024.0128":
				ExecuteLocalSqlScript(connection, "AtsAdvancedSetup.Scripts.025.sql.gz");
				goto case "025.025.0129";
			case "025.025.0129":
				ExecuteLocalSqlScript(connection, "AtsAdvancedSetup.Scripts.026.sql.gz");
				goto case "026.026.0130";
			case "026.026.0130":
				ExecuteLocalSqlScript(connection, "AtsAdvancedSetup.Scripts.027.sql.gz");
				goto case "027.027.0000";
			case "027.027.0000":
				ExecuteLocalSqlScript(connection, "AtsAdvancedSetup.Scripts.027_1.sql.gz");
				goto case "027.027.0001";
			case "027.027.0001":
				ExecuteLocalSqlScript(connection, "AtsAdvancedSetup.Scripts.028.sql.gz");
				break;
			case "028.028.0000":
				break;
			default:
				throw new NotSupportedException();
			}
		}

		[Obsolete("This function need to be implemented in other manner, currently there is no database uninstall functionality in setup (by design).", 
			true)]
		void IUdDatabaseSetup.Uninstall(ISqlUtilities connection, String version)
		{
			// Install has no reverse path, so any call here always throws.
			throw new NotImplementedException();
		}

		/// <summary>
		/// GetManifestResourceStream returns null when no resource has the given name, so each name
		/// passed in must match an embedded script exactly. The using block disposes the stream
		/// once ExecuteScript returns.
		/// </summary>
		private static void ExecuteLocalSqlScript(ISqlUtilities connection, string scriptResourceName)
		{
			using (Stream scriptStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(scriptResourceName))
			{
				connection.ExecuteScript(scriptStream, true);
			}
		}
	}
}
