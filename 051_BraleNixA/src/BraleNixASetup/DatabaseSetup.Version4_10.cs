/*
 * Registers this plugin's database with the setup framework and brings its schema up to the
 * current version by running embedded SQL scripts. The identity properties come straight from the
 * UdPlugin constants, so setup and plugin share one source for GUID, version, suffix and name.
 * Install takes the version already installed and walks a chain of upgrade steps, each calling
 * ExecuteLocalSqlScript, which loads one script from this assembly's resources and hands it to the
 * connection. Uninstall is not provided.
 */
using System;
using System.IO;
using System.IO.Compression;
using UdSetupApi;

namespace BraleNixASetup
{

    public class DatabaseSetup: IUdDatabaseSetup
    {
        #region IUdDatabaseSetup
        /// <summary>
        /// The GUID string constant is parsed into a new Guid on every read; a malformed constant
        /// would throw here.
        /// </summary>
        Guid IUdDatabaseSetup.Class => new Guid(BraleNixA.UdPlugin.Class);
        string IUdDatabaseSetup.Version => BraleNixA.UdPlugin.Version;
        string IUdDatabaseSetup.DatabaseNameSuffix => BraleNixA.UdPlugin.DBSuffix;
        string IUdDatabaseSetup.ProductName => BraleNixA.UdPlugin.Product;

        /// <summary>
        /// The version argument is the schema version currently in the database, and the method
        /// must leave it at UdPlugin.Version.
        /// </summary>
        void IUdDatabaseSetup.Install(ISqlUtilities connection, string version)
        {
            // Each case runs the script for the next step and then jumps with goto to the
            // following case, so every later script runs in order; for example "4.8.0" runs the
            // 4.9 script, then the 4.10 script, then hits break.
            switch (version)
            {
                // Null or empty means no schema yet, so the chain starts at the 1.0 script and
                // runs every step.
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
                // "2.1.0" has its own path: it runs the 3.0 script and a separate 4.0 variant,
                // then joins the chain at "4.0.4", skipping the plain 4.0 script.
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
                    break;
                // Already at the current version, so nothing runs.
                case "4.10.0":
                    break;
                // An unlisted version throws before any script is executed.
                default:
                    throw new NotSupportedException();
            }
        }
        [Obsolete("This function need to be implemented in other manner,"
            + " currently there is no database uninstall functionality in setup (by design).", error: true)]
        void IUdDatabaseSetup.Uninstall(ISqlUtilities connection, string version)
        {
            // Reaching this body throws, so no uninstall step ever runs.
            throw new NotImplementedException();
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// The name must match a manifest resource name in this assembly exactly, including the .gz
        /// ending.
        /// </summary>
        private static void ExecuteLocalSqlScript(ISqlUtilities connection, string scriptResourceName)
        {
            using (System.IO.Stream gzs = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(scriptResourceName))
            {
                // The using block disposes the stream as soon as ExecuteScript returns, so the
                // connection must finish reading it within this call.
                connection.ExecuteScript(gzs, throwIfNotFound: true);
            }
        }
        #endregion
    }

}
