namespace RalroLin.Api
{
    /// <summary>
    /// Encapsulates database connection string.
    /// </summary>
    public interface IDbApiConnectionString
    {
        /// <summary>
        /// Gets a database connection string.
        /// </summary>
        string Value { get; }
    }
}
