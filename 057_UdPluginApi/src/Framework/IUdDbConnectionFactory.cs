/*
 * Creates database connections through the standard System.Data IDbConnection interface.
 */
using System.Data;

namespace UdPluginApi.Framework
{
    public interface IUdDbConnectionFactory
    {
        IDbConnection CreateConnection();
    }
}
