/*
 * Manages users shared across all panels of one customer. Each user's index and property values
 * live in the COMMON_USERS_INDEX and COMMON_USERS_PROPS tables, PIN and card rules are checked,
 * and committed changes go to the customer's panels through the plugins that expose
 * IUdCommonUsers. Changes to an existing user take a CommonUserLocker, open a transaction, write
 * rows, send the change to the panels and only then commit, so a panel failure rolls the rows
 * back. Panel membership comes from a per-instance device cache, reloaded when the customer's
 * STAMP column changes; attach and detach bump that stamp. Write-users scheduler tasks carry a
 * per-customer auto-delete reason, which the status queries and the static task checks match or
 * parse.
 */
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using Scheduler.Config;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using ZalvaRel.Tools;

namespace GUIClient.CommonUsers
{
    /// <summary>
    /// One instance serves a single customer id. The settings snapshot and the device cache belong
    /// to that instance, while the two static task collections below are shared by all instances in
    /// the process.
    /// </summary>
    internal class CommonUserService
    {
        /// <summary>
        /// Prefix of the AutoDelete reason on write-users tasks. TaskDeleteReason appends the
        /// customer id, so customer 42 gives "cuwu#42", and IsWriteUsersTask parses the number back
        /// from the text after the prefix.
        /// </summary>
        private const string writeUsersTaskAutoDeletePrefix = "cuwu#";
        /// <summary>
        /// Byte size used for every serialized property value: it is the size of the read buffers
        /// and of each binary parameter. GetBytes copies at most this many bytes, so a stored value
        /// longer than 500 bytes is read back cut to its first 500.
        /// </summary>
        private const int commonUserPropertyDataPrecision = 500;

        private readonly IApplicationTypeId applicationTypeId;
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly IContextFactory contextFactory;
        private readonly IApplicationSession appSession;
        private readonly IUdFailureLog failureLog;
        private readonly IAuthorizationManager authorizationManager;
        private readonly IUdEnvironmentInfo environmentInfo;
        private readonly ILog log;
        private readonly int customerId;
        /// <summary>
        /// Read once in the constructor. The enabled flag, user number range, PIN length and duress
        /// mode come from this snapshot, not from fresh database values.
        /// </summary>
        private readonly CommonUsersSettings settings;
        /// <summary>
        /// Holds (panel id, device type) pairs for the customer, tagged with the STAMP they were
        /// read at. GetDevices replaces the whole cache object whenever the stored stamp differs.
        /// </summary>
        private CommonUserDevicesCache devices;

        internal CommonUserService(IApplicationTypeId applicationTypeId, IUdDbConnectionFactory appDbFactory, IContextFactory contextFactory, IRunningPlugins plugins, IApplicationSession appSession, IUdFailureLog failureLog, IAuthorizationManager authorizationManager, IUdEnvironmentInfo environmentInfo, ILog log, int customerId)
        {
            this.applicationTypeId = applicationTypeId;
            this.appDbFactory = appDbFactory;
            this.contextFactory = contextFactory;
            this.Plugins = plugins;
            this.failureLog = failureLog;
            this.appSession = appSession;
            this.authorizationManager = authorizationManager;
            this.environmentInfo = environmentInfo;
            this.log = log;
            this.customerId = customerId;
            // Settings are fetched from the customer's data once here. Later changes to them take
            // effect only in a new instance.
            this.settings = ConfigurationConfig.Customers.CustomerData.GetCustomerData(appDbFactory, customerId).CommonUsers;
            this.devices = new CommonUserDevicesCache();
        }

        internal IRunningPlugins Plugins { get; }

        internal static CommonUserService ForSite(IApplicationTypeId applicationTypeId, IUdDbConnectionFactory appDbFactory, IContextFactory contextFactory, IRunningPlugins plugins, IApplicationSession appSession, IUdFailureLog failureLog, IAuthorizationManager authorizationManager, IUdEnvironmentInfo environmentInfo, ILog log, int siteId)
        {
            // A null transaction makes the lookup open and dispose its own connection. A site
            // whose customer has no CUSTOMER_COMMON_USERS row yields null instead of a service, so
            // callers must test the result.
            if (TryGetCustomerIdForSiteId(appDbFactory, null, siteId, out int customerId))
            {
                return new CommonUserService(applicationTypeId, appDbFactory, contextFactory, plugins, appSession, failureLog, authorizationManager, environmentInfo, log, customerId);
            }
            return null;
        }

        /// <summary>
        /// Guards both static collections below, which every instance and thread shares.
        /// </summary>
        private static readonly object cs = new object();
        /// <summary>
        /// Ids of write-users tasks that WriteUsers created in this process. IsLocalWriteUserTask
        /// answers from this set.
        /// </summary>
        private static readonly HashSet<int> localCommonUsersTasks = new HashSet<int>();
        /// <summary>
        /// Memo of IsWriteUsersTask answers by task id, negative answers included. Entries are
        /// never removed, so a task's answer is fixed after its first query.
        /// </summary>
        private static readonly Dictionary<int, bool> otherCommonUsersTasks = new Dictionary<int, bool>();

        internal static bool IsLocalWriteUserTask(int taskId)
        {
            lock (cs)
            {
                return localCommonUsersTasks.Contains(taskId);
            }
        }

        /// <summary>
        /// The lock is held across the database lookup on a cache miss, so concurrent callers for
        /// any task id wait on it, and each task id is looked up at most once per process.
        /// </summary>
        internal static bool IsOtherWriteUserTask(IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, IUdFailureLog failureLog, IUdEnvironmentInfo enviromentInfo, int taskId)
        {
            lock (cs)
            {
                if (otherCommonUsersTasks.TryGetValue(taskId, out var isTask))
                {
                    return isTask;
                }
                isTask = IsWriteUsersTask(appDbFactory, plugins, failureLog, enviromentInfo, taskId);
                otherCommonUsersTasks.Add(taskId, isTask);
                return isTask;
            }
        }

        /// <summary>
        /// Takes a raw value, serializes it with the target property's serializer and stores it for
        /// one user. With custom set the value goes to the plugin of the given device; otherwise it
        /// goes to the application's common properties. locked is set only after Acquire returns,
        /// so the finally block never releases a lock it did not get; the other locking methods
        /// follow the same pattern.
        /// </summary>
        internal void ActionUpdateCommonUser(KeyValuePair<int, int> device, int userIndex, bool custom, int dataId, object value)
        {
            var locker = CommonUserLocker.ForEditUser(appDbFactory, appSession, failureLog, authorizationManager, customerId);
            var locked = false;
            try
            {
                locker.Acquire();
                locked = true;
                if (!this.settings.Enabled)
                {
                    throw new InvalidOperationException("The customer do not share user data.");
                }
                // The range comes from the settings snapshot and both ends are inclusive. With a
                // range of 1..100, index 100 passes and 101 throws.
                if (userIndex < this.settings.MinimumUserNumber || userIndex > this.settings.MaximumUserNumber)
                {
                    throw new ArgumentOutOfRangeException("userIndex", userIndex, "The user has index out of range.");
                }
                using (var db = this.appDbFactory.CreateConnection())
                {
                    using (var rt = db.BeginTransaction())
                    {
                        // The device pair must match exactly, panel id and device type together,
                        // so a known panel id paired with another type is rejected.
                        var allDevices = GetDevices(null, rt);
                        if (!allDevices.Contains(device))
                        {
                            throw new InvalidOperationException("The device does not belongs to the customer that share user data.");
                        }

                        // Read user property data
                        var pluginId = custom ? device.Value : applicationTypeId.Value;
                        // For custom data the plugin id is the device type held in the pair's
                        // Value. Single throws unless exactly one listed property has dataId as
                        // its identifier.
                        var property = ListPropertiesForUser(pluginId, userIndex, rt).Single(p => p.Identifier == dataId);

                        // Create serializer and save data to array
                        var serializer = new CommonUserSerializer(property);
                        // Serialization runs before the user lookup, so any serializer exception
                        // aborts the update before a row is written.
                        var data = serializer.Serialize(value);

                        // Select user
                        if (!TrySelectUserId(rt, userIndex, out var userId))
                        {
                            throw new InvalidOperationException(Properties.Resources.CommonUserServiceErrorUserDoesNotExists);
                        }

                        // Specific validations
                        if (pluginId == applicationTypeId.Value)
                        {
                            switch (dataId)
                            {
                                case CommonUserProperty.PinIdentifier:
                                    ValidatePin(rt, userId, data);
                                    break;

                                case CommonUserProperty.CardIdentifier:
                                    ValidateCard(rt, userId, data);
                                    break;
                            }
                        }

                        // Modify data
                        var user = new CommonUserData(applicationTypeId, this, userIndex, userId);
                        // Loads every stored property into the user's cache over a separate
                        // connection. The new bytes are then put over the cached value, so the
                        // view sent to the panels already carries the change.
                        this.ReadAllProperties(user);
                        user.PutPropertyDataToCache(pluginId, dataId, data);
                        var changed = this.ModifyUserData(rt, userId, pluginId, dataId, data);
                        // Runs after the row is written inside the transaction, so the count
                        // includes the new PIN. If it throws, the transaction is disposed without
                        // a commit and the write is undone.
                        this.ValidatePinsCount(rt);
                        if (changed)
                        {
                            // Panels are updated before the database commit. If CommonUser_Edit
                            // throws, Commit is skipped and the row change is rolled back with the
                            // transaction.
                            CommonUser_Edit(allDevices, userIndex, user);
                        }
                        rt.Commit();
                    }
                }
            }
            finally
            {
                if (locked)
                {
                    locker.Release();
                }
            }
        }

        /// <summary>
        /// Returns null with startTime set to DateTime.MinValue when no write-users task of this
        /// customer is open. Otherwise it returns a status text and the earliest task date.
        /// </summary>
        internal string GetWritingUserStatus(out DateTime startTime)
        {
            using (var connection = this.appDbFactory.CreateConnection())
            {
                return GetWritingUserStatus(connection, out startTime);
            }
        }

