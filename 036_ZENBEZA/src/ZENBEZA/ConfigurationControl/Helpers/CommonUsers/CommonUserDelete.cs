/*
 * Removes one user's privileges across a set of devices and returns the open transaction for the
 * caller to finish. Execute opens the transaction from the first device's connection factory,
 * deletes the user's privilege rows for every device, and then records a batch for those devices.
 * The returned transaction is not committed here. DeleteCommonUserRecord is a separate static
 * helper that other operations call with their own transaction.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZENBEZA.ConfigurationControl.Helpers.Sql;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    public class CommonUserDelete
    {
        private readonly IDictionary<int, IUdContext> m_CommonUserDevices;
        private readonly int m_UserIndex;

        public CommonUserDelete(IDictionary<int, IUdContext> commonUserDevices, int userIndex)
        {
            m_CommonUserDevices = commonUserDevices;
            m_UserIndex = userIndex;
        }

        /// <summary>
        /// On success the caller takes over the transaction and must commit and dispose it; if any
        /// step throws, the finally block disposes it. An empty device dictionary makes First throw
        /// before any transaction exists.
        /// </summary>
        public IUdTransaction Execute()
        {
            var continueExecution = false;
            var deviceID = m_CommonUserDevices.Keys.First();
            var transaction = new DbTransactionScope(m_CommonUserDevices[deviceID].Resolve<IUdDbConnectionFactory>());
            try
            {
                DeletePinPrivileges(transaction);
                BatchQueries.WriteBatch(transaction, m_UserIndex, m_CommonUserDevices.Keys);
                continueExecution = true;
                return transaction;
            }
            finally
            {
                if (!continueExecution)
                {
                    transaction.Dispose();
                }
            }
        }

        internal static void DeleteCommonUserRecord(DbTransactionScope cn, int userIndex)
        {
            using (var command = cn.CreateCommand())
            {
                command.CommandText = ChgSQLDBQuery.DeletePinPrivileges1;
                command.AddParameter("userIndex", DbType.Int32).Value = userIndex;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Device identifiers are bound as numbered placeholders, 999 per statement because the
        /// counter starts at 1 and flushes at 1000; 1500 devices give statements for 999 and 501.
        /// The userIndex parameter is added after the device parameters for each statement.
        /// </summary>
        private void DeletePinPrivileges(DbTransactionScope cn)
        {
            // An invalid user index stops the delete before any statement runs.
            PanelLoader.ThrowIfInvalid(m_UserIndex);
            using (var command = cn.CreateCommand())
            {
                var deviceID = 1;
                var parameterNames = new List<string>();
                foreach (var device in m_CommonUserDevices)
                {
                    var parameterName = $"@deviceIdentifier{deviceID++}";
                    parameterNames.Add(parameterName);
                    command.AddParameter(parameterName, DbType.Int32).Value = device.Key;
                    if (deviceID >= 1000)
                    {
                        command.AddParameter("userIndex", DbType.Int32).Value = m_UserIndex;
                        command.CommandText = string.Format(ChgSQLDBQuery.DeletePinPrivileges2, string.Join(",", parameterNames));
                        command.ExecuteNonQuery();
                        command.Parameters.Clear();
                        parameterNames.Clear();
                        deviceID = 1;
                    }
                }

                // A counter above 1 means some placeholders are still unsent.
                if (deviceID > 1)
                {
                    command.AddParameter("userIndex", DbType.Int32).Value = m_UserIndex;
                    command.CommandText = string.Format(ChgSQLDBQuery.DeletePinPrivileges2, string.Join(",", parameterNames));
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                }
            }
        }
    }
}
