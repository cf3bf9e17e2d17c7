using System.Data;
using UdPluginApi.Framework;

/// <summary>
/// The application's own database connection factory, as the internal services receive it.
/// </summary>
internal abstract class ConnectionFactory
{
	public IDbConnection CreateConnection()
	{
		return ((IUdDbConnectionFactory)this).CreateConnection();
	}
}
