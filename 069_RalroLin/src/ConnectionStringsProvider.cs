/*
 * Reads the first connection string in the configured section, decrypting a protected section in
 * place beforehand.
 */
using System.Configuration;
using RalroLin.Api;
using RalroLin.Errors;

internal sealed class ConnectionStringsProvider : IConnectionStringsSettings
{
	private readonly ConnectionStringSettings connectionString;

	ConnectionStringSettings IConnectionStringsSettings.Value
	{
		get
		{
			// A missing section leaves the field null, so every read of Value throws
			// MissingDatabaseConnectionStringException instead of returning null.
			if (connectionString != null)
			{
				return connectionString;
			}
			throw new MissingDatabaseConnectionStringException();
		}
	}

	internal ConnectionStringsProvider(IDbApiConfiguration configuration)
	{
		ConnectionStringsSection connectionStrings = configuration.ConnectionStrings;
		if (connectionStrings != null && connectionStrings.SectionInformation.IsProtected)
		{
			connectionStrings.SectionInformation.UnprotectSection();
		}
		connectionString = connectionStrings?.ConnectionStrings[0];
	}
}
