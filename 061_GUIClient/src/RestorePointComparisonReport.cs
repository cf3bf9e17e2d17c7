/*
 * Builds reports from a device's restore points at the end of a session. The panel code is read
 * from the database once, in the constructor, and goes into every file name. PrepareReports takes
 * the output folders from the plugin settings and loads the newest Close backup of the session. It
 * writes that backup's XML report, then compares the newest OpenClose and Open backups against it.
 * Each backup is found by a database query and exported into memory, and the plugin manager turns
 * those bytes into report streams.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

using RalroLin.Api;

using System.Data;
using UdPluginApi.Framework.Context;

namespace GUIClient
{
    internal class RestorePointComparisonReport
    {
        /// <summary>
        /// A single name per panel, so a later run overwrites the earlier file, since it is opened
        /// with FileMode.Create.
        /// </summary>
        private const string xmlReportBaseFileNameTemplate = "Panel_{0}.xml";
        /// <summary>
        /// Arguments are the panel code, the report timestamp and the restore type name, so an Open
        /// comparison ends in _Open-Close; the extension is added later.
        /// </summary>
        private const string comparisonBaseFileNameTemplate = "AC_{0}_{1:yyyy_MM_dd_HH_mm_ss}_{2}-Close";

        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly IUdContext context;
        private readonly string panelCode;

        internal RestorePointComparisonReport(IUdDbConnectionFactory appDbFactory, IUdContext context)
        {
            this.appDbFactory = appDbFactory;
            this.context = context;
            panelCode = GetPanelCode(appDbFactory, context.Resolve<IUdContextInfo>().DeviceIdentifier);
        }

        internal void PrepareReports(int sessionIdentifier)
        {
            var manager = context.Resolve<IUdManager>();
            var settings = manager.LoadPluginSettings() as IPluginSettingsData;
            // Without settings, reports go to the user's Personal folder.
            string htmlReportsLocation = settings != null ? settings.htmlReportsLocation : Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // XML output is switched off entirely when IsXmlReportSupported returns false,
            // whatever the settings say.
            string xmlReportsLocation = !IsXmlReportSupported() ? null : (settings != null ? settings.xmlReportsLocation : Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            // With no folder to write to, the method stops before any database access.
            if (string.IsNullOrEmpty(htmlReportsLocation) && string.IsNullOrEmpty(xmlReportsLocation))
            {
                return;
            }

            // Both comparison reports share this one timestamp, so their names differ only in the
            // type suffix.
            DateTime timestamp = DateTime.Now;
            // Every report needs the session's Close backup; without one nothing is produced.
            Backup finalBackup = GetBackupToCompare(UdRestoreType.Close, sessionIdentifier);
            if (finalBackup == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(xmlReportsLocation))
            {
                GenerateXmlReport(xmlReportsLocation, finalBackup);
            }
            // Comparisons need an HTML folder; a setup with only an XML folder gets just the
            // single panel report.
            if (string.IsNullOrEmpty(htmlReportsLocation))
            {
                return;
            }
            CreateComparisonReport(sessionIdentifier, htmlReportsLocation, xmlReportsLocation, timestamp, UdRestoreType.OpenClose, finalBackup);
            CreateComparisonReport(sessionIdentifier, htmlReportsLocation, xmlReportsLocation, timestamp, UdRestoreType.Open, finalBackup);
        }

        /// <summary>
        /// Builds directory, name and extension, and when that file exists, counts the files
        /// matching name_(*)extension and numbers the new file count plus two. Example: with X.html
        /// present and no numbered copies, n is 0 and the result is X_(2).html; with X_(2).html
        /// also present, n is 1 and X_(3).html is returned. The number comes only from the count of
        /// matching files, not from the highest number in use.
        /// </summary>
        private static string GetFullUniqueFileName(string directory, string fileNameWithoutExtension, string extension)
        {
            string fullFileName = Path.Combine(directory, Path.ChangeExtension(fileNameWithoutExtension, extension));
            if (File.Exists(fullFileName))
            {
                int n = Directory.GetFiles(directory, fileNameWithoutExtension + "_(*)" + extension, SearchOption.TopDirectoryOnly).Count();
                fullFileName = string.Format("{0}_({1})", fileNameWithoutExtension, n + 2);
                fullFileName = Path.Combine(directory, Path.ChangeExtension(fullFileName, extension));
            }

            return fullFileName;
        }

        /// <summary>
        /// Reads the device's panel code with a parameterized query; when no row matches,
        /// ExecuteScalar gives null, which the string cast passes through.
        /// </summary>
        private static string GetPanelCode(IUdDbConnectionFactory appDbFactory, int deviceIdentifier)
        {
            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.Parameters.Clear();
                command.CommandText = "SELECT [PANEL_CODE] FROM [SYS_PANEL_CODE] WHERE [PANEL_ID] = @ID";
                command.AddParameter("@ID", DbType.Int32).Value = deviceIdentifier;
                return (string)command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Looks up the newest backup of the given type in the session and writes nothing if there
        /// is none. The XML comparison is only written when the HTML comparison was written.
        /// </summary>
        private void CreateComparisonReport(int sessionIdentifier, string htmlReportsLocation, string xmlReportsLocation, DateTime timestamp, UdRestoreType type, Backup finalBackup)
        {
            Backup initialBackup = GetBackupToCompare(type, sessionIdentifier);
            if (initialBackup != null)
            {
                string fileNameWithoutExtension = string.Format(comparisonBaseFileNameTemplate, panelCode, timestamp, Enum.GetName(type.GetType(), type));
                if (GenerateHtmlComparisonReport(htmlReportsLocation, fileNameWithoutExtension, initialBackup, finalBackup))
                {
                    if (!string.IsNullOrEmpty(xmlReportsLocation))
                    {
                        GenerateXmlComparisonReport(xmlReportsLocation, fileNameWithoutExtension, initialBackup, finalBackup);
                    }
                }
            }
        }

        private bool IsXmlReportSupported()
        {
            try
            {
                context.Resolve<IUdManager>().GenerateXmlReport(context, null, null);
                return false;
            }
            catch (NotImplementedException)
            {
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Writes the backup's XML report to Panel_{code}.xml, replacing any existing file.
        /// Post-processing runs only after the output stream has been closed, so the file is
        /// complete by then.
        /// </summary>
        private void GenerateXmlReport(string location, Backup backup)
        {
            var manager = context.Resolve<IUdManager>();

            string fileName = string.Format(xmlReportBaseFileNameTemplate, panelCode);

            var fullFileName = Path.Combine(location, fileName);

            using (MemoryStream input = new MemoryStream(backup.Data, false))
            using (FileStream output = new FileStream(fullFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                manager.GenerateXmlReport(context, input, output);
            }
            manager.ReportPostProcessing(context, UdPluginApi.Data.UdReportType.XmlReport, fullFileName);
        }

        /// <summary>
        /// Renders the comparison into memory first so it can be checked before anything is saved;
        /// the left side is the earlier backup and the right side the final one.
        /// </summary>
        private bool GenerateHtmlComparisonReport(string location, string fileName, Backup leftBackup, Backup rightBackup)
        {
            var manager = context.Resolve<IUdManager>();
            byte[] data;
            using (MemoryStream input1 = new MemoryStream(leftBackup.Data, false))
            using (MemoryStream input2 = new MemoryStream(rightBackup.Data, false))
            using (MemoryStream output = new MemoryStream())
            {
                manager.GenerateCompareReport(
                    context,
                    UdPluginApi.Data.UdReportType.HtmlReport,
                    leftBackup.Description, input1,
                    rightBackup.Description, input2,
                    output,
                    UdPluginApi.Data.UdComparisonFlags.None);
                data = output.ToArray();
            }

            // The bytes are decoded as ISO-8859-1 only to search for the class="d" marker; without
            // it the method returns false, no file is written and the XML comparison is skipped.
            string content = Encoding.GetEncoding("ISO-8859-1").GetString(data);
            if (!content.Contains(@"class=""d"""))
            {
                return false;
            }

            // The raw bytes are saved unchanged under a unique name, and the saved file is then
            // passed to Process.Start.
            string fullFileName = GetFullUniqueFileName(location, fileName, ".html");
            using (FileStream output = new FileStream(fullFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                output.Write(data, 0, data.Length);
            }

            System.Diagnostics.Process.Start(fullFileName);
            return true;
        }

        /// <summary>
        /// Streams the XML comparison straight into a uniquely named file, without the marker check
        /// used for HTML.
        /// </summary>
        private void GenerateXmlComparisonReport(string location, string fileName, Backup leftBackup, Backup rightBackup)
        {
            var manager = context.Resolve<IUdManager>();
            string fullFileName = GetFullUniqueFileName(location, fileName, ".xml");
            using (MemoryStream input1 = new MemoryStream(leftBackup.Data, false))
            using (MemoryStream input2 = new MemoryStream(rightBackup.Data, false))
            using (FileStream output = new FileStream(fullFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                manager.GenerateCompareReport(
                    context,
                    UdPluginApi.Data.UdReportType.XmlReport,
                    leftBackup.Description,
                    input1,
                    rightBackup.Description,
                    input2,
                    output,
                    UdPluginApi.Data.UdComparisonFlags.None);
            }
        }

        /// <summary>
        /// Takes the newest backup, by CREATION_DATE, of this device and session whose
        /// SESSION_INITIAL equals the restore type's integer value, and returns null when no row
        /// matches. Only the first row is read. Its content is then exported through
        /// IRestorePointHelper, so the whole restore point is held in memory as a byte array.
        /// </summary>
        private Backup GetBackupToCompare(UdRestoreType type, int sessionIdentifier)
        {
            int deviceIdentifier = context.Resolve<IUdContextInfo>().DeviceIdentifier;

            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.Parameters.Clear();
                command.CommandText = "SELECT B.[ID], B.[CREATION_DATE], B.[DESCRIPTION] FROM [SYS_DEVICE_BACKUP] B WHERE B.[PANEL_ID]=@ID AND SESSION_ID = @SID AND SESSION_INITIAL = @SI ORDER BY B.[CREATION_DATE] DESC";
                command.AddParameter("@ID", DbType.Int32).Value = deviceIdentifier;
                command.AddParameter("@SID", DbType.Int32).Value = sessionIdentifier;
                command.AddParameter("@SI", DbType.Int32).Value = (int)type;

                int id;
                DateTime datetime;
                string description;
                using (IDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return null;
                    }

                    id = reader.GetInt32(0);
                    datetime = reader.GetDateTime(1);
                    description = reader.GetString(2);
                }

                using (MemoryStream output = new MemoryStream())
                {
                    context.Resolve<IRestorePointHelper>().Export(deviceIdentifier, id, output);
                    return new Backup(id, datetime, description, output.ToArray());
                }
            }
        }

        /// <summary>
        /// An immutable record of one backup: its row values plus the exported bytes.
        /// </summary>
        private class Backup
        {
            private readonly int id;
            private readonly DateTime datetime;
            private readonly string description;
            private readonly byte[] data;

            internal Backup(int id, DateTime datetime, string description, byte[] data)
            {
                this.id = id;
                this.datetime = datetime;
                this.description = description;
                this.data = data;
            }

            internal int Id { get { return id; } }

            internal string Description
            {
                // Serves as the side label in comparison reports: the creation time in local time,
                // using the current culture's full date and short time pattern, then the stored
                // description. ToLocalTime treats a value of unspecified kind as UTC.
                get { return string.Format(CultureInfo.CurrentCulture, "{0:f} : {1}", datetime.ToLocalTime(), description); }
            }

            internal byte[] Data { get { return data; } }
        }
    }
}
