/*
 * Unlinks one record from a device's user group privilege in one transaction, and deletes the
 * record when neither link table still refers to it. Execute rejects user index 1 before touching
 * the database, then follows the same steps as CommonUserRemoveDoorGroup. It looks up the
 * privilege id and the record id, deletes the link, refreshes the device's parameters and runs the
 * cross-table reference check. HasUserGroupReferences is called from the door group class for the
 * reverse check.
 */
using System;
using System.Data;
using System.Linq;
using UdPluginApi.Framework;
using ZalvaRel;
using EvteTix.Config;
using ZalvaRel.Extensions;

namespace EvteTix.ConfigurationControl.Helpers.CommonUsers
{
    public class CommonUserRemoveUserGroup
    {
        private readonly int _deviceIdentifier;
        private readonly IUdDbConnectionFactory _dbConnectionFactory;
        private readonly int _userIndex;
        private readonly int _privilegeIndex;

        public CommonUserRemoveUserGroup(int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory,
            int userIndex, int privilegeIndex)
        {
            _deviceIdentifier = deviceIdentifier;
            _dbConnectionFactory = dbConnectionFactory;
            _userIndex = userIndex;
            _privilegeIndex = privilegeIndex;
        }

        public void Execute()
        {
            // The check runs before the transaction is opened, so index 1 is rejected without any
            // database access.
            if (_userIndex == 1)
                throw new NotSupportedException("6202-50-8");

            using (var transaction = new DbTransactionScope(_dbConnectionFactory))
            {
                int privilegeId;
                // A missing privilege or record ends the call quietly, and Commit is never
                // reached.
                if (!GetPrivilegeId(transaction, out privilegeId))
                    return;

                int userGroupId;
                if (!UserRecordWriter.TryGetExistingId(transaction, _deviceIdentifier, _userIndex, out userGroupId))
                    return;

                RemoveUserGroupFromPrivilege(transaction, userGroupId, privilegeId);
                // Only this one device is refreshed, because Range with count 1 yields just
                // _deviceIdentifier.
                BulkParameterUpdater.UpdateInBatches(transaction, _userIndex, Enumerable.Range(_deviceIdentifier, 1));

                // Both tables are checked after the delete above, so the removed link is no longer
                // counted. The record is deleted only when neither table has rows for it.
                if (!HasUserGroupReferences(transaction, userGroupId) && !CommonUserRemoveDoorGroup.HasDoorGroupReferences(transaction, userGroupId))
                    CommonUserDelete.DeleteUserRecord(transaction, userGroupId);

                transaction.Commit();
            }
        }

        /// <summary>
        /// Counts link rows whose user group column equals the id, and returns true on any count
        /// above zero.
        /// </summary>
        internal static bool HasUserGroupReferences(DbTransactionScope transaction, int userGroupId)
        {
            using (var cmd = transaction.CreateCommand())
            {
                cmd.CommandText = "SELECT COUNT(*) FROM COMUSER_USER_USERGROUP WHERE ID_USERGROUP = @id_group";
                cmd.AddParameter("@id_group", DbType.Int32).Value = userGroupId;
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }

        private bool GetPrivilegeId(DbTransactionScope transaction, out int privilegeId)
        {
            using (var cmd = transaction.CreateCommand())
            {
                cmd.CommandText = @"SELECT ID_COMUSER_PRIVILEGE FROM COMUSER_PRIVILEGE WHERE ID_DEVICE = @id_device AND PRIVILEGEINDEX = @id";
                cmd.AddParameter("@id_device", DbType.Int32).Value = _deviceIdentifier;
                cmd.AddParameter("@id", DbType.Int32).Value = _privilegeIndex;
                using (var reader = cmd.ExecuteReader())
                {
                    // GetOrdinal reads the reader's schema, so it works before the first Read.
                    var privilegeIdOrdinal = reader.GetOrdinal("ID_COMUSER_PRIVILEGE");
                    
                    if (!reader.Read())
                    {
                        privilegeId = 0;
                        return false;
                    }
                    privilegeId = reader.GetInt32(privilegeIdOrdinal);
                    return true;
                }
            }
        }

        private void RemoveUserGroupFromPrivilege(DbTransactionScope transaction, int userGroupId, int privilegeId)
        {
            using (var cmd = transaction.CreateCommand())
            {
                // Only the pairing with this privilege is removed, and links to other privileges
                // are left in place.
                cmd.CommandText = @"DELETE FROM COMUSER_USER_USERGROUP WHERE ID_USERGROUP = @id_group AND ID_COMUSER_PRIVILEGE = @id_privilege";
                cmd.AddParameter("@id_group", DbType.Int32).Value = userGroupId;
                cmd.AddParameter("@id_privilege", DbType.Int32).Value = privilegeId;
                cmd.ExecuteNonQuery();
            }
        }
    }
}
