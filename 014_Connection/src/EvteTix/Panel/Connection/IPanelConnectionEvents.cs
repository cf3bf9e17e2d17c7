// Joined from the BraleNix connection (006 IPanelConnectionEvents.cs) into the EvteTix family, with the
// members the EvteTix connection calls and the plug-in implements (GetPin instead of GetCredentials, no AppLogInfo).
using System;
using System.Collections.Generic;
using EvteTix.Utilities;

namespace EvteTix.Panel.Connection
{
    /// <summary>
    /// Notifies an application that various things have happened in a
    /// <see cref="PanelConnection"/> instance.  Applications derive
    /// conforming classes and provide behavior specific to the
    /// application.
    /// </summary>
    public interface IPanelConnectionEvents
    {
        /// <summary>
        /// Prevents an active connection unless the configuration
        /// is verified.
        /// </summary>
        /// <param name="onlineInfo">Information about the connected panel's configuration</param>
        /// <param name="warn">The callback for issues found during verification</param>
        /// <param name="upload"><c>true</c> if the operation is <see cref="PanelConnection.Upload"/></param>
        /// <param name="download"><c>true</c> if the operation is <see cref="PanelConnection.Download"/></param>
        void VerifyConfiguration(IDeviceDiscoveryData onlineInfo, Action<Exception> warn, bool upload, bool download);

        /// <summary>
        /// Occurs when a communication timeout occurs and the
        /// connection client decides to quit because of it.
        /// </summary>
        /// <param name="message">Communication timeout message</param>
        void CommunicationTimeout(string message);


        /// <summary>
        /// Allows the application to read a configuration setting from whatever source in the application.
        /// </summary>
        /// <param name="name">The identifier for a configuration setting</param>
        /// <returns>The configuration setting</returns>
        string ReadConfigurationSetting(string name);
        
        /// <summary>
        /// Allows the application to read an integer configuration setting
        /// from whatever source the application supports.
        /// </summary>
        /// <param name="name">The configuration setting identifier</param>
        /// <param name="defaultValue">The default value to return if the setting is not available</param>
        /// <returns>The configuration setting if available, otherwise the default value</returns>
        int ReadConfigurationSetting(string name, int defaultValue);

        /// <summary>
        /// Asks the application for the master encryption key used by the panel.
        /// </summary>
        /// <param name="mode">The encryption mode</param>
        /// <returns>the current master encryption key used by the application</returns>
        byte[] GetMasterEncryptionKey(EncryptionMode mode);

        /// <summary>
        /// The PIN to log on to the panel with; problems are passed to warn.
        /// </summary>
        string GetPin(Action<Exception> warn);
        
        /// <summary>
        /// Permission to use the common user database and interaction with the system.
        /// </summary>
        /// <remarks>
        /// Requires permissions to read, write and use encrypted keys in the common user database.
        /// Requires permissions to read and write in the interaction tables.
        /// </remarks>
        /// <returns><c>true</c> if the server has access</returns>
        bool CommonUsers();

        /// <summary>
        /// Applications request permission to change a panel's system identifier based
        /// on the panel <paramref name="deviceInfo"/>.  By default, the panel connection does
        /// not change the system identifier.  The handler must not throw exceptions.
        /// </summary>
        /// <param name="deviceInfo">Information about the connected panel</param>
        void ChangeSystemIdentifier(DeviceDiscoveryData deviceInfo);
    }
}
