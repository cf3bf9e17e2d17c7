/*
 * Creates database connections through the initializer's provider, which is fetched again on every
 * call.
 */
using System.Data;
using UdPluginApi.Framework;

internal sealed class DbConnectionFactory : ConnectionFactory, IUdDbConnectionFactory
{
	private readonly IDatabaseProviderInitializer initializer;

	private readonly string connectionString;

	private DbConnectionFactory(IDatabaseProviderInitializer initializer, string connectionString)
	{
		this.initializer = initializer;
		this.connectionString = connectionString;
	}

	private DbConnectionFactory(IDatabaseProviderInitializer initializer)
	{
		this.initializer = initializer;
	}

	IDbConnection IUdDbConnectionFactory.CreateConnection()
	{
		// Without a fixed string (the second constructor), the initializer's connection string is
		// read anew on each call.
		return initializer.GetProvider().GetDbConnection(connectionString ?? initializer.GetConnectionString());
	}
}
