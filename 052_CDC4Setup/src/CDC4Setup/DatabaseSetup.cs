/*
 * Implements a database setup contract by reporting identity values taken from shared plug-in
 * constants and by upgrading a schema with embedded .sql.gz scripts. Install picks a starting step
 * from the installed version and falls through every later step, so scripts always run in
 * ascending order.
 */
using System;
using UdSetupApi;
using static SYTELOR.UdPlugin;

namespace CDC4Setup
{
    public class DatabaseSetup : IUdDatabaseSetup
    {
        Guid IUdDatabaseSetup.Class
        {
            get
            {
                return new Guid(Class);
            }
        }

        string IUdDatabaseSetup.Version
        {
            get
            {
                return SYTELOR.UdPlugin.Version;
            }
        }

        string IUdDatabaseSetup.DatabaseNameSuffix
        {
            get
            {
                return DBSuffix;
            }
        }

        string IUdDatabaseSetup.ProductName
        {
            get
            {
                return Product;
            }
        }

        void IUdDatabaseSetup.Install(ISqlUtilities connection, string version)
        {
            // version is the installed schema version: null or empty runs all five scripts, while
            // "10.02.0" runs only 10.02_1 and then 10.05.
            switch (version)
            {
                case null:
                case "":
                    ExecuteLocalSqlScript(connection, "CDC4Setup.Scripts.10.00.sql.gz");
                    ExecuteLocalSqlScript(connection, "CDC4Setup.Scripts.10.01.sql.gz");
                    ExecuteLocalSqlScript(connection, "CDC4Setup.Scripts.10.02.sql.gz");
                    // goto case chains each step into the next so that later scripts always run
                    // after earlier ones.
                    goto case "10.02.0";

                case "10.02.0":
                    ExecuteLocalSqlScript(connection, "CDC4Setup.Scripts.10.02_1.sql.gz");
                    goto case "10.02.1";

                case "10.02.1":
                    ExecuteLocalSqlScript(connection, "CDC4Setup.Scripts.10.05.sql.gz");
                    break;

                // Matches UdPlugin.Version, so an up-to-date database runs nothing.
                case "10.05.0":
                    break;

                default:
                    // Unlisted versions, including newer ones, are rejected instead of guessed at.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The true flag makes any direct call a compile error.
        /// </summary>
        [Obsolete("This function need to be implemented in other manner, currently there is no database uninstall functionality in setup (by design).", true)]
        void IUdDatabaseSetup.Uninstall(ISqlUtilities connection, string version)
        {
            throw new NotImplementedException();
        }

        private static void ExecuteLocalSqlScript(ISqlUtilities connection, string scriptResourceName)
        {
            // The name must match the embedded resource name in this assembly exactly.
            using (System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(scriptResourceName))
                connection.ExecuteScript(stream, true);
        }
    }
}
