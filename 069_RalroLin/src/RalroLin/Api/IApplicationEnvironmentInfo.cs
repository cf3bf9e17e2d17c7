namespace RalroLin.Api
{
    /// <summary>
    /// Defines the interface for the application environment info component.
    /// </summary>
    public interface IApplicationEnvironmentInfo
    {
        /// <summary>
        /// Gets the not empty UID of the database.
        /// </summary>
        string DatabaseUID { get; }

        /// <summary>
        /// Gets a database type number.
        /// </summary>
        int DownloaderTypeDB { get; }

        /// <summary>
        /// Gets the number of communication services.
        /// </summary>
        /// <returns>Communication services number.</returns>
        int GetCommServicesNumber();

        /// <summary>
        /// Gets the number of devices in the database.
        /// </summary>
        /// <returns>Device number.</returns>
        int GetDevicesNumber();

        /// <summary>
        /// Provides the connecion string that contains user friendly information.
        /// </summary>
        /// <param name="connectionString">Original connection string.</param>
        /// <returns>Modified connection string.</returns>
        string GetInformativeConnectionString(string connectionString);
    }
}
