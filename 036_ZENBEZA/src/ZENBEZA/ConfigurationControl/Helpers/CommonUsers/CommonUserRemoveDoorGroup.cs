/*
 * Removes one door-group privilege from a user on a single device in one transaction, deleting the
 * user's common user record when nothing else refers to it. Execute looks up the group for the
 * privilege index, maps the device user to its pocket index, deletes the privilege row, records a
 * batch for the device, and commits. If either lookup finds nothing it returns early, leaving the
 * data unchanged and uncommitted. HasUserPrivileges is internal and static so other operations can
 * share it.
 */
using System;
using System.Linq;
using System.Data;
using ZENBEZA.ConfigurationControl.Helpers.Sql;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    public class CommonUserRemoveDoorGroup
    {
        private readonly int m_DeviceIdentifier;
        private readonly IUdDbConnectionFactory m_DbConnectionFactory;
        private readonly int m_UserIndex;
        /// <summary>
        /// Holds the privilegeIndex passed to the constructor.
        /// </summary>
        private readonly int m_DoorGroup;

        public CommonUserRemoveDoorGroup(int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory, int userIndex, int privilegeIndex)
        {
            m_DeviceIdentifier = deviceIdentifier;
            m_DbConnectionFactory = dbConnectionFactory;
            m_UserIndex = userIndex;
            m_DoorGroup = privilegeIndex;
        }

        public void Execute()
        {
            using (var cn = new DbTransactionScope(m_DbConnectionFactory))
            {
                if (!SelectUserGroup(cn, out var userGroup))
                {
                    return;
                }

                if (!PocketUserSaver.TryGetRecordId(cn, m_DeviceIdentifier, m_UserIndex, out var pocketIndex))
                {
                    return;
                }

                var deviceIndex = m_DeviceIdentifier;
                DeletePinPrivilege(cn, pocketIndex, userGroup);
                // Enumerable.Range with a count of 1 yields just the device identifier, so the
                // batch covers this device only.
                BatchQueries.WriteBatch(cn, m_UserIndex, Enumerable.Range(deviceIndex, 1));
                // The record is deleted only when neither a privilege row nor a user group remains
                // for the pocket index; the check follows the delete so the removed row is no
                // longer counted.
                if (!HasUserPrivileges(cn, pocketIndex) && !CommonUserRemoveUserGroup.UserGroupExists(cn, pocketIndex))
                {
                    CommonUserDelete.DeleteCommonUserRecord(cn, pocketIndex);
                }

                cn.Commit();
            }
        }

        /// <summary>
        /// True when the count query returns more than zero; a null scalar converts to 0 and gives
        /// false.
        /// </summary>
        internal static bool HasUserPrivileges(DbTransactionScope cn, int pocketUserIndex)
        {
            using (var command = cn.CreateCommand())
            {
                command.CommandText = ChgSQLDBQuery.CheckPinExistence;
                command.AddParameter("pocketUserIndex", DbType.Int32).Value = pocketUserIndex;
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Reads only the first row's Result column; with no row it sets userGroup to 0 and returns
        /// false, which makes Execute stop.
        /// </summary>
        private bool SelectUserGroup(DbTransactionScope cn, out int userGroup)
        {
            using (var command = cn.CreateCommand())
            {
                command.CommandText = ChgSQLDBQuery.SelectUserGroup;
                command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                command.AddParameter("privilegeIndex", DbType.Int32).Value = m_DoorGroup;
                using (var reader = command.ExecuteReader())
                {
                    var resultColumn = reader.GetOrdinal("Result");
                    if (!reader.Read())
                    {
                        userGroup = 0;
                        return false;
                    }

                    userGroup = reader.GetInt32(resultColumn);
                    return true;
                }
            }
        }

        private void DeletePinPrivilege(DbTransactionScope cn, int pocketUserIndex, int userGroup)
        {
            using (var command = cn.CreateCommand())
            {
                command.CommandText = ChgSQLDBQuery.DeletePinPrivilege;
                command.AddParameter("userIndex", DbType.Int32).Value = pocketUserIndex;
                command.AddParameter("userGroup", DbType.Int32).Value = userGroup;
                command.ExecuteNonQuery();
            }
        }
    }
}
