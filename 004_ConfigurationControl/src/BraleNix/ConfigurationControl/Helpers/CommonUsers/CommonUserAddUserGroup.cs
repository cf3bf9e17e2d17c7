/*
 * Gives a common user a privilege to a user group on one device, following the same flow as the
 * door group helper but with its own checks. Execute looks up the target user group from
 * deviceIdentifier and privilegeIndex, inserts the panel record to get its index, and reads the
 * groups already installed for that index. It returns when the target is already present and
 * enforces that user index 1 and privilege index 1 occur only together. It also caps the installed
 * groups at eight, then saves the privilege, marks the user's records on this device for update
 * and commits.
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
    public class CommonUserAddUserGroup
    {
        private readonly int deviceIdentifier;
        private readonly IUdDbConnectionFactory dbConnectionFactory;
        private readonly IUdPocketCipher pocketCipher;
        private readonly int userIndex;
        private readonly IUdCommonUserData userData;
        private readonly int privilegeIndex;

        public CommonUserAddUserGroup(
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
                // Looked up first, so an unknown privilege throws before the panel record is
                // inserted.
                var userGroupMax = this.QueryUserGroupMax(udDb);
                var userGroupIndex = new PanelRecordWriter(this.pocketCipher, deviceIdentifier, userIndex, userData).InsertRecord(udDb);
                // Read fully into a HashSet, so the reader closes before later commands and
                // membership checks are constant time.
                var installedUserGroups = new HashSet<int>(this.QueryInstalledUserGroups(udDb, userGroupIndex));

                // If user already has privilege to this user group.
                if (installedUserGroups.Contains(userGroupMax))
                {
                    // An existing grant returns before the privilege rules run and before Commit.
                    return;
                }

                // Example: user 1 with privilege 1 passes, user 1 with privilege 2 throws, user 5
                // with privilege 1 throws, and user 5 with privilege 3 passes.
                if (this.userIndex == 1)
                {
                    // User index 1 can only get privilege index 1.
                    if (this.privilegeIndex != 1)
                    {
                        throw new NotSupportedException(StringTable.bdb(-1942077401));
                    }
                }
                else if (this.privilegeIndex == 1)
                {
                    // All other users can't get privilege index 1.
                    throw new NotSupportedException(StringTable.bdb(-1942076448));
                }

                // With eight groups already installed the add throws, so this path allows at most
                // eight groups per record; seven installed still allows an eighth.
                if (installedUserGroups.Count >= 8)
                {
                    throw new Exception(StringTable.bdb(-1942076506));
                }

                // The named arguments map the user group values onto SaveUserPrivilege's parameter
                // names.
                this.SaveUserPrivilege(udDb, doorGroupIndex: userGroupIndex, doorGroupMax: userGroupMax);
                AccessGroupWriter.MarkPocketRecordsForUpdate(udDb, userIndex, Enumerable.Range(deviceIdentifier, 1));
                udDb.Commit();
            }
        }

        /// <summary>
        /// Single-row lookup: no row throws InvalidOperationException, and only the first row is
        /// read.
        /// </summary>
        private int QueryUserGroupMax(DbSession db)
        {
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = StringTable.bdb(-1942076538);
                cmd.AddParameter(StringTable.bdb(-1942052938), DbType.Int32).Value = deviceIdentifier;
                cmd.AddParameter(StringTable.bdb(-1942052955), DbType.Int32).Value = privilegeIndex;

                using (var reader = cmd.ExecuteReader())
                {
                    var indexOrdinal = reader.GetOrdinal(StringTable.bdb(-1942077389));

                    if (!reader.Read())
                    {
                        throw new InvalidOperationException(StringTable.bdb(-1942076612));
                    }

                    return reader.GetInt32(indexOrdinal);
                }
            }
        }

        /// <summary>
        /// Deferred iterator: nothing runs until Execute's HashSet enumerates it, and the reader
        /// and command are disposed when that enumeration ends.
        /// </summary>
        private IEnumerable<int> QueryInstalledUserGroups(DbSession db, int doorGroupIndex)
        {
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = StringTable.bdb(-1942076644);
                cmd.AddParameter(StringTable.bdb(-1942077049), DbType.Int32).Value = deviceIdentifier;
                cmd.AddParameter(StringTable.bdb(-1942077286), DbType.Int32).Value = doorGroupIndex;

                using (var reader = cmd.ExecuteReader())
                {
                    var ordinal = reader.GetOrdinal(StringTable.bdb(-1942077206));

                    while (reader.Read())
                    {
                        yield return reader.GetInt32(ordinal);
                    }
                }
            }
        }

        /// <summary>
        /// Binds doorGroupIndex and doorGroupMax to the same two parameter names the
        /// installed-groups query uses, then runs the command without reading any rows.
        /// </summary>
        private void SaveUserPrivilege(DbSession db, int doorGroupIndex, int doorGroupMax)
        {
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = StringTable.bdb(-1942076644);
                cmd.AddParameter(StringTable.bdb(-1942077049), DbType.Int32).Value = doorGroupIndex;
                cmd.AddParameter(StringTable.bdb(-1942077286), DbType.Int32).Value = doorGroupMax;
                cmd.ExecuteNonQuery();
            }
        }
    }
}
