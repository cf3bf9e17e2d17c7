/*
 * Unlinks a device from common users in one transaction: it reads a minimum user number for the
 * device, then runs the privilege delete with that number and a chunk size of 1000, committing
 * only if both statements succeed.
 */
using System.Data;
using ZENBEZA.ConfigurationControl.Helpers.Sql;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    public class CommonUserDetach
    {
        private readonly int m_DeviceIdentifier;
        private readonly IUdDbConnectionFactory m_DbConnectionFactory;

        public CommonUserDetach(int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory)
        {
            m_DeviceIdentifier = deviceIdentifier;
            m_DbConnectionFactory = dbConnectionFactory;
        }

        public void Execute()
        {
            using (var cn = new DbTransactionScope(m_DbConnectionFactory))
            {
                ClearUserNumberLimit(cn);
                cn.Commit();
            }
        }

        private void ClearUserNumberLimit(DbTransactionScope cn)
        {
            using (var command = cn.CreateCommand())
            {
                command.CommandText = ChgSQLDBQuery.ClearUserNumberLimit;
                command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                // The scalar is passed unchanged as the minimumUserNumber parameter of the next
                // statement.
                var minimumUserNumber = command.ExecuteScalar();
                // Parameters are cleared so the same command can carry the second statement's own
                // set.
                command.Parameters.Clear();

                command.CommandText = ChgSQLDBQuery.DeletePinPrivileges;
                command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                command.AddParameter("minimumUserNumber", DbType.Int32).Value = minimumUserNumber;
                command.AddParameter("chunkSize", DbType.Int32).Value = 1000;
                command.ExecuteNonQuery();
            }
        }
    }
}
