/*
 * Adds a shared user to one user-group privilege on one device inside a single database
 * transaction. Execute finds the privilege row, saves the user record through PocketUserSaver, and
 * reads the user's existing user-group memberships. It then applies the master-user rules and a
 * membership limit, inserts the membership and passes the device to WriteBatch before committing.
 * The flow matches CommonUserAddDoorGroup except for these rules and a limit of eight groups
 * instead of one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Extensions;

namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    public class CommonUserAddUserGroup
    {
        private readonly int deviceId;
        private readonly IUdDbConnectionFactory dbConnectionFactory;
        private readonly IUdPocketCipher pocketCipher;
        private readonly int userIndex;
        private readonly IUdCommonUserData userData;
        private readonly int privilegeIndex;

        public CommonUserAddUserGroup(int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory,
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
            // Only the Commit at the end commits this scope's changes; every helper below runs its
            // commands on it.
            using (var connectionManager = new DbTransactionScope(dbConnectionFactory))
            {
                // Resolved first, so a missing privilege throws before the user record is saved.
                var privilegeId = FindUserGroupId(connectionManager);

                var userId = new PocketUserSaver(pocketCipher, deviceId, userIndex, userData).SaveRecord(connectionManager);

                // The HashSet reads the lazy query to its end, which closes its reader before
                // later commands run on the same scope.
                var existingPrivilegeIds = new HashSet<int>(ListUserGroupMembers(connectionManager, userId));

                // The duplicate check comes before the master rules, so an existing membership
                // returns without reaching Commit even where those rules would reject it.
                if (existingPrivilegeIds.Contains(privilegeId))
                {
                    // Do not add twice
                    return;
                }

                // User index 1 and privilege index 1 pair only with each other: user 1 at
                // privilege 3 throws, and user 4 at privilege 1 throws.
                if (userIndex == 1)
                {
                    if (privilegeIndex != 1)
                        throw new NotSupportedException(CommonUserMessages.MasterUserOnlyAtMasterLevel);
                }
                else
                {
                    if (privilegeIndex == 1)
                        throw new NotSupportedException(CommonUserMessages.MasterLevelOnlyForMasterUser);
                }

                // With 8 memberships the add throws; with 7 it inserts the eighth, so a user holds
                // at most eight user groups.
                if (existingPrivilegeIds.Count >= 8)
                    throw new Exception(CommonUserMessages.UserGroupPinNotApplicable);

                InsertUserGroupMember(connectionManager, userId, privilegeId);

                // A one-element sequence holding only deviceId, so WriteBatch receives just this
                // device for the user.
                var deviceIdentifiers = Enumerable.Range(deviceId, 1);
                BatchQueries.WriteBatch(connectionManager, userIndex, deviceIdentifiers);

                connectionManager.Commit();
            }
        }

        /// <summary>
        /// Returns the id of the first row for this device and privilege index; when no row
        /// matches, it throws InvalidOperationException before anything is saved or inserted.
        /// </summary>
        private int FindUserGroupId(DbTransactionScope connectionManager)
        {
            using (var command = connectionManager.CreateCommand())
            {
                command.CommandText = @"SELECT `id` FROM `securitymodule_commonusergroup_port` WHERE `port_index` = @port_index AND `config_index` = @config_index;";
                command.AddParameter("@port_index", DbType.Int32).Value = deviceId;
                command.AddParameter("@config_index", DbType.Int32).Value = privilegeIndex;

                using (var reader = command.ExecuteReader())
                {
                    var idOrdinal = reader.GetOrdinal("id");
                    if (!reader.Read())
                        throw new InvalidOperationException(CommonUserMessages.UserGroupPrivilegeNotFound);

                    return reader.GetInt32(idOrdinal);
                }
            }
        }

        private IEnumerable<int> ListUserGroupMembers(DbTransactionScope connectionManager, int userId)
        {
            using (var command = connectionManager.CreateCommand())
            {
                command.CommandText =
@"SELECT `privilege_id` FROM `securitymodule_commonusergroup_user` WHERE `user_id` = @user_id;";

                command.AddParameter("user_id", DbType.Int32).Value = userId;

                // Rows are yielded while the reader is open, so the command and reader live until
                // enumeration ends.
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        yield return reader.GetInt32(0);
            }
        }

        /// <summary>
        /// Inserts a single membership row; Execute has already run the duplicate, master and limit
        /// checks before it gets here.
        /// </summary>
        private void InsertUserGroupMember(DbTransactionScope connectionManager, int userId, int privilegeId)
        {
            using (var command = connectionManager.CreateCommand())
            {
                command.CommandText =
@"INSERT INTO `securitymodule_commonusergroup_user` (
    `user_id`, `privilege_id`
) VALUES (
    @user_id, @privilege_id
);";
                command.AddParameter("user_id", DbType.Int32).Value = userId;
                command.AddParameter("privilege_id", DbType.Int32).Value = privilegeId;

                command.ExecuteNonQuery();
            }
        }
    }
}
