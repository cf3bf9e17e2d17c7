namespace RalroLin.Api
{
    /// <summary>
    /// Contains information about application setting locations.
    /// </summary>
    public interface ISettingsLocations
    {
        /// <summary>
        /// Gets the user settings directory.
        /// </summary>
        string User { get; }

        /// <summary>
        /// Gets the service settings directory.
        /// </summary>
        string Service { get; }
    }
}
