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
    /// Implements the common user add door group command.
    /// </summary>
    public partial class CommonUserAddDoorGroup
    {
        private readonly int deviceIdentifier;

        private readonly IUdDbConnectionFactory dbConnectionFactory;

        private readonly IUdPocketCipher pocketCipher;

        private readonly int userIndex;

        private readonly IUdCommonUserData userData;

        private readonly int privilegeIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonUserAddDoorGroup"/> class.
        /// </summary>
        /// <param name="deviceIdentifier">The device to hold the common user.</param>
        /// <param name="dbConnectionFactory">The database connection factory of the device.</param>
        /// <param name="pocketCipher">The cipher to encrypt pins.</param>
        /// <param name="userIndex">The user to set the common user over.</param>
        /// <param name="userData">The settings of the common user.</param>
        /// <param name="privilegeIndex">The privilege to be applied.</param>
        public CommonUserAddDoorGroup(int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory, IUdPocketCipher pocketCipher, int userIndex, IUdCommonUserData userData, int privilegeIndex)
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
            // All reads and writes share one transaction. Any exception
            // disposes the scope without Commit.
            using (var database = new DbTransactionScope(dbConnectionFactory))
            {
                // The identifier of the door groups table.
                int identifier = ReadLinkedIndex(database);

                // The pin to be applied.
                int pin = new UserRecordWriter(pocketCipher, deviceIdentifier, userIndex, userData).Save(database);

                // All activated door groups.
                var activatedDoorGroups = new HashSet<int>(ListLinkedIndexes(database, pin));

                // Door group already activated.
                if (activatedDoorGroups.Contains(identifier))
                {
                    database.Commit();
                    return;
                }

                // Door group exclusion.
                if (activatedDoorGroups.Count >= 1)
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
        /// Gets the identifier of the door group table for the privilege.
        /// </summary>
        /// <param name="database">The database connection.</param>
        /// <returns>The identifier of the door group table for the privilege.</returns>
        private int ReadLinkedIndex(DbTransactionScope database)
        {
            using (var command = database.CreateCommand())
            {
                command.CommandText = "SELECT ID_LEVEL FROM PRIV_PRIVILEGE WHERE DEVICE_DATABASE_ID = @DEVICE_DATABASE_ID AND ID_INDEX = @ID_INDEX";
                command.AddParameter("@DEVICE_DATABASE_ID", DbType.Int32).Value = deviceIdentifier;
                command.AddParameter("@ID_INDEX", DbType.Int32).Value = privilegeIndex;
                using (var reader = command.ExecuteReader())
                {
                    // The ordinal is taken before Read, which works because it depends only on the
                    // result schema.
                    int ordinal = reader.GetOrdinal("ID_LEVEL");

                    // Only the first row is used. No row means the privilege index is not defined
                    // for this device.
                    if (!reader.Read())
                        throw new InvalidOperationException("The privilege was not found in the database.");

                    return reader.GetInt32(ordinal);
                }
            }
        }

        /// <summary>
        /// Gets all activated door groups in them order they are stored in the database.
        /// </summary>
        /// <param name="database">The database connection.</param>
        /// <param name="pin">The pin of the common user in its database representation.</param>
        /// <returns>An enumerable with the activated door groups.</returns>
        private IEnumerable<int> ListLinkedIndexes(DbTransactionScope database, int pin)
        {
            return new DoorGroupIdEnumerator(-2) { Scope = database, Pin = pin };
        }

        /// <summary>
        /// Sets the common user settings.
        /// </summary>
        /// <param name="database">The database connection.</param>
        /// <param name="pin">The pin of the common user in its database representation.</param>
        /// <param name="identifier">The door group permitted.</param>
        private void SaveLinkedIndex(DbTransactionScope database, int pin, int identifier)
        {
            using (var command = database.CreateCommand())
            {
                command.CommandText = @"
                    INSERT INTO
                        USR_DOORGROUP(DEVICE_DATABASE_ID, USR_PIN, GRUSR_DRS_ID)
                    VALUES
                        (@DEVICE_DATABASE_ID, @USR_PIN, @GRUSR_DRS_ID)";
                command.AddParameter("@DEVICE_DATABASE_ID", DbType.Int32).Value = deviceIdentifier;
                command.AddParameter("@USR_PIN", DbType.Int32).Value = pin;
                command.AddParameter("@GRUSR_DRS_ID", DbType.Int32).Value = identifier;
                command.ExecuteNonQuery();
            }
        }
    }
}
