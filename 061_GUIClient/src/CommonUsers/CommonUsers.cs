/*
 * Controls who may edit a customer's common users through one row per customer in the
 * COMMON_USER_WRITER table, and supplies the WinForms list rows and property-grid descriptors used
 * to show and edit common users and their privileges. A CommonUserLocker comes from a factory that
 * fixes its edit level. Acquire inserts the customer's row, retrying and taking over rows whose
 * owning session is no longer alive. Release deletes the row only when customer, level and session
 * all match. CommonUserProperty builds a lazily created table of user properties keyed by
 * identifier, which CommonUserPropertyDescriptor wraps so a grid can read and write values on
 * CommonUserData by group and property identifier.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using GUIClient.Properties;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Extensions;

namespace GUIClient.CommonUsers
{
    /// <summary>
    /// Holds one customer's COMMON_USER_WRITER row for the current session at the level its factory
    /// chose. Call Acquire before the guarded work and Release after it, on the same instance,
    /// because Release matches the level and session identifier that Acquire wrote.
    /// </summary>
    [SuppressMessage("Minor Code Smell", "S2190:Loops and recursions should not be infinite", Justification = "Data locking mechanism doesn't allow for primitive loops, which are also banned")]
    class CommonUserLocker
    {
        /// <summary>
        /// These numbers are written to and matched against the LEVEL column, so changing them
        /// changes which stored rows Release and the takeover update recognise. Within this class
        /// only LongExclusive changes behaviour, by making Acquire fail fast.
        /// </summary>
        private enum EditLevel
        {
            None = 0,
            Writer = 1,
            Exclusive = 2,
            LongExclusive = 3
        }

        readonly IUdDbConnectionFactory appDbFactory;
        readonly IApplicationSession appSession;
        readonly IUdFailureLog failureLog;
        readonly IAuthorizationManager authorizationManager;

        readonly int customerId;
        /// <summary>
        /// Kept as an int so it can go straight into DbType.Int32 parameters and be compared with
        /// values read from LEVEL.
        /// </summary>
        readonly int level;

        CommonUserLocker(
            IUdDbConnectionFactory appDbFactory, IApplicationSession appSession, IUdFailureLog failureLog, IAuthorizationManager authorizationManager,
            int customerId, EditLevel level)
        {
            this.appDbFactory = appDbFactory;
            this.appSession = appSession;
            this.failureLog = failureLog;
            this.authorizationManager = authorizationManager;
            this.customerId = customerId;
            this.level = (int)level;
        }

        /// <summary>
        /// Attaching a panel uses LongExclusive, so its Acquire throws CommonUsersLongBusyException
        /// instead of waiting while another session holds the customer's row.
        /// </summary>
        internal static CommonUserLocker ForAttachPanel(
            IUdDbConnectionFactory appDbFactory, IApplicationSession appSession, IUdFailureLog failureLog, IAuthorizationManager authorizationManager,
            int customerId)
        {
            return new CommonUserLocker(appDbFactory, appSession, failureLog, authorizationManager, customerId, EditLevel.LongExclusive);
        }

        /// <summary>
        /// Detaching a panel, writing users and deleting a customer all use Exclusive; editing a
        /// single user uses Writer.
        /// </summary>
        internal static CommonUserLocker ForDetachPanel(
            IUdDbConnectionFactory appDbFactory, IApplicationSession appSession, IUdFailureLog failureLog, IAuthorizationManager authorizationManager,
            int customerId)
        {
            return new CommonUserLocker(appDbFactory, appSession, failureLog, authorizationManager, customerId, EditLevel.Exclusive);
        }

        internal static CommonUserLocker ForWriteUsers(
            IUdDbConnectionFactory appDbFactory, IApplicationSession appSession, IUdFailureLog failureLog, IAuthorizationManager authorizationManager,
            int customerId)
        {
            return new CommonUserLocker(appDbFactory, appSession, failureLog, authorizationManager, customerId, EditLevel.Exclusive);
        }

        internal static CommonUserLocker ForEditUser(
            IUdDbConnectionFactory appDbFactory, IApplicationSession appSession, IUdFailureLog failureLog, IAuthorizationManager authorizationManager,
            int customerId)
        {
            return new CommonUserLocker(appDbFactory, appSession, failureLog, authorizationManager, customerId, EditLevel.Writer);
        }

        internal static CommonUserLocker ForDeleteCustomer(
            IUdDbConnectionFactory appDbFactory, IApplicationSession appSession, IUdFailureLog failureLog, IAuthorizationManager authorizationManager,
            int customerId)
        {
            return new CommonUserLocker(appDbFactory, appSession, failureLog, authorizationManager, customerId, EditLevel.Exclusive);
        }

        /// <summary>
        /// Loops until this session's row is inserted or a dead owner's row is taken over. Each
        /// failed insert counts one retry, and the sixth failure rethrows that insert's exception.
        /// The counter is never reset, so waiting on a live owner also uses up retries: roughly
        /// five 100 ms pauses before giving up.
        /// </summary>
        internal void Acquire()
        {
            var delay = TimeSpan.FromMilliseconds(100);
            var retryCounter = 0;
            while (true)
            {
                // A fresh connection and command are made on each pass and disposed at its end,
                // including when continue or break leaves the loop.
                using (var appDepCon = appDbFactory.CreateConnection())
                using (var command = appDepCon.CreateCommand())
                {
                    try
                    {
                        command.CommandText =
                            "INSERT INTO [COMMON_USER_WRITER] ([ID_CUSTOMER], [LEVEL], [OWNER_ID], [OWNER_NAME], [PC_ID]) " +
                            "values (@CUSTOMER, @LEVEL, @OWNER_ID, @OWNER_NAME, @PC_ID )";
                        command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                        command.AddParameter("@LEVEL", DbType.Int32).Value = level;
                        command.AddParameter("@OWNER_ID", DbType.Int32).Value = appSession.SessionIdentifier;
                        // A null user name is stored as an empty string.
                        command.AddParameter("@OWNER_NAME", DbType.String).Value = authorizationManager.GetUserName() ?? String.Empty;
                        command.AddParameter("@PC_ID", DbType.String).Value = Environment.MachineName;
                        // Success means the row now names this session, machine and user at this
                        // level, and break ends the loop with the lock held.
                        command.ExecuteNonQuery();
                        break;
                    }
                    catch (Exception error)
                    {
                        // Any exception lands here, not only a clash with an existing row; the
                        // code then looks for the customer's row to decide what to do next.
                        if (failureLog.LogOn)
                        {
                            failureLog.Write(
                                $"CommonUserLocker.{nameof(Acquire)} failed: customer={customerId}, level={level}, error={error}");
                        }

                        retryCounter++;
                        if (retryCounter > 5)
                        {
                            throw;
                        }

                        // The same command is reused for the lookup, so the insert parameters are
                        // cleared before the new ones are added.
                        command.Parameters.Clear();
                        command.CommandText =
                            "SELECT [OWNER_ID], [LEVEL] FROM [COMMON_USER_WRITER] WHERE [ID_CUSTOMER] = @CUSTOMER";
                        command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                        using (var reader = command.ExecuteReader())
                        {
                            // With no row for the customer, continue starts the next pass at once
                            // and skips the sleep, so the insert is retried without delay.
                            if (!reader.Read()) continue;
                            var ownerId = reader.GetInt32(0);
                            var oldLevel = reader.GetInt32(1);
                            // The reader is closed before the same command is reused for the
                            // update below.
                            reader.Close();
                            // Only a row whose owning session is no longer alive is taken over; a
                            // live owner's row is left untouched.
                            if (!appSession.IsSessionAlive(ownerId))
                            {
                                try
                                {
                                    command.Parameters.Clear();
                                    // The WHERE clause repeats the owner and level just read. If
                                    // another session changes or takes the row in between, nothing
                                    // matches and the count is 0. Example: owner 7 at level 2 is
                                    // read, then owner 9 takes the row; the update changes nothing
                                    // and this pass sleeps and retries.
                                    command.CommandText =
                                        "UPDATE [COMMON_USER_WRITER] " +
                                        "SET [LEVEL]=@LEVEL, [OWNER_ID]=@OWNER_ID, [OWNER_NAME]=@OWNER_NAME, [PC_ID]=@PC_ID " +
                                        "WHERE [ID_CUSTOMER] = @CUSTOMER AND [OWNER_ID]=@OLD_OWNER AND [LEVEL]=@OLD_LEVEL";
                                    command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                                    command.AddParameter("@LEVEL", DbType.Int32).Value = level;
                                    command.AddParameter("@OWNER_ID", DbType.Int32).Value = appSession.SessionIdentifier;
                                    command.AddParameter("@OWNER_NAME", DbType.String).Value = authorizationManager.GetUserName() ?? String.Empty;
                                    command.AddParameter("@PC_ID", DbType.String).Value = Environment.MachineName;
                                    command.AddParameter("@OLD_OWNER", DbType.Int32).Value = ownerId;
                                    command.AddParameter("@OLD_LEVEL", DbType.Int32).Value = oldLevel;
                                    // Exactly one updated row means this session now holds the
                                    // lock, so the loop ends.
                                    if (command.ExecuteNonQuery() == 1)
                                    {
                                        break;
                                    }
                                }
                                catch (Exception error2)
                                {
                                    // A failed takeover is only logged. The pass then goes on to
                                    // the LongExclusive check and the pause, just as if the owner
                                    // were alive.
                                    if (failureLog.LogOn)
                                    {
                                        failureLog.Write(
                                            $"CommonUserLocker.{nameof(Acquire)} reusing zombie failed: customer={customerId}, level={level}, oldOwner={ownerId}, oldLevel={oldLevel}, error={error2}");
                                    }
                                }
                            }

                            // The inverse operation which locks the whole plugin is not asynchronous
                            if (level == (int)EditLevel.LongExclusive)
                            {
                                throw new CommonUsersLongBusyException();
                            }
                        }
                    }
                }

                // Pauses after a live or not-taken-over owner. The delay is 100 ms on every pass.
                System.Threading.Thread.Sleep(delay);
            }
        }
        
        /// <summary>
        /// Deletes the row only when customer, level and owner session all match this instance. A
        /// row taken over by another session, or held at another level, is left in place. Any
        /// result other than one deleted row is logged, and every exception is logged and
        /// swallowed, so Release never throws to its caller.
        /// </summary>
        internal void Release()
        {
            try
            {
                using (var appDepCon = appDbFactory.CreateConnection())
                using (var command = appDepCon.CreateCommand())
                {
                    command.CommandText = "DELETE FROM [COMMON_USER_WRITER] WHERE [ID_CUSTOMER]=@CUSTOMER AND [LEVEL]=@LEVEL AND [OWNER_ID]=@OWNER_ID";
                    command.AddParameter("@CUSTOMER", DbType.Int32).Value = customerId;
                    command.AddParameter("@LEVEL", DbType.Int32).Value = level;
                    command.AddParameter("@OWNER_ID", DbType.Int32).Value = appSession.SessionIdentifier;
                    var result = command.ExecuteNonQuery();
                    if (result != 1 && failureLog.LogOn)
                    {
                        failureLog.Write(
                            $"CommonUserLocker.{nameof(Release)} unexpected: customer={customerId}, level={level}, result={result}");
                    }
                }
            }
            catch (Exception error)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(
                        $"CommonUserLocker.{nameof(Release)} failed: customer={customerId}, level={level}, error={error}");
                }
            }
        }
    }

    /// <summary>
    /// Shows CommonUserData.Index in a property grid as a read-only Int32, named by the
    /// CommonUserIndex resource and listed under the given category.
    /// </summary>
    internal class CommonUserIndexDescriptor : PropertyDescriptor
    {
        private readonly string category;

        internal CommonUserIndexDescriptor(
            string category, 
            Attribute[] attrs)
            : base(Resources.CommonUserIndex, attrs)
        {
            this.category = category;
        }

        public override string Category
        {
            get { return category; }
        }

        public override Type ComponentType
        {
            get { return typeof(CommonUserData); }
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override Type PropertyType
        {
            get { return typeof(Int32); }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            return ((CommonUserData)component).Index;
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            // Nothing is assigned; the cast only throws InvalidCastException when the component is
            // not a CommonUserData.
            _ = (CommonUserData)component;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }

    /// <summary>
    /// Row data for a user list, fixed at construction: identifier, index and name.
    /// </summary>
    internal class CommonUserListItem
    {
        internal CommonUserListItem(int id, int index, string name)
        {
            Id = id;
            Name = name;
            Index = index;
        }

        internal int Id { get; private set; }

        internal int Index { get; private set; }

        internal string Name { get; private set; }

        internal ListViewItem CreateListViewItem()
        {
            // The first column shows Index and the second Name. Tag holds this object, so code
            // reading the ListView can get it back from a row.
            return new ListViewItem(Index.ToString())
            {
                SubItems = { Name },
                Tag = this
            };
        }
    }

    /// <summary>
    /// One privilege on one panel. It carries the panel details shown in list rows and the decimal
    /// keys used to group and look up privileges.
    /// </summary>
    class CommonUserPrivilege
    {
        /// <summary>
        /// Packs three ints into a decimal's 96-bit integer: Index in the low word,
        /// PrivilegeTypeNumerical in the middle and DeviceIdentifier in the high word, with
        /// positive sign and scale 0. Different triples always give different keys. Example: Index
        /// 3, type 2, device 1 gives 1·2^64 + 2·2^32 + 3.
        /// </summary>
        internal decimal Key { get { return new decimal(Index, PrivilegeTypeNumerical, DeviceIdentifier, false, 0); } }

        /// <summary>
        /// Same packing with PluginId and PrivilegeTypeNumerical and a zero high word, so every
        /// privilege of one plugin and type shares a key, and with it a group.
        /// </summary>
        internal decimal PluginKey { get { return new decimal(PluginId, PrivilegeTypeNumerical, 0, false, 0); } }

        internal int DeviceIdentifier { get; set; }

        internal string Name { get; set; }

        internal int PrivilegeTypeNumerical { get; set; }

        internal string PrivilegeTypeDescription { get; set; }

        internal int Index { get; set; }

        internal string PanelName { get; set; }

        internal string PanelId { get; set; }

        internal string Site { get; set; }

        internal string PanelType { get; set; }

        internal int PluginId { get; set; }

        internal int UserIndex { get; set; }

        /// <summary>
        /// Row for a panel list: panel name, then panel id and site, with Tag pointing back to this
        /// privilege.
        /// </summary>
        internal ListViewItem CreatePanelListViewItem()
        {
            return new ListViewItem(PanelName)
            {
                SubItems = { PanelId, Site },
                Tag = this
            };
        }

        /// <summary>
        /// Builds a row with name, index, panel name, panel id and site. The item joins the group
        /// stored under its PluginKey and stays ungrouped when the dictionary is null or lacks that
        /// key.
        /// </summary>
        internal ListViewItem CreateListViewItem(IDictionary<decimal, ListViewGroup> privilegeGroups)
        {
            var result = new ListViewItem(Name);
            result.SubItems.Add(Index.ToString());
            result.SubItems.Add(PanelName);
            result.SubItems.Add(PanelId);
            result.SubItems.Add(Site);
            result.Tag = this;

            if (privilegeGroups != null && privilegeGroups.TryGetValue(PluginKey, out var group))
            {
                result.Group = group;
            }

            return result;
        }

        /// <summary>
        /// The group's Tag holds PluginKey, the same value CreateListViewItem looks up, so a
        /// dictionary filled from these Tags matches the items. The header joins panel type and
        /// privilege type description with " - ".
        /// </summary>
        internal ListViewGroup CreateGroupItem()
        {
            return new ListViewGroup($"{PanelType} - {PrivilegeTypeDescription}")
            {
                Name = PluginKey.ToString(),
                Tag = PluginKey
            };
        }
    }

    /// <summary>
    /// A fixed table of the common-user fields, each with a resource-based description, optional
    /// hint, value type, password flag and display order.
    /// </summary>
    sealed class CommonUserProperty : IUdCommonUserProperty
    {
        /// <summary>
        /// 1001–1012 hold the name and contact fields, and 2001–2006 the PIN, card and access
        /// fields. These numbers are the table keys and what InstanceOf accepts.
        /// </summary>
        private const int PimLastName = 1001;
        private const int PimFirstName = 1002;
        private const int PimFullName = 1003;
        private const int PimCompany = 1004;
        private const int PimDepartment = 1005;
        private const int PimStreet = 1006;
        private const int PimCity = 1007;
        private const int PimCountry = 1008;
        private const int PimAreaCode = 1009;
        private const int PimEMail = 1010;
        private const int PimPhone = 1011;
        private const int PimFax = 1012;
        private const int PinPin = 2001;
        private const int PinCard = 2002;
        private const int PinMobilePhone = 2003;
        private const int PinTrace = 2004;
        private const int PinPrivileged = 2005;
        private const int PinExtendedAccess = 2006;

        internal const int FullNameIdentifier = PimFullName;
        internal const int PinIdentifier = PinPin;
        internal const int CardIdentifier = PinCard;

        /// <summary>
        /// Lazy in its default thread-safe mode builds the dictionary once, on first use.
        /// ToDictionary would throw on a duplicate identifier, so every constant used in
        /// CreateProperties must be distinct.
        /// </summary>
        private static readonly Lazy<IDictionary<int, IUdCommonUserProperty>> properties =
            new Lazy<IDictionary<int, IUdCommonUserProperty>>(
                () => CreateProperties().ToDictionary(p => p.Identifier));

        private readonly int identifier;
        private readonly Func<string> description;
        private readonly Func<string> hint;
        private readonly Type type;
        private readonly Boolean password;
        private readonly int ord;

        private CommonUserProperty(int identifier, Func<string> description, Func<string> hint,
            Type type, bool password, int ord)
        {
            this.identifier = identifier;
            this.description = description;
            this.hint = hint;
            this.type = type;
            this.password = password;
            this.ord = ord;
        }

        /// <summary>
        /// Sorted by Ord, which follows the yield order in CreateProperties, so last name comes
        /// first and extended access last.
        /// </summary>
        internal static IEnumerable<IUdCommonUserProperty> List()
        {
            return properties.Value.Values.OrderBy(p => p.Ord);
        }

        /// <summary>
        /// Pin and Card use the indexer directly; both identifiers are created in CreateProperties,
        /// so these lookups find an entry.
        /// </summary>
        internal static IUdCommonUserProperty Pin()
        {
            return properties.Value[PinPin];
        }

        internal static IUdCommonUserProperty Card()
        {
            return properties.Value[PinCard];
        }

        /// <summary>
        /// An unknown identifier gives null rather than an exception.
        /// </summary>
        internal static IUdCommonUserProperty InstanceOf(int dataId)
        {
            return properties.Value.TryGetValue(dataId, out var result) ? result : null;
        }

        /// <summary>
        /// ord++ hands out 0, 1, 2 … in yield order, giving the 18 properties Ord 0 to 17. Only the
        /// PIN is marked as a password, only mobile phone and extended access have hints, and
        /// trace, privileged and extended access are Boolean.
        /// </summary>
        private static IEnumerable<IUdCommonUserProperty> CreateProperties()
        {
            var ord = 0;

            yield return new CommonUserProperty(PimLastName, () => Resources.CommonUserPropLastName, null, typeof(String), false, ord++);
            yield return new CommonUserProperty(PimFirstName, () => Resources.CommonUserPropFirstName, null, typeof(String), false, ord++);
            yield return new CommonUserProperty(PimFullName, () => Resources.CommonUserPropFullName, null, typeof(String), false, ord++);
            yield return new CommonUserProperty(PimCompany, () => Resources.CommonUserPropCompany, null, typeof(String), false, ord++);
            yield return new CommonUserProperty(PimDepartment, () => Resources.CommonUserPropDepartment, null, typeof(String), false, ord++);
            yield return new CommonUserProperty(PimStreet, () => Resources.CommonUserPropStreet, null, typeof(String), false, ord++);
            yield return new CommonUserProperty(PimCity, () => Resources.CommonUserPropCity, null, typeof(String), false, ord++);
            yield return new CommonUserProperty(PimCountry, () => Resources.CommonUserPropCountry, null, typeof(String), false, ord++);
            yield return new CommonUserProperty(PimAreaCode, () => Resources.CommonUserPropAreaCode, null, typeof(String), false, ord++);
            yield return new CommonUserProperty(PimEMail, () => Resources.CommonUserPropEMail, null, typeof(String), false, ord++);
            yield return new CommonUserProperty(PimPhone, () => Resources.CommonUserPropPhone, null, typeof(String), false, ord++);
            yield return new CommonUserProperty(PimFax, () => Resources.CommonUserPropFax, null, typeof(String), false, ord++);

            yield return new CommonUserProperty(PinPin, () => Resources.CommonUserPropPin, null, typeof(String), true, ord++);
            yield return new CommonUserProperty(PinCard, () => Resources.CommonUserPropCard, null, typeof(String), false, ord++);
            yield return new CommonUserProperty(PinMobilePhone, () => Resources.CommonUserPropMobilePhone,
                () => Resources.CommonUserPropMobilePhoneHint, typeof(String), false, ord++);
            yield return new CommonUserProperty(PinTrace, () => Resources.CommonUserPropTrace, null, typeof(Boolean), false, ord++);
            yield return new CommonUserProperty(PinPrivileged, () => Resources.CommonUserPropPrivileged, null, typeof(Boolean), false, ord++);
            yield return new CommonUserProperty(PinExtendedAccess, () => Resources.CommonUserPropExtendedAccess,
                () => Resources.CommonUserPropExtendedAccessHint, typeof(Boolean), false, ord++);
        }

        int IUdCommonUserProperty.Identifier
        {
            get { return identifier; }
        }

        String IUdCommonUserProperty.Description
        {
            // The resource is read each time Description is asked for, not once at construction.
            get { return description.Invoke(); }
        }

        String IUdCommonUserProperty.Hint
        {
            // Properties created without a hint function return null.
            get { return hint?.Invoke(); }
        }

        Type IUdCommonUserProperty.Type
        {
            get { return type; }
        }

        Boolean IUdCommonUserProperty.Password
        {
            get { return password; }
        }

        Object IUdCommonUserProperty.Default
        {
            // Value types get their zero value, which is false for the Boolean properties; string
            // properties default to null.
            get { return type.IsValueType ? Activator.CreateInstance(type) : null; }
        }

        int IUdCommonUserProperty.Ord
        {
            get { return ord; }
        }
    }

    /// <summary>
    /// Adapts one table property to a property grid for one group of a CommonUserData, reading and
    /// writing through that group id and property identifier.
    /// </summary>
    class CommonUserPropertyDescriptor : PropertyDescriptor
    {
        private readonly string category;
        private readonly int groupId;
        private readonly IUdCommonUserProperty property;

        /// <summary>
        /// The display name is the property's description read once here; later reads of
        /// Description do not rename this descriptor.
        /// </summary>
        internal CommonUserPropertyDescriptor(string category, int groupId,
            IUdCommonUserProperty property, Attribute[] attrs)
            : base(property.Description, AdjustAttributes(property, attrs))
        {
            this.category = category;
            this.groupId = groupId;
            this.property = property;
        }

        /// <summary>
        /// The group id and property identifier pair, the same pair GetValue and SetValue pass to
        /// CommonUserData.
        /// </summary>
        internal KeyValuePair<Int32, Int32> Identifier
        {
            get { return new KeyValuePair<Int32, Int32>(groupId, property.Identifier); }
        }

        public override String Category
        {
            get { return category; }
        }

        public override Type ComponentType
        {
            get { return typeof(CommonUserData); }
        }

        public override Boolean IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return property.Type; }
        }

        public override TypeConverter Converter
        {
            get
            {
                // Boolean properties get LocalizedBooleanConverter for their text; every other
                // type keeps the base converter.
                return (property.Type == typeof(Boolean))
                    ? new LocalizedBooleanConverter() : base.Converter;
            }
        }

        public override Boolean CanResetValue(Object component)
        {
            return false;
        }

        public override Object GetValue(Object component)
        {
            var data = (CommonUserData)component;
            // A null component yields null instead of an exception.
            return data == null ? null : data.GetValue(groupId, property.Identifier);
        }

        public override void ResetValue(Object component)
        {
        }

        public override void SetValue(Object component, Object value)
        {
            var data = (CommonUserData)component;
            data.SetValue(groupId, property.Identifier, value);
        }

        public override Boolean ShouldSerializeValue(Object component)
        {
            return false;
        }

        /// <summary>
        /// Copies the source into a list only on the first Add. ToArray returns the source array
        /// itself when nothing was added, and that may be null.
        /// </summary>
        private class ArrayExpander<T>
        {
            private readonly T[] source;
            private List<T> list;

            internal ArrayExpander(T[] source)
            {
                this.source = source;
            }

            internal void Add(T item)
            {
                if (list == null)
                {
                    list = source != null ? new List<T>(source) : new List<T>();
                }
                list.Add(item);
            }

            internal T[] ToArray()
            {
                return list == null ? source : list.ToArray();
            }
        }

        /// <summary>
        /// Builds the descriptor's attributes: always Browsable and a PasswordPropertyText flag, a
        /// Description from a non-blank hint or else the default description, and a DefaultValue
        /// only when Default is not null. The trace flag gets four attributes ending in
        /// DefaultValue(false); the PIN gets three, including PasswordPropertyText.Yes.
        /// </summary>
        private static Attribute[] AdjustAttributes(IUdCommonUserProperty property, Attribute[] attrs)
        {
            var expander = new ArrayExpander<Attribute>(null);

            expander.Add(BrowsableAttribute.Yes);
            expander.Add(property.Password
                ? PasswordPropertyTextAttribute.Yes : PasswordPropertyTextAttribute.No);

            var hint = property.Hint;
            expander.Add(!String.IsNullOrWhiteSpace(hint)
                ? new DescriptionAttribute(hint) : DescriptionAttribute.Default);

            var defaultValue = property.Default;
            if (defaultValue != null)
            {
                expander.Add(new DefaultValueAttribute(defaultValue));
            }

            return expander.ToArray();
        }
    }
}