        /// <summary>
        /// Takes the first plugin, in Plugins order, that supports common users and owns any of the
        /// customer's panels. The answer comes from that plugin's write-users required actions
        /// alone: true if any of its devices has a status other than Succeeded. Later plugins are
        /// not examined, and the result is false when no plugin owns panels.
        /// </summary>
        internal bool GetFailedUserStatus()
        {
            using (var connection = this.appDbFactory.CreateConnection())
            {
                var devices = this.GetTaskDevices(connection);
                // A plugin qualifies only when it resolves a non-null IUdCommonUsers. The same
                // filter is used in every plugin loop in this class.
                foreach (var plugin in from p in this.Plugins where p.TryResolve<IUdCommonUsers>(out var x) && x != null select p)
                {
                    var ds = (from d in devices where d.PluginType == plugin.PluginIdentifier select d.GetDevice(this.Plugins)).ToList();
                    if (ds.Any())
                    {
                        var action = plugin.Resolve<IUdSchedulerInfo>().GetCommandIdentifier("writeusers");
                        return TaskReader.ListRequiredAction(this.appDbFactory, action, ds.Select(d => d.Id)).Any(x => x.Value.Key != RequiredActionStatus.Succeeded);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps every task device of the customer to the status and time of its write-users
        /// required action. Devices with no required action get None and DateTime.MinValue.
        /// </summary>
        internal IDictionary<CommonUserTaskDevice, KeyValuePair<RequiredActionStatus, DateTime>> GetWritingUserStatusDetails()
        {
            // Prepare empty list
            var status = new Dictionary<int, KeyValuePair<RequiredActionStatus, DateTime>>();

            // Get details about what devices require WRITEUSERS action
            using (var connection = appDbFactory.CreateConnection())
            {
                var devices = GetTaskDevices(connection);
                foreach (var plugin in from p in Plugins where p.TryResolve<IUdCommonUsers>(out var x) && x != null select p)
                {
                    var ds = (from d in devices where d.PluginType == plugin.PluginIdentifier select d.GetDevice(Plugins)).ToList();
                    if (ds.Any())
                    {
                        var action = plugin.Resolve<IUdSchedulerInfo>().GetCommandIdentifier("writeusers");
                        foreach (var req in TaskReader.ListRequiredAction(appDbFactory, action, ds.Select(d => d.Id)))
                        {
                            // Add throws if the same device id comes back twice, whether from two
                            // plugins or from one.
                            status.Add(req.Key, req.Value);
                        }
                    }
                }

                // Check if any new action is scheduled even before task
                var error = GetWritingUserStatus(connection, out var startTime);
                // Scheduled is written only together with a new write-users task (WriteUsers).
                // With no such task open, actions still marked Scheduled are reported as Pending.
                if (string.IsNullOrEmpty(error))
                {
                    // The selection is copied to a list first because the dictionary is changed
                    // inside the loop. Example: with no open task, a device at (Scheduled, t)
                    // becomes (Pending, t), keeping its time.
                    foreach (var x in (from p in status where p.Value.Key == RequiredActionStatus.Scheduled select new KeyValuePair<int, DateTime>(p.Key, p.Value.Value)).ToList())
                    {
                        status[x.Key] = new KeyValuePair<RequiredActionStatus, DateTime>(RequiredActionStatus.Pending, x.Value);
                    }
                }

                // Join action status with task devices
                var result = new Dictionary<CommonUserTaskDevice, KeyValuePair<RequiredActionStatus, DateTime>>();
                var defaultValue = new KeyValuePair<RequiredActionStatus, DateTime>(RequiredActionStatus.None, DateTime.MinValue);
                foreach (var d in devices)
                {
                    // The lookup uses the id of the resolved device, the same id the required
                    // actions were listed by.
                    if (!status.TryGetValue(d.GetDevice(Plugins).Id, out var s))
                    {
                        s = defaultValue;
                    }
                    result.Add(d, s);
                }
                return result;
            }
        }

        internal ICollection<CommonUserTaskDevice> GetWriteUsersDevices()
        {
            using (var connection = this.appDbFactory.CreateConnection())
            {
                return this.GetTaskDevices(connection);
            }
        }

        /// <summary>
        /// Schedules one write-users task for each common-user plugin that owns panels of this
        /// customer, but only when no such task is open. If GetWritingUserStatus reports an open
        /// task, the call does nothing. The devices of each new task get a fresh Scheduled required
        /// action, and the task id is recorded as local.
        /// </summary>
        internal void WriteUsers()
        {
            var locker = CommonUserLocker.ForWriteUsers(appDbFactory, appSession, failureLog, authorizationManager, customerId);
            var locked = false;
            try
            {
                locker.Acquire();
                locked = true;
                // Get customer name
                var customer = ConfigurationConfig.Customers.CustomerData.GetCustomerData(appDbFactory, customerId, true, true);
                // The display name falls back to the customer number when the full name is null.
                var name = customer.FullName ?? customer.Number;
                var date = DateTime.Now;
                using (var db = this.appDbFactory.CreateConnection())
                {
                    // Check if task is running
                    var status = GetWritingUserStatus(db, out var startTime);
                    if (string.IsNullOrWhiteSpace(status))
                    {
                        // Obtain list of panel devices for customer
                        var taskDevices = GetTaskDevices(db);
                        foreach (var plugin in from p in this.Plugins where p.TryResolve<IUdCommonUsers>(out var x) && x != null select p)
                        {
                            var ds = (from d in taskDevices where d.PluginType == plugin.PluginIdentifier select d.GetDevice(this.Plugins)).ToList();
                            if (ds.Any())
                            {
                                var action = plugin.Resolve<IUdSchedulerInfo>().GetCommandIdentifier("writeusers");

                                // Create task for writing user data to panels
                                var task = CreateWriteUserTask(authorizationManager, environmentInfo, plugin, ds, action, TaskDeleteReason());

                                // The auto-delete reason ties the task to this customer, so
                                // GetWritingUserStatus and IsWriteUsersTask can find it later. The
                                // description is filled with the customer name, the plugin display
                                // name and the request time.
                                task.Description = string.Format(Properties.Resources.WriteCommonUsersTaskDescription, name, plugin.Resolve<IUdPluginInfo>().GetDisplayName(), date.ToLocalTime());

                                new TaskWriter(this.failureLog, this.environmentInfo, this.appDbFactory).AddTask(task);

                                // Old required actions are removed before the new one is added, so
                                // each device ends with a single Scheduled entry for this action.
                                TaskWriter.RemoveRequiredAction(appDbFactory, action, ds.Select(d => d.Id));
                                TaskWriter.AddRequiredAction(appDbFactory, action, RequiredActionStatus.Scheduled, ds.Select(d => d.Id));

                                // Marks the task as created here, which is what
                                // IsLocalWriteUserTask checks.
                                localCommonUsersTasks.Add(task.Identifier);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (locked)
                {
                    locker.Release();
                }
            }
        }

        /// <summary>
        /// The application type id returns the fixed common property list. Any other id must match
        /// a single running plugin (SingleOrDefault throws if more than one matches) that supports
        /// common users; that plugin lists its custom properties from the customer's devices of its
        /// type. The result is null for an unknown plugin or one without IUdCommonUsers.
        /// </summary>
        internal IEnumerable<IUdCommonUserProperty> ListPropertiesForUser(int pluginId, int userIndex, IDbTransaction transaction)
        {
            if (pluginId == applicationTypeId.Value)
            {
                // Application type
                return CommonUserProperty.List();
            }
            else
            {
                // Implementing plugin
                var plugin = Plugins.SingleOrDefault(p => p.PluginIdentifier == pluginId);
                if (plugin != null && plugin.TryResolve<IUdCommonUsers>(out var x) && x != null)
                {
                    // GetDevices uses the transaction's connection when a transaction is passed
                    // and opens its own otherwise.
                    var devices = GetDevices(null, transaction);
                    var contexts = new CommonUserDevices(contextFactory, devices, pluginId);
                    return x.ListCustomProperties(contexts, userIndex);
                }
            }
            return null;
        }

        /// <summary>
        /// Lazy iterator: the connection and reader open on the first MoveNext and close when
        /// enumeration ends or the enumerator is disposed. Every index row of the customer is
        /// returned. The LEFT OUTER JOIN keeps users without a stored full name, and their name is
        /// null.
        /// </summary>
        internal IEnumerable<CommonUserListItem> ListUsers()
        {
            var applicationId = applicationTypeId.Value;
            using (var databaseConnection = appDbFactory.CreateConnection())
            using (var command = databaseConnection.CreateCommand())
            {
                var fullNameProp = CommonUserProperty.InstanceOf(CommonUserProperty.FullNameIdentifier);
                // One buffer is reused for all rows. Each value is copied into its own array of
                // the exact size before deserializing.
                var buf = new byte[commonUserPropertyDataPrecision];
                var serializer = new CommonUserSerializer(fullNameProp);
                command.CommandText = @"
SELECT I.ID, I.ID_INDEX, P.VALUE AS FN
FROM COMMON_USERS_INDEX I
LEFT OUTER JOIN COMMON_USERS_PROPS P ON P.ID=I.ID AND P.TYPE=@TYPE AND P.KIND=@FN
WHERE I.ID_CUSTOMER=@CUSTOMER
";
                // Matching on the application type joins only the common full-name property, not a
                // custom plugin property with the same kind.
                command.AddParameter("@TYPE", DbType.Byte).Value = applicationId;
                command.AddParameter("@FN", DbType.Int32).Value = fullNameProp.Identifier;
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                using (var reader = command.ExecuteReader())
                {
                    var oID = reader.GetOrdinal("ID");
                    var oIndex = reader.GetOrdinal("ID_INDEX");
                    var oFullName = reader.GetOrdinal("FN");
                    while (reader.Read())
                    {
                        var id = reader.GetInt32(oID);
                        var index = reader.GetInt32(oIndex);
                        string fullName = null;
                        if (!reader.IsDBNull(oFullName))
                        {
                            var size = reader.GetBytes(oFullName, 0, buf, 0, commonUserPropertyDataPrecision);
                            var b = new byte[size];
                            Buffer.BlockCopy(buf, 0, b, 0, (int)size);
                            fullName = serializer.Deserialize(b).ToString();
                        }
                        yield return new CommonUserListItem(id, index, fullName);
                    }
                }
            }
        }

        /// <summary>
        /// Lazy iterator. It asks each common-user plugin that has any of the customer's devices
        /// for the user's privileges, then adds the panel name, site name and panel account code to
        /// each one. The three lookup caches are keyed by device id and rebuilt for every plugin,
        /// so each device is looked up at most once per plugin.
        /// </summary>
        internal IEnumerable<CommonUserPrivilege> ListPrivileges(int userIndex, bool getAllPrivileges)
        {
            using (var connection = this.appDbFactory.CreateConnection())
            {
                var deviceList = GetDevices(connection, null);
                foreach (var plugin in from p in this.Plugins where p.TryResolve<IUdCommonUsers>(out var x) && x != null select p)
                {
                    var panelNameCache = new Dictionary<int, string>();
                    var siteNameCache = new Dictionary<int, string>();
                    var panelCodeCache = new Dictionary<int, string>();
                    var contexts = new CommonUserDevices(contextFactory, deviceList, plugin.PluginIdentifier);
                    if (contexts.Any())
                    {
                        var privileges = plugin.Resolve<IUdCommonUsers>().LoadPrivileges(contexts, userIndex, getAllPrivileges);
                        foreach (var privilege in privileges)
                        {
                            if (!panelNameCache.TryGetValue(privilege.DeviceIdentifier, out var panelName))
                            {
                                panelName = SysPanelData.GetPanelName(appDbFactory, privilege.DeviceIdentifier);
                                panelNameCache.Add(privilege.DeviceIdentifier, panelName);
                            }
                            if (!siteNameCache.TryGetValue(privilege.DeviceIdentifier, out var siteName))
                            {
                                // Single throws unless the site list has exactly one entry for the
                                // panel. A panel without a site gives a null value and therefore
                                // an empty site name.
                                var site = ConfigurationConfig.Customers.SiteData.ReadPanelSiteList(appDbFactory, new int[] { privilege.DeviceIdentifier }).Single().Value;
                                siteName = site?.Name ?? string.Empty;
                                siteNameCache.Add(privilege.DeviceIdentifier, siteName);
                            }
                            if (!panelCodeCache.TryGetValue(privilege.DeviceIdentifier, out var panelCode))
                            {
                                panelCode = SysPanelData.GetPanelAccountCode(appDbFactory, this.failureLog, this.log, privilege.DeviceIdentifier);
                                panelCodeCache.Add(privilege.DeviceIdentifier, panelCode);
                            }
                            yield return new CommonUserPrivilege()
                            {
                                DeviceIdentifier = privilege.DeviceIdentifier,
                                Name = privilege.PrivilegeIndexDescription,
                                Index = privilege.PrivilegeIndex,
                                PanelId = panelCode,
                                PrivilegeTypeNumerical = privilege.PrivilegeType,
                                PrivilegeTypeDescription = privilege.PrivilegeTypeDescription,
                                PanelName = panelName,
                                PanelType = plugin.Resolve<IUdPluginInfo>().GetDisplayName(),
                                PluginId = plugin.PluginIdentifier,
                                Site = siteName,
                                UserIndex = userIndex
                            };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the common-user plugin whose id matches the privilege and finds the customer's
        /// context for the privilege's device. The plugin then stores the privilege together with a
        /// view of the user's data. Nothing happens when the customer has no devices or the device
        /// is not among that plugin's contexts.
        /// </summary>
        internal void AddPrivilegeToDatabase(CommonUserPrivilege privilege, CommonUserData commonUserData)
        {
            using (var connection = this.appDbFactory.CreateConnection())
            {
                // Get plugin
                var plugin = this.Plugins.Where(p => p.TryResolve<IUdCommonUsers>(out var x) && x != null).FirstOrDefault(p => p.PluginIdentifier == privilege.PluginId);
                var deviceList = GetDevices(connection, null);

                // Contexts are built only from devices of the privilege's plugin type, so a device
                // id belonging to another plugin finds no context.
                if (deviceList.Any() && new CommonUserDevices(contextFactory, deviceList, plugin.PluginIdentifier).TryGetValue(privilege.DeviceIdentifier, out var context))
                {
                    var userDataView = new CommonUserDataView(commonUserData, this.applicationTypeId.Value, plugin.PluginIdentifier);
                    plugin.Resolve<IUdCommonUsers>().UpdatePrivilege(context, privilege.UserIndex, privilege.PrivilegeTypeNumerical, privilege.Index, userDataView);
                }
            }
        }

        internal void RemovePrivilegeFromDatabase(CommonUserPrivilege privilege)
        {
            using (var connection = this.appDbFactory.CreateConnection())
            {
                // Get plugin
                var plugin = this.Plugins.Where(p => p.TryResolve<IUdCommonUsers>(out var x) && x != null).FirstOrDefault(p => p.PluginIdentifier == privilege.PluginId);
                var deviceList = GetDevices(connection, null);

                if (deviceList.Any() && new CommonUserDevices(contextFactory, deviceList, plugin.PluginIdentifier).TryGetValue(privilege.DeviceIdentifier, out var context))
                {
                    // Makes the same UpdatePrivilege call as AddPrivilegeToDatabase, with null in
                    // place of the user data view.
                    plugin.Resolve<IUdCommonUsers>().UpdatePrivilege(context, privilege.UserIndex, privilege.PrivilegeTypeNumerical, privilege.Index, null);
                }
            }
        }

        /// <summary>
        /// Attaches a panel that has no site to one of this customer's sites and lets its plugin
        /// merge the panel's users with the common users. All of this runs in one transaction under
        /// the attach lock. The callback handed to the plugin creates common users from panel data,
        /// but only when the customer has no users yet.
        /// </summary>
        internal void AssignInstance(IUdContext device, bool force, int siteId)
        {
            // AssignInstance and DetachInstance take the same attach-panel lock.
            var locker = CommonUserLocker.ForAttachPanel(this.appDbFactory, this.appSession, this.failureLog, this.authorizationManager, this.customerId);
            var locked = false;
            try
            {
                locker.Acquire();
                locked = true;
                var deviceId = device.Resolve<IUdContextInfo>().DeviceIdentifier;
                using (var connection = this.appDbFactory.CreateConnection())
                using (var transaction = connection.BeginTransaction())
                {
                    // Validate that site is for proper customer
                    if (!TryGetCustomerIdForSiteId(this.appDbFactory, transaction, siteId, out var taskSiteCustomerId) || taskSiteCustomerId != this.customerId)
                    {
                        // Thrown both when the site has no common-users customer and when it
                        // belongs to another customer.
                        throw new Exception("Customer and site does not match.");
                    }

                    // Validate that panel is not attached to any site
                    var site = SiteData.ReadPanelSiteList(appDbFactory, new int[] { deviceId }).Single().Value;
                    // A panel already attached to any site is refused.
                    if (site != null)
                    {
                        throw new Exception("Unexpected site in panel.");
                    }

                    // Get plugin
                    var plugin = device.Resolve<IUdCommonUsers>();

                    // Load common user index
                    var mapper = LoadUsersIndex(transaction).ToDictionary(i => i.Key, i => i.Value);

                    // Obtain custom property map
                    var properties = plugin.ListCustomProperties(null, 0);

                    // Create a collection
                    var commonUserDevices = new CommonUsersCollection(this, device.GetPluginIdentifier(), properties, mapper);

                    // Put common users index assignment to database
                    AddPanelSiteAssigment(transaction, deviceId, siteId);

                    // Refresh common user settings
                    device.RefreshCommonUserSettings();

                    // Prepare what action to do if inserting new panel that installer used
                    Action<int, IUdCommonUserData> create = mapper.Any() ? null : (i, u) => { CreateUserAt(transaction, i, device.GetPluginIdentifier(), u); };

                    // Perform the assingment
                    plugin.AssignInstance(device, force, commonUserDevices, create);

                    // Update common user settings stamp
                    this.UpdateCommonUserSettingsStamp(transaction);

                    // Remove WRITEUSERS required action from panel actions
                    var action = device.Resolve<IUdSchedulerInfo>().GetCommandIdentifier("writeusers");
                    // Enumerable.Range(deviceId, 1) is the one-element sequence holding this
                    // device id. The stamp was bumped just before, so after commit the next
                    // GetDevices call reloads the cache and includes this panel.
                    TaskWriter.RemoveRequiredAction(appDbFactory, action, Enumerable.Range(deviceId, 1));

                    // Commit transaction
                    transaction.Commit();
                }
            }
            finally
            {
                if (locked)
                {
                    locker.Release();
                }
                // Runs whether the attach succeeded or failed, so the device's settings are
                // reloaded after the site row is committed or rolled back.
                device.RefreshCommonUserSettings();
            }
        }

        /// <summary>
        /// Counterpart of AssignInstance. It removes the panel's site rows, runs the plugin's
        /// detach, bumps the stamp and clears the panel's write-users required action, and commits
        /// only if all of these succeed. It checks only that siteId belongs to this customer, not
        /// which site the panel is on.
        /// </summary>
        internal void DetachInstance(IUdContext device, int siteId)
        {
            var locker = CommonUserLocker.ForAttachPanel(this.appDbFactory, this.appSession, this.failureLog, this.authorizationManager, this.customerId);
            var locked = false;
            try
            {
                locker.Acquire();
                locked = true;
                var deviceId = device.Resolve<IUdContextInfo>().DeviceIdentifier;
                using (var connection = this.appDbFactory.CreateConnection())
                using (var transaction = connection.BeginTransaction())
                {
                    // Validate that site is for proper customer
                    if (!TryGetCustomerIdForSiteId(this.appDbFactory, transaction, siteId, out var taskSiteCustomerId) || taskSiteCustomerId != this.customerId)
                    {
                        throw new Exception("Customer and site does not match.");
                    }

                    // Get plugin
                    var plugin = device.Resolve<IUdCommonUsers>();

                    // Remove common user index assignment from database
                    ClearPanelSiteAssigment(transaction, deviceId);

                    // Run detach action in the plugin
                    plugin.DetachInstance(device);

                    // Update common user settings stamp
                    this.UpdateCommonUserSettingsStamp(transaction);

                    // Remove WRITEUSERS required action from panel actions
                    var action = device.Resolve<IUdSchedulerInfo>().GetCommandIdentifier("writeusers");
                    // This is the one-element sequence holding deviceId.
                    TaskWriter.RemoveRequiredAction(appDbFactory, action, Enumerable.Range(deviceId, 1));

                    // Commit transaction
                    transaction.Commit();
                }
            }
            finally
            {
                if (locked)
                {
                    locker.Release();
                }
                // Like attach, this refreshes the device's settings after success or failure.
                device.RefreshCommonUserSettings();
            }
        }

        /// <summary>
        /// Creates a user at the lowest free index and stores a default full name plus default
        /// values for every common and custom property, in one transaction under the edit lock.
        /// Limits here come from the database row, not from the settings snapshot.
        /// </summary>
        internal CommonUserListItem CreateUser()
        {
            // Prepare locker
            var locker = CommonUserLocker.ForEditUser(appDbFactory, appSession, failureLog, authorizationManager, customerId);
            var locked = false;
            try
            {
                locker.Acquire();
                // Lock
                locked = true;

                // Create database connection object
                using (var db = this.appDbFactory.CreateConnection())
                // Create database transacation object
                using (var rt = db.BeginTransaction())
                {
                    // Query user number limits
                    var limits = GetUserNumberLimits(rt);
                    // Example: with min 1, max 100 and indexes 1, 2, 3 and 5 taken, index 1 is
                    // defined, so FindFreeUserIndex returns 4. If index 1 were free, 1 would be
                    // used even with gaps higher up. A null max makes index > max false, so there
                    // is no upper limit.
                    var min = limits.Key;
                    var max = limits.Value;

                    // Pick index
                    var index = IsUserDefined(rt, min) ? FindFreeUserIndex(rt) : min;

                    // The free user index may overlap max limit
                    if (index > max)
                    {
                        // No free index
                        throw new InvalidOperationException(Properties.Resources.CommonUserServiceErrorUserLimitReached);
                    }

                    // Insert and id
                    var id = InsertUserIndex(rt, index);

                    // Construct user name
                    var name = string.Format(Properties.Resources.CommonUserNewFullName, index);

                    // Create user
                    var user = new CommonUserData(applicationTypeId, this, index, id);

                    // List plugin ids for all devices attached
                    var pluginIds = new List<int>();

                    // Add application first and custom access control next
                    pluginIds.Add(applicationTypeId.Value);
                    // The application id goes first. CreateUserData skips it in its custom loop
                    // and writes the common properties separately.
                    pluginIds.AddRange(from p in Plugins where p.TryResolve<IUdCommonUsers>(out var x) && x != null select p.PluginIdentifier);

                    // Create user data
                    CreateUserData(rt, user, name, pluginIds, applicationTypeId.Value, null);

                    // Commit creation
                    rt.Commit();

                    // Return user
                    return new CommonUserListItem(id, index, name);
                }
            }
            finally
            {
                // Unlock
                if (locked)
                {
                    locker.Release();
                }
            }
        }

        /// <summary>
        /// Returns false without deleting when the index is outside the database limits or confirm
        /// rejects the deletion. confirm receives the number of distinct panels where the user
        /// holds privileges, and a null confirm deletes without asking.
        /// </summary>
        internal bool DeleteUser(int userId, int userIndex, Func<int, bool> confirm)
        {
            var locker = CommonUserLocker.ForEditUser(appDbFactory, appSession, failureLog, authorizationManager, customerId);
            var locked = false;
            try
            {
                locker.Acquire();
                locked = true;

                using (var db = this.appDbFactory.CreateConnection())
                using (var rt = db.BeginTransaction())
                {
                    // Validate user index
                    var limits = GetUserNumberLimits(rt);
                    var min = limits.Key;
                    var max = limits.Value;

                    // Range check
                    if (userIndex < min || userIndex > max)
                    {
                        return false;
                    }

                    // If validation is requested
                    if (confirm != null)
                    {
                        // Count panels where user is used
                        var number = this.ListPrivileges(userIndex, false).Select(p => p.DeviceIdentifier).Distinct().Count();

                        // If deletion is not confirmed
                        if (!confirm.Invoke(number))
                        {
                            // skip user
                            return false;
                        }
                    }

                    // Delete user from table
                    var changed = DeleteUserData(rt, userId, userIndex);

                    // Send changes to the panels
                    if (changed)
                    {
                        // Passing null instead of user data sends the deletion to the panels. This
                        // runs before the commit, so a panel failure leaves the index row in
                        // place.
                        CommonUser_Edit(GetDevices(null, rt), userIndex, null);
                    }

                    // Commit transation
                    rt.Commit();

                    // Return result
                    return changed;
                }
            }
            finally
            {
                if (locked)
                {
                    locker.Release();
                }
            }
        }

        /// <summary>
        /// Fills common with the user's application-type properties and custom with the properties
        /// of customId; the user is matched by customer, index and id together. The result is false
        /// when no row matches. Because the TYPE filter sits in WHERE, a user with no property of
        /// either type also gives false. A kind seen twice for the same dictionary makes Add throw.
        /// </summary>
        internal bool ReadPluginProperties(int customId, int userId, int userIndex, IDictionary<int, byte[]> common, IDictionary<int, byte[]> custom)
        {
            using (var db = this.appDbFactory.CreateConnection())
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = @"
SELECT P.TYPE, P.KIND, P.VALUE
FROM COMMON_USERS_INDEX I
LEFT OUTER JOIN COMMON_USERS_PROPS P ON P.ID=I.ID
WHERE I.ID_CUSTOMER=@CUSTOMER AND I.ID_INDEX=@INDEX AND I.ID=@ID AND P.TYPE IN (@COMMON, @CUSTOM)
";
                cmd.AddParameter("@CUSTOMER", DbType.Int32).Value = this.customerId;
                cmd.AddParameter("@ID", DbType.Int32).Value = userId;
                cmd.AddParameter("@INDEX", DbType.Int32).Value = userIndex;
                cmd.AddParameter("@COMMON", DbType.Int32).Value = this.applicationTypeId.Value;
                cmd.AddParameter("@CUSTOM", DbType.Int32).Value = customId;

                using (var r = cmd.ExecuteReader())
                {
                    var found = false;
                    var oType = r.GetOrdinal("TYPE");
                    var oKind = r.GetOrdinal("KIND");
                    var oValue = r.GetOrdinal("VALUE");
                    var buf = new byte[commonUserPropertyDataPrecision];
                    while (r.Read())
                    {
                        found = true;
                        var type = r.GetByte(oType);
                        var kind = r.GetInt32(oKind);
                        var size = r.GetBytes(oValue, 0, buf, 0, commonUserPropertyDataPrecision);
                        var data = new byte[size];
                        Buffer.BlockCopy(buf, 0, data, 0, data.Length);
                        (type == this.applicationTypeId.Value ? common : custom).Add(kind, data);
                    }
                    return found;
                }
            }
        }

        /// <summary>
        /// Same read as ReadPluginProperties but for every property type, putting each value
        /// straight into the user's cache by type and kind. It opens its own connection, so it does
        /// not see rows written in another uncommitted transaction.
        /// </summary>
        internal bool ReadAllProperties(CommonUserData user)
        {
            using (var db = this.appDbFactory.CreateConnection())
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = @"
SELECT P.TYPE, P.KIND, P.VALUE
FROM COMMON_USERS_INDEX I
LEFT OUTER JOIN COMMON_USERS_PROPS P ON P.ID=I.ID
WHERE I.ID_CUSTOMER=@CUSTOMER AND I.ID_INDEX=@INDEX AND I.ID=@ID
";
                cmd.AddParameter("@CUSTOMER", DbType.Int32).Value = this.customerId;
                cmd.AddParameter("@ID", DbType.Int32).Value = user.Id;
                cmd.AddParameter("@INDEX", DbType.Int32).Value = user.Index;

                using (var r = cmd.ExecuteReader())
                {
                    var found = false;
                    var oType = r.GetOrdinal("TYPE");
                    var oKind = r.GetOrdinal("KIND");
                    var oValue = r.GetOrdinal("VALUE");
                    var buf = new byte[commonUserPropertyDataPrecision];
                    while (r.Read())
                    {
                        found = true;
                        var type = r.GetByte(oType);
                        var kind = r.GetInt32(oKind);
                        var size = r.GetBytes(oValue, 0, buf, 0, commonUserPropertyDataPrecision);
                        var data = new byte[size];
                        Buffer.BlockCopy(buf, 0, data, 0, data.Length);
                        user.PutPropertyDataToCache(type, kind, data);
                    }
                    return found;
                }
            }
        }

        /// <summary>
        /// Stores already-serialized bytes for one property and pushes the change to every panel of
        /// the customer. It applies the same PIN, card and PIN-count checks as
        /// ActionUpdateCommonUser. TestIfUserStillExists throws if the user was deleted since the
        /// caller loaded it.
        /// </summary>
        internal bool SetValue(CommonUserData user, int pluginId, int dataId, byte[] newValue)
        {
            var locker = CommonUserLocker.ForEditUser(appDbFactory, appSession, failureLog, authorizationManager, customerId);
            var locked = false;
            try
            {
                locker.Acquire();
                locked = true;
                using (var db = this.appDbFactory.CreateConnection())
                using (var rt = db.BeginTransaction())
                {
                    // Test if user still exists
                    TestIfUserStillExists(rt, user.Id, user.Index);

                    // Specific validations
                    if (pluginId == applicationTypeId.Value)
                    {
                        switch (dataId)
                        {
                            case CommonUserProperty.PinIdentifier:
                                ValidatePin(rt, user.Id, newValue);
                                break;

                            case CommonUserProperty.CardIdentifier:
                                ValidateCard(rt, user.Id, newValue);
                                break;
                        }
                    }

                    // Modify data
                    var changed = ModifyUserData(rt, user.Id, pluginId, dataId, newValue);
                    this.ValidatePinsCount(rt);

                    // Send changes to the panels
                    if (changed)
                    {
                        // The user object is passed to the panels as given; this method does not
                        // put newValue into its cache.
                        CommonUser_Edit(GetDevices(null, rt), user.Index, user);
                    }

                    // Commit transation
                    rt.Commit();

                    // Return result
                    return changed;
                }
            }
            finally
            {
                if (locked)
                {
                    locker.Release();
                }
            }
        }

        /// <summary>
        /// Two-phase push. First, every common-user plugin that has devices of the customer builds
        /// an edit transaction; then all of them are committed. Any exception, in Edit or in a
        /// Commit, is logged, every collected transaction is rolled back and the exception is
        /// rethrown. Rollback errors are only logged, so the original exception is the one that
        /// escapes. Every transaction is disposed in all cases.
        /// </summary>
        private void CommonUser_Edit(ICollection<KeyValuePair<int, int>> devices, int userIndex, CommonUserData user)
        {
            var transactions = new List<IUdTransaction>();
            try
            {
                // For each useful plugin
                foreach (var p in Plugins)
                {
                    if (p.TryResolve<IUdCommonUsers>(out var x) && x != null)
                    {
                        // Select devices from the plugin
                        var devicesForPlugin = new CommonUserDevices(contextFactory, devices, p.PluginIdentifier);
                        if (devicesForPlugin.Any())
                        {
                            // Send changes to the panels
                            var transaction = x.Edit(devicesForPlugin, userIndex, (user != null ?
                                new CommonUserDataView(user, applicationTypeId.Value, p.PluginIdentifier) :
                                null
                                ));
                            // Transactions are only collected here. Nothing is committed until
                            // every plugin has accepted its edit.
                            transactions.Add(transaction);
                        }
                    }
                }

                // Commit all
                foreach (var t in transactions)
                {
                    t.Commit();
                }
            }
            catch (Exception ex)
            {
                // Log error
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format("CommonUserService.CommonUser_Edit #{0} ERROR {1}", userIndex, ex.Message));
                }

                // Rollback all
                foreach (var t in transactions)
                {
                    try
                    {
                        t.Rollback();
                    }
                    catch (Exception)
                    {
                        if (this.failureLog.LogOn)
                        {
                            // The message carries the original exception's text, not the
                            // rollback's.
                            this.failureLog.Write(string.Format("CommonUserService.CommonUser_Edit #{0} ROLLBACK {1} FAILED {2}", userIndex, t, ex.Message));
                        }
                    }
                }

                // Rethrow exception
                throw;
            }
            finally
            {
                // Dispose all
                foreach (var t in transactions)
                {
                    t.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes every site row of the panel inside the caller's transaction.
        /// </summary>
        private static void ClearPanelSiteAssigment(IDbTransaction transaction, int panelId)
        {
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;

                // Create command to delete all site rows for panel
                command.CommandText = "DELETE [SYS_SITE_PANEL] WHERE PANEL_ID = @PANEL_ID";
                command.AddParameter("@PANEL_ID", DbType.Int32).Value = panelId;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts the panel-to-site row inside the caller's transaction, so a later failure in
        /// AssignInstance removes it again.
        /// </summary>
        private static void AddPanelSiteAssigment(IDbTransaction transaction, int panelId, int siteId)
        {
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;

                command.CommandText = "INSERT INTO [SYS_SITE_PANEL] ([SITE_ID], [PANEL_ID]) VALUES (@SITE_ID, @PANEL_ID)";
                command.AddParameter("@SITE_ID", DbType.Int32).Value = siteId;
                command.AddParameter("@PANEL_ID", DbType.Int32).Value = panelId;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Joins the site to CUSTOMER_COMMON_USERS, so a site whose customer has no common-users
        /// row reports false with customerId 0. Only the first row is read. With a transaction the
        /// query runs on that transaction's connection; without one a new connection is opened and
        /// disposed in finally.
        /// </summary>
        private static bool TryGetCustomerIdForSiteId(IUdDbConnectionFactory appDbFactory, IDbTransaction transaction, int siteId, out int customerId)
        {
            var connection = transaction?.Connection ?? appDbFactory.CreateConnection();
            try
            {
                using (var command = connection.CreateCommand())
                {
                    // This is null when no transaction is given, which leaves the command
                    // unenlisted on its own connection.
                    command.Transaction = transaction;

                    command.CommandText = @"
SELECT CU.ID_CUSTOMER
FROM SYS_CUSTOMER_SITE CS, CUSTOMER_COMMON_USERS CU
WHERE CS.CUSTOMER_ID=CU.ID_CUSTOMER AND CS.SITE_ID=@SITE
";
                    command.AddParameter("@SITE", DbType.Int32).Value = siteId;
                    using (var r = command.ExecuteReader())
                    {
                        var oCustomer = r.GetOrdinal("ID_CUSTOMER");
                        if (r.Read())
                        {
                            customerId = r.GetInt32(oCustomer);
                            return true;
                        }
                    }
                }
            }
            finally
            {
                // Dispose connection only if it was new
                if (transaction == null)
                {
                    connection.Dispose();
                }
            }
            customerId = 0;
            return false;
        }

        /// <summary>
        /// Builds, but does not store, a one-time task that runs the given action on the given
        /// devices. The trigger starts ten seconds after the environment's current time, converted
        /// to UTC. Its end date equals its start with the end date disabled, and the schedule lists
        /// are left empty.
        /// </summary>
        static private TaskData CreateWriteUserTask(IAuthorizationManager authorizationManager, IUdEnvironmentInfo environmentInfo, PluginData plugin, IEnumerable<Device> devices, int taskActionId, string deleteReason)
        {
            // Create task object
            var task = new TaskData(environmentInfo)
            {
                AutoDelete = deleteReason,
                PluginType = plugin.PluginType,
                ActionList = { new TaskAction(taskActionId, plugin, null) }
            };

            // Create trigger
            var trigger = new Trigger(environmentInfo.GetCurrentTime());
            task.TriggerList.Add(trigger);

            // Fill task settings
            task.DeviceList.AddRange(devices);
            task.Author = authorizationManager.GetUserName();

            // Example: a current local time of 12:00:00 gives a start of 12:00:10, converted to
            // UTC.
            var triggerNoEarlier = environmentInfo.GetCurrentTime().AddSeconds(10).ToUniversalTime();

            trigger.Enabled = true;
            trigger.StartDate = triggerNoEarlier;
            trigger.EnabledEndDate = false;
            trigger.EndDate = triggerNoEarlier;

            trigger.Type = TriggerType.OneTime;
            trigger.ScheduleByMonths = new List<int>();
            trigger.ScheduleByDaysOfWeek = new List<int>();
            trigger.ScheduleByDaysOfMonth = new List<int>();

            // No need to specify trigger identifier as the task is added/updated, not cloned
            trigger.TaskIdentifier = 0;

            // All set
            return task;
        }

        /// <summary>
        /// Lists every panel on every site of the customer with its type, decoded connect
        /// parameters, panel code, display name and site name. A missing panel code, name or site
        /// name becomes an empty string.
        /// </summary>
        private ICollection<CommonUserTaskDevice> GetTaskDevices(IDbConnection connection)
        {
            // Prepare list
            var list = new List<CommonUserTaskDevice>();

            // Execute query
            using (var command = connection.CreateCommand())
            {
                command.CommandText = @"
SELECT
    SP.PANEL_ID, D.TYPE, D.CONNECT_PARAMETERS, PC.PANEL_CODE, D.DISPLAYED_NAME, S.NAME
FROM
    SYS_CUSTOMER C,
    SYS_CUSTOMER_SITE CS,
    SYS_SITE_PANEL SP,
    SYS_SITE S,
    $DEVICES$ D
LEFT OUTER JOIN
    SYS_PANEL_CODE PC ON D.ID=PC.PANEL_ID
WHERE CS.CUSTOMER_ID=C.ID
    AND SP.SITE_ID=CS.SITE_ID
    AND S.ID=CS.SITE_ID
    AND D.ID=SP.PANEL_ID
    AND C.ID=@CUSTOMER
";
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;

                using (var read = command.ExecuteReader())
                {
                    var oPanelId = read.GetOrdinal("PANEL_ID");
                    var oType = read.GetOrdinal("TYPE");
                    var oConnectParameters = read.GetOrdinal("CONNECT_PARAMETERS");
                    var oPanelCode = read.GetOrdinal("PANEL_CODE");
                    var oPanelName = read.GetOrdinal("DISPLAYED_NAME");
                    var oSiteName = read.GetOrdinal("NAME");
                    // Connect parameters are read into 256 bytes, so a longer value is cut to that
                    // length before decoding.
                    var bufConnect = new byte[256];
                    while (read.Read())
                    {
                        var panelId = read.GetInt32(oPanelId);
                        var type = read.GetByte(oType);
                        // -1 marks a NULL column and gives null parameters; 0 bytes gives an empty
                        // string; any other length decodes the bytes that were read.
                        var connect = !read.IsDBNull(oConnectParameters) ? (int)read.GetBytes(oConnectParameters, 0, bufConnect, 0, bufConnect.Length) : -1;
                        var connectParameters = connect > 0 ? ZalvaRel.Utilities.DecodeStringParameters(bufConnect, 0, connect) : connect == 0 ? string.Empty : null;
                        var panelCode = !read.IsDBNull(oPanelCode) ? read.GetString(oPanelCode) : string.Empty;
                        var panelName = !read.IsDBNull(oPanelName) ? read.GetString(oPanelName) : string.Empty;
                        var siteName = !read.IsDBNull(oSiteName) ? read.GetString(oSiteName) : string.Empty;
                        list.Add(new CommonUserTaskDevice(panelId, type, panelName, connectParameters, panelCode, siteName));
                    }
                }
            }

            // Result
            return list;
        }

        /// <summary>
        /// Returns the customer's (panel id, device type) pairs from the per-instance cache. It
        /// first reads the customer's STAMP and reloads the list only when the stamp differs from
        /// the cached one. The connection used is the one passed, else the transaction's, else a
        /// new one that is disposed in finally.
        /// </summary>
        private ICollection<KeyValuePair<int, int>> GetDevices(IDbConnection connection, IDbTransaction transaction)
        {
            bool disposeConnection = false;
            try
            {
                // Get command object
                connection = connection ?? (transaction != null ? transaction.Connection : null);
                if (connection == null)
                {
                    // Create new connection
                    disposeConnection = true;
                    connection = this.appDbFactory.CreateConnection();
                }

                // Execute query
                using (var command = connection.CreateCommand())
                {
                    // Assign transaction
                    command.Transaction = transaction;

                    // Add required parameters
                    command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;

                    // Read current stamp from database
                    command.CommandText = @"
SELECT STAMP FROM CUSTOMER_COMMON_USERS
WHERE ID_CUSTOMER=@CUSTOMER
";
                    // Convert.ToInt32 gives 0 when the customer row is missing and ExecuteScalar
                    // returns null.
                    var stamp = Convert.ToInt32(command.ExecuteScalar());

                    // Test if stamp has changed
                    if (stamp != this.devices.Stamp)
                    {
                        // Query list of all devices
                        command.CommandText = @"
SELECT
    SP.PANEL_ID, D.TYPE
FROM
    SYS_CUSTOMER C,
    SYS_CUSTOMER_SITE CS,
    SYS_SITE_PANEL SP,
    $DEVICES$ D
WHERE CS.CUSTOMER_ID=C.ID
    AND SP.SITE_ID=CS.SITE_ID
    AND D.ID=SP.PANEL_ID
    AND C.ID=@CUSTOMER
";
                        // The command keeps the @CUSTOMER parameter added before the stamp query;
                        // only the text changes.
                        using (var read = command.ExecuteReader())
                        {
                            var oPanelId = read.GetOrdinal("PANEL_ID");
                            var oType = read.GetOrdinal("TYPE");
                            var entries = new List<KeyValuePair<int, int>>();
                            while (read.Read())
                            {
                                var panelId = read.GetInt32(oPanelId);
                                var type = read.GetByte(oType);
                                entries.Add(new KeyValuePair<int, int>(panelId, type));
                            }

                            // Update cache
                            this.devices = new CommonUserDevicesCache(stamp, entries);
                        }
                    }
                }

                // Return list
                return this.devices.Devices;
            }
            finally
            {
                // Dispose new connection
                if (disposeConnection)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Increments the customer's STAMP inside the transaction. After commit, every instance's
        /// GetDevices sees the new stamp and reloads its device list; after a rollback the stamp
        /// and the caches stay as they were.
        /// </summary>
        private void UpdateCommonUserSettingsStamp(IDbTransaction transaction)
        {
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "UPDATE CUSTOMER_COMMON_USERS SET STAMP=STAMP+1 WHERE ID_CUSTOMER=@CUSTOMER";
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = this.customerId;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Key is the minimum user number and Value is the maximum, or null for no upper bound. A
        /// missing row or a NULL minimum gives (0, null).
        /// </summary>
        private KeyValuePair<int, int?> GetUserNumberLimits(IDbTransaction transaction)
        {
            // Execute query
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = @"
SELECT MINUSERNO, MAXUSERNO FROM CUSTOMER_COMMON_USERS WHERE ID_CUSTOMER=@CUSTOMER
";
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                using (var read = command.ExecuteReader())
                {
                    // Read minimum/maximum
                    var oMinimum = read.GetOrdinal("MINUSERNO");
                    var oMaximum = read.GetOrdinal("MAXUSERNO");
                    if (!read.Read())
                    {
                        // In theory NOT NULL constraint should prevent this
                        return new KeyValuePair<int, int?>(0, null); // Read error, report zero minimum and no maximum
                    }
                    if (read.IsDBNull(oMinimum))
                    {
                        // In theory NOT NULL constraint should prevent this
                        return new KeyValuePair<int, int?>(0, null); // Null minimum, report zero minimum and no maximum
                    }
                    var minimum = read.GetInt32(oMinimum);
                    // A NULL maximum becomes null, which callers treat as no upper limit.
                    var maximum = !read.IsDBNull(oMaximum) ? (int?)read.GetInt32(oMaximum) : (int?)null;
                    return new KeyValuePair<int, int?>(minimum, maximum);
                }
            }
        }

        /// <summary>
        /// Finds the smallest used index whose successor is free, by joining each index to index+1
        /// and keeping rows with no match. Example: indexes 1, 2, 3, 5 give 4; indexes 1, 2, 3 give
        /// 4; no indexes give 0. It never returns a gap below the lowest used index, which is why
        /// CreateUser tests the minimum first.
        /// </summary>
        private int FindFreeUserIndex(IDbTransaction transaction)
        {
            // Execute query
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = @"
SELECT TOP 1 U.ID_INDEX+1 AS FREE
FROM [COMMON_USERS_INDEX] U
  LEFT OUTER JOIN [COMMON_USERS_INDEX] V ON U.ID_INDEX+1 = V.ID_INDEX AND U.ID_CUSTOMER=V.ID_CUSTOMER
WHERE U.ID_CUSTOMER=@CUSTOMER AND V.ID_CUSTOMER IS NULL
ORDER BY U.ID_INDEX ASC
";
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                using (var read = command.ExecuteReader())
                {
                    if (!read.Read())
                    {
                        // No index
                        return 0;
                    }
                    if (read.IsDBNull(0))
                    {
                        // Null readed
                        return 0;
                    }
                    return read.GetInt32(0);
                }
            }
        }

        private bool IsUserDefined(IDbTransaction transaction, int index)
        {
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = @"SELECT COUNT(*) FROM COMMON_USERS_INDEX WHERE ID_CUSTOMER=@CUSTOMER AND ID_INDEX=@INDEX";
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                command.AddParameter("@INDEX", DbType.Int32).Value = index;
                using (var read = command.ExecuteReader())
                {
                    if (!read.Read())
                    {
                        return false;
                    }
                    // No row or a NULL count reads as not defined; any count above zero means the
                    // index is taken.
                    return !read.IsDBNull(0) && read.GetInt32(0) > 0;
                }
            }
        }

        /// <summary>
        /// Inserts the index row and returns the identity value the insert generated. The
        /// parameters are cleared so the identity query runs with none.
        /// </summary>
        private int InsertUserIndex(IDbTransaction transaction, int index)
        {
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = @"
INSERT INTO [COMMON_USERS_INDEX] (ID_CUSTOMER, ID_INDEX) VALUES (@CUSTOMER, @INDEX)
";
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                command.AddParameter("@INDEX", DbType.Int32).Value = index;
                command.ExecuteNonQuery();

                // Cleare parameters
                command.Parameters.Clear();

                // Query generated identifier
                command.CommandText = "SELECT @@IDENTITY";
                // @@IDENTITY is read on the same connection and transaction right after the
                // insert.
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Creates a user at a given index from panel data, through the callback in AssignInstance.
        /// The index must lie within the database limits, where a null maximum means no limit
        /// because index &gt; null is false, and it must not be taken. Both failures throw before
        /// any row is inserted.
        /// </summary>
        private void CreateUserAt(IDbTransaction transaction, int userIndex, int pluginId, IUdCommonUserData data)
        {
            var limits = GetUserNumberLimits(transaction);
            var min = limits.Key;
            var max = limits.Value;
            if (userIndex < min)
                throw new ArgumentException(String.Format(Properties.Resources.CommonUserServiceErrorUserIndexToLow, userIndex, min));
            if (userIndex > max)
                throw new ArgumentException(String.Format(Properties.Resources.CommonUserServiceErrorUserIndexToHigh, userIndex, max));
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                // Check if any user already exists
                command.CommandText = "SELECT ID FROM COMMON_USERS_INDEX WHERE ID_INDEX=@INDEX AND ID_CUSTOMER=@CUSTOMER";
                command.AddParameter("@INDEX", DbType.Int32).Value = userIndex;
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                // ExecuteScalar gives null when no row matches; both null and DBNull mean the
                // index is free.
                var r = command.ExecuteScalar();
                if (r != null && r != DBNull.Value)
                {
                    throw new InvalidOperationException(String.Format(Properties.Resources.CommonUserServiceErrorUserAlreadyExists, userIndex));
                }
            }

            var id = InsertUserIndex(transaction, userIndex);

            // Construct user name
            var name = string.Format(Properties.Resources.CommonUserNewFullName, userIndex);

            var user = new CommonUserData(applicationTypeId, this, userIndex, id);

            // List plugin ids for all devices attached
            var pluginIds = new List<int>();

            // Add application first and custom access control next
            pluginIds.Add(applicationTypeId.Value);
            pluginIds.AddRange(from p in Plugins where p.TryResolve<IUdCommonUsers>(out var x) && x != null select p.PluginIdentifier);

            // Create user data
            CreateUserData(transaction, user, name, pluginIds, pluginId, data);
        }

        /// <summary>
        /// Writes all property rows of a new user with one multi-row INSERT. The first row is the
        /// full name, then come the other common properties, then the properties of each custom
        /// plugin. A property whose resolved value is null gets no row.
        /// </summary>
        private void CreateUserData(IDbTransaction transaction, CommonUserData user, string userName, IEnumerable<int> pluginIds, int dataPluginId, IUdCommonUserData pluginUserData)
        {
            using (var command = transaction.Connection.CreateCommand())
            {
                // Fill columns
                var fullName = CommonUserProperty.InstanceOf(CommonUserProperty.FullNameIdentifier);
                command.Transaction = transaction;
                command.AddParameter("@ID", DbType.Int32).Value = user.Id;
                command.AddParameter("@T", DbType.Int32).Value = applicationTypeId.Value;
                command.AddParameter("@K", DbType.Int32).Value = fullName.Identifier;
                if (pluginUserData != null)
                {
                    try
                    {
                        // The panel's name replaces the default only when it is not blank. Any
                        // error while reading it keeps the default.
                        var pluginUserName = pluginUserData.GetProperty(false, fullName.Identifier)?.ToString();
                        if (!string.IsNullOrWhiteSpace(pluginUserName))
                        {
                            userName = pluginUserName;
                        }
                    }
                    catch (Exception)
                    {
                        // Ignore
                    }
                }
                command.AddParameter("@V", DbType.Binary, commonUserPropertyDataPrecision).Value = new CommonUserSerializer(fullName).Serialize(userName);

                // Create SQL insert statement
                var c = 1;
                // c numbers the @K/@V parameter pairs. It starts at 1 because the unnumbered @K
                // and @V already hold the full name, and it keeps counting through the custom loop
                // so every pair name stays unique.
                var s = new StringBuilder(@"
INSERT INTO [COMMON_USERS_PROPS] (ID, TYPE, KIND, VALUE) VALUES
(@ID, @T, @K, @V)");
                foreach (var p in CommonUserProperty.List().Where(p => p.Identifier != CommonUserProperty.FullNameIdentifier))
                {
                    // The default value is used first and is replaced by the panel's value when
                    // that is not null. An exception while reading the panel value skips the
                    // property entirely, so neither the default nor the panel value is stored.
                    object dataValue = p.Default;
                    if (pluginUserData != null)
                    {
                        try
                        {
                            dataValue = pluginUserData.GetProperty(false, p.Identifier) ?? dataValue;
                        }
                        catch (Exception)
                        {
                            // Error, ignore
                            continue;
                        }
                    }
                    if (dataValue != null)
                    {
                        var data = new CommonUserSerializer(p).Serialize(dataValue);
                        command.AddParameter($"@K{c}", DbType.Int32).Value = p.Identifier;
                        command.AddParameter($"@V{c}", DbType.Binary, commonUserPropertyDataPrecision).Value = data;
                        // The first format argument fills no placeholder, and {1} is the pair
                        // number. With c = 2 this appends "(@ID, @T, @K2, @V2)".
                        s.AppendFormat(",\r\n(@ID, @T, @K{1}, @V{1})", string.Empty, c);
                        ++c;
                    }
                }

                // Create SQL insert statement for custom plugins
                var t = 0;
                // For each custom plugin, a type parameter @T1, @T2 and so on is added only when
                // the plugin has its first non-null value, so t counts plugins that write rows.
                // Example: the full name plus two common rows leave c at 3, so a plugin with one
                // value adds @T1, @K3 and @V3.
                foreach (var i in from p in pluginIds where p != applicationTypeId.Value select p)
                {
                    // Marks if any property has value
                    var inserted = false;

                    // Enumerate all properties
                    foreach (var p in user.GetUserProperties(i, transaction))
                    {
                        object dataValue = p.Default;
                        // Panel data is used only for the plugin that supplied it; every other
                        // plugin gets its defaults.
                        if (pluginUserData != null && i == dataPluginId)
                        {
                            try
                            {
                                dataValue = pluginUserData.GetProperty(true, p.Identifier) ?? dataValue;
                            }
                            catch (Exception)
                            {
                                // Error, ignore
                                continue;
                            }
                        }
                        if (dataValue != null)
                        {
                            if (!inserted)
                            {
                                inserted = true;
                                ++t;
                                command.AddParameter($"@T{t}", DbType.Int32).Value = i;
                            }

                            // Serialize data
                            var data = new CommonUserSerializer(p).Serialize(dataValue);

                            // Add property to command
                            command.AddParameter($"@K{c}", DbType.Int32).Value = p.Identifier;
                            command.AddParameter($"@V{c}", DbType.Binary, commonUserPropertyDataPrecision).Value = data;
                            s.AppendFormat(",\r\n(@ID, @T{0}, @K{1}, @V{1})", t, c);
                            ++c;
                        }
                    }
                }

                // Execute SQL insert
                command.CommandText = s.ToString();
                // All rows are inserted by this single statement, so a failure stores none of
                // them.
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes the index row only when id, index and customer all match, and returns true if a
        /// row was removed.
        /// </summary>
        private bool DeleteUserData(IDbTransaction transaction, int userId, int userIndex)
        {
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = @"
DELETE FROM [COMMON_USERS_INDEX] WHERE ID=@ID AND ID_CUSTOMER=@CUSTOMER AND ID_INDEX=@INDEX
";
                command.AddParameter("@ID", DbType.Int32).Value = userId;
                command.AddParameter("@INDEX", DbType.Int32).Value = userIndex;
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                return command.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>
        /// Returns false with userId 0 when no row has the index. A second row for the same index
        /// throws.
        /// </summary>
        private bool TrySelectUserId(IDbTransaction transaction, int userIndex, out int userId)
        {
            // Find user id
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "SELECT ID FROM COMMON_USERS_INDEX WHERE ID_CUSTOMER=@CUSTOMER AND ID_INDEX=@INDEX";
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                command.AddParameter("@INDEX", DbType.Int32).Value = userIndex;
                using (var r = command.ExecuteReader())
                {
                    if (!r.Read())
                    {
                        userId = 0;
                        return false;
                    }
                    userId = r.GetInt32(0);
                    if (r.Read())
                    {
                        throw new InvalidOperationException("Unexpected more than one user");
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// Requires exactly one row matching id, index and customer. Zero rows throws
        /// CommonUsersNotFoundException, and more than one throws InvalidOperationException.
        /// </summary>
        private void TestIfUserStillExists(IDbTransaction transaction, int userId, int userIndex)
        {
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "SELECT COUNT(*) FROM COMMON_USERS_INDEX WHERE ID=@ID AND ID_CUSTOMER=@CUSTOMER AND ID_INDEX=@INDEX";
                command.AddParameter("@ID", DbType.Int32).Value = userId;
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                command.AddParameter("@INDEX", DbType.Int32).Value = userIndex;
                var n = Convert.ToInt32(command.ExecuteScalar());
                switch (n)
                {
                    case 0:
                        {
                            throw new CommonUsersNotFoundException();
                        }
                    case 1:
                        {
                            break;
                        }
                    default:
                        {
                            throw new InvalidOperationException(string.Format("Unexpected number of users {0}, with index {1} and id {2}", n, userIndex, userId));
                        }
                }
            }
        }

        /// <summary>
        /// Returns the cap on stored PINs for a PIN length from 4 to 10; each extra digit
        /// multiplies the cap by ten. Any other length throws ArgumentException, which
        /// ValidatePinsCount lets escape.
        /// </summary>
        private static int MaximumAvailablePins(int pinLength)
        {
            switch (pinLength)
            {
                case 4: return 1000;
                case 5: return 10000;
                case 6: return 100000;
                case 7: return 1000000;
                case 8: return 10000000;
                case 9: return 100000000;
                case 10: return 1000000000;
                default: throw new ArgumentException();
            }
        }

        /// <summary>
        /// Counts the customer's application PIN rows that hold a real value. NULL and the
        /// serialized forms of null and of an empty string are left out. It throws when the count
        /// exceeds the cap for the configured PIN length, and callers run it after writing so the
        /// new PIN is counted.
        /// </summary>
        private void ValidatePinsCount(IDbTransaction transaction)
        {
            // Serializer for pin
            var serializer = new CommonUserSerializer(CommonUserProperty.Pin());
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = @"
SELECT COUNT(*)
FROM COMMON_USERS_INDEX I, COMMON_USERS_PROPS P
WHERE P.ID=I.ID
  AND I.ID_CUSTOMER=@CUSTOMER
  AND P.TYPE=@TYPE AND P.KIND=@KIND
  AND P.VALUE IS NOT NULL
  AND P.VALUE<>@VNULL
  AND P.VALUE<>@VEMPTY
";
                // Serialized empty values
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = this.customerId;
                command.AddParameter("@TYPE", DbType.Int32).Value = applicationTypeId.Value;
                command.AddParameter("@KIND", DbType.Int32).Value = CommonUserProperty.PinIdentifier;
                command.AddParameter("@VNULL", DbType.Binary, commonUserPropertyDataPrecision).Value = serializer.Serialize(null);
                command.AddParameter("@VEMPTY", DbType.Binary, commonUserPropertyDataPrecision).Value = serializer.Serialize(string.Empty);

                // Example: a PIN length of 4 gives a cap of 1000, so storing a 1001st PIN makes
                // the edit fail and roll back.
                if (Convert.ToInt32(command.ExecuteScalar()) > MaximumAvailablePins(this.settings.PinLength))
                {
                    throw new Exception(Properties.Resources.CommonUserServiceErrorTooManyPins);
                }
            }
        }

        /// <summary>
        /// Null bytes or bytes that deserialize to an empty string pass without checks. Otherwise
        /// the PIN must have exactly the configured length, and its serialized bytes must not match
        /// any other user's PIN; the user's own row is excluded by id. Because the comparison is on
        /// stored bytes, two PINs match only when they serialize the same way.
        /// </summary>
        private void ValidatePin(IDbTransaction transaction, int userId, byte[] newValue)
        {
            // Serializer for pin
            var serializer = new CommonUserSerializer(CommonUserProperty.Pin());
            var pin = newValue != null ? serializer.Deserialize(newValue).ToString() : null;

            // If value is empty string then skip check for uniqueness
            if (string.IsNullOrEmpty(pin))
            {
                // Empty string, ignore check
                return;
            }
            if (pin.Length != this.settings.PinLength)
            {
                // Wrong pin length
                throw new Exception(Properties.Resources.CommonUserServiceErrorInvalidPin);
            }
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = @"
SELECT COUNT(*)
FROM COMMON_USERS_INDEX I, COMMON_USERS_PROPS P
WHERE P.ID=I.ID
  AND I.ID_CUSTOMER=@CUSTOMER AND I.ID<>@ID
  AND P.TYPE=@TYPE AND P.KIND=@KIND
  AND P.VALUE=@VALUE
";
                // Pack parameters
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = this.customerId;
                command.AddParameter("@ID", DbType.Int32).Value = userId;
                command.AddParameter("@TYPE", DbType.Int32).Value = applicationTypeId.Value;
                command.AddParameter("@KIND", DbType.Int32).Value = CommonUserProperty.PinIdentifier;
                var valueParameter = command.AddParameter("@VALUE", DbType.Binary, commonUserPropertyDataPrecision);
                valueParameter.Value = newValue;

                // Check if any other user has the same PIN
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                {
                    throw new Exception(Properties.Resources.CommonUserServiceErrorInvalidPin);
                }

                // Check if any duress exists
                if (this.settings.Duress == UdCommonUsers.Duress.IncrementedLastDigit)
                {
                    // With incremented-last-digit duress, PINs one step up or down in the last
                    // digit are refused as well, with 9 wrapping to 0 and 0 to 9. Example: 1239
                    // checks 1230 and 1238, and 4560 checks 4561 and 4569.
                    var root = pin.Substring(0, pin.Length - 1);
                    var digit2 = (char)(pin[pin.Length - 1] == '9' ? '0' : (char)(pin[pin.Length - 1] + 1));
                    var digit1 = (char)(pin[pin.Length - 1] == '0' ? '9' : (char)(pin[pin.Length - 1] - 1));

                    // Check incremented PIN
                    valueParameter.Value = serializer.Serialize(root + digit2);
                    if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    {
                        throw new Exception(Properties.Resources.CommonUserServiceErrorInvalidPin);
                    }

                    // Check decremented PIN
                    valueParameter.Value = serializer.Serialize(root + digit1);
                    if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    {
                        throw new Exception(Properties.Resources.CommonUserServiceErrorInvalidPin);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same uniqueness check as ValidatePin to the card property, without a length
        /// rule or duress neighbours.
        /// </summary>
        private void ValidateCard(IDbTransaction transaction, int userId, byte[] newValue)
        {
            // Serializer for card
            var serializer = new CommonUserSerializer(CommonUserProperty.Card());
            var card = newValue != null ? serializer.Deserialize(newValue).ToString() : null;

            // If value is empty string then skip check for uniqueness
            if (string.IsNullOrEmpty(card))
            {
                // Empty string, ignore check
                return;
            }
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = @"
SELECT COUNT(*)
FROM COMMON_USERS_INDEX I, COMMON_USERS_PROPS P
WHERE P.ID=I.ID
  AND I.ID_CUSTOMER=@CUSTOMER AND I.ID<>@ID
  AND P.TYPE=@TYPE AND P.KIND=@KIND
  AND P.VALUE=@VALUE
";
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                command.AddParameter("@ID", DbType.Int32).Value = userId;
                command.AddParameter("@TYPE", DbType.Int32).Value = applicationTypeId.Value;
                command.AddParameter("@KIND", DbType.Int32).Value = CommonUserProperty.CardIdentifier;
                command.AddParameter("@VALUE", DbType.Binary, commonUserPropertyDataPrecision).Value = newValue;
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                {
                    throw new Exception(Properties.Resources.CommonUserServiceErrorInvalidCard);
                }
            }
        }

        /// <summary>
        /// Upsert of one property row: it updates first and inserts when no row matched. It returns
        /// true when exactly one row was updated or inserted; any other count throws, with the row
        /// key and the value as hex in the message.
        /// </summary>
        private bool ModifyUserData(IDbTransaction transaction, int userId, int groupId, int dataId, byte[] newValue)
        {
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.AddParameter("@ID", DbType.Int32).Value = userId;
                command.AddParameter("@TYPE", DbType.Int32).Value = groupId;
                command.AddParameter("@KIND", DbType.Int32).Value = dataId;
                command.AddParameter("@VALUE", DbType.Binary, commonUserPropertyDataPrecision).Value = newValue;

                // Try modify user property
                command.CommandText = @"
UPDATE COMMON_USERS_PROPS SET VALUE=@VALUE WHERE ID=@ID AND TYPE=@TYPE AND KIND=@KIND
";
                // Execute query
                var count = command.ExecuteNonQuery();
                if (count == 0)
                {
                    // Perform insert instead
                    command.CommandText = @"
INSERT INTO COMMON_USERS_PROPS (ID,TYPE,KIND,VALUE) VALUES (@ID,@TYPE,@KIND,@VALUE)
";
                    // Execute query
                    count = command.ExecuteNonQuery();
                    if (count != 1)
                    {
                        // Unexpected number of inserted rows
                        throw new InvalidOperationException($"Unexpected number of inserted user records; count={count}, id={userId}, type={groupId}, kind={dataId}, val={(newValue!=null?BitConverter.ToString(newValue):"null")}");
                    }
                    return true;
                }
                if (count == 1)
                {
                    // Row updated
                    return true;
                }
                throw new InvalidOperationException($"Unexpected number of updated user records; count={count}, id={userId}, type={groupId}, kind={dataId}, val={(newValue != null ? BitConverter.ToString(newValue) : "null")}");
            }
        }

        /// <summary>
        /// Lazy iterator that yields (index, id) pairs inside the caller's transaction. It reads
        /// only when enumerated, so it must be consumed before the transaction ends. AssignInstance
        /// materializes it with ToDictionary, which throws on a repeated index.
        /// </summary>
        private IEnumerable<KeyValuePair<int, int>> LoadUsersIndex(IDbTransaction transaction)
        {
            var databaseConnection = transaction.Connection;
            using (var command = databaseConnection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = @"
SELECT I.ID, I.ID_INDEX
FROM COMMON_USERS_INDEX I
WHERE I.ID_CUSTOMER=@CUSTOMER
";
                command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                using (var reader = command.ExecuteReader())
                {
                    var oID = reader.GetOrdinal("ID");
                    var oIndex = reader.GetOrdinal("ID_INDEX");
                    while (reader.Read())
                    {
                        var id = reader.GetInt32(oID);
                        var index = reader.GetInt32(oIndex);
                        yield return new KeyValuePair<int, int>(index, id);
                    }
                }
            }
        }

        private string TaskDeleteReason()
        {
            return writeUsersTaskAutoDeletePrefix + customerId.ToString();
        }

        /// <summary>
        /// Looks at tasks tagged with this customer's delete reason that have no execution yet or
        /// an execution whose status is not 0. The MIN aggregates always give one row, and a NULL
        /// date there means no such task, so the method returns null with startTime MinValue. A
        /// NULL status with a date means a task without executions and reads as pending; otherwise
        /// the lowest status is turned into text.
        /// </summary>
        private string GetWritingUserStatus(IDbConnection connection, out DateTime startTime)
        {
            // Check if there is any task that is running right now
            using (var command = connection.CreateCommand())
            {
                command.CommandText = @"
SELECT MIN(T.DATE) AS DATE, MIN(E.STATUS) AS STATUS
FROM
    SCHEDULER_TASK T
        LEFT JOIN SCHEDULER_TASK_EXECUTION E ON E.TASK_ID = T.ID,
    SCHEDULER_TASK_RELEASE R
WHERE T.ID = R.TASK_ID
    AND R.REASON=@REASON
    AND (E.STATUS IS NULL OR E.STATUS <> 0)
";
                // Built by TaskDeleteReason, the same text WriteUsers stores on its tasks.
                command.AddParameter("@REASON", DbType.String, 50).Value = TaskDeleteReason();

                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        var oDate = reader.GetOrdinal("DATE");
                        var oStatus = reader.GetOrdinal("STATUS");
                        if (!reader.IsDBNull(oDate))
                        {
                            startTime = reader.GetDateTime(oDate);
                            return reader.IsDBNull(oStatus) ? Properties.Resources.CommonUsersWriteStatusPending : TaskData.GetStatusString((TaskExecutionStatus)reader.GetInt32(oStatus));
                        }
                    }
                }
            }

            // Not running
            startTime = DateTime.MinValue;
            return null;
        }

        /// <summary>
        /// A task counts only when exactly one task is found for the id, its AutoDelete is the
        /// prefix followed by an integer, and that customer has exactly one CUSTOMER_COMMON_USERS
        /// row. Example: "cuwu#42" checks customer 42, while "cuwu#x" fails to parse and gives
        /// false. Any exception is logged and treated as false, and IsOtherWriteUserTask then keeps
        /// that answer.
        /// </summary>
        private static bool IsWriteUsersTask(IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, IUdFailureLog failureLog, IUdEnvironmentInfo enviromentInfo, int taskId)
        {
            try
            {
                // Select task data - do not bother with NextTaskExecution performance
                var db = new TaskReader(failureLog, enviromentInfo, appDbFactory);
                var task = db.GetTasksList(plugins, new int[] { taskId });
                if (task == null || task.TaskList == null || task.TaskList.Count != 1)
                {
                    return false;
                }

                // Check task for customer write users
                var data = task.TaskList[0];
                // The prefix is compared ordinally, and the rest of the text must parse as an
                // integer customer id.
                if (string.IsNullOrWhiteSpace(data.AutoDelete) || !data.AutoDelete.StartsWith(writeUsersTaskAutoDeletePrefix, StringComparison.Ordinal) || !int.TryParse(data.AutoDelete.Substring(writeUsersTaskAutoDeletePrefix.Length), out var customerId))
                {
                    return false;
                }

                // Check if such customer exists - maybe it is SOLO edition
                using (var conn = appDbFactory.CreateConnection())
                using (var trans = conn.BeginTransaction())
                using (var cmd = conn.CreateCommand())
                {
                    cmd.Transaction = trans;
                    cmd.CommandText = "SELECT COUNT(*) FROM [CUSTOMER_COMMON_USERS] WHERE ID_CUSTOMER=@CUSTOMER";
                    cmd.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;

                    // Exactly one row is required; zero rows means the customer has no common-user
                    // data.
                    return Convert.ToInt32(cmd.ExecuteScalar()) == 1;
                }
            }
            catch (Exception ex)
            {
                // Log error
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.CommonUserService.IsWriteUsersTask ERROR {0}", ex));
                }
                // Report none writeUsers task in error case
                return false;
            }
        }
    }
}
