using System;
using System.Data;
using System.Linq;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

namespace BraleNix.ConfigurationControl.Helpers.CommonUsers
{
    /// <summary>
    /// Represents a command for removing a door group from a common user within a transaction.
    /// </summary>
    public class CommonUserRemoveDoorGroup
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
        /// Represents the privilege index.
        /// </summary>
        private readonly int _privilegeIndex;

        /// <summary>
        /// Initializes a new instance of the CommonUserRemoveDoorGroup class.
        /// </summary>
        /// <param name="deviceIdentifier">The device identifier.</param>
        /// <param name="dbConnectionFactory">The database connection factory.</param>
        /// <param name="userIndex">The user index.</param>
        /// <param name="privilegeIndex">The privilege index.</param>
        public CommonUserRemoveDoorGroup(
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
        /// Executes the CommonUserRemoveDoorGroup command.
        /// </summary>
        public void Execute()
        {
            // The session spans every step below, so nothing is stored unless Commit is reached;
            // each early return leaves the session uncommitted.
            using var t = new DbSession(_dbConnectionFactory);

            // Look up the door group.
            if (!TryLookUpDoorGroup(t, out var doorGroup))
            {
                // No row for this device and privilege means the user holds no door group here, so
                // there is nothing to remove.
                return;
            }

            // Look up common user privilege.
            if (!PanelRecordWriter.TryFindRecord(t, _deviceIdentifier, _userIndex, out var commonUserPrivilege))
            {
                // Without the common user's record on this device there is no privilege to strip,
                // so the command ends before any write.
                return;
            }

            // Remove privilege to door group.
            RemovePrivilegeToDoorGroup(t, commonUserPrivilege, doorGroup);

            // Mark accounts of the common user for updating.
            AccessGroupWriter.MarkPocketRecordsForUpdate(
                t,
                _userIndex,
                Enumerable.Range(_deviceIdentifier, 1));

            // Delete the common user from sqLite DB, if the common user is no longer a member of any door group or user group.
            if (!HasDoorGroup(t, commonUserPrivilege) &&
                !CommonUserRemoveUserGroup.HasUserGroup(t, commonUserPrivilege))
            {
                // Both group tables are checked only after the removal, so the row just deleted is
                // already excluded from the counts.
                CommonUserDelete.Delete(t, commonUserPrivilege);
            }

            // The delete, the update marks and any user deletion are committed together, so a
            // failure before this point keeps the old state.
            t.Commit();
        }

        #region Helper methods

        /// <summary>
        /// Checks for the existence of door groups by privilege index.
        /// </summary>
        /// <param name="t">The transaction object.</param>
        /// <param name="privilegeIndex">The privilege index.</param>
        /// <returns>True if there are door groups associated with the privilege index; otherwise, false.</returns>
        internal static bool HasDoorGroup(DbSession t, int privilegeIndex)
        {
            // Counts rows on every device, not only this one, so a door group held on another
            // device keeps the user alive.
            using var cmd = t.CreateCommand();

            cmd.CommandText = @"
SELECT
    COUNT(*) 
FROM DevComPrivilegeReaderGroup 
WHERE ID_DEVCOMPRIVILEGE = @PrivIndex";

            cmd.AddParameter("PrivIndex", DbType.Int32).Value = privilegeIndex;

            // ExecuteScalar returns the COUNT as a provider-specific numeric type, so it is
            // converted before the comparison.
            return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
        }

        /// <summary>
        /// Tries to look up the door group.
        /// </summary>
        /// <param name="t">The transaction object.</param>
        /// <param name="idDoorTimeGroup">The ID of the door time group.</param>
        /// <returns>True if the door group is found; otherwise, false.</returns>
        private bool TryLookUpDoorGroup(DbSession t, out int idDoorTimeGroup)
        {
            using var cmd = t.CreateCommand();

            cmd.CommandText = @"
SELECT
    ID_DOORTIMEGROUP
FROM DevComPrivilegeReaderGroup
WHERE
        ID_DEVICE = @DevIndex AND
        ID_DEVCOMPRIVILEGE = @PrivIndex";

            cmd.AddParameter("DevIndex", DbType.Int32).Value = _deviceIdentifier;
            cmd.AddParameter("PrivIndex", DbType.Int32).Value = _privilegeIndex;
            using var rd = cmd.ExecuteReader();

            // The ordinal is read before Read because the schema is known even when no row comes
            // back.
            var iDoorTimeGroup = rd.GetOrdinal("ID_DOORTIMEGROUP");

            // Only the first matching row is used; further door groups for the same device and
            // privilege are left in place.
            if (!rd.Read())
            {
                idDoorTimeGroup = 0;
                return false;
            }

            idDoorTimeGroup = rd.GetInt32(iDoorTimeGroup);
            return true;
        }

        /// <summary>
        /// Removes the privilege to the door group.
        /// </summary>
        /// <param name="t">The transaction object.</param>
        /// <param name="idDevComUser">The ID of the common user privilege.</param>
        /// <param name="idDoorTimeGroup">The ID of the door time group.</param>
        private void RemovePrivilegeToDoorGroup(DbSession t, int idDevComUser, int idDoorTimeGroup)
        {
            using var cmd = t.CreateCommand();

            cmd.CommandText = @"
DELETE FROM DevComPrivilegeReaderGroup 
WHERE 
        ID_DEVCOMPRIVILEGE = @PrivIndex AND 
        ID_DOORTIMEGROUP = @TimeGroup";

            cmd.AddParameter("PrivIndex", DbType.Int32).Value = idDevComUser;
            cmd.AddParameter("TimeGroup", DbType.Int32).Value = idDoorTimeGroup;

            // Rows are matched by privilege and door time group without the device, so the same
            // pair is removed on every device.
            cmd.ExecuteNonQuery();
        }

        #endregion
    }
}
