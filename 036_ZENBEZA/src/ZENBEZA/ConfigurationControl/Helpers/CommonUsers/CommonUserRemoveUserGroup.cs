namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    using System;
    using System.Data;
    using System.Linq;

    using UdPluginApi.Framework;

    using ZalvaRel.Extensions;

    /// <summary>
    /// Implement the common user remove user group.
    /// </summary>
    public class CommonUserRemoveUserGroup
    {
        /// <summary>
        /// Identifier of the selected common user device.
        /// </summary>
        private readonly int selectedCommonUserDeviceIdentifier;

        /// <summary>
        /// Data base connection factory.
        /// </summary>
        private readonly IUdDbConnectionFactory connectionFactory;

        /// <summary>
        /// Stores a common user index.
        /// </summary>
        private readonly int userIndex;

        /// <summary>
        /// Stores sequence index of privilege to remove.
        /// </summary>
        private readonly int privilegeIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonUserRemoveUserGroup"/> class.
        /// </summary>
        /// <remarks>
        /// The privilege of the common user is removed at the device.
        /// The common user is removed when no further privileges remain.
        /// </remarks>
        /// <param name="deviceIdentifier"> The device Identifier.</param>
        /// <param name="dbConnectionFactory"> The db Connection Factory.</param>
        /// <param name="userIndex"> The user Index.</param>
        /// <param name="privilegeIndex"> The privilege Identifier.</param>
        public CommonUserRemoveUserGroup(
            int deviceIdentifier,
            IUdDbConnectionFactory dbConnectionFactory,
            int userIndex,
            int privilegeIndex)
        {
            this.selectedCommonUserDeviceIdentifier = deviceIdentifier;
            this.connectionFactory = dbConnectionFactory;
            this.userIndex = userIndex;
            this.privilegeIndex = privilegeIndex;
        }

        /// <summary>
        /// Execute remove user group.
        /// </summary>
        public void Execute()
        {
            // User index 1 is never removed here; the exception message carries a resource key
            // rather than display text.
            if (this.userIndex == 1)
            {
                throw new NotSupportedException("ID_DEALERMANAGEDADMIN");
            }

            // Every step below shares one transaction, so an early return, or an exception before
            // Commit, leaves nothing written.
            using (var connection = new DbTransactionScope(this.connectionFactory))
            {
                // The privilege index is matched against the device's ID_CARDIDENTIFICATIONFORMAT
                // column; if no device row matches both values, nothing is removed.
                if (!this.TryGetAccessLevel(connection, out var accessLevel))
                {
                    return;
                }

                // If the user has no record for this device, there is nothing to remove and the
                // method returns without writing.
                if (!PocketUserSaver.TryGetRecordId(connection, this.selectedCommonUserDeviceIdentifier, this.userIndex, out var commonUserId))
                {
                    return;
                }

                // Only the privilege row for this device's access level is deleted; rows for other
                // access levels stay in place.
                this.DeleteCommonUserPrivilegeById(connection, commonUserId, accessLevel);
                // The batch is written for this one device only, because Range(id, 1) yields just
                // the selected identifier.
                BatchQueries.WriteBatch(
                       connection,
                       this.userIndex,
                       Enumerable.Range(this.selectedCommonUserDeviceIdentifier, 1));

                // The user record is deleted only after both checks show nothing left, and it must
                // run after the privilege delete so the count reflects that delete.
                if (!UserGroupExists(connection, commonUserId) &&
                    !CommonUserRemoveDoorGroup.HasUserPrivileges(connection, commonUserId))
                {
                    CommonUserDelete.DeleteCommonUserRecord(connection, commonUserId);
                }

                connection.Commit();
            }
        }

        /// <summary>
        /// Checks whether the common user has some more privileges defined which would prevent
        /// the deletion of the common user.
        /// </summary>
        /// <param name="connection"> The data base connection.</param>
        /// <param name="commonUserId"> The common user identifier.</param>
        /// <returns> Returns <c>true</c> if the common user has some more privileges defined, <c>false</c> otherwise. </returns>
        internal static bool UserGroupExists(DbTransactionScope connection, int commonUserId)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText =
                    "select count(1) from CDH_UCOM_PRIVILEGE where ID_USER_COMMON = @ID_USER_COMMON";

                command.AddParameter("@ID_USER_COMMON", DbType.Int32).Value = commonUserId;

                // Any count above zero means at least one privilege row remains; ExecuteScalar may
                // return a provider-specific numeric type, hence Convert.
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Try to load access level to the current device.
        /// </summary>
        /// <param name="connection">The data base connection.</param>
        /// <param name="accessLevel">The loaded access level.</param>
        /// <returns> Returns <c>true</c> if the access level was found, <c>false</c> otherwise. </returns>
        private bool TryGetAccessLevel(DbTransactionScope connection, out int accessLevel)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText =
                    "select TACCESSLEVEL from DEVICE where ID_DEVICE = @ID_DEVICE and ID_CARDIDENTIFICATIONFORMAT = @ID_CARDIDENTIFICATIONFORMAT";

                command.AddParameter("@ID_DEVICE", DbType.Int32).Value = this.selectedCommonUserDeviceIdentifier;
                command.AddParameter("@ID_CARDIDENTIFICATIONFORMAT", DbType.Int32).Value = this.privilegeIndex;

                using (var reader = command.ExecuteReader())
                {
                    // GetOrdinal is resolved before Read so that an empty result can still be
                    // reported as false.
                    int accessLevelOrdinal = reader.GetOrdinal("TACCESSLEVEL");

                    if (!reader.Read())
                    {
                        accessLevel = 0;
                        return false;
                    }

                    // Only the first row is read; any further matching rows are ignored.
                    accessLevel = reader.GetInt32(accessLevelOrdinal);
                    return true;
                }
            }
        }

        /// <summary>
        /// Deletes a common user privilege by common user identifier and access level.
        /// </summary>
        /// <param name="connection">The data base connection.</param>
        /// <param name="commonUserId">Identifier of the common user.</param>
        /// <param name="accessLevel">The access level.</param>
        private void DeleteCommonUserPrivilegeById(DbTransactionScope connection, int commonUserId, int accessLevel)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "delete from CDH_UCOM_PRIVILEGE where ID_USER_COMMON = @ID_USER_COMMON and TACCESSLEVEL = @TACCESSLEVEL";

                command.AddParameter("@ID_USER_COMMON", DbType.Int32).Value = commonUserId;
                command.AddParameter("@TACCESSLEVEL", DbType.Int32).Value = accessLevel;

                command.ExecuteNonQuery();
            }
        }
    }
}
