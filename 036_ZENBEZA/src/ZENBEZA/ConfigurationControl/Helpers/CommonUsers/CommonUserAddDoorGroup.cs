/*
 * Adds a shared user to one door-group privilege on one device inside a single database
 * transaction. Execute looks up the privilege row for the device and privilege index, saves the
 * user record through PocketUserSaver, and reads the user's current door-group memberships. It
 * then either stops, throws, or inserts the membership and passes the device to WriteBatch before
 * committing. A user may hold at most one door-group privilege.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Extensions;
using IUdCommonUserData = UdPluginApi.Utilities.CommonUsers.IUdCommonUserData;

namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    public class CommonUserAddDoorGroup
    {
        private readonly int deviceId;
        private readonly IUdDbConnectionFactory dbConnectionFactory;
        private readonly IUdPocketCipher pocketCipher;
        private readonly int userIndex;
        private readonly IUdCommonUserData userData;
        private readonly int privilegeIndex;

        public CommonUserAddDoorGroup(int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory,
            IUdPocketCipher pocketCipher, int userIndex, IUdCommonUserData userData, int privilegeIndex)
        {
            deviceId = deviceIdentifier;
            this.dbConnectionFactory = dbConnectionFactory;
            this.pocketCipher = pocketCipher;
            this.userIndex = userIndex;
            this.userData = userData;
            this.privilegeIndex = privilegeIndex;
        }

        public void Execute()
        {
            // Every query below runs on this scope, and only the Commit call at the end commits
            // its changes.
            using (var connectionManager = new DbTransactionScope(dbConnectionFactory))
            {
                // Looked up before the user is saved, so an unknown privilege throws before
                // PocketUserSaver runs.
                var privilegeId = FindDoorGroupId(connectionManager);

                var userId = new PocketUserSaver(pocketCipher, deviceId, userIndex, userData).SaveRecord(connectionManager);

                // ListDoorGroupMembers is a lazy iterator. The HashSet constructor reads it to the
                // end, which closes its reader before the next command on the same scope runs.
                var existingPrivilegeIds = new HashSet<int>(ListDoorGroupMembers(connectionManager, userId));

                // Returns without reaching Commit when the membership already exists, so repeating
                // the call adds no second membership.
                if (existingPrivilegeIds.Contains(privilegeId))
                {
                    // Do not add twice
                    return;
                }
                // Any other existing membership blocks the add, so a user ends up with at most one
                // door group.
                if (existingPrivilegeIds.Count >= 1)
                {
                    throw new Exception(CommonUserMessages.DoorGroupPinNotApplicable);
                }

                InsertDoorGroupMember(connectionManager, userId, privilegeId);

                // A one-element sequence holding only deviceId; for example, 7 gives {7}.
                var deviceIdentifiers = Enumerable.Range(deviceId, 1);
                BatchQueries.WriteBatch(connectionManager, userIndex, deviceIdentifiers);

                connectionManager.Commit();
            }
        }

        /// <summary>
        /// Returns the id of the first row that matches the device and privilege index, or throws
        /// InvalidOperationException when no row matches.
        /// </summary>
        private int FindDoorGroupId(DbTransactionScope connectionManager)
        {
            using (var command = connectionManager.CreateCommand())
            {
                command.CommandText = @"SELECT `id` FROM `securitymodule_commonuserdoorgroup_port` WHERE `port_index` = @port_index AND `config_index` = @config_index;";
                command.AddParameter("@port_index", DbType.Int32).Value = deviceId;
                command.AddParameter("@config_index", DbType.Int32).Value = privilegeIndex;

                using (var reader = command.ExecuteReader())
                {
                    // The ordinal comes from the result schema, which is available before the
                    // first Read.
                    var idOrdinal = reader.GetOrdinal("id");
                    if (!reader.Read())
                    {
                        throw new InvalidOperationException(CommonUserMessages.DoorGroupPrivilegeNotFound);
                    }

                    return reader.GetInt32(idOrdinal);
                }
            }
        }

        private IEnumerable<int> ListDoorGroupMembers(DbTransactionScope connectionManager, int userId)
        {
            using (var command = connectionManager.CreateCommand())
            {
                command.CommandText =
@"SELECT `privilege_id` FROM `securitymodule_commonuserdoorgroup_user` WHERE `user_id` = ?;";

                command.AddParameter("user_id", DbType.Int32).Value = userId;

                // Rows are yielded as they are read, so the command and reader stay open until the
                // caller finishes enumerating.
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        yield return reader.GetInt32(0);
            }
        }

        private void InsertDoorGroupMember(DbTransactionScope connectionManager, int userId, int privilegeId)
        {
            using (var command = connectionManager.CreateCommand())
            {
                command.CommandText =
@"INSERT INTO `securitymodule_commonuserdoorgroup_user` (
    `user_id`, `privilege_id`
) VALUES (
    ?, ?
);";

                // With positional placeholders, the order in which parameters are added decides
                // which value fills each column: userId first, for the first column.
                command.AddParameter("user_id", DbType.Int32).Value = userId;
                command.AddParameter("privilege_id", DbType.Int32).Value = privilegeId;

                command.ExecuteNonQuery();
            }
        }
    }
}
