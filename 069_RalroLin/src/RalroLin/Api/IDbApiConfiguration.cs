namespace RalroLin.Api
{
    using System.Configuration;

    /// <summary>
    /// Encapsulates database API configuration.
    /// </summary>
    public interface IDbApiConfiguration
    {
        /// <summary>
        /// Gets a connection strings section.
        /// </summary>
        ConnectionStringsSection ConnectionStrings { get; }
    }
}
