/*
 * Keeps two linked registries of device connections: one keyed by an integer device index that
 * holds the DeviceConnection objects clients open, and one keyed by a Guid that holds
 * ConnectionSlot objects wrapping a registered IUdConnection. A device-side connection finds its
 * slot through the updater Guid it stores, and a slot records the device index it serves.
 * RegisterInUse, DeregisterInUse and ContainsConnection set or clear these two links. Writes on a
 * device-side channel look up the slot by that Guid on each call and forward to it. Registering,
 * removing and relinking can raise physicalDeviceChanged, and the UsbPartitions table holds the
 * index-to-Guid pairing that UpdateSystemIdentifier rewrites.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ace;
using Ace.Communication;
using CommunicationManager.Properties;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;

/// <exsummary>
/// Provides the shared functionality for opening and closing device connections for clients.
/// </exsummary>
internal sealed partial class DeviceConnectionManager : DeviceRegistry, IConnectionProvider, ConnectionService
{
    /// <summary>
    /// Only handed on to each ConnectionSlot built in RegisterUpdate; this class does not log
    /// failures through it itself.
    /// </summary>
    private readonly IUdFailureLog failureLog;
    private readonly ILog log;
    /// <summary>
    /// Each caller disposes the IDbConnection it gets from this delegate with using, so nothing
    /// here keeps a database connection open between calls.
    /// </summary>
    private readonly Func<IDbConnection> createConnection;
    private readonly IUdAuthorizationParametersHelper parametersHelper;

    /// <summary>
    /// Each of the two maps inside has its own lock, so a method here that reads both maps does not
    /// see them as one atomic snapshot.
    /// </summary>
    private readonly DualIndexStore<DeviceConnection, ConnectionSlot> connectionCollection;

    /// <summary>
    /// Backing delegate for SubscribeDeviceChanged and UnsubscribeDeviceChanged; it is null when
    /// nobody is subscribed, which NotifyClients checks first.
    /// </summary>
    private EventHandler<PhysicalDeviceChangeEventArgs> physicalDeviceChanged;

    internal DeviceConnectionManager(
        IUdFailureLog failureLog,
        ILog log,
        IUdDbConnectionFactory dbConnectionFactory,
        IUdAuthorizationParametersHelper parametersHelper)
    {
        this.failureLog = failureLog;
        this.log = log;    //< Kann null sein

        // Binding the method group reads dbConnectionFactory at once, so a null factory fails here
        // and not at the first query.
        this.createConnection = dbConnectionFactory.CreateConnection;
        this.parametersHelper = parametersHelper;

        this.connectionCollection =
            new DualIndexStore<
                DeviceConnection,
                ConnectionSlot>(log);
    }

    /// <inherit/>
    void DeviceRegistry.SetConnectionState(Int32 deviceIndex, Guid connectionId, Boolean notify)
    {
        // Links the slot and the device connection to each other and throws if either side already
        // points somewhere else.
        this.RegisterInUse(deviceIndex, connectionId, notify);
    }

    /// <inherit/>
    void DeviceRegistry.UpdateConnectionState(Int32 deviceIndex, Guid connectionId, Boolean notify)
    {
        // Clears both links without checking that they pointed at each other.
        this.DeregisterInUse(deviceIndex, connectionId, notify);
    }

    /// <inherit/>
    bool DeviceRegistry.ContainsConnection(int deviceIndex, Guid connectionId)
    {
        new Dbg(
            string.Format("  RegisterInUse: ConnId = {0}, UpdaterIdentifier = {1}", deviceIndex, connectionId),
            nameof(DeviceConnectionManager),
            nameof(DeviceRegistry.ContainsConnection),
            20);

        // Becomes true when either side was linked differently before this call. This includes an
        // unset link, because a null nullable compared with a value is unequal.
        Boolean globalRelease = false;

        if (this.connectionCollection.TryGetByGuid(connectionId, out var updConn))
        {
            // Example: slot G has index 5 and the call is (7, G). Then 5 != 7 sets the flag and
            // the slot is moved to 7. A slot with no index (null) also sets it.
            globalRelease |= updConn.GetDeviceIndex() != deviceIndex;

            updConn.SetDeviceIndex(deviceIndex);
        }

        if (this.connectionCollection.TryGetByIndex(deviceIndex, out var appConn))
        {
            // Same rule for the device side: an updater Guid that differs from connectionId, or is
            // unset, sets the flag before being overwritten.
            globalRelease |= appConn.GetUpdaterIdentifier() != connectionId;

            appConn.SetUpdaterIdentifier(connectionId);
        }

        // Unlike RegisterInUse, existing links are overwritten rather than rejected. The result
        // only reports whether anything changed.
        return globalRelease;
    }

    /// <inherit/>
    Boolean IConnectionProvider.HasConnection(Int32 deviceIndex)
    {
        return this.HasLocalAccessPending(deviceIndex);
    }

    /// <inherit/>
    IUdConnection IConnectionProvider.GetConnection(Int32 deviceIndex)
    {
        // The store calls this factory only when no DeviceConnection exists for the index, and it
        // does so under its lock, so concurrent callers for one index get the same instance.
        var establisher =
            new Func<DeviceConnection>(() =>
            {
                return new DeviceConnection(
                    this.log,
                    this.createConnection,
                    this,
                    deviceIndex);
            });

        var connection = this.connectionCollection.GetOrAddByIndex(deviceIndex, establisher);

        return connection;
    }

    private IUdConfigurationParameters GetPluginParameter(Int32 deviceIndex)
    {
        return this.parametersHelper.Read(deviceIndex);
    }

    /// <summary>
    /// Returns false only when the device index has a DeviceConnection linked to a slot whose
    /// IUdConnection is an IIsUsb. Every other path returns true. When a link exists but its slot
    /// is missing or not IIsUsb, that slot is removed first.
    /// </summary>
    private Boolean HasLocalAccessPending(Int32 deviceIndex)
    {
        if (this.connectionCollection.TryGetByIndex(deviceIndex, out var c))
        {
            var connectionId = c.GetUpdaterIdentifier();

            if (connectionId.HasValue)
            {
                if (this.connectionCollection.TryGetByGuid(connectionId.Value, out var c1) &&
                    c1 != null && c1.GetConnection() is IIsUsb)
                {
                    return false;
                }

                // A null ignored connection removes the slot unless the slot's own connection is
                // null. Removal notifies subscribers and disposes the slot, but the device
                // connection keeps its updater Guid.
                this.RemoveByUpdaterIdentifier(connectionId.Value, null);
            }
        }

        return true;
    }

    /// <summary>
    /// Returns false when no slot exists for connectionId or when the slot holds exactly
    /// ignoreThisConnection. Otherwise the slot is removed, subscribers are told its device index,
    /// and it is disposed only after that notification.
    /// </summary>
    private Boolean RemoveByUpdaterIdentifier(Guid connectionId, IUdConnection ignoreThisConnection)
    {
        // Interface references compare by reference here, so only that identical object is spared.
        Predicate<ConnectionSlot> predicate =
            con => con.GetConnection() != ignoreThisConnection;

        if (!this.connectionCollection.TryRemoveMatching(
            connectionId,
            predicate,
            out var updaterConnection))
        {
            return false;
        }

        this.NotifyClients(connectionId, updaterConnection.GetDeviceIndex());

        updaterConnection.Dispose();

        return true;
    }

    /// <summary>
    /// An unset link on either side is filled in, and a link already set to a different value
    /// throws; sides that are not registered are skipped silently. The slot is checked and updated
    /// before the device side is checked, so a throw at the second check leaves the slot already
    /// pointing at deviceIndex.
    /// </summary>
    private void RegisterInUse(Int32 deviceIndex, Guid updaterIdentifier, Boolean notify)
    {
        if (this.connectionCollection.TryGetByGuid(updaterIdentifier, out var c))
        {
            if (c.GetDeviceIndex().HasValue && c.GetDeviceIndex() != deviceIndex)
            {
                throw new InvalidOperationException("A connection is registered with different device index.");
            }

            c.SetDeviceIndex(deviceIndex);
        }

        if (this.connectionCollection.TryGetByIndex(deviceIndex, out var c1))
        {
            if (c1.GetUpdaterIdentifier().HasValue && c1.GetUpdaterIdentifier() != updaterIdentifier)
            {
                throw new InvalidOperationException("A device index is registered with differnet connection id.");
            }

            c1.SetUpdaterIdentifier(updaterIdentifier);
        }

        if (notify)
        {
            this.NotifyClients(updaterIdentifier, deviceIndex);
        }
    }

    /// <summary>
    /// Sets both links to default no matter what they held, and skips any side that is not
    /// registered.
    /// </summary>
    private void DeregisterInUse(Int32 deviceIndex, Guid updaterIdentifier, Boolean notify)
    {
        if (this.connectionCollection.TryGetByGuid(updaterIdentifier, out var c))
        {
            c.SetDeviceIndex(default);
        }

        if (this.connectionCollection.TryGetByIndex(deviceIndex, out var c1))
        {
            c1.SetUpdaterIdentifier(default);
        }

        if (notify)
        {
            this.NotifyClients(updaterIdentifier, deviceIndex);
        }
    }

    /// <summary>
    /// The store throws if connectionId is already registered, and it runs the factory only when
    /// the Guid is free. The device info is copied into a DeviceInfoSnapshot, so the slot keeps the
    /// values read at this moment.
    /// </summary>
    private void RegisterUpdate(Guid connectionId, IUdConnection connection, PluginData pluginData, IUdDeviceInfo identification, Boolean notify)
    {
        var updaterConnection = this.connectionCollection.AddByGuid(
            connectionId,
            () =>
            {
                return new ConnectionSlot(
                    this.failureLog,
                    this.log,
                    this.createConnection,
                    this,
                    connectionId,
                    pluginData,
                    new DeviceInfoSnapshot(identification),
                    connection);
            });

        if (notify)
        {
            this.NotifyClients(connectionId, updaterConnection.GetDeviceIndex());
        }
    }

    /// <summary>
    /// Moves the slot from oldUpdaterIdentifier to newUpdaterIdentifier. Each precondition throws
    /// InvalidOperationException when it fails: deviceIndex has a DeviceConnection, that connection
    /// has an updater Guid, and the Guid equals oldUpdaterIdentifier.
    /// </summary>
    private void RegisterUpdateIndex(Int32 deviceIndex, Guid newUpdaterIdentifier, Guid oldUpdaterIdentifier, IUdDeviceInfo probeInfo)
    {
        if (!this.connectionCollection.TryGetByIndex(deviceIndex, out var appConnection))
        {
            throw new InvalidOperationException("Connection is not valid.");
        }

        if (!appConnection.GetUpdaterIdentifier().HasValue)
        {
            throw new InvalidOperationException("Connection has no updater assigned.");
        }

        if (appConnection.GetUpdaterIdentifier() != oldUpdaterIdentifier)
        {
            throw new InvalidOperationException("Connection is already in use of another updater.");
        }

        this.connectionCollection.ReKey(
            oldUpdaterIdentifier,
            newUpdaterIdentifier,
            updater =>
            {
                // Runs inside the store's lock after the old key is removed and before the new one
                // is added. The device side and the slot's identity therefore change together with
                // the key.
                appConnection.SetUpdaterIdentifier(newUpdaterIdentifier);
                updater.ReplaceIdentity(newUpdaterIdentifier, probeInfo);
            });
    }

    /// <summary>
    /// Raises physicalDeviceChanged with a default device state and 0 as the last argument. With no
    /// subscribers it returns before allocating the event args.
    /// </summary>
    private void NotifyClients(Guid connectionId, Int32? deviceIndex)
    {
        if (this.physicalDeviceChanged == null)
        {
            return;
        }

        var eventargs = new PhysicalDeviceChangeEventArgs(connectionId, deviceIndex, default(UdDeviceState), 0);

        this.physicalDeviceChanged?.Invoke(this, eventargs);
    }

    /// <summary>
    /// Reads every UsbPartitions row and keeps the pairs whose partition id is a registered device
    /// index or whose drive-unit Guid is a registered slot key. Example: rows (5, A) and (6, B)
    /// with only index 5 registered and no slots yield [(5, A)].
    /// </summary>
    private IList<KeyValuePair<Int32, Guid>> GetClients()
    {
        var result = new List<KeyValuePair<Int32, Guid>>();

        using var conn = this.createConnection();

        using var cmd = conn.CreateCommand();


        cmd.CommandText = @"
SELECT idUsbPartition, idUsbDriveUnit
FROM UsbPartitions";

        using var reader = cmd.ExecuteReader();

        var indexOfPartition = reader.GetOrdinal("idUsbPartition");

        var indexofUnit = reader.GetOrdinal("idUsbDriveUnit");

        while (reader.Read())
        {
            var idUsbPartition = reader.GetInt32(indexOfPartition);

            var idUsbDriveUnit = reader.GetGuid(indexofUnit);

            // The two checks take their locks one after the other, so the maps can change between
            // them.
            if (this.connectionCollection.ContainsIndex(idUsbPartition) ||
                this.connectionCollection.ContainsGuid(idUsbDriveUnit))
            {
                result.Add(new KeyValuePair<Int32, Guid>(idUsbPartition, idUsbDriveUnit));
            }
        }

        return result;
    }

    /// <inherit/>
    void ConnectionService.SubscribeDeviceChanged(EventHandler<PhysicalDeviceChangeEventArgs> handler)
    {
        this.physicalDeviceChanged += handler;
    }

    /// <inherit/>
    void ConnectionService.UnsubscribeDeviceChanged(EventHandler<PhysicalDeviceChangeEventArgs> handler)
    {
        this.physicalDeviceChanged -= handler;
    }

    /// <inherit/>
    Boolean ConnectionService.IsDeviceRegistered(Guid connectionId, IUdConnection connection)
    {
        // Returns true only when a slot for connectionId existed and held a connection other than
        // the one passed in; in that case the slot has now been removed and disposed.
        return this.RemoveByUpdaterIdentifier(connectionId, connection);
    }

    /// <inherit/>
    void ConnectionService.RegisterDevice(Guid connectionId, IUdConnection connection, PluginData pluginData, IUdDeviceInfo identification, Boolean notify)
    {
        this.RegisterUpdate(connectionId, connection, pluginData, identification, notify);
    }

    /// <inherit/>
    Boolean ConnectionService.HasDeviceIndex(Guid connectionId, Int32 deviceIndex)
    {
        // Claims the slot for deviceIndex only while its session index is unset. It returns false
        // when there is no slot or the slot already has an index, so the first caller wins and
        // later callers are refused even if they pass the same index.
        if (this.connectionCollection.TryGetByGuid(connectionId, out var c))
        {
            DeviceSession session = c;

            if (session.GetIndex().HasValue == false)
            {
                session.SetIndex(deviceIndex);

                return true;
            }
        }

        return false;
    }

    /// <inherit/>
    DeviceSession ConnectionService.GetDeviceSink(Guid connectionId)
    {
        if (!this.connectionCollection.TryGetByGuid(connectionId, out var connection))
        {
            return null;
        }

        return connection;
    }

    /// <inherit/>
    Boolean ConnectionService.IsDeviceAvailable(Guid connectionId)
    {
        // Returns whether a slot exists. If it does, its session index is reset to default, which
        // lets the next HasDeviceIndex call claim it again.
        if (!this.connectionCollection.TryGetByGuid(connectionId, out var c))
        {
            return false;
        }

        ((DeviceSession)c).SetIndex(default);

        return true;
    }

    /// <inherit/>
    void ConnectionService.SetDeviceIndex(Guid connectionId, Int32? deviceIndex)
    {
        // Only raises the change event with the given values; nothing is stored.
        this.NotifyClients(connectionId, deviceIndex);
    }

    #region Inner Class

    /// <summary>
    /// Copy of an IUdDeviceInfo taken at construction and not changed afterwards, since its setters
    /// are private and only the constructor calls them. The custom identifier is copied only when
    /// the source also implements IUdCustomDeviceInfo and supplies a non-null value; otherwise it
    /// stays null.
    /// </summary>
    private sealed class DeviceInfoSnapshot :
        IUdDeviceInfo, IDisposable, IUdCustomDeviceInfo
    {
        internal DeviceInfoSnapshot(IUdDeviceInfo info)
        {
            this.SetSystemIdentifier(info.SystemIdentifier);
            this.SetDisplayIdentifier(info.DisplayIdentifier);
            this.SetModel(info.Model);
            this.SetVersion(info.Version);

            if (((info as IUdCustomDeviceInfo)?.CustomIdentifier is { } customIdentifier))
            {
                this.SetCustomIdentifier(customIdentifier);
            }
        }

        public String SystemIdentifier
        {
            get
            {
                return this.systemIdentifier;
            }
        }

        private void SetSystemIdentifier(String value)
        {
            this.systemIdentifier = value;
        }

        public String DisplayIdentifier
        {
            get
            {
                return this.displayIdentifier;
            }
        }

        private void SetDisplayIdentifier(String value)
        {
            this.displayIdentifier = value;
        }

        public String Model
        {
            get
            {
                return this.model;
            }
        }

        private void SetModel(String value)
        {
            this.model = value;
        }

        public String Version
        {
            get
            {
                return this.version;
            }
        }

        private void SetVersion(String value)
        {
            this.version = value;
        }

        /// <summary>
        /// Holds no resources; disposing only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public String CustomIdentifier { get => this.customIdentifier; }

        private void SetCustomIdentifier(String value)
        {
            this.customIdentifier = value;
        }

        private String systemIdentifier;
        private String displayIdentifier;
        private String model;
        private String version;
        private String customIdentifier;
    }

    /// <summary>
    /// Two dictionaries, each guarded by locking on the dictionary itself. No method holds both
    /// locks, so a sequence of calls across the maps is not one atomic step.
    /// </summary>
    private sealed class DualIndexStore<T0, T1>
    {
        private readonly ILog log;
        private readonly IDictionary<Int32, T0> connections = new Dictionary<Int32, T0>();
        private readonly IDictionary<Guid, T1> updaterConnections = new Dictionary<Guid, T1>();

        internal DualIndexStore(ILog log)
        {
            this.log = log;
        }

        internal T0[] ValuesByIndex()
        {
            lock (this.connections)
            {
                return this.connections.Values.ToArray();
            }
        }

        internal T1[] ValuesByGuid()
        {
            lock (this.updaterConnections)
            {
                return this.updaterConnections.Values.ToArray();
            }
        }

        /// <summary>
        /// Removing through a KeyValuePair deletes the entry only when both the key and the stored
        /// value match, with the value compared by the default equality comparer.
        /// </summary>
        internal Boolean RemoveIndexed(Int32 deviceIndex, T0 connection)
        {
            lock (this.connections)
            {
                return this.connections.Remove(
                    new KeyValuePair<Int32, T0>(deviceIndex, connection));
            }
        }

        /// <summary>
        /// Same key-and-value match rule as RemoveIndexed, applied to the Guid map.
        /// </summary>
        internal Boolean RemoveKeyed(
            Guid connectionId, T1 connection)
        {
            lock (this.updaterConnections)
            {
                return this.updaterConnections.Remove(
                    new KeyValuePair<Guid, T1>(connectionId, connection));
            }
        }

        /// <summary>
        /// If the key exists but the predicate rejects the slot, it returns false with connection
        /// still set to that slot, and nothing is removed.
        /// </summary>
        internal Boolean TryRemoveMatching(
            Guid connectionId, Predicate<T1> predicate, out T1 connection)
        {
            lock (this.updaterConnections)
            {
                if (!this.updaterConnections.TryGetValue(connectionId, out connection))
                {
                    return false;
                }

                if (!predicate(connection))
                {
                    return false;
                }

                this.updaterConnections.Remove(connectionId);
            }

            return true;
        }

        internal Boolean TryGetByIndex(
            Int32 deviceIndex, out T0 connection)
        {
            lock (this.connections)
            {
                return this.connections.TryGetValue(deviceIndex, out connection);
            }
        }

        /// <summary>
        /// The factory runs while the lock is held, so at most one instance is created per index.
        /// If the factory throws, nothing is added.
        /// </summary>
        internal T0 GetOrAddByIndex(
            Int32 deviceIndex, Func<T0> establisher)
        {
            lock (this.connections)
            {
                if (!this.connections.TryGetValue(
                    deviceIndex, out var connection))
                {
                    connection = establisher();

                    this.connections.Add(deviceIndex, connection);
                }

                return connection;
            }
        }

        internal Boolean TryGetByGuid(
            Guid connectionId, out T1 connection)
        {
            lock (this.updaterConnections)
            {
                return this.updaterConnections.TryGetValue(connectionId, out connection);
            }
        }

        /// <summary>
        /// The duplicate check comes before the factory call, so a second registration of the same
        /// Guid builds no slot at all.
        /// </summary>
        internal T1 AddByGuid(
            Guid connectionId, Func<T1> establisher)
        {
            lock (this.updaterConnections)
            {
                if (this.updaterConnections.ContainsKey(connectionId))
                {
                    throw new InvalidOperationException(Resources.ErrorSubsequentConnection);
                }

                var connection = establisher();

                this.updaterConnections.Add(connectionId, connection);

                return connection;
            }
        }

        internal Boolean ContainsIndex(Int32 idUsbPartition)
        {
            lock (this.connections)
            {
                return this.connections.ContainsKey(idUsbPartition);
            }
        }

        internal Boolean ContainsGuid(Guid idUsbDriveUnit)
        {
            lock (this.updaterConnections)
            {
                return this.updaterConnections.ContainsKey(idUsbDriveUnit);
            }
        }

        /// <summary>
        /// updaterIdentifier is the current key and connectionId the new one. Both checks run
        /// before anything changes. The callback runs between the removal and the re-add under the
        /// same lock, so no other store caller observes the intermediate state.
        /// </summary>
        internal void ReKey(
            Guid updaterIdentifier, Guid connectionId, Action<T1> update)
        {
            lock (this.updaterConnections)
            {
                if (!this.updaterConnections.TryGetValue(
                    updaterIdentifier, out var connection))
                {
                    throw new InvalidOperationException(
                        "The updater was not found on DeviceAccessController. " +
                        "Can't update system identifier. " +
                        "Try to close the updater and the device explorer and retry.");
                }

                if (this.updaterConnections.ContainsKey(connectionId))
                {
                    throw new InvalidOperationException(
                        "A updater with the new identifier is already known. " +
                        "Can't update system identifier. " +
                        "Try to close the updater and the device explorer and retry.");
                }

                this.updaterConnections.Remove(
                    new KeyValuePair<Guid, T1>(updaterIdentifier, connection));

                update(connection);

                this.updaterConnections.Add(
                    new KeyValuePair<Guid, T1>(connectionId, connection));
            }
        }
    }

    private sealed partial class DeviceConnection :
        IUdConnection, IDisposable, IUdUpdateSystemIdentifier
    {
        private readonly ILog log;
        private readonly Func<IDbConnection> createConnection;
        private readonly ConnectionWriteChannel channel;
        private readonly DeviceConnectionManager parent;
        /// <summary>
        /// Fixed for the object's lifetime. All SQL in UpdateSystemIdentifier uses this value, not
        /// the deviceIndex argument.
        /// </summary>
        private readonly Int32 expectedDeviceIndex;
        private Guid? expectedUpdaterIdentifier;

        internal DeviceConnection(
            ILog log,
            Func<IDbConnection> establisher,
            DeviceConnectionManager parent,
            Int32 deviceIndex)
        {
            new Dbg(
                string.Format("Controller.Conn.ctor: dev = {0}", deviceIndex),
                nameof(DeviceConnectionManager),
                nameof(DeviceConnection),
                56);

            this.log = log;
            this.createConnection = establisher;
            // The channel gets a delegate, not a Guid. Each write calls back here for the link
            // current at that moment, including after a rekey.
            this.channel = new ConnectionWriteChannel(parent, deviceIndex, this.GetExpectedUpdaterIdentifier);
            this.parent = parent;
            this.expectedDeviceIndex = deviceIndex;

            // Called only after every field is assigned. When the object comes from GetConnection,
            // this runs inside the store's index lock.
            this.RegisterDevice();
        }

        /// <summary>
        /// Comes from the linked slot; null when GetMyUpdaterConnection finds none.
        /// </summary>
        public IUdDeviceInfo ProbeInfo
        {
            get
            {
                var updConn = this.GetMyUpdaterConnection();

                if (updConn is { } c)
                {
                    return c.GetProbeInfo();
                }

                return null;
            }
        }

        /// <summary>
        /// Builds the updater Guid from the plugin type and the probed system identifier, and
        /// returns false if the Guid stored for this device index in UsbPartitions is already
        /// equal. Otherwise it writes the new Guid, rekeys the in-memory slot through the parent
        /// and returns true.
        /// </summary>
        public Boolean UpdateSystemIdentifier(
            Int32 deviceIndex, PluginData pluginData, IUdDeviceInfo probeInfo)
        {
            var systemIdentifier = probeInfo.SystemIdentifier;

            var newUpdaterIdentifier = UdHash.CreateGuidFromName(
                pluginData.PluginType, systemIdentifier);

            using var conn = this.createConnection();

            using var cmd = conn.CreateCommand();

            cmd.CommandText = @"
SELECT idUsbDriveUnit 
FROM UsbPartitions 
WHERE UsbPartitions.IdUsbPartition = :deviceIndex";

            cmd.AddParameter("deviceIndex", DbType.Int32).Value = this.expectedDeviceIndex;

            // If no row matches, ExecuteScalar returns null and this unboxing cast throws before
            // anything is written.
            var oldUpdaterIdentifier = (Guid)cmd.ExecuteScalar();

            if (newUpdaterIdentifier == oldUpdaterIdentifier)
            {
                return false;
            }

            // The command is reused, so the SELECT's parameter has to be removed before the
            // UPDATE's parameters are added.
            cmd.Parameters.Clear();

            cmd.CommandText =
                @"UPDATE  [UsbPartitions] SET [idUsbDriveUnit] = :idUsbDriveUnit " +
                @"WHERE ([idUsbPartition] = :deviceIndex)";

            cmd.AddParameter("deviceIndex", DbType.Int32).Value = this.expectedDeviceIndex;

            cmd.AddParameter("idUsbDriveUnit", DbType.Guid).Value = newUpdaterIdentifier;

            // A zero row count throws before the in-memory state is touched.
            if (cmd.ExecuteNonQuery() == 0)
            {
                throw new InvalidOperationException("Unique systemIdentifier was not found on Controller.");
            }

            // The database is written first. If the in-memory rekey throws, the stored id is
            // written back to the old one.
            try
            {
                this.parent.RegisterUpdateIndex(
                    this.expectedDeviceIndex,
                    newUpdaterIdentifier,
                    oldUpdaterIdentifier,
                    probeInfo);
            }
            catch
            {
                // The UPDATE text is still on the command, so only the parameters are rebuilt. The
                // bare throw keeps the original exception and stack trace.
                cmd.Parameters.Clear();

                cmd.AddParameter("deviceIndex", DbType.Int32).Value = this.expectedDeviceIndex;

                cmd.AddParameter("idUsbDriveUnit", DbType.Guid).Value = oldUpdaterIdentifier;

                cmd.ExecuteNonQuery();

                throw;
            }

            return true;
        }

        /// <summary>
        /// Outgoing writes resolve the slot by Guid on every call. Incoming data and errors go the
        /// other way through Receive and Fail.
        /// </summary>
        internal sealed class ConnectionWriteChannel : AbstractCommunicationChannel
        {
            private readonly DeviceConnectionManager parent;
            private readonly Int32 expectedDeviceIndex;
            private readonly Func<Guid?> updater;

            internal ConnectionWriteChannel(DeviceConnectionManager parent, Int32 deviceIndex, Func<Guid?> updater)
            {
                this.parent = parent;
                this.expectedDeviceIndex = deviceIndex;
                this.updater = updater;
            }

            /// <summary>
            /// Throws when the device connection is unlinked, or when its Guid no longer has a
            /// slot. The second case occurs, for example, after RemoveByUpdaterIdentifier removed
            /// the slot while the device side kept the Guid.
            /// </summary>
            public override void Write(Byte[] buffer, Int32 offset, Int32 count)
            {
                var updaterIdentifier = this.updater();

                if (!updaterIdentifier.HasValue)
                {
                    throw new InvalidOperationException("No updater is assigned to the connection.");
                }

                if (!this.parent.connectionCollection.TryGetByGuid(
                    updaterIdentifier.Value, out var conn))
                {
                    throw new InvalidOperationException("invalid connection !");
                }

                conn.Write(buffer, offset, count);
            }

            internal void Receive(Byte[] buffer, Int32 offset, Int32 count)
            {
                this.DataReceived(buffer, offset, count);
            }

            internal void Fail(Exception exception)
            {
                this.ForwardException(exception);
            }
        }
    }

    private sealed partial class ConnectionSlot :
        ICommunicationChannelListener, DeviceSession
    {
        private readonly IUdFailureLog failureLog;
        private readonly ILog log;
        private readonly Func<IDbConnection> createConnection;
        private readonly DeviceConnectionManager parent;
        private readonly PluginData pluginData;
        private IUdDeviceInfo probeInfo;
        private Guid updaterConnectionId;
        private Int32? resultIndex;
        private IUdConnection connection;
        private Int32? expectedIndex;

        /// <summary>
        /// Adds itself as a listener on the wrapped connection's Channel, which must implement
        /// ICommunicationChannel or the cast throws. This happens before the connection is stored
        /// and before BuildTransaction runs.
        /// </summary>
        internal ConnectionSlot(
            IUdFailureLog failureLog,
            ILog log,
            Func<IDbConnection> creator,
            DeviceConnectionManager parent,
            Guid connectionId,
            PluginData pluginData,
            IUdDeviceInfo probeInfo,
            IUdConnection channel)
        {
            this.failureLog = failureLog;
            this.log = log;
            this.createConnection = creator;
            this.parent = parent;
            this.updaterConnectionId = connectionId;
            this.pluginData = pluginData;
            this.probeInfo = probeInfo;

            ((ICommunicationChannel)channel.Channel).AddListener(this);

            connection = channel;

            this.BuildTransaction();
        }
    }

    #endregion
}
