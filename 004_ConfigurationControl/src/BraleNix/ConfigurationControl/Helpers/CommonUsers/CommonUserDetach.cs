// Joined from ZENBEZA 036 (CommonUserDetach; EvteTix 012's is the same over hidden strings), called by 009's CommonUsers:
// its SQL is on BraleNix's tables (051 1.0.sql): DevComUserRange holds each panel's shared range start, DEF_CON the
// shared users' records (DEVICE_NO: the user number), DevComPrivilege*Group their groups, DevComPrivilege their data.
using System.Data;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

namespace BraleNix.ConfigurationControl.Helpers.CommonUsers
{
    /// <summary>
    /// Detaches a panel from shared users: it clears its user-number limit and removes the related
    /// privileges in one transaction.
    /// </summary>
    public class CommonUserDetach
    {
        /// <summary>The panel's shared range start, read back, then cleared.</summary>
        private const string ClearUserNumberLimitQuery =
            "SELECT [MIN_USER_NO] FROM [DevComUserRange] WHERE [ID_DEVICE] = @deviceIdentifier;" +
            " UPDATE [DevComUserRange] SET [MIN_USER_NO] = NULL WHERE [ID_DEVICE] = @deviceIdentifier";

        /// <summary>The panel's shared users (from minimumUserNumber, chunkSize of them) lose their groups, data and records.</summary>
        private const string DeletePinPrivilegesQuery =
            "DELETE FROM [DevComPrivilegeReaderGroup] WHERE [ID_DEVCOMPRIVILEGE] IN (SELECT [ID] FROM [DEF_CON] WHERE [PANEL_ID] = @deviceIdentifier AND [DEVICE_NO] >= @minimumUserNumber AND [DEVICE_NO] < @minimumUserNumber + @chunkSize);" +
            " DELETE FROM [DevComPrivilegeGroup] WHERE [ID_DEVCOMPRIVILEGE] IN (SELECT [ID] FROM [DEF_CON] WHERE [PANEL_ID] = @deviceIdentifier AND [DEVICE_NO] >= @minimumUserNumber AND [DEVICE_NO] < @minimumUserNumber + @chunkSize);" +
            " DELETE FROM [DevComPrivilege] WHERE [ID_DEVICE_UD6] = @deviceIdentifier AND [ID_DEVCOMPRIVILEGE] >= @minimumUserNumber AND [ID_DEVCOMPRIVILEGE] < @minimumUserNumber + @chunkSize;" +
            " DELETE FROM [DEF_CON] WHERE [PANEL_ID] = @deviceIdentifier AND [DEVICE_NO] >= @minimumUserNumber AND [DEVICE_NO] < @minimumUserNumber + @chunkSize";

        private readonly int m_DeviceIdentifier;
        private readonly IUdDbConnectionFactory m_DbConnectionFactory;

        public CommonUserDetach(int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory)
        {
            m_DeviceIdentifier = deviceIdentifier;
            m_DbConnectionFactory = dbConnectionFactory;
        }

        public void Execute()
        {
            using (var cn = new DbSession(m_DbConnectionFactory))
            {
                ClearUserNumberLimit(cn);
                cn.Commit();
            }
        }

        private void ClearUserNumberLimit(DbSession cn)
        {
            using (var command = cn.CreateCommand())
            {
                command.CommandText = ClearUserNumberLimitQuery;
                command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                // The previous minimum user number is read back so the delete below can target the
                // range that was shared.
                var minimumUserNumber = command.ExecuteScalar();
                command.Parameters.Clear();

                command.CommandText = DeletePinPrivilegesQuery;
                command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                command.AddParameter("minimumUserNumber", DbType.Int32).Value = minimumUserNumber;
                command.AddParameter("chunkSize", DbType.Int32).Value = 1000;
                command.ExecuteNonQuery();
            }
        }
    }
}
