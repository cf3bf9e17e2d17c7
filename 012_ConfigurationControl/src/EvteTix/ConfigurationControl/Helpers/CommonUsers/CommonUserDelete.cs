/*
 * Deletes one user index from every device in a dictionary of device contexts. The deletion
 * statements are batched across device ids and run inside a transaction opened from the first
 * device's connection factory. A bulk parameter update follows in the same transaction. Execute
 * returns that transaction uncommitted, so the caller must commit and dispose it. DeleteUserRecord
 * is a separate static helper that runs a single delete-style command for one identifier.
 */
namespace EvteTix.ConfigurationControl.Helpers.CommonUsers
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using UdPluginApi.Framework;
    using UdPluginApi.Utilities.CommonUsers;
    using ZalvaRel.Extensions;
    using ZalvaRel.IoC;

    /// <summary>
    /// To execute the deletion of common user.
    /// </summary>
    public class CommonUserDelete
    {
        private readonly IDictionary<int, IUdContext> commonUserDevices;
        private readonly int userIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonUserDelete"/> class.
        /// </summary>
        /// <param name="commonUserDevices">The list of BraleNix devices.</param>
        /// <param name="userIndex">The reference user.</param>
        public CommonUserDelete(IDictionary<int, IUdContext> commonUserDevices, int userIndex)
        {
            this.commonUserDevices = commonUserDevices;
            this.userIndex = userIndex;
        }

        /// <summary>
        /// Executes the deletion.
        /// </summary>
        /// <returns>The transaction object for upstream commit operation.</returns>
        public UdPluginApi.Data.IUdTransaction Execute()
        {
            bool succeed = false;
            // First() throws on an empty dictionary. The connection factory is resolved from that
            // first device's context only.
            int id = this.commonUserDevices.Keys.First();
            DbTransactionScope transaction = new DbTransactionScope(
                this.commonUserDevices[id].Resolve<IUdDbConnectionFactory>());
            // On success the transaction is handed to the caller still open. The succeed flag
            // ensures it is disposed here only when a step throws.
            try
            {
                this.DeleteUsers(transaction);
                BulkParameterUpdater.UpdateInBatches(
                    transaction, this.userIndex, this.commonUserDevices.Keys);
                succeed = true;

                return transaction;
            }
            finally
            {
                if (!succeed)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs one statement bound to a single identifier inside the caller's transaction. It
        /// neither commits nor disposes the transaction.
        /// </summary>
        internal static void DeleteUserRecord(DbTransactionScope transaction, int uniqueIdentifier)
        {
            using (IDbCommand command = transaction.CreateCommand())
            {
                command.CommandText = StringLookup.Lookup(653539653);
                command.AddParameter(StringLookup.Lookup(653534167), DbType.Int32).Value = uniqueIdentifier;
                command.ExecuteNonQuery();
            }
        }

        private void DeleteUsers(DbTransactionScope transaction)
        {
            // Checked before any command is built, so a flagged index throws with no statement
            // executed.
            PanelConfiguration.ThrowIfFlagged(this.userIndex);
            using (IDbCommand command = transaction.CreateCommand())
            {
                // Parameter numbering starts at 1, so a batch is flushed once 999 device ids are
                // pending. Example: 1000 devices give a statement for 999 and then one for the
                // last id.
                int deviceCount = 1;
                List<string> removeList = new List<string>();
                foreach (int id in this.commonUserDevices.Keys)
                {
                    string objDeviceId = string.Format(StringLookup.Lookup(653533959), deviceCount++);
                    removeList.Add(objDeviceId);
                    command.AddParameter(objDeviceId, DbType.Int32).Value = id;
                    if (deviceCount >= 1000)
                    {
                        // The user index parameter is added last for each batch, because the
                        // previous batch's Parameters.Clear removed it.
                        command.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = this.userIndex;
                        command.CommandText = string.Format(StringLookup.Lookup(653539763), string.Join(StringLookup.Lookup(653534089), removeList));
                        command.ExecuteNonQuery();
                        command.Parameters.Clear();
                        removeList.Clear();
                        deviceCount = 1;
                    }
                }

                // A count above 1 means at least one device id is still pending after the loop.
                if (deviceCount > 1)
                {
                    command.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = this.userIndex;
                    command.CommandText = string.Format(StringLookup.Lookup(653539763), string.Join(StringLookup.Lookup(653534089), removeList));
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                }
            }
        }
    }
}
