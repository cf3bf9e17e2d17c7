using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Extensions;

namespace EvteTix.ConfigurationControl.Helpers.CommonUsers
{
    /// <summary>
    /// Implements the common user add user group command.
    /// </summary>
    public partial class CommonUserAddUserGroup
    {
        private readonly int deviceIdentifier;

        private readonly IUdDbConnectionFactory dbConnectionFactory;

        private readonly IUdPocketCipher pocketCipher;

        private readonly int userIndex;

        private readonly IUdCommonUserData userData;

        private readonly int privilegeIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonUserAddUserGroup"/> class.
        /// </summary>
        /// <param name="deviceIdentifier">The device to hold the common user.</param>
        /// <param name="dbConnectionFactory">The database connection factory of the device.</param>
        /// <param name="pocketCipher">The cipher to encrypt pins.</param>
        /// <param name="userIndex">The user to set the common user over.</param>
        /// <param name="userData">The settings of the common user.</param>
        /// <param name="privilegeIndex">The privilege to be applied.</param>
        public CommonUserAddUserGroup(int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory, IUdPocketCipher pocketCipher, int userIndex, IUdCommonUserData userData, int privilegeIndex)
        {
            this.deviceIdentifier = deviceIdentifier;
            this.dbConnectionFactory = dbConnectionFactory;
            this.pocketCipher = pocketCipher;
            this.userIndex = userIndex;
            this.userData = userData;
            this.privilegeIndex = privilegeIndex;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <exception cref="Exception">Pin cannot be applied.</exception>
        public void Execute()
        {
            // Same transaction rules as the door group command: an exception discards the user
            // record written below.
            using (var database = new DbTransactionScope(dbConnectionFactory))
            {
                // The identifier of the user group table.
                int identifier = ReadLinkedIndex(database);

                // The pin to be applied.
                int pin = new UserRecordWriter(pocketCipher, deviceIdentifier, userIndex, userData).Save(database);

                // All activated user groups.
                var activatedUserGroups = new HashSet<int>(ListLinkedIndexes(database, pin));

                // User group already activated.
                if (activatedUserGroups.Contains(identifier))
                {
                    database.Commit();
                    return;
                }

                // User group exclusions.
                if (userIndex == 1)
                {
                    if (privilegeIndex != 1)
                        throw new NotSupportedException("Master user only can be assigned to master level.");
                }
                else if (privilegeIndex == 1)
                {
                    throw new NotSupportedException("Master level only can be assigned to master user.");
                }

                // The user can not have more than eight levels.
                if (activatedUserGroups.Count >= 8)
                    throw new Exception("Pin cannot be applied.");

                // Sets the common user settings.
                SaveLinkedIndex(database, pin, identifier);

                // Update the common user link list.
                BulkParameterUpdater.UpdateInBatches(database, userIndex, Enumerable.Range(deviceIdentifier, 1));

                // Completes the transaction.
                database.Commit();
            }
        }

        /// <summary>
        /// Gets the identifier of the user level table for the privilege.
        /// </summary>
        /// <param name="database">The database connection.</param>
        /// <returns>The identifier of the user level table for the privilege.</returns>
        private int ReadLinkedIndex(DbTransactionScope database)
        {
            using (var command = database.CreateCommand())
            {
                command.CommandText = "SELECT ID_LEVEL FROM PRIV_PRIVILEGE WHERE DEVICE_DATABASE_ID = @DEVICE_DATABASE_ID AND ID_INDEX = @ID_INDEX";
                command.AddParameter("@DEVICE_DATABASE_ID", DbType.Int32).Value = deviceIdentifier;
                command.AddParameter("@ID_INDEX", DbType.Int32).Value = privilegeIndex;
                using (var reader = command.ExecuteReader())
                {
                    // The ordinal is read before Read; a missing row throws and leaves the
                    // transaction uncommitted.
                    int ordinal = reader.GetOrdinal("ID_LEVEL");

                    if (!reader.Read())
                        throw new InvalidOperationException("The privilege was not found in the database.");

                    return reader.GetInt32(ordinal);
                }
            }
        }

        /// <summary>
        /// Gets all activated user groups in them order they are stored in the database.
        /// </summary>
        /// <param name="database">The database connection.</param>
        /// <param name="pin">The pin of the common user in its database representation.</param>
        /// <returns>An enumerable with the activated user groups.</returns>
        private IEnumerable<int> ListLinkedIndexes(DbTransactionScope database, int pin)
        {
            return new UserGroupIdEnumerator(-2) { Scope = database, Pin = pin };
        }

        /// <summary>
        /// Sets the common user settings.
        /// </summary>
        /// <param name="database">The database connection.</param>
        /// <param name="pin">The pin of the common user in its database representation.</param>
        /// <param name="identifier">The user group permitted.</param>
        private void SaveLinkedIndex(DbTransactionScope database, int pin, int identifier)
        {
            using (var command = database.CreateCommand())
            {
                command.CommandText = @"
                    INSERT INTO
                        USR_USERGROUP(DEVICE_DATABASE_ID, GRUSR_USR_ID, USR_PIN)
                    VALUES
                        (@DEVICE_DATABASE_ID, @GRUSR_USR_ID, @USR_PIN)";
                // @DEVICE_DATABASE_ID is bound to the device of the common user.
                command.AddParameter("@DEVICE_DATABASE_ID", DbType.Int32).Value = deviceIdentifier;
                command.AddParameter("@GRUSR_USR_ID", DbType.Int32).Value = identifier;
                command.AddParameter("@USR_PIN", DbType.Int32).Value = pin;
                command.ExecuteNonQuery();
            }
        }
    }
}
