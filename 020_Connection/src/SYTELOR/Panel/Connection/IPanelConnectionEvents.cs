using UdPluginApi.Framework;

namespace SYTELOR.Panel.Connection
{
    /// <summary>
    /// Callbacks a connection uses to get its settings and report problems.
    /// </summary>
    public interface IPanelConnectionEvents
    {
        #region **************************** Methods ***************************************

        /// <summary>
        /// Gets the connection details.
        /// </summary>
        IUdConnection GetConnection();

        /// <summary>
        /// Gets the database master encryption key for all commands. This is ignored for probes.
        /// </summary>
        /// <returns>The master encryption key, if it is null the database will be consulted for that information.</returns>
        byte[] GetMasterEncryptionKey();

        /// <summary>
        /// Password used to log in to the panel.
        /// </summary>
        string GetConnectionPassword();

        /// <summary>
        /// Node address of the panel on the link.
        /// </summary>
        int GetPanelAddress();

        /// <summary>
        /// Called when a communication timeout has occurred.
        /// </summary>
        void CommunicationTimeout(string message);

        /// <summary>
        /// Firmware version as held in the database.
        /// </summary>
        string GetFirmwareFromDb();
        #endregion
    }
}
