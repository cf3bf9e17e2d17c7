namespace RalroLin.Api
{
    using System.Configuration;

    /// <summary>
    /// Represents a connection settings object.
    /// </summary>
    public interface IConnectionStringsSettings
    {
        /// <summary>
        /// Gets a connection string settings value.
        /// </summary>
        ConnectionStringSettings Value { get; }
    }
}
