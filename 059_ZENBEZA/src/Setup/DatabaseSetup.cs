using System;
using System.Reflection;
using UdSetupApi;

namespace ZENBEZA.Setup
{
    /// <summary>
    /// Database setup for ZENBEZA plug-in.
    /// </summary>
    /// <remarks>
    /// This type fulfill database setup API from standard Database installer and use 
    /// containing assembly class Guid as type Guid (what makes a lot of boilerplate code gone).
    /// </remarks>
    public class DatabaseSetup : IUdDatabaseSetup
    {
        #region IUdDatabaseSetup members

        /// <summary>
        /// Class is parsed on every call, so it must stay a valid GUID string.
        /// </summary>
        Guid IUdDatabaseSetup.Class => new Guid(UdPlugin.Class);

        string IUdDatabaseSetup.Version => UdPlugin.Version;

        string IUdDatabaseSetup.DatabaseNameSuffix => UdPlugin.DBSuffix;

        string IUdDatabaseSetup.ProductName => UdPlugin.Product;

        void IUdDatabaseSetup.Install(ISqlUtilities connection, string version)
        {
            // Each case runs the script for one step up and jumps to the next case, so any known
            // older version gets every later script in order.
            switch (version)
            {
                // A missing version means no database yet, so the chain starts from the first
                // script.
                case null:
                case "":
                    ExecuteLocalSqlScript(connection, "ZENBEZA.Setup.Scripts.1.0.sql.gz");
                    goto case "1.0.0";

                case "1.0.0":
                    ExecuteLocalSqlScript(connection, "ZENBEZA.Setup.Scripts.2.0.sql.gz");
                    goto case "2.0.0";

                case "2.0.0":
                    ExecuteLocalSqlScript(connection, "ZENBEZA.Setup.Scripts.3.0.sql.gz");
                    goto case "3.0.0";

                case "3.0.0":
                    ExecuteLocalSqlScript(connection, "ZENBEZA.Setup.Scripts.3.1.sql.gz");
                    goto case "3.1.0";

                case "3.1.0":
                    ExecuteLocalSqlScript(connection, "ZENBEZA.Setup.Scripts.3.2.sql.gz");
                    goto case "3.2.0";

                case "3.2.0":
                    ExecuteLocalSqlScript(connection, "ZENBEZA.Setup.Scripts.4.0.sql.gz");
                    goto case "4.0.0";
                case "4.0.0":
                    ExecuteLocalSqlScript(connection, "ZENBEZA.Setup.Scripts.4.1.sql.gz");
                    break;

                // This equals UdPlugin.Version, so an up-to-date database runs nothing.
                case "4.0.9990":
                    break;

                // Unknown versions, including newer ones, are rejected rather than guessed at.
                default:
                    throw new NotSupportedException();
            }
        }

        [Obsolete("This function need to be implemented in other manner, currently there is no " +
            "database uninstall functionality in setup (by design).", true)]
        void IUdDatabaseSetup.Uninstall(ISqlUtilities connection, string version)
        {
            // as there is no real use-case where this setup part should be used
            // there is no implementation added here
            throw new NotSupportedException();
        }

        #endregion

        #region Private methods

        private static void ExecuteLocalSqlScript(ISqlUtilities connection, string scriptResourceName)
        {
            // A name matching no embedded resource gives a null stream, so names must match
            // exactly, namespace prefix included.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(scriptResourceName))
            {
                // Decompression need to be done as there is no resource support by database setup app
                connection.ExecuteScript(stream, true);
            }
        }

        #endregion
    }
}
