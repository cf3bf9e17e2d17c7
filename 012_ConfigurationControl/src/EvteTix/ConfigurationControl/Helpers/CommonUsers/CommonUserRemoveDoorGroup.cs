/*
 * Unlinks one record from a device's privilege inside a single transaction, and deletes the record
 * once no link table refers to it. Execute finds the privilege row id and the record id for the
 * device and user index, then deletes the link row. It then refreshes parameters for this one
 * device and checks both link tables before deleting the record. HasDoorGroupReferences is also
 * called by CommonUserRemoveUserGroup, so a record is kept while either table still points at it.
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
    public class CommonUserRemoveDoorGroup
    {
        private readonly int _deviceIdentifier;
        private readonly IUdDbConnectionFactory _dbConnectionFactory;
        private readonly int _userIndex;
        private readonly int _privilegeIndex;

        public CommonUserRemoveDoorGroup(int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory,
            int userIndex, int privilegeIndex)
        {
            _deviceIdentifier = deviceIdentifier;
            _dbConnectionFactory = dbConnectionFactory;
            _userIndex = userIndex;
            _privilegeIndex = privilegeIndex;
        }

        public void Execute()
        {
            // Every read and delete below shares this scope, and Commit is called only as the last
            // step, so the early returns leave without committing.
            using (var transaction = new DbTransactionScope(_dbConnectionFactory))
            {
                int privilegeId;
                // If no privilege row exists for this device and index, the call ends with no
                // exception and no change.
                if (!GetPrivilegeId(transaction, out privilegeId))
                    return;

                int doorGroupId;
                if (!UserRecordWriter.TryGetExistingId(transaction, _deviceIdentifier, _userIndex, out doorGroupId))
                    return;

                RemoveDoorGroupFromPrivilege(transaction, doorGroupId, privilegeId);
                // Enumerable.Range(_deviceIdentifier, 1) yields a one-element sequence, so device
                // 7 passes just { 7 } to the batch update.
                BulkParameterUpdater.UpdateInBatches(transaction, _userIndex, Enumerable.Range(_deviceIdentifier, 1));

                // The link row was deleted earlier in this same transaction, so it no longer
                // counts. The record is deleted only when both link tables return a count of zero
                // for its id.
                if (!HasDoorGroupReferences(transaction, doorGroupId) && !CommonUserRemoveUserGroup.HasUserGroupReferences(transaction, doorGroupId))
                    CommonUserDelete.DeleteUserRecord(transaction, doorGroupId);

                transaction.Commit();
            }
        }

        /// <summary>
        /// Any count above zero means the id is still referenced; CommonUserRemoveUserGroup calls
        /// this inside its own transaction.
        /// </summary>
        internal static bool HasDoorGroupReferences(DbTransactionScope transaction, int doorGroupId)
        {
            using (var cmd = transaction.CreateCommand())
            {
                cmd.CommandText = "SELECT COUNT(*) FROM COMUSER_PRIVILEGE_DOORGROUP WHERE ID_GROUP = @id_group";
                cmd.AddParameter("@id_group", DbType.Int32).Value = doorGroupId;
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Only the first returned row is used; when there is none, the method returns false with
        /// 0.
        /// </summary>
        private bool GetPrivilegeId(DbTransactionScope transaction, out int privilegeId)
        {
            using (var cmd = transaction.CreateCommand())
            {
                cmd.CommandText = @"SELECT ID_COMUSER_PRIVILEGE FROM COMUSER_PRIVILEGE WHERE ID_DEVICE = @id_device AND PRIVILEGEINDEX = @id";
                cmd.AddParameter("@id_device", DbType.Int32).Value = _deviceIdentifier;
                cmd.AddParameter("@id", DbType.Int32).Value = _privilegeIndex;
                using (var reader = cmd.ExecuteReader())
                {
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

        private void RemoveDoorGroupFromPrivilege(DbTransactionScope transaction, int doorGroupId, int privilegeId)
        {
            using (var cmd = transaction.CreateCommand())
            {
                cmd.CommandText = @"DELETE FROM COMUSER_PRIVILEGE_DOORGROUP WHERE ID_GROUP = @id_group AND ID_COMUSER_PRIVILEGE = @id_privilege";
                cmd.AddParameter("@id_group", DbType.Int32).Value = doorGroupId;
                cmd.AddParameter("@id_privilege", DbType.Int32).Value = privilegeId;
                cmd.ExecuteNonQuery();
            }
        }
    }
}
