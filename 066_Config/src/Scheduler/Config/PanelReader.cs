/*
 * Reads and updates the AlarmPanel and SchedulerTask tables through connections from the given
 * factory, with each method opening and disposing its own connection and command. Values go into
 * the SQL as typed parameters added with AddParameter, not into the command text. The list readers
 * catch SqlException, log it when the failure log is on, show the message in a message box and
 * return whatever they collected, so a caller may get a partial or empty list instead of an
 * exception. GetPanelName and the Guid lookups let errors propagate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

namespace Scheduler.Config
{
    public class PanelReader
    {
        /// <summary>
        ///     Retrieves the panels list from database and put their codes into a dictionary
        /// </summary>
        /// <param name="failureLog"></param>
        /// <param name="appDbFactory">The database connection</param>
        /// <param name="emptyCodes">True to get the panels including all registered in database, false for the ones who have codes</param>
        /// <param name="pluginType">Whatever the panel type is or check the plugin type</param>
        /// <param name="category"></param>
        public static List<PanelData> GetFullPanelList(IUdFailureLog failureLog, IUdDbConnectionFactory appDbFactory, bool emptyCodes, int pluginType, int category)
        {
            var panels = new List<PanelData>();
            using (IDbConnection conn = appDbFactory.CreateConnection())
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // Filters are appended in order: Category, then Type, then the Type/1000 test,
                    // with WHERE before the first and AND before the rest. With category 3 and
                    // pluginType 7 the text becomes "... WHERE Category=@CATEGORY AND
                    // Type=@PLUGINTYPE AND convert(int, Type/1000) <> 0 ORDER BY PanelName". With
                    // both at 0 it is the bare SELECT plus ORDER BY, which returns every panel.
                    var cmdString = new StringBuilder("SELECT Id, PanelName, PanelCode, SiteName, Type, CustomerName from AlarmPanel");
                    if (category > 0)
                    {
                        cmdString.Append(" WHERE Category=@CATEGORY");
                        cmd.AddParameter("@CATEGORY", DbType.Int32).Value = category;
                    }
                    // The category clause may have already opened WHERE, so this flag starts
                    // from whether it did.
                    bool mustInsertAnd = category > 0;
                    // A pluginType of zero or below means any type; a positive value must match
                    // Type exactly.
                    if (pluginType > 0)
                    {
                        cmdString.Append(mustInsertAnd ? " AND" : " WHERE");
                        cmdString.Append(" Type=@PLUGINTYPE");
                        cmd.AddParameter("@PLUGINTYPE", DbType.Int32).Value = pluginType;
                        mustInsertAnd = true;
                    }

                    if (category > 0)
                    {
                        cmdString.Append(mustInsertAnd ? " AND" : " WHERE");
                        // Integer division keeps only rows whose Type is at least 1000 in
                        // magnitude: Type 2005 gives 2 and stays, while Type 5 gives 0 and is
                        // dropped. This test is added only together with a category filter.
                        cmdString.Append(" convert(int, Type/1000) <> 0");
                        mustInsertAnd = true;
                    }

                    cmdString.Append(" ORDER BY PanelName");

                    cmd.CommandText = cmdString.ToString();

                    try
                    {
                        using (IDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var panelCode = Convert.ToString(reader["PanelCode"]);
                                // Empty codes are filtered here rather than in SQL.
                                // Convert.ToString reads a NULL column as an empty string, so with
                                // emptyCodes false both NULL and blank codes are skipped.
                                if (string.IsNullOrEmpty(panelCode) && !emptyCodes)
                                {
                                    continue;
                                }
                                var panelData = new PanelData();
                                // A NULL Id or Type cannot be converted by Convert.ToInt32, and
                                // the resulting exception is not a SqlException, so it is not
                                // caught here.
                                panelData.SetId(Convert.ToInt32(reader["Id"]));
                                panelData.PanelName = Convert.ToString(reader["PanelName"]);
                                panelData.PanelCode = panelCode;
                                panelData.SiteName = Convert.ToString(reader["SiteName"]);
                                panelData.Type = Convert.ToInt32(reader["Type"]);
                                panelData.CustomerName = Convert.ToString(reader["CustomerName"]);
                                panels.Add(panelData);
                            }
                        }
                    }
                    catch (SqlException e)
                    {
                        if (failureLog.LogOn) { failureLog.Write($"Caller: PanelReader.GetFullPanelList ; emptyCodes = {emptyCodes} ; pluginType = {pluginType} ; error = {e}"); }
                        MessageBox.Show(e.Message);
                    }
                }
            }
            // After a SqlException this holds the rows read before the failure, possibly none.
            return panels;
        }

        public static string GetPanelName(IUdDbConnectionFactory appDbFactory, int deviceIdentifier)
        {
            using (IDbConnection conn = appDbFactory.CreateConnection())
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT PanelName from AlarmPanel where id=@ID";
                    cmd.AddParameter("@ID", DbType.Int32).Value = deviceIdentifier;
                    // Convert.ToString turns a missing row (null) or a NULL name into an empty
                    // string; database errors are not caught.
                    return Convert.ToString(cmd.ExecuteScalar());
                }
            }
        }

        public static int? GetPanelId(IUdFailureLog failureLog, IUdDbConnectionFactory appDbFactory, string panelCode)
        {
            using (IDbConnection conn = appDbFactory.CreateConnection())
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // TOP 1 returns a single id when several panels share the code. Which one is
                    // returned is not fixed, since there is no ORDER BY.
                    cmd.CommandText = "SELECT TOP 1 Id from AlarmPanel WHERE PanelCode = @PANELCODE";

                    try
                    {
                        cmd.AddParameter("@PANELCODE", DbType.String).Value = panelCode;
                        var value = cmd.ExecuteScalar();
                        // ExecuteScalar gives null when no row matches, and the cast turns that
                        // into a null result.
                        return (int?)value;
                    }
                    catch (SqlException e)
                    {
                        // Unlike the list readers, this only logs and shows no message. The method
                        // then returns null, just as for a missing code.
                        if (failureLog.LogOn) { failureLog.Write($"Caller: GetPanelId(failureLog, appDbFactory, panelCode = {panelCode}; error = {e}"); }
                    }
                }
            }
            return null;
        }

        public static int? GetPanelId(IUdDbConnectionFactory appDbFactory, Guid guid)
        {
            using (IDbConnection conn = appDbFactory.CreateConnection())
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.Parameters.Clear();
                    object value = null;
                    cmd.CommandText = "SELECT Id from AlarmPanel WHERE PanelHwId = @PANELHWID";
                    cmd.AddParameter("@PANELHWID", DbType.Guid).Value = guid;


                    value = cmd.ExecuteScalar();
                    // Null is returned both when no panel has this hardware id and when its Id is
                    // NULL. Convert.ToInt32 also accepts a non-int numeric column.
                    return value != null && value != DBNull.Value ? (int?)Convert.ToInt32(value) : null;
                }
            }
        }
        public static string GetPanelCodeByHardwareID(IUdDbConnectionFactory appDbFactory, Guid panelHwID)
        {
            using (IDbConnection conn = appDbFactory.CreateConnection())
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.Parameters.Clear();
                    object value = null;
                    cmd.CommandText = "SELECT PanelCode from AlarmPanel WHERE PanelHwId = @PANELHWID";
                    cmd.AddParameter("@PANELHWID", DbType.Guid).Value = panelHwID;
                    value = cmd.ExecuteScalar();
                    // No matching row and a NULL PanelCode both give an empty string, so callers
                    // cannot tell them apart.
                    return value == null || value.Equals(DBNull.Value) ? string.Empty : value.ToString();
                }
            }
        }

        public static List<string> GetUsedPanelList(IUdFailureLog failureLog, IUdDbConnectionFactory appDbFactory, long excludeId)
        {
            var usedList = new List<string>();
            using (IDbConnection conn = appDbFactory.CreateConnection())
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // The isnull/upper test drops rows whose code is NULL or empty, and the row
                    // whose id equals excludeId is also left out.
                    cmd.CommandText = "SELECT Id, PanelCode from AlarmPanel where upper(isnull(PanelCode,'')) <> '' AND id <> @ID";
                    cmd.AddParameter("@ID", DbType.Int64).Value = excludeId;

                    try
                    {
                        using (IDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                if (reader["Id"] != DBNull.Value)
                                {
                                    Convert.ToInt32(reader["Id"]);
                                }

                                var panelCode = Convert.ToString(reader["PanelCode"]);
                                // The Contains check keeps each code once, scanning the list for
                                // every row, so a code shared by several panels appears a single
                                // time.
                                if (!usedList.Contains(panelCode))
                                {
                                    usedList.Add(panelCode);
                                }
                            }
                        }
                    }
                    catch (SqlException e)
                    {
                        if (failureLog.LogOn) { failureLog.Write($"Caller: GetUsedPanelList(failureLog, appDbFactory, excludeId = {excludeId}; error = {e}"); }
                        MessageBox.Show(e.Message);
                    }
                }
            }
            return usedList;
        }

        public static List<int> GetUsedPanelIdList(IUdFailureLog failureLog, IUdDbConnectionFactory appDbFactory)
        {
            var usedIdList = new List<int>();
            using (IDbConnection conn = appDbFactory.CreateConnection())
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT Id, PanelCode from AlarmPanel WHERE UPPER(ISNULL(PanelCode,'')) <> ''";
                    try
                    {
                        using (IDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A NULL Id is counted as 0, and the Contains check keeps each id
                                // once.
                                int id = reader["Id"] == DBNull.Value ? 0 : Convert.ToInt32(reader["Id"]);
                                var panelCode = Convert.ToString(reader["PanelCode"]);
                                if (!usedIdList.Contains(id))
                                {
                                    usedIdList.Add(id);
                                }
                            }
                        }
                    }
                    catch (SqlException e)
                    {
                        if (failureLog.LogOn) { failureLog.Write($"Caller: GetUsedPanelIdList(failureLog, appDbFactory, error = {e}"); }
                        MessageBox.Show(e.Message);
                    }
                }
            }
            return usedIdList;
        }

        public static List<string> LoadList(IUdFailureLog failureLog, IUdDbConnectionFactory appDbFactory)
        {
            // A null connection from the factory gives a null result, which callers can tell apart
            // from the empty list returned after a SqlException.
            IDbConnection conn = appDbFactory.CreateConnection();
            if (conn == null)
            {
                return null;
            }

            var list = new List<string>();
            using (conn)
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT Id, PanelCode from AlarmPanel where upper(isnull(PanelCode,'')) <> ''";

                try
                {
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Convert.ToInt32(reader["Id"]);
                            var panelCode = Convert.ToString(reader["PanelCode"]);
                            // Unlike GetUsedPanelList, codes are not deduplicated, so a code held
                            // by two panels appears twice.
                            list.Add(panelCode);
                        }
                    }
                }
                catch (SqlException e)
                {
                    if (failureLog.LogOn) { failureLog.Write($"Caller: PanelReader.LoadList(failureLog, appDbFactory); error = {e}"); }
                    MessageBox.Show(e.Message);
                }
            }

            return list;
        }

        /// <summary>
        ///     Remove the device from the database. Used to remove a Scheduler Panel, in fact.
        ///     The rest of the cleaning of the program will be handled from inside the plugin.
        /// </summary>
        public static void RemoveDevice(IUdFailureLog failureLog, IUdDbConnectionFactory appDbFactory, int deviceIdentifier)
        {
            try
            {
                using (IDbConnection conn = appDbFactory.CreateConnection())
                {
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        // No AlarmPanel row is deleted here. Tasks pointing at the device get
                        // PanelDevice 0, and an id with no tasks updates nothing.
                        cmd.CommandText = "UPDATE SchedulerTask SET PanelDevice = 0 WHERE PanelDevice = @DELETE";
                        cmd.AddParameter("@DELETE", DbType.Int32).Value = deviceIdentifier;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                // Every exception, not just SqlException, is logged and swallowed, so the caller
                // gets no sign of failure.
                if (failureLog.LogOn) { failureLog.Write($"Caller: PanelReader.RemoveDevice(failureLog, appDbFactory, deviceIdentifier = {deviceIdentifier}; error = {e}"); }
            }
        }
    }
}
