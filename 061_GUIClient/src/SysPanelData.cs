using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalroLin;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using GUIClient.Properties;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace GUIClient
{
    /// <summary>
    /// A structure holding information about device rowid, name, location and customer
    /// </summary>
    internal class SysPanelData
    {
        #region private variables
        
        /// <summary>
        /// Never null: the DeviceBinData setter swaps a null value for an empty DeviceBin, so
        /// readers can use it without a null check.
        /// </summary>
        private DeviceBin deviceBin = new DeviceBin();

        private ProgressControl progress = new ProgressControl();

        #endregion private variables

        #region internal variables

        internal int RegistrationCounter;

        internal UdAsyncState AsyncState { get; set; }

        internal int CommServiceId { get; set; }

        internal Uri ConnectionActivator { get; set; }

        internal string AccountSnapshot { get; set; }

        internal int Category { get; set; }

        internal NameIdPair Customer { get; private set; }

        /// <summary>
        /// If the panel is already opened in a GUI view, this will hold information about the device instance, both the view and the
        /// UD Plugin Framework device
        /// </summary>
        internal DeviceBin DeviceBinData
        {
            // Callers get a clone, so changing the returned DeviceBin does not change the stored
            // one. To replace it, assign through the setter.
            get
            {
                // ReSharper disable once UnusedVariable
                var dummy = deviceBin;
                return deviceBin.Clone();
            }
            // Assigning null stores an empty DeviceBin instead, which keeps the field non-null.
            set => deviceBin = value ?? new DeviceBin();
        }

        internal ServiceDeviceInfo DeviceInfo { get; set; }

        internal UdDeviceState DeviceState { get; set; }

        internal int? Id { get; private set; }

        internal bool IsActive => Progress.Active;

        internal string Location { get; set; }

        internal string Name { get; set; }

        internal string Notes { get; set; }

        internal Guid PanelType { get; private set; }

        internal PluginData PluginData { get; set; }

        internal ProgressControl Progress => progress;

        internal NameIdPair Site { get; set; }

        internal IList<TagData> Tags { get; set; }

        #endregion internal variables

        #region static methods

        /// <summary>
        /// Adds the specified tag to the panel
        /// </summary>
        /// <param name="appDbFactory">The database connection factory</param>
        /// <param name="panel">The target panel</param>
        /// <param name="tag">The tag</param>
        internal static void AddTag(IUdDbConnectionFactory appDbFactory, SysPanelData panel, TagData tag)
        {
            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                // IF NOT EXISTS stops the same panel/tag pair from being inserted twice, so
                // calling this repeatedly is harmless.
                command.CommandText =
                        "IF NOT EXISTS (SELECT PANEL_ID FROM SYS_PANEL_TAGS WHERE PANEL_ID = @PANEL_ID AND TAGS_ID = @TAGS_ID) " +
                        "    INSERT INTO [SYS_PANEL_TAGS] ([PANEL_ID], [TAGS_ID]) VALUES (@PANEL_ID, @TAGS_ID); ";

                // panel.Id must already be set. StorePanelData calls this only after the insert
                // has assigned it.
                command.AddParameter("@PANEL_ID", DbType.Int32).Value = panel.Id;
                command.AddParameter("@TAGS_ID", DbType.Int32).Value = tag.Id;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Retrieves the panel identifier of the device with a specific physical identifier
        /// </summary>
        /// <param name="appDbFactory">Database connection factory</param>
        /// <param name="physicalIdentifier">Requested device identifier</param>
        /// <returns>On success, this method returns the device identifier. Otherwise, this method returns null.</returns>
        internal static int? AssignedDeviceIdentifier(IUdDbConnectionFactory appDbFactory, Guid physicalIdentifier)
        {
            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT [PANEL_ID] FROM [SYS_PANEL_UUID] WHERE [UUID]=@GUID";
                command.AddParameter("@GUID", DbType.Guid).Value = physicalIdentifier;
                // ExecuteScalar returns null when no row matches, which the cast turns into a null
                // int?.
                return (int?)command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Creates a new device with a unique displayed name based on the specified name
        /// </summary>
        /// <param name="appDbFactory">The database connection factory</param>
        /// <param name="panelName">The requested panel name</param>
        /// <param name="panelType">The panel type</param>
        /// <returns>The identifier of the new device</returns>
        internal static int CreateDevice(IUdDbConnectionFactory appDbFactory, string panelName, int panelType)
        {
            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            using (IDbTransaction transaction = connection.BeginTransaction())
            {
                // Set only after the last statement succeeds. Any exception before that leaves it
                // false, and the finally block then rolls back the insert.
                bool transactionCommitting = false;
                try
                {
                    command.Transaction = transaction;
                    // One command is reused for the name search and then the insert. @name is
                    // bound once here and its value is swapped before the insert.
                    IDbDataParameter pName = command.AddParameter("@name", DbType.String, 50);
                    pName.Value = panelName;
                    command.AddParameter("@type", DbType.Int16).Value = panelType;

                    // A prefix match brings back the base name and every name that starts with it,
                    // so the loop below can pick the first free suffix locally without another
                    // query.
                    command.CommandText = "SELECT DISTINCT DISPLAYED_NAME FROM $DEVICES$ WHERE DISPLAYED_NAME LIKE @name + '%'";
                    // Comparison ignores case, so "panel" is treated as taken when "Panel" exists.
                    // The suffix search follows the same rule.
                    HashSet<string> names = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        int ordDisplayedName = reader.GetOrdinal("DISPLAYED_NAME");
                        while (reader.Read())
                        {
                            names.Add(reader.GetString(ordDisplayedName));
                        }
                    }

                    // Suffixes start at 1. For example, if "Panel" and "Panel 1" exist, the new
                    // name is "Panel 2". If "Panel" is free, it is used with no suffix.
                    int ixNew = 1;
                    string displayedName = panelName;
                    while (names.Contains(displayedName))
                    {
                        displayedName = string.Format("{0} {1}", panelName, ixNew++);
                    }

                    pName.Value = displayedName;
                    command.CommandText = "INSERT INTO $DEVICES$ (DISPLAYED_NAME, TYPE) VALUES (@name, @type)";
                    command.ExecuteNonQuery();

                    // Runs on the same connection and transaction as the insert, so it returns the
                    // identity the insert just produced.
                    command.CommandText = "SELECT @@IDENTITY";
                    object deviceId = command.ExecuteScalar();

                    transactionCommitting = true;
                    return Convert.ToInt32(deviceId);
                }
                finally
                {
                    // Parameters are cleared before commit or rollback in both the success and the
                    // failure path.
                    command.Parameters.Clear();
                    if (transactionCommitting) transaction.Commit();
                    else transaction.Rollback();
                }
            }
        }

        /// <summary>
        /// Validates the device identifier
        /// </summary>
        /// <param name="appDbFactory">The database connection factory</param>
        /// <param name="log">The log</param>
        /// <param name="deviceLocker">String interface for the device locker database</param>
        /// <param name="physicalIdentifier">The device identifier to check</param>
        /// <returns>true if the specific device is already assigned to a device instance, false otherwise</returns>
        internal static bool DeviceAlreadyAssigned(IUdDbConnectionFactory appDbFactory, ILog log, IDeviceLocker deviceLocker, Guid physicalIdentifier)
        {
            // Returns true for any assigned device, locked or not. The lock state only decides
            // which message is logged.
            int? assignedDeviceId = AssignedDeviceIdentifier(appDbFactory, physicalIdentifier);
            if (assignedDeviceId.HasValue)
            {
                if (deviceLocker.IsDeviceLocked(assignedDeviceId.Value))
                {
                    string panelName = GetPanelName(appDbFactory, assignedDeviceId.Value);
                    log.Add(new LogEvent(983090, Program.ApplicationPlugin, UdLogSeverity.Error, string.Format(Resources.PanelLocked, panelName)));
                }
                else
                {
                    log.Add(new LogEvent(983089, Program.ApplicationPlugin, UdLogSeverity.Error, Resources.DeviceAlreadyAssigned));
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a list of panel identifiers that match the specified condition
        /// </summary>
        /// <param name="appDbFactory">The database connection factory</param>
        /// <param name="sql">The sql query</param>
        /// <param name="paramName">The parameter name</param>
        /// <param name="paramValue">The parameter value</param>
        /// <returns>A collection of panel identifiers that match the specified query</returns>
        internal static List<int> GePanelIdList(IUdDbConnectionFactory appDbFactory, string sql, string paramName, string paramValue)
        {
            List<int> panelIdList = new List<int>();
            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                // With no SQL, all device IDs are returned ordered by displayed name. Custom SQL
                // must put an integer ID in its first column.
                if (sql == null) command.CommandText = "SELECT ID FROM $DEVICES$ ORDER BY DISPLAYED_NAME";
                else
                {
                    // The single parameter is added only when a name is given, so custom SQL may
                    // also have no parameters.
                    if (paramName != null) command.AddParameter(paramName, DbType.String).Value = paramValue;
                    command.CommandText = sql;
                }
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read()) panelIdList.Add(reader.GetInt32(0));
                }
            }

            return panelIdList;
        }

        /// <summary>
        /// Returns the configured account codes for a given collection of panel device identifiers.
        /// </summary>
        /// <param name="appDbFactory">Interface to database connection factory</param>
        /// <param name="failureLog">Rolling log for verbose data</param>
        /// <param name="log">The log</param>
        /// <param name="deviceIdentifiers">A collection of device identifiers</param>
        /// <returns>A dictionary with the found panel identifiers and their respective account code</returns>
        internal static IDictionary<int, string> GetPanelAccountCodes(IUdDbConnectionFactory appDbFactory, IUdFailureLog failureLog, ILog log, IEnumerable<int> deviceIdentifiers)
        {
            Dictionary<int, string> accountCodes = new Dictionary<int, string>();
            // Duplicates are dropped. Each identifier becomes a named parameter, and a repeated
            // name would clash.
            List<int> distinctList = deviceIdentifiers.Distinct().ToList();
            // Empty input returns an empty dictionary without opening a connection.
            if (distinctList.Any())
            {
                string csPanelIdentifiers = string.Join(",", distinctList.Select(n => n.ToString()));
                try
                {
                    using (IDbConnection connection = appDbFactory.CreateConnection())
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        List<string> paramIdList = new List<string>();
                        foreach (int panelIdentifier in distinctList)
                        {
                            // A '-' cannot appear in a parameter name, so negative identifiers use
                            // an M prefix. For example, 5 becomes @P5 and -3 becomes @M-3 is
                            // avoided by writing @M-3 only through the format with the sign. The
                            // P/M prefix keeps 3 and -3 from sharing a name.
                            string paramId = panelIdentifier >= 0 ? string.Format("@P{0}", panelIdentifier) : string.Format("@M{0}", panelIdentifier);
                            paramIdList.Add(paramId);
                            command.AddParameter(paramId, DbType.Int32).Value = panelIdentifier;
                        }
                        // Only parameter names are joined into the SQL text. The identifier values
                        // travel as parameters.
                        command.CommandText = "select C.PANEL_ID, C.PANEL_CODE from $DEVICES$ P join SYS_PANEL_CODE C on P.ID=C.PANEL_ID where P.[ID] IN (" + string.Join(",", paramIdList) + ")";
                        using (IDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                int panelId = reader.GetInt32(0);
                                string accountCode = reader.GetString(1);
                                // Add throws if a panel has more than one code row. The catch
                                // below then logs it and returns whatever was collected before the
                                // throw.
                                accountCodes.Add(panelId, accountCode);
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    if (failureLog.LogOn) failureLog.Write(string.Format("GUIClient.SysPanelData.GetPanelAccountCode( {0} ) FAILED. Exception: {1}", csPanelIdentifiers, x));
                    var exceptionEvent = new LogEvent(15345666, log.DefaultComponent, UdLogSeverity.Error, x);
                    log.Add(exceptionEvent);
                }
            }

            return accountCodes;
        }

        /// <summary>
        /// Returns the configured account code for a given panel device identifier.
        /// </summary>
        /// <param name="appDbFactory">Interface to database connection factory</param>
        /// <param name="failureLog">Rolling log for verbose data</param>
        /// <param name="log">The log</param>
        /// <param name="deviceIdentifier">Identifier of the device we want to retrieve their account code</param>
        /// <returns>On success, this method shall return the account code. This method shall return null in any other situation.</returns>
        internal static string GetPanelAccountCode(IUdDbConnectionFactory appDbFactory, IUdFailureLog failureLog, ILog log, int deviceIdentifier)
        {
            try
            {
                string accountCode;
                // Range(deviceIdentifier, 1) yields exactly one element, the identifier itself. If
                // no code exists for it, the result is null.
                return GetPanelAccountCodes(appDbFactory, failureLog, log, Enumerable.Range(deviceIdentifier, 1)).TryGetValue(deviceIdentifier, out accountCode) ? accountCode : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieves all the information about a specific panel from database
        /// </summary>
        /// <param name="appDbFactory">Connection factory to database</param>
        /// <param name="plugins">List of plugins in the current session</param>
        /// <param name="panelId">The physical identifier of the panel we want to retrieve</param>
        /// <returns>The panel device information structure. If the panel identifier is not in database or something failed, this method shall return null</returns>
        internal static SysPanelData GetPanelData(IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, int panelId)
        {
            try
            {
                SysPanelData panelInfo = null;
                using (IDbConnection connection = appDbFactory.CreateConnection())
                using (IDbCommand command = connection.CreateCommand())
                {
                    // Left joins keep a panel that has no plugin, site, customer, code or
                    // category. The absent columns come back as DBNull.
                    command.CommandText = @"
SELECT
    D.ID, D.DISPLAYED_NAME, D.LOCATION, D.NOTES,
    P.CLASS,
    S.ID, S.NAME,
    C.ID, C.FULL_NAME,
    A.PANEL_CODE,
	CAT.CATEGORY_ID
FROM $DEVICES$ D
LEFT JOIN $PLUGINS$ P ON D.TYPE=P.ID
LEFT OUTER JOIN SYS_SITE_PANEL SP ON SP.PANEL_ID=D.ID
LEFT OUTER JOIN SYS_SITE S ON SP.SITE_ID=S.ID
LEFT OUTER JOIN SYS_CUSTOMER_SITE CS ON CS.SITE_ID=S.ID
LEFT OUTER JOIN SYS_CUSTOMER C ON C.ID=CS.CUSTOMER_ID
LEFT OUTER JOIN SYS_PANEL_CODE A ON A.PANEL_ID=D.ID
LEFT OUTER JOIN PANEL_CATEGORY CAT ON CAT.PANEL_ID=D.ID
WHERE D.ID=@ID
";
                    command.AddParameter("@ID", DbType.Int32).Value = panelId;
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // Only the first row is read. If the joins produce several rows for one
                        // panel, the rest are ignored.
                        if (reader.Read())
                        {
                            // A site or customer with a null name becomes an empty string, not a
                            // null pair. The pair is null only when its ID column is null.
                            panelInfo = new SysPanelData
                            {
                                Id = reader.GetInt32(0),
                                Name = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                                Location = !reader.IsDBNull(2) ? reader.GetString(2) : null,
                                Notes = !reader.IsDBNull(3) ? reader.GetString(3) : null,
                                PanelType = reader.GetGuid(4),
                                PluginData = plugins.GetPlugin(reader.GetGuid(4)),
                                Site = !reader.IsDBNull(5) ? new NameIdPair(!reader.IsDBNull(6) ? reader.GetString(6) : string.Empty, reader.GetInt32(5)) : null,
                                Customer = !reader.IsDBNull(7) ? new NameIdPair(!reader.IsDBNull(8) ? reader.GetString(8) : string.Empty, reader.GetInt32(7)) : null,
                                AccountSnapshot = !reader.IsDBNull(9) ? reader.GetString(9) : null,
                                Category = !reader.IsDBNull(10) ? reader.GetInt32(10) : 0
                            };
                        }
                    }
                }

                return panelInfo;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the configured device name for a given panel device identifier.
        /// </summary>
        /// <param name="appDbFactory">Interface to database connection factory</param>
        /// <param name="deviceIdentifier">Identifier of the device we want to retrieve their configured name</param>
        /// <returns>On success, this method shall return the panel name. This method shall return an empty string in any other situation.</returns>
        internal static string GetPanelName(IUdDbConnectionFactory appDbFactory, int deviceIdentifier)
        {
            try
            {
                using (IDbConnection connection = appDbFactory.CreateConnection())
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT [DISPLAYED_NAME] FROM $DEVICES$ WHERE [ID]=@ID";
                    command.AddParameter("@ID", DbType.Int32).Value = deviceIdentifier;
                    // No matching row gives null. Only an exception gives the empty string.
                    return (string)command.ExecuteScalar();
                }
            }
            catch
            {
                // Any database failure is reported as an empty name, not an exception.
                return string.Empty;
            }
        }

        /// <summary>
        /// Retrieves the names of a set of panels
        /// </summary>
        /// <param name="appDbFactory">Connection factory to database</param>
        /// <param name="deviceIndentifiers">A collection of device identifiers</param>
        /// <returns>A dictionary with the names of the requested panels</returns>
        internal static IDictionary<int, string> GetDeviceNames(IUdDbConnectionFactory appDbFactory, IEnumerable<int> deviceIndentifiers)
        {
            Dictionary<int, string> deviceNames = new Dictionary<int, string>();
            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                List<string> paramIdList = new List<string>();
                foreach (int panelIdentifier in deviceIndentifiers.Distinct())
                {
                    // Parameter names come from the running count (@P0, @P1, ...), so they hold no
                    // dependency on the identifier values or their sign.
                    string paramId = string.Format("@P{0}", paramIdList.Count);
                    paramIdList.Add(paramId);
                    command.AddParameter(paramId, DbType.Int32).Value = panelIdentifier;
                }
                // With no identifiers, no query is run and an empty dictionary is returned.
                if (paramIdList.Any())
                {
                    command.CommandText = "SELECT ID, DISPLAYED_NAME FROM $DEVICES$ WHERE [ID] IN (" + string.Join(", ", paramIdList) + ")";
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        int ordinalId = reader.GetOrdinal("ID");
                        int ordinalName = reader.GetOrdinal("DISPLAYED_NAME");
                        while (reader.Read())
                        {
                            int panelId = reader.GetInt32(ordinalId);
                            string panelName = reader.GetString(ordinalName);
                            deviceNames.Add(panelId, panelName);
                        }
                    }
                }
            }

            return deviceNames;
        }

        /// <summary>
        /// Returns the current tags assigned to the specified panel
        /// </summary>
        /// <param name="appDbFactory">Connection factory to database</param>
        /// <param name="panelId">The physical panel identifier</param>
        /// <returns>A list of current tags assigned to the specified panel</returns>
        internal static List<TagData> GetTags(IUdDbConnectionFactory appDbFactory, int panelId)
        {
            List<TagData> tags = new List<TagData>();
            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT T.ID, T.TAG FROM SYS_TAGS T JOIN SYS_PANEL_TAGS PT ON T.ID = PT.TAGS_ID WHERE PT.PANEL_ID = @id";
                command.AddParameter("@id", DbType.Int32).Value = panelId;
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        TagData tag = new TagData(reader.GetInt32(0), reader.GetString(1));
                        tags.Add(tag);
                    }
                }
            }

            return tags;
        }

        /// <summary>
        /// Queries the database for the selected panel data and updates it.
        /// </summary>
        /// <param name="appDbFactory">Connection factory to database</param>
        /// <param name="panelList">Panels selected</param>
        internal static void RefreshPanelData(IUdDbConnectionFactory appDbFactory, IDictionary<int, SysPanelData> panelList)
        {
            // These are panel identifiers. ReadPanelSiteList takes panel IDs and its result is
            // keyed by panel ID, as the lookup below relies on.
            IEnumerable<int> siteIds = panelList.Where(p => p.Value != null && p.Value.Id.HasValue).Select(p => p.Value.Id.Value).Distinct();

            Dictionary<int, SiteData> siteList =
                    SiteData.ReadPanelSiteList(appDbFactory, siteIds).ToDictionary(ps => ps.Key, ps => ps.Value);

            // Customers are looked up from the site IDs found for the panels. The resulting
            // dictionary is indexed by site ID below.
            IEnumerable<int> customerIds = siteList.Values.Where(site => site != null && site.Id.HasValue).Select(site => site.Id.Value).Distinct();
            Dictionary<int, CustomerData> customerList =
                    CustomerData.ReadSiteCustomerNames(appDbFactory, customerIds).ToDictionary(sc => sc.Key, sc => sc.Value);

            foreach (KeyValuePair<int, SysPanelData> panelKey in panelList)
            {
                SysPanelData dt = panelKey.Value;

                //Retrieve the site information
                SiteData siteData;
                // A panel keeps a site only when it has an ID, the lookup finds it, and the site
                // itself has an ID. Otherwise Site is cleared.
                dt.Site = panelKey.Value.Id.HasValue && siteList.TryGetValue(panelKey.Value.Id.Value, out siteData) && siteData != null && siteData.Id.HasValue ?
                              new NameIdPair(siteData.Name, siteData.Id ?? 0) : null;

                //Retrieve the customer information
                if (panelKey.Value.Site == null) panelKey.Value.Customer = null;
                else
                {
                    // The indexer throws if a site has no entry in customerList.
                    CustomerData customerInfo = customerList[panelKey.Value.Site.Id];
                    panelKey.Value.Customer = new NameIdPair(customerInfo.FullName, customerInfo.Id ?? 0);
                }
            }
        }

        /// <summary>
        /// Removes a device
        /// </summary>
        /// <param name="appDbFactory">The database connection factory</param>
        /// <param name="deviceId">The device identifier of the device to remove</param>
        internal static void RemoveDevice(IUdDbConnectionFactory appDbFactory, int deviceId)
        {
            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "DELETE FROM $DEVICES$ WHERE ID=@DEVICE";
                command.AddParameter("@DEVICE", DbType.Int32).Value = deviceId;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Stores panel parameters into database
        /// </summary>
        /// <param name="appDbFactory">Connection factory to database</param>
        /// <param name="panel">Panel to store</param>
        /// <param name="skipSite">If true, the site assigment is not updated</param>
        /// <returns>On success, this method returns the device id. On error, the method returns zero.</returns>
        internal static int StorePanelData(IUdDbConnectionFactory appDbFactory, SysPanelData panel, bool skipSite)
        {
            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbTransaction transaction = connection.BeginTransaction())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                // Empty strings are stored as NULL, the same as null values.
                command.AddParameter("@NAME", DbType.String).Value = !string.IsNullOrEmpty(panel.Name) ? panel.Name : (object)DBNull.Value;
                command.AddParameter("@LOCATION", DbType.String).Value = !string.IsNullOrEmpty(panel.Location) ? panel.Location : (object)DBNull.Value;
                command.AddParameter("@TYPE", DbType.Int16).Value = panel.PluginData.PluginIdentifier;
                command.AddParameter("@NOTES", DbType.String).Value = !string.IsNullOrEmpty(panel.Notes) ? panel.Notes : (object)DBNull.Value;

                int nRows = 0;
                // An existing ID is updated first. If no row changed, because the ID is gone or
                // was never set, a new row is inserted and gets a new ID.
                if (panel.Id.HasValue)
                {
                    command.AddParameter("@CPId", DbType.Int32).Value = panel.Id;
                    command.CommandText =
                                 " UPDATE $DEVICES$" +
                                 "    SET [DISPLAYED_NAME] = @NAME" +
                                 "        ,[LOCATION] = @LOCATION" +
                                 "        ,[NOTES] = @NOTES" +
                                 "        ,[TYPE] = @TYPE" +
                                 "     WHERE ID = @CPId";
                    nRows = command.ExecuteNonQuery();
                }

                if (nRows == 0 || !panel.Id.HasValue)
                {
                    command.CommandText =
                                "INSERT INTO $DEVICES$" +
                                "       ([DISPLAYED_NAME]" +
                                "        ,[LOCATION]" +
                                "        ,[NOTES]" +
                                "        ,[TYPE])" +
                                "     VALUES" +
                                "        (@NAME" +
                                "        ,@LOCATION" +
                                "        ,@NOTES" +
                                "        ,@TYPE); ";
                    if (command.ExecuteNonQuery() == 1)
                    {
                        command.CommandText = "SELECT @@IDENTITY";
                        // Overwrites panel.Id with the new identity, so the caller's object points
                        // at the inserted row.
                        panel.Id = Convert.ToInt32(command.ExecuteScalar());
                    }
                }

                // The device parameters are cleared so UpdatePanelCategory can add @PANEL and
                // @CATEGORY on the same command and transaction.
                command.Parameters.Clear();
                // Category is written inside the device transaction. If it fails, the device
                // insert or update is rolled back and 0 is returned.
                if (!UpdatePanelCategory(command, panel.Id ?? 0, panel.Category))
                {
                    transaction.Rollback();
                    return 0;
                }

                transaction.Commit();
            }

            // Tags and site are written on separate connections after the commit, so they are not
            // undone if a later step fails.
            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                // Tags are replaced, not merged: all existing links are deleted, then the current
                // list is added. A null Tags list leaves the panel with no tags.
                command.CommandText = "DELETE FROM SYS_PANEL_TAGS WHERE PANEL_ID=@PANEL_ID";
                command.AddParameter("@PANEL_ID", DbType.Int32).Value = panel.Id;
                command.ExecuteNonQuery();
            }

            if (panel.Tags != null)
            {
                foreach (TagData tagItem in panel.Tags)
                {
                    AddTag(appDbFactory, panel, tagItem);
                }
            }

            // When skipSite is false, the old site link is always cleared. A null Site then leaves
            // the panel unassigned.
            if (!skipSite)
            {
                SiteData.ClearPanelSiteAssigment(appDbFactory, panel.Id.Value);
                if (panel.Site != null) SiteData.AddPanelSiteAssigment(appDbFactory, panel.Id.Value, panel.Site.Id);
            }

            return panel.Id ?? 0;
        }

        /// <summary>
        /// categoryId 0 removes the panel's category. Any other value updates the existing row or
        /// inserts one if none exists. Returns false on any exception so the caller can roll back.
        /// </summary>
        private static bool UpdatePanelCategory(IDbCommand command, int panelId, int categoryId)
        {
            try
            {
                if (categoryId == 0)
                {
                    command.CommandText = "DELETE FROM [PANEL_CATEGORY] WHERE [PANEL_ID]=@PANEL";
                    command.AddParameter("@PANEL", DbType.Int32).Value = panelId;
                    command.ExecuteNonQuery();
                }
                else
                {
                    command.CommandText = "UPDATE [PANEL_CATEGORY] SET [CATEGORY_ID] = @CATEGORY WHERE [PANEL_ID]=@PANEL";
                    command.AddParameter("@PANEL", DbType.Int32).Value = panelId;
                    command.AddParameter("@CATEGORY", DbType.Int32).Value = categoryId;
                    // Zero rows updated means the panel had no category row yet.
                    if (command.ExecuteNonQuery() == 0)
                    {
                        command.CommandText = "INSERT INTO [PANEL_CATEGORY] ([PANEL_ID], [CATEGORY_ID]) VALUES (@PANEL, @CATEGORY)";
                        command.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion static methods

        #region internal methods

        /// <summary>
        /// Tries to close the the opened device instance
        /// </summary>
        internal void Close()
        {
            if (DeviceBinData != null) PluginData.Resolve<IUdGuiProvider>().CloseView(DeviceBinData.UdDevice);
        }

        /// <summary>
        /// Informs whether the panel communicates with the panel server
        /// </summary>
        /// <returns>true if the panel communicates with the panel server, false otherwise</returns>
        internal bool IsOnline() => DeviceState != UdDeviceState.Unknown && (DeviceState != UdDeviceState.Offline);

        /// <summary>
        /// Informs whether the panel is performing any kind of server transaction session.
        /// </summary>
        /// <returns>true if the panel is performing a transaction session, false otherwise</returns>
        internal bool IsWorking() => DeviceState == UdDeviceState.Closing || DeviceState == UdDeviceState.Opening ||
                                     DeviceState == UdDeviceState.SendingEvents;

        #endregion internal methods
    }
}
