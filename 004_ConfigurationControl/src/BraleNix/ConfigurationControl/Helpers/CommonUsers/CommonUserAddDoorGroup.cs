/*
 * Gives a common user a privilege to one door group on one device, within a single database
 * session. Execute looks up the target door group from deviceIdentifier and privilegeIndex,
 * inserts the user's panel record through PanelRecordWriter to get its index, then reads the
 * groups already installed for that index. It returns early when the target is already present and
 * throws when another group is installed. Otherwise it saves the privilege, marks the user's
 * pocket records on this device for update and commits, with every command running on the same
 * DbSession.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Extensions;

namespace BraleNix.ConfigurationControl.Helpers.CommonUsers
{
    public class CommonUserAddDoorGroup
    {
        private readonly int deviceIdentifier;
        private readonly IUdDbConnectionFactory dbConnectionFactory;
        private readonly IUdPocketCipher pocketCipher;
        private readonly int userIndex;
        private readonly IUdCommonUserData userData;
        private readonly int privilegeIndex;

        public CommonUserAddDoorGroup(
            int deviceIdentifier,
            IUdDbConnectionFactory dbConnectionFactory,
            IUdPocketCipher pocketCipher,
            int userIndex,
            IUdCommonUserData userData,
            int privilegeIndex)
        {
            this.deviceIdentifier = deviceIdentifier;
            this.dbConnectionFactory = dbConnectionFactory;
            this.pocketCipher = pocketCipher;
            this.userIndex = userIndex;
            this.userData = userData;
            this.privilegeIndex = privilegeIndex;
        }

        public void Execute()
        {
            using (var udDb = new DbSession(this.dbConnectionFactory))
            {
                // Queried before the insert, so a missing door group throws before any panel
                // record is written.
                var doorGroupMax = this.QueryDoorGroupMax(udDb);
                var doorGroupIndex = new PanelRecordWriter(this.pocketCipher, deviceIdentifier, userIndex, userData).InsertRecord(udDb);
                // The HashSet constructor reads the lazy query to its end here, which closes its
                // reader before the next command runs on the session.
                var installedDoorGroups = new HashSet<int>(this.QueryInstalledDoorGroups(udDb, doorGroupIndex));

                // If user already has privilege to this door group.
                if (installedDoorGroups.Contains(doorGroupMax))
                {
                    // Returns before Commit is called.
                    return;
                }

                // Only one door group may be installed per record, so any other group already
                // present blocks the add.
                if (installedDoorGroups.Count >= 1)
                {
                    throw new Exception(StringTable.bdb(-1942077057));
                }

                this.SaveUserPrivilege(udDb, doorGroupIndex, doorGroupMax);
                // Enumerable.Range(deviceIdentifier, 1) yields just deviceIdentifier, so only this
                // one device is marked.
                AccessGroupWriter.MarkPocketRecordsForUpdate(udDb, userIndex, Enumerable.Range(deviceIdentifier, 1));
                udDb.Commit();
            }
        }

        /// <summary>
        /// Reads the first row only. No row throws InvalidOperationException, and any further rows
        /// are ignored.
        /// </summary>
        private int QueryDoorGroupMax(DbSession db)
        {
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = StringTable.bdb(-1942077089);
                cmd.AddParameter(StringTable.bdb(-1942052938), DbType.Int32).Value = deviceIdentifier;
                cmd.AddParameter(StringTable.bdb(-1942052955), DbType.Int32).Value = privilegeIndex;

                using (var reader = cmd.ExecuteReader())
                {
                    var indexOrdinal = reader.GetOrdinal(StringTable.bdb(-1942077069));

                    if (!reader.Read())
                    {
                        throw new InvalidOperationException(StringTable.bdb(-1942077174));
                    }

                    return reader.GetInt32(indexOrdinal);
                }
            }
        }

        /// <summary>
        /// An iterator: the command runs only when the result is enumerated, and the command and
        /// reader are disposed when enumeration ends.
        /// </summary>
        private IEnumerable<int> QueryInstalledDoorGroups(DbSession db, int doorGroupIndex)
        {
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = StringTable.bdb(-1942077206);
                cmd.AddParameter(StringTable.bdb(-1942077286), DbType.Int32).Value = doorGroupIndex;
                cmd.AddParameter(StringTable.bdb(-1942077049), DbType.Int32).Value = deviceIdentifier;

                using (var reader = cmd.ExecuteReader())
                {
                    var deviceIdentifierOrdinal = reader.GetOrdinal(StringTable.bdb(-1942077389));

                    while (reader.Read())
                    {
                        yield return reader.GetInt32(deviceIdentifierOrdinal);
                    }
                }
            }
        }

        /// <summary>
        /// Binds doorGroupMax and doorGroupIndex to the same two parameter names the
        /// installed-groups query uses, then runs the command without reading any rows.
        /// </summary>
        private void SaveUserPrivilege(DbSession db, int doorGroupIndex, int doorGroupMax)
        {
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = StringTable.bdb(-1942077206);
                cmd.AddParameter(StringTable.bdb(-1942077286), DbType.Int32).Value = doorGroupMax;
                cmd.AddParameter(StringTable.bdb(-1942077049), DbType.Int32).Value = doorGroupIndex;
                cmd.ExecuteNonQuery();
            }
        }
    }
}
