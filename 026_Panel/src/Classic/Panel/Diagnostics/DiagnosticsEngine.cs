/*
 * Runs a fixed list of diagnostic checks against a panel connection, records each run as a row in
 * the diagnostics table, and builds an XML report from the results. Construction loads default run
 * settings from the database and builds the check list. ExecuteDiagnostics inserts the run through
 * a stored procedure, reads back its generated id, and passes that id to each check the current
 * settings allow. CreateReport and WriteHeader rely on the run id and panel id that
 * ExecuteDiagnostics stored, so they must run after it and before Dispose, because Dispose calls
 * CleanUp, which deletes the run's data. The static extensions treat a List<object[]> as a table
 * whose first entry holds column names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using Ace;
using Classic.Config;
using Classic.Utilities;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Classic.Panel.Connection;
namespace Classic.Panel.Diagnostics
{
    public class DiagnosticsEngine : IDisposable
    {
        /// <summary>
        /// Supplies the panel name and account code written into the report header.
        /// </summary>
        private readonly IUdAccountCodeHelper mAccountCodeHelper;
        /// <summary>
        /// Every command in this class is created on this connection; nothing here opens or closes
        /// it.
        /// </summary>
        private readonly IDbConnection mDbConnection;
        /// <summary>
        /// Kept in run order; ExecuteDiagnostics also uses each check's position in this list to
        /// compute the progress percentage.
        /// </summary>
        internal List<DiagnosticTestBase> checks;
        internal ReportWriter reportWriter;
        /// <summary>
        /// Run settings keyed by name. ExecuteDiagnostics reads twelve keys through the indexer, so
        /// each one must be present or it throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, object> mParameters;
        internal IUdProgressIndicator progressIndicator;
        /// <summary>
        /// Run row id, which CleanUp and CreateReport use as their key. Before any run it is 0;
        /// ExecuteDiagnostics sets it to -1 until the inserted id is read back.
        /// </summary>
        private int mDiagnosticId;
        /// <summary>
        /// Set by ExecuteDiagnostics and read by WriteHeader, so the header describes the panel of
        /// the last run.
        /// </summary>
        private int mPanelId;
        /// <summary>
        /// Init queries the database, so the connection must already be usable when the engine is
        /// constructed.
        /// </summary>
        public DiagnosticsEngine(IUdAccountCodeHelper accountCodeHelper, IDbConnection dbConnection)
        {
            mAccountCodeHelper = accountCodeHelper;
            mDbConnection = dbConnection;
            Init();
        }
        /// <summary>
        /// Replaces the check list, report writer and parameters. Calling it again discards values
        /// added through ExtendDiagnosticParams or loaded by GetLastReportInfo. If no default row
        /// exists, mParameters stays empty, and the twelve keys must be supplied before
        /// ExecuteDiagnostics.
        /// </summary>
        public void Init()
        {
            checks = new List<DiagnosticTestBase>();
            reportWriter = new ReportWriter(this);
            mParameters = new Dictionary<string, object>();
            FillDefaultDiagnosticParams();

            // The list order is the run order. ExecuteDiagnostics filters some entries by their
            // first title string, so renaming a title changes whether that entry runs.
            checks.Add(new DeviceSettingsWriter(this));
            checks.Add(new DiagnosticsRecorder(this));
            checks.Add(new DatabaseDiagnosticTest(this));
            checks.Add(new DiagnosticsTask(this));
            checks.Add(new DiagnosticsCommand(this));
            checks.Add(new DiagnosticTestBase(this, "DIAG_CONTROLLERS_11", "DIAG_CONTROLLERS_5"));
            checks.Add(new DiagnosticsStatusWriter(this));
            checks.Add(new CounterSync(this));
            checks.Add(new DiagnosticTestBase(this, "DIAG_KEYPADS_3", "DIAG_KEYPADS_10"));
            checks.Add(new DeviceCalibrationWriter(this));
            checks.Add(new DiagnosticTestBase(this, "DIAG_PARTITIONS_5", "DIAG_PARTITIONS_7"));
            checks.Add(new DiagnosticTestBase(this, "DIAG_GROUPS_2", "DIAG_GROUPS_11"));
            checks.Add(new DiagnosticTestBase(this, "DIAG_CREDENTIALS_7", "DIAG_CREDENTIALS_16"));
            checks.Add(new DiagnosticTestBase(this, "DIAG_TIMEZONE_6", "DIAG_TIMEZONE_18"));
            checks.Add(new DiagnosticTestBase(this, "Outputs", "DIAG_TIMEZONE_7"));
            checks.Add(new DiagnosticTestBase(this, "DIAG_CALENDARS_9", "DIAG_CALENDARS_16"));
        }
        public void ExecuteDiagnostics(ClassicConnection conn, IUdProgressIndicator progress, int panelId)
        {
            mPanelId = panelId;
            using (IDbCommand command = mDbConnection.CreateCommand())
            {
                progressIndicator = progress;
                // Clears any id from an earlier run, so a failing procedure call leaves -1 rather
                // than a stale id.
                mDiagnosticId = -1;
                // The placeholders are positional, so the AddParameter calls below must stay in
                // this order: panel id, the current time, then the twelve settings.
                command.CommandText = @"call prd_trx_diagclassic(?,?,?,?,?,?,?,
                                                                ?,?,?,?,?,?,?)";
                command.Parameters.Clear();
                command.AddParameter("pid_panelinstallat", DbType.Int32, panelId);
                command.AddParameter("pdt_testat", DbType.DateTime, DateTime.Now);
                command.AddParameter("pin_maindeltat", DbType.Double, mParameters["MainDeltaAT"]);
                command.AddParameter("pin_minideltat", DbType.Double, mParameters["MiniDeltaAT"]);
                command.AddParameter("pvc_description", DbType.String, mParameters["Description"]);
                command.AddParameter("pti_executedin_diagaddon", DbType.Int32, mParameters["ExecutedInDiagAddOn"]);
                command.AddParameter("pin_testpwrmaxloadat", DbType.Int32, mParameters["TestPWRMaxLoadSup"]);
                command.AddParameter("pin_testpwrfullreportat", DbType.Int32, mParameters["TestPWRFullReportSup"]);
                command.AddParameter("pin_testpwrmaxloadsuppt", DbType.Int32, mParameters["TestPWRMaxLoadSupPT"]);
                command.AddParameter("pin_testpwrfullreportsuppt", DbType.Int32, mParameters["TestPWRFullReportSupPT"]);
                command.AddParameter("pin_testpwrmvmaxloadsuppt", DbType.Int32, mParameters["TestPWRMVFullReportSupPT"]);
                command.AddParameter("pin_testpwrshrtcircsuppt", DbType.Int32, mParameters["TestPWRShrtCircSupPT"]);
                command.AddParameter("pin_testpwrshrtcircmv", DbType.Int32, mParameters["TestPWRShrtCircMV"]);
                command.AddParameter("pin_testpwreqrepairfirmware", DbType.Int32, mParameters["TestPWREqRepairFW"]);
                command.ExecuteNonQuery();
                command.Parameters.Clear();
                // last_insert_id is scoped to the connection, so it must run on the same
                // connection right after the procedure call to return this run's row id.
                command.CommandText = @"select last_insert_id()";
                mDiagnosticId = Convert.ToInt32(command.ExecuteScalar());
                foreach (var test in checks)
                {
                    // Entries titled DIAG_CREDENTIALS_7 or DIAG_TIMEZONE_6 run only when
                    // TestPWRShrtCircMV converts to true. DIAG_IS_0 needs TestPWREqRepairFW.
                    // Commsplc or DIAG_CONTROLLERS_11 need a non-zero TestPWRMVFullReportSupPT or
                    // TestPWRShrtCircSupPT. Any other title passes all three tests; && binds
                    // tighter than ||.
                    if (Convert.ToBoolean(mParameters["TestPWRShrtCircMV"]) ||
                        test.GetTitle() != "DIAG_CREDENTIALS_7" && test.GetTitle() != "DIAG_TIMEZONE_6")
                    {
                        if (Convert.ToBoolean(mParameters["TestPWREqRepairFW"]) ||
                            test.GetTitle() != "DIAG_IS_0")
                        {
                            if (Convert.ToInt32(mParameters["TestPWRMVFullReportSupPT"]) != 0 ||
                                Convert.ToInt32(mParameters["TestPWRShrtCircSupPT"]) != 0 ||
                                test.GetTitle() != "Commsplc" && test.GetTitle() != "DIAG_CONTROLLERS_11")
                            {
                                // The percentage comes from the check's position, not from how
                                // many checks have run. With 16 checks, the fourth reports
                                // (4/16)*100 = 25, and skipped checks leave gaps. The decimal cast
                                // stops integer division from truncating every step except the
                                // last to 0.
                                progress.Progress((int)(((decimal)(checks.IndexOf(test) + 1) / (decimal)checks.Count) * 100),
                                    string.Format(ResourceStrings.GetLocalizedText22(), CultureResources.GetString(test.GetDescription())));
                                try
                                {
                                    // The same command object goes to every check. Any exception a
                                    // check throws is discarded, so later checks still run.
                                    test.ExecuteForConnection(conn, command, mDiagnosticId);
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                }
                // Reports 100 even when checks were skipped or threw.
                progress.Progress(100, $"Process ready.");
            }
        }
        /// <summary>
        /// Passes the command and run id to each check's ExecuteOnCommand, then deletes the
        /// diagnostics row for that id. Every exception is swallowed, so Dispose never throws from
        /// here. Without a prior run, the delete targets id 0, or -1 if the procedure call failed.
        /// </summary>
        public void CleanUp()
        {
            try
            {
                using (IDbCommand command = mDbConnection.CreateCommand())
                {
                    foreach (var test in checks)
                    {
                        try
                        {
                            test.ExecuteOnCommand(command, mDiagnosticId);
                        }
                        catch (Exception) { }
                    }
                    command.Parameters.Clear();
                    command.CommandText = $"delete from diagnostics where diagnosticat = {mDiagnosticId}";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Loads the settings of the panel's newest run (highest testat) into mParameters and
        /// returns that run's id. When the panel has no run it returns 0 and leaves mParameters
        /// untouched. It does not change mDiagnosticId, so CreateReport still reports the run from
        /// ExecuteDiagnostics.
        /// </summary>
        public int GetLastReportInfo(int panelId)
        {
            using (IDbCommand comm = mDbConnection.CreateCommand())
            {
                comm.CommandText = @"SELECT diagnosticat, maindeltat, minideltat, description,
					                        executedin_diagaddon, testpwrmaxloadat, testpwrfullreportat,
					                        testpwrmaxloadsuppt, testpwrfullreportsuppt, testpwrmvmaxloadsuppt,
					                        testpwrshrtcircsuppt, testpwrshrtcircmv, testpwreqrepairfirmware, testpwraussuppt
				                         FROM
					                        diagnostics
				                         WHERE
					                        panelinstallat = " + panelId + @"
                                            ORDER BY
                                                testat DESC
                                            LIMIT 1
                                        ";
                int diag = -1;
                using (var reader = comm.ExecuteReader())
                {
                    if (!reader.Read())
                        return 0;
                    // The dictionary is cleared before Add, because Add throws on keys that
                    // already exist. Any extra keys added earlier are lost.
                    mParameters.Clear();
                    diag = Convert.ToInt32(reader["diagnosticat"]);
                    mParameters.Add("MainDeltaAT", reader["maindeltat"]);
                    mParameters.Add("MiniDeltaAT", reader["minideltat"]);
                    mParameters.Add("Description", reader["description"]);
                    mParameters.Add("ExecutedInDiagAddOn", reader["executedin_diagaddon"]);
                    mParameters.Add("TestPWRMaxLoadSup", reader["testpwrmaxloadat"]);
                    mParameters.Add("TestPWRFullReportSup", reader["testpwrfullreportat"]);
                    mParameters.Add("TestPWRMaxLoadSupPT", reader["testpwrmaxloadsuppt"]);
                    mParameters.Add("TestPWRFullReportSupPT", reader["testpwrfullreportsuppt"]);
                    mParameters.Add("TestPWRMVFullReportSupPT", reader["testpwrmvmaxloadsuppt"]);
                    mParameters.Add("TestPWRShrtCircSupPT", reader["testpwrshrtcircsuppt"]);
                    mParameters.Add("TestPWRShrtCircMV", reader["testpwrshrtcircmv"]);
                    mParameters.Add("TestPWREqRepairFW", reader["testpwreqrepairfirmware"]);
                }
                return diag;
            }
        }
        /// <summary>
        /// Uses Add, so it must only run on an empty dictionary, otherwise it throws
        /// ArgumentException.
        /// </summary>
        private void DefaultParamInsert()
        {
            mParameters.Add("MainDeltaAT", 0);
            mParameters.Add("MiniDeltaAT", 3000);
            mParameters.Add("Description", "DEFAULT");
            mParameters.Add("ExecutedInDiagAddOn", 1);
            mParameters.Add("TestPWRMaxLoadSup", 10000);
            mParameters.Add("TestPWRFullReportSup", 14000);
            mParameters.Add("TestPWRMaxLoadSupPT", 0);
            mParameters.Add("TestPWRFullReportSupPT", 3000);
            mParameters.Add("TestPWRMVFullReportSupPT", 0);
            mParameters.Add("TestPWRShrtCircSupPT", 0);
            mParameters.Add("TestPWRShrtCircMV", 0);
            mParameters.Add("TestPWREqRepairFW", 0);
        }
        /// <summary>
        /// Reads the diagnostics row that controlpanels2 row 10 points to through DefaultVarValueAT
        /// and uses it as the default settings. When no row matches, it returns without touching
        /// mParameters.
        /// </summary>
        public void FillDefaultDiagnosticParams()
        {
            using (IDbCommand comm = mDbConnection.CreateCommand())
            {
                comm.CommandText = @"SELECT maindeltat, minideltat, description,
					executedin_diagaddon, testpwrmaxloadat, testpwrfullreportat,
					testpwrmaxloadsuppt, testpwrfullreportsuppt, testpwrmvmaxloadsuppt,
					testpwrshrtcircsuppt, testpwrshrtcircmv, testpwreqrepairfirmware, testpwraussuppt
				 FROM
					diagnostics
					WHERE diagnosticat = (SELECT DefaultVarValueAT FROM controlpanels2 WHERE controlpanels2id = 10 LIMIT 1)";
                using (var reader = comm.ExecuteReader())
                {
                    if (!reader.Read())
                        return;
                    mParameters.Clear();
                    // The row then overwrites all twelve keys, so in this method the inserted
                    // values only establish the key set.
                    DefaultParamInsert();
                    mParameters["MainDeltaAT"] = reader["maindeltat"];
                    mParameters["MiniDeltaAT"] = reader["minideltat"];
                    mParameters["Description"] = reader["description"];
                    mParameters["ExecutedInDiagAddOn"] = reader["executedin_diagaddon"];
                    mParameters["TestPWRMaxLoadSup"] = reader["testpwrmaxloadat"];
                    mParameters["TestPWRFullReportSup"] = reader["testpwrfullreportat"];
                    mParameters["TestPWRMaxLoadSupPT"] = reader["testpwrmaxloadsuppt"];
                    mParameters["TestPWRFullReportSupPT"] = reader["testpwrfullreportsuppt"];
                    mParameters["TestPWRMVFullReportSupPT"] = reader["testpwrmvmaxloadsuppt"];
                    mParameters["TestPWRShrtCircSupPT"] = reader["testpwrshrtcircsuppt"];
                    mParameters["TestPWRShrtCircMV"] = reader["testpwrshrtcircmv"];
                    mParameters["TestPWREqRepairFW"] = reader["testpwreqrepairfirmware"];
                }
            }
        }
        /// <summary>
        /// Merges the given entries: existing keys take the new value and missing keys are added.
        /// Keys not in data are kept.
        /// </summary>
        public void ExtendDiagnosticParams(Dictionary<string, object> data)
        {
            foreach (string key in data.Keys)
            {
                if (mParameters.ContainsKey(key))
                {
                    mParameters[key] = data[key];
                }
                else
                {
                    mParameters.Add(key, data[key]);
                }
            }
        }
        /// <summary>
        /// Reads alternating key/value pairs, keyed by ToString. For example, {"MiniDeltaAT", 2500,
        /// "Description", "x"} sets two entries. An odd length makes the last data[i + 1] throw
        /// IndexOutOfRangeException.
        /// </summary>
        public void ExtendDiagnosticParams(object[] data)
        {
            for (int i = 0; i < data.Length; i += 2)
            {
                if (mParameters.ContainsKey(data[i].ToString()))
                {
                    mParameters[data[i].ToString()] = data[i + 1];
                }
                else
                {
                    mParameters.Add(data[i].ToString(), data[i + 1]);
                }
            }
        }
        /// <summary>
        /// Builds the XML report for the last run in memory and returns its bytes. It must be
        /// called before Dispose, which deletes that run's data.
        /// </summary>
        public byte[] CreateReport()
        {
            int diag = mDiagnosticId;
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "    ";
            settings.CloseOutput = false;

            using (MemoryStream stream = new MemoryStream())
            {
                // The writer is disposed before stream.ToArray, which flushes its buffered output
                // into the stream.
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("XmlDiagAddOn");
                    writer.WriteStartElement("Header");
                    writer.WriteStartElement("DAOVersion");
                    writer.WriteAttributeString("Type", "Diagnostics AddOn");
                    writer.WriteValue("3.2.0.0947");
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteStartElement("Diagnostincs");
                    // The header elements and then the report writer's output go inside this
                    // element; the report writer gets its own command.
                    WriteHeader(diag, writer);
                    using (IDbCommand cmd = mDbConnection.CreateCommand())
                        reportWriter.WriteReport(writer, cmd, diag);

                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                return stream.ToArray();
            }
        }
        /// <summary>
        /// Writes the date text, the panel name and account code for mPanelId, and the hardware
        /// version when one is found.
        /// </summary>
        internal void WriteHeader(int diag_id, XmlWriter writer)
        {
            WriteTextElement(writer, "Date_Extended", ResourceStrings.GetLocalizedText20());
            WriteTextElement(writer, "XmlHeader",
                    ResourceStrings.GetLocalizedText35() + "=\"" + mAccountCodeHelper.GetPanelName(mPanelId)
                    + "\"," + ResourceStrings.GetLocalizedText34() + "=\"" + mAccountCodeHelper.GetPanelAccountCode(mPanelId));
            using (IDbCommand comm = mDbConnection.CreateCommand())
            {
                // Resolves the hardware version through the panel's install row. Convert.ToString
                // turns null or DBNull into an empty string, so the Version element is skipped in
                // those cases.
                comm.CommandText = $"select panelversion from panelhwversion where facthwversionat =" +
                                   $"(select hwversionat from panelinstall where panelinstallat = {mPanelId});";
                string version = Convert.ToString(comm.ExecuteScalar());
                if (!string.IsNullOrEmpty(version))
                    WriteTextElement(writer, "Version",
                    string.Format(CultureResources.GetString("AccountProperties.hw_version_Text") + ": {0}", version));
            }
        }
        internal void WriteTextElement(XmlWriter writer, string name, string value)
        {
            writer.WriteStartElement(name);
            writer.WriteValue(value);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Running CleanUp here means disposing the engine deletes the run's stored data.
        /// </summary>
        public void Dispose()
        {
            CleanUp();
        }
    }
    /// <summary>
    /// Helpers for a table held as List&lt;object[]&gt;: entry 0 holds the column names, and each
    /// later entry holds values in the same positions.
    /// </summary>
    public static class DiagnosticsExtensions
    {
        /// <summary>
        /// The index is zero-based over data rows, so index 0 reads data[1]. Names are compared
        /// case-sensitively, and an unknown name returns null.
        /// </summary>
        internal static object GetColumnValue(this List<object[]> data, string name, int index)
        {
            object[] names = data[0];
            int propPos = -1;
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i].ToString().Equals(name, StringComparison.InvariantCulture))
                {
                    propPos = i;
                    break;
                }
            }
            if (propPos == -1)
                return null;
            return data[index + 1][propPos];
        }
        /// <summary>
        /// Array.Resize allocates new arrays, so each list slot is reassigned. The name row gets
        /// columnName and every data row gets defaultValue, which keeps all rows the same width.
        /// </summary>
        internal static void AddColumn(this List<object[]> records, string columnName, object defaultValue)
        {
            object[] values = records[0];
            Array.Resize(ref values, records[0].Length + 1);
            values[values.Length - 1] = columnName;
            records[0] = values;
            for (int i = 1; i < records.Count; i++)
            {
                values = records[i];
                Array.Resize(ref values, records[i].Length + 1);
                values[values.Length - 1] = defaultValue;
                records[i] = values;
            }
        }
        /// <summary>
        /// Unlike GetColumnValue, row indexes the list directly, so row 0 is the name row. An
        /// unknown column name is ignored without error.
        /// </summary>
        internal static void SetColumnValue(this List<object[]> records, string columnName, object value, int row)
        {
            object[] columnNames = records[0];

            int pos = -1;
            for (int i = 0; i < columnNames.Length; i++)
            {
                if (columnNames[i].ToString().Equals(columnName, StringComparison.InvariantCulture))
                {
                    pos = i;
                    break;
                }
            }

            if (pos != -1)
            {
                object[] newValues = records[row];
                newValues[pos] = value;
                records[row] = newValues;
            }
        }
    }
}
