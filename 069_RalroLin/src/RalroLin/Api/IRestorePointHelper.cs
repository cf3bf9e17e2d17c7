namespace RalroLin.Api
{
    using System.IO;
    using UdPluginApi.Data;
    using UdPluginApi.Framework;

    /// <summary>
    /// Represents a component that provides support for the backup and restoration.
    /// </summary>
    public interface IRestorePointHelper
    {
        /// <summary>
        /// Creates a plugin-specific backup. 
        /// </summary>
        /// <param name="context">Current data context.</param>
        /// <param name="description">Restore point description.</param>
        /// <param name="type">Backup type.</param>
        /// <param name="sessionID">Session.</param>
        /// <returns>Transacion from UDPLUGIN_API.</returns>
        IUdTransaction Prepare(IUdContext context, string description, UdRestoreType type,
            int? sessionID);

        /// <summary>
        /// Commits the backup and returns its identifier.
        /// </summary>
        /// <param name="preparedBackup">Prepared backup transaction.</param>
        /// <param name="backupIdentifier">Identifier of the backup point.</param>
        void Commit(IUdTransaction preparedBackup, out int backupIdentifier);

        /// <summary>
        /// Exports restore point to a file.
        /// </summary>
        /// <param name="deviceIdentifier">Current device identifier.</param>
        /// <param name="backupIdentifier">Backup point identifier.</param>
        /// <param name="outputStream">File to store the backup point.</param>
        void Export(int deviceIdentifier, int backupIdentifier, Stream outputStream);
    }
}
