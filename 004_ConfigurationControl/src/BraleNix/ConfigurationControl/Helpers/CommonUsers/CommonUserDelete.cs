// Joined from ZENBEZA 036 (CommonUserDelete; EvteTix 012's is the same over hidden strings): Execute deletes a shared
// user on every panel, Delete (called by 004's CommonUserRemove*Group) a shared user's record on BraleNix's DEF_CON
// (the row PanelRecordWriter inserts) once it holds no group. The SQL is on 051's DevComPrivilege, DevComPrivilege*Group
// and DEF_CON.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace BraleNix.ConfigurationControl.Helpers.CommonUsers
{
    /// <summary>
    /// Deletes shared users' records.
    /// </summary>
    public class CommonUserDelete
    {
        /// <summary>
        /// The shared user's data, door and user groups on the panels ({0}: @deviceIdentifierN).
        /// </summary>
        private const string DeleteUserOnDevices =
            "DELETE FROM [DevComPrivilege] WHERE [ID_DEVCOMPRIVILEGE] = @userIndex AND [ID_DEVICE_UD6] IN ({0});" +
            " DELETE FROM [DevComPrivilegeReaderGroup] WHERE [ID_DEVCOMPRIVILEGE] IN (SELECT [ID] FROM [DEF_CON] WHERE [PANEL_ID] IN ({0}) AND [DEVICE_NO] = @userIndex);" +
            " DELETE FROM [DevComPrivilegeGroup] WHERE [ID_DEVCOMPRIVILEGE] IN (SELECT [ID] FROM [DEF_CON] WHERE [PANEL_ID] IN ({0}) AND [DEVICE_NO] = @userIndex)";

        private readonly IDictionary<int, IUdContext> m_CommonUserDevices;
        private readonly int m_UserIndex;

        public CommonUserDelete(IDictionary<int, IUdContext> commonUserDevices, int userIndex)
        {
            m_CommonUserDevices = commonUserDevices;
            m_UserIndex = userIndex;
        }

        /// <summary>
        /// Returns an open, uncommitted transaction, and the caller must commit or dispose it. The
        /// transaction is disposed here only when a step throws. The connection comes from the
        /// first device, so the map must not be empty.
        /// </summary>
        public IUdTransaction Execute()
        {
            var continueExecution = false;
            var deviceID = m_CommonUserDevices.Keys.First();
            var transaction = new DbSession(m_CommonUserDevices[deviceID].Resolve<IUdDbConnectionFactory>());
            try
            {
                DeletePinPrivileges(transaction);
                AccessGroupWriter.MarkPocketRecordsForUpdate(transaction, m_UserIndex, m_CommonUserDevices.Keys);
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

        internal static void Delete(DbSession cn, int recordId)
        {
            using (var command = cn.CreateCommand())
            {
                command.CommandText = "DELETE FROM [DEF_CON] WHERE [ID] = @ID";
                command.AddParameter("@ID", DbType.Int32).Value = recordId;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Device identifiers are sent in batches. deviceID starts at 1 and the batch runs when it
        /// reaches 1000, so each statement holds at most 999 devices.
        /// </summary>
        private void DeletePinPrivileges(DbSession cn)
        {
            DeviceConfigReader.ThrowIfFlagged(m_UserIndex);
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
                        command.CommandText = string.Format(DeleteUserOnDevices, string.Join(",", parameterNames));
                        command.ExecuteNonQuery();
                        command.Parameters.Clear();
                        parameterNames.Clear();
                        deviceID = 1;
                    }
                }

                // deviceID above 1 means identifiers are still unsent from the last partial batch.
                if (deviceID > 1)
                {
                    command.AddParameter("userIndex", DbType.Int32).Value = m_UserIndex;
                    command.CommandText = string.Format(DeleteUserOnDevices, string.Join(",", parameterNames));
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                }
            }
        }
    }
}
