/*
 * Runs two statements for one device in its own transaction and commits them together. The first
 * statement reads a scalar for the device. That value is passed unchanged as a parameter of the
 * second statement, along with the device id and the constant 1000.
 */
namespace EvteTix.ConfigurationControl.Helpers.CommonUsers
{
    using System;
    using System.Data;
    using ZalvaRel.Extensions;

    /// <summary>
    /// To execute the "detach" of common user setting.
    /// </summary>
    public class CommonUserDetach
    {
        private readonly int deviceContextIdentifier;

        private readonly UdPluginApi.Framework.IUdDbConnectionFactory dbConnectionFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonUserDetach"/> class.
        /// </summary>
        /// <param name="deviceIdentifier">The BraleNix device identifier.</param>
        /// <param name="dbConnectionFactory">The database connection factory object.</param>
        public CommonUserDetach(int deviceIdentifier, UdPluginApi.Framework.IUdDbConnectionFactory dbConnectionFactory)
        {
            this.deviceContextIdentifier = deviceIdentifier;
            this.dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Opens the transaction, runs both statements and commits. An exception from either
        /// statement skips Commit.
        /// </summary>
        public void Execute()
        {
            using (DbTransactionScope transaction = new DbTransactionScope(this.dbConnectionFactory))
            {
                this.TryToRemove(transaction);
                transaction.Commit();
            }
        }

        private void TryToRemove(DbTransactionScope transaction)
        {
            using (IDbCommand command = transaction.CreateCommand())
            {
                command.CommandText = StringLookup.Lookup(653539780);
                command.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = this.deviceContextIdentifier;
                // The result is kept as an object and is not checked before the second statement
                // uses it.
                var detachpopup = command.ExecuteScalar();
                // Parameters are cleared so the device id can be added again under the second
                // statement's parameter name.
                command.Parameters.Clear();
                command.CommandText = StringLookup.Lookup(653539340);
                command.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = this.deviceContextIdentifier;
                command.AddParameter(StringLookup.Lookup(653539513), DbType.Int32).Value = detachpopup;
                command.AddParameter(StringLookup.Lookup(653539469), DbType.Int32).Value = 1000;
                command.ExecuteNonQuery();
            }
        }
    }
}
