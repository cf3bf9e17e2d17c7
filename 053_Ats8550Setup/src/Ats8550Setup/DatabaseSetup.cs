/*
 * Installs or upgrades an application database from gzip-compressed SQL scripts embedded in the
 * assembly, and reports the plugin's identity, version and database name suffix from the UdPlugin
 * constants. Install starts at the switch case for the stored version and falls through each later
 * case, so every upgrade script after that point runs in order. ExecuteLocalSqlScript decompresses
 * each script, puts the schema name into it, and passes the result to the connection as a stream.
 * Uninstall is not supported.
 */
using System;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using UdSetupApi;
using Minetec;

namespace Ats8550Setup
{
    /// <summary>
    /// Plugin for setting up database related to Build Operations.
    /// </summary>
    public class DatabaseSetup : IUdDatabaseSetup
    {
        private readonly string schema;
        private readonly string productName;

        /// <summary>
        /// The schema is stored here and put into every script that ExecuteLocalSqlScript runs.
        /// </summary>
        public DatabaseSetup(string schema)
        {
            this.schema = schema;

            // Attempt to detect product name
            var p = typeof(DatabaseSetup).Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0] as AssemblyProductAttribute;
            // The assembly must carry an AssemblyProductAttribute, because indexing [0] on an
            // empty attribute array throws while the object is being built.
            this.productName = p.Product;
        }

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
                return this.productName;
            }
        }

        void IUdDatabaseSetup.Install(ISqlUtilities connection, string version)
        {
            // Each case runs the script that moves the database up one version, then jumps to the
            // next case with goto. For example, "0.5" runs scripts 06 through 12 and then 14
            // through 16, which is ten scripts.
            switch (version)
            {
                case null:
                case "":
                    // A null or empty version means the database has no tables yet, so the chain
                    // starts with the create script.
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appCreateTables.sql.gz");
                    goto case "0.3";
                case "0.2":
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appUpdateTo-03.sql.gz");
                    goto case "0.3";
                case "0.3":
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appUpdateTo-04.sql.gz");
                    goto case "0.4";
                case "0.4":
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appUpdateTo-05.sql.gz");
                    goto case "0.5";
                case "0.5":
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appUpdateTo-06.sql.gz");
                    goto case "0.6";
                case "0.6":
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appUpdateTo-07.sql.gz");
                    goto case "0.7";
                case "0.7":
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appUpdateTo-08.sql.gz");
                    goto case "0.8";
                case "0.8":
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appUpdateTo-09.sql.gz");
                    goto case "0.9";
                case "0.9":
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appUpdateTo-10.sql.gz");
                    goto case "0.10";
                case "0.10":
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appUpdateTo-11.sql.gz");
                    goto case "0.11";
                case "0.11":
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appUpdateTo-12.sql.gz");
                    goto case "0.12";
                case "0.12":
                    //ensure added at step version 13 is not used
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appUpdateTo-14.sql.gz");
                    goto case "0.14";
                case "0.14":
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appUpdateTo-15.sql.gz");
                    goto case "0.15";
                case "0.15":
                    ExecuteLocalSqlScript(connection, "Ats8550Setup.Scripts.appUpdateTo-16.sql.gz");
                    goto case "0.16";
                // This case must match UdPlugin.Version so that an up-to-date database runs no
                // scripts.
                case "0.16":
                    //latest version
                    break;
                // Any version string that no case lists, such as "0.13", stops the install here.
                default:
                    throw new NotSupportedException();
            }
        }

        void IUdDatabaseSetup.Uninstall(ISqlUtilities connection, string version)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The script text is used as a composite format string, so {0} becomes the schema. Literal
        /// braces in the SQL must be doubled, or Write throws a FormatException.
        /// </summary>
        private void ExecuteLocalSqlScript(ISqlUtilities connection, string scriptResourceName)
        {
            byte[] script;
            using (var scriptWriter = new MemoryStream())
            {
                using (var sourceWriter = new StreamWriter(scriptWriter))
                using (var resourceReader = Assembly.GetExecutingAssembly().GetManifestResourceStream(scriptResourceName))
                using (var sourceGz = new GZipStream(resourceReader, CompressionMode.Decompress))
                using (var sourceReader = new StreamReader(sourceGz))
                {
                    var source = sourceReader.ReadToEnd();

                    sourceWriter.Write(source, this.schema);
                }

                // ToArray runs only after the inner using block has disposed the StreamWriter,
                // which flushes the UTF-8 text into the MemoryStream. ToArray still works after
                // the stream is closed.
                script = scriptWriter.ToArray();
            }

            // The final script goes to the connection in a new read-only stream.
            using (var s = new MemoryStream(script, false))
            {
                connection.ExecuteScript(s, false);
            }
        }
    }
}
