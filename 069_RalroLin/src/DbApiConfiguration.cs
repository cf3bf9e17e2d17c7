using System.Configuration;
using RalroLin.Api;

internal sealed class DbApiConfiguration : IDbApiConfiguration
{
    /// <summary>
    /// Yields null when the "connectionStrings" section is missing or is not a connection-strings section.
    /// </summary>
    ConnectionStringsSection IDbApiConfiguration.ConnectionStrings => 
        (ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection("connectionStrings") as ConnectionStringsSection);
}
