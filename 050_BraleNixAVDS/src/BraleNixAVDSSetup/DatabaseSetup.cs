/*
 * Installs or upgrades the plug-in database by running gzip-compressed SQL scripts embedded in
 * this assembly. Install jumps to the case for the installed version, then chains through goto
 * case so every later script runs in order up to 4.24.0.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using UdSetupApi;

namespace BraleNixAVDSSetup
{
 public class DatabaseSetup : IUdDatabaseSetup
 {
  #region Private fields

  #endregion
  #region IUdDatabase members

  Guid IUdDatabaseSetup.Class
  {
   get
   {
    return new Guid("8C151116-6A9C-4728-A6BC-76DC7B0254DE");
   }
  }

  string IUdDatabaseSetup.Version
  {
   get
   {
    return "4.24.0";
   }
  }

  string IUdDatabaseSetup.DatabaseNameSuffix
  {
   get { return "_EvteTix"; }
  }

  string IUdDatabaseSetup.ProductName
  {
   get { return "BraleNixAVDS(IP) plug-in"; }
  }

  void IUdDatabaseSetup.Install(ISqlUtilities connection, string version)
  {
   // A null version counts as empty, meaning no database yet; for example, installed 4.22.0 runs
   // only the 4.23 and 4.24 scripts.
   switch (version ?? "")
   {
    case "":
     ExecuteLocalSqlScript(connection, "BraleNixAVDSSetup.Scripts.1.0.sql.gz");
     ExecuteLocalSqlScript(connection, "BraleNixAVDSSetup.Scripts.1.1.sql.gz");
     ExecuteLocalSqlScript(connection, "BraleNixAVDSSetup.Scripts.3.0.sql.gz");
     ExecuteLocalSqlScript(connection, "BraleNixAVDSSetup.Scripts.4.0.sql.gz");
     ExecuteLocalSqlScript(connection, "BraleNixAVDSSetup.Scripts.4.1.sql.gz");
     ExecuteLocalSqlScript(connection, "BraleNixAVDSSetup.Scripts.4.1_2.sql.gz");
     ExecuteLocalSqlScript(connection, "BraleNixAVDSSetup.Scripts.4.2.sql.gz");
     ExecuteLocalSqlScript(connection, "BraleNixAVDSSetup.Scripts.4.21.sql.gz");
     // A fresh install continues here so that it also runs 4.21_2 and every later script.
     goto case "4.21.0";

    case "4.21.0":
     ExecuteLocalSqlScript(connection, "BraleNixAVDSSetup.Scripts.4.21_2.sql.gz");
     goto case "4.21.1";
    case "4.21.1":
     ExecuteLocalSqlScript(connection, "BraleNixAVDSSetup.Scripts.4.22.sql.gz");
     goto case "4.22.0";
    case "4.22.0":
     ExecuteLocalSqlScript(connection, "BraleNixAVDSSetup.Scripts.4.23.sql.gz");
     goto case "4.23.0";
    case "4.23.0":
     ExecuteLocalSqlScript(connection, "BraleNixAVDSSetup.Scripts.4.24.sql.gz");
     goto case "4.24.0";
    // Already current, so nothing runs; a new release needs a new script case ahead of this one.
    case "4.24.0":
     break;

    default:
     // Any version not listed, including one newer than 4.24.0, stops the install.
     throw new NotSupportedException();
   }
  }

  [Obsolete("This function need to be implemented in other manner, currently there is no database uninstall functionality in setup (by design).", true)]
  void IUdDatabaseSetup.Uninstall(ISqlUtilities connection, string version)
  {
   throw new NotSupportedException();
  }

  #endregion
  #region Private methods

  private static void ExecuteLocalSqlScript(ISqlUtilities connection, string scriptResourceName)
  {
   Assembly.GetExecutingAssembly().GetManifestResourceNames();
   // The stream is disposed once ExecuteScript returns.
   using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(scriptResourceName))
    connection.ExecuteScript(stream, true);
  }

  #endregion
 }
}
