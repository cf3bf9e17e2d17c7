using System;
using System.Data;
using System.Linq;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

namespace BraleNix.ConfigurationControl.Helpers.CommonUsers
{
    /// <summary>
    /// Represents a class for removing a common user from a user group.
    /// </summary>
    public class CommonUserRemoveUserGroup
    {
        /// <summary>
        /// Represents the device identifier.
        /// </summary>
        private readonly int _deviceIdentifier;

        /// <summary>
        /// Represents the database connection factory.
        /// </summary>
        private readonly IUdDbConnectionFactory _dbConnectionFactory;

        /// <summary>
        /// Represents the user index.
        /// </summary>
        private readonly int _userIndex;

        /// <summary>
        /// Represents the privilege associated with the common user group.
        /// </summary>
        private readonly int _privilegeIndex;

        /// <summary>
        /// Initializes a new instance of the CommonUserRemoveUserGroup class.
        /// </summary>
        /// <param name="deviceIdentifier">The device identifier.</param>
        /// <param name="dbConnectionFactory">The database connection factory.</param>
        /// <param name="userIndex">The user index.</param>
        /// <param name="privilegeIndex">The privilege index.</param>
        public CommonUserRemoveUserGroup(
            int deviceIdentifier,
            IUdDbConnectionFactory dbConnectionFactory,
            int userIndex,
            int privilegeIndex)
        {
            _deviceIdentifier = deviceIdentifier;
            _dbConnectionFactory = dbConnectionFactory;
            _userIndex = userIndex;
            _privilegeIndex = privilegeIndex;
        }

        /// <summary>
        /// Executes the remove user group command.
        /// </summary>
        public void Execute()
        {
            // User index 1 is rejected before any session opens, so no group removal is attempted
            // for it.
            if (_userIndex == 1)
            {
                throw new NotSupportedException("Common ID 1 hasn't assigned to any group.");
            }

            // All steps share this session; returning early skips Commit, so nothing done before
            // the return is stored.
            using var t = new DbSession(_dbConnectionFactory);

            // Look up the user group.
            if (!TryLookUpUserGroup(t, out var idPrivUser))
            {
                // No row for this device and privilege means the user is in no user group here, so
                // there is nothing to change.
                return;
            }

            // Look up common user privilege.
            if (!PanelRecordWriter.TryFindRecord(t, _deviceIdentifier, _userIndex, out var commonUserPrivilege))
            {
                // Without the common user's record on this device there is no privilege to remove,
                // so the command stops with no writes.
                return;
            }

            // Remove privilege to a user group.
            RemovePrivilegeToUserGroup(t, commonUserPrivilege, idPrivUser);

            // Mark accounts of the common user for updating.
            AccessGroupWriter.MarkPocketRecordsForUpdate(
                t,
                _userIndex,
                Enumerable.Range(_deviceIdentifier, 1));

            // Delete the common user from sqLite DB, if the common user is no longer a member
            // of any user group or door group.
            if (!HasUserGroup(t, commonUserPrivilege) && !CommonUserRemoveDoorGroup.HasDoorGroup(t, commonUserPrivilege))
            {
                // Door groups are checked as well, so the user is deleted only when both tables
                // hold no row for the privilege.
                CommonUserDelete.Delete(t, commonUserPrivilege);
            }

            // Removal, update marks and any deletion are committed as one unit.
            t.Commit();
        }

        #region Helper methods

        /// <summary>
        /// Checks if the common user is assigned to a user group.
        /// </summary>
        /// <param name="t">The transaction object.</param>
        /// <param name="privilegeIndex">The privilege index.</param>
        /// <returns>True if the user is assigned to a user group,false otherwise.</returns>
        internal static bool HasUserGroup(DbSession t, int privilegeIndex)
        {
            using var cmd = t.CreateCommand();

            cmd.CommandText = @"
SELECT
    COUNT(*) 
FROM DevComPrivilegeGroup 
WHERE ID_DEVCOMPRIVILEGE = @PrivIndex";

            cmd.AddParameter("PrivIndex", DbType.Int32).Value = privilegeIndex;

            // Counts across all devices, so a user group held on any other device keeps the user.
            return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
        }

        /// <summary>
        /// Tries to look up the user group.
        /// </summary>
        /// <param name="t">The transaction object.</param>
        /// <param name="idPrivUser">The ID of the privileged user group.</param>
        /// <returns>True if the user group is found, false otherwise.</returns>
        private bool TryLookUpUserGroup(DbSession t, out int idPrivUser)
        {
            using var cmd = t.CreateCommand();

            cmd.CommandText = @"
SELECT ID_PRIV_USER
FROM DevComPrivilegeGroup
WHERE
        ID_DEVICE_UD6 = @DevIndex AND
        ID_DEVCOMPRIVILEGE = @PrivIndex";

            cmd.AddParameter("DevIndex", DbType.Int32).Value = _deviceIdentifier;
            cmd.AddParameter("PrivIndex", DbType.Int32).Value = _privilegeIndex;

            using var rd = cmd.ExecuteReader();

            // The column ordinal is fetched before Read, which works even when the result has no
            // rows.
            var iPrivUser = rd.GetOrdinal("ID_PRIV_USER");

            // Only the first matching user group is taken; any others for this device stay.
            if (!rd.Read())
            {
                idPrivUser = 0;
                return false;
            }

            idPrivUser = rd.GetInt32(iPrivUser);
            return true;
        }

        /// <summary>
        /// Removes the privilege to the user group.
        /// </summary>
        /// <param name="t">The transaction object.</param>
        /// <param name="idDevComUser">The ID of the common user privilege.</param>
        /// <param name="idPrivUser">The ID of the privileged user group.</param>
        private void RemovePrivilegeToUserGroup(DbSession t, int idDevComUser, int idPrivUser)
        {
            using var cmd = t.CreateCommand();

            cmd.CommandText = @"
DELETE FROM DevComPrivilegeGroup 
WHERE 
        ID_DEVCOMPRIVILEGE = @PrivIndex AND 
        ID_PRIV_USER       = @PrivUser";

            cmd.AddParameter("PrivIndex", DbType.Int32).Value = idDevComUser;
            cmd.AddParameter("PrivUser", DbType.Int32).Value = idPrivUser;

            // Matching ignores the device, so the pair is removed on every device that holds it.
            cmd.ExecuteNonQuery();
        }

        #endregion
    }
}
