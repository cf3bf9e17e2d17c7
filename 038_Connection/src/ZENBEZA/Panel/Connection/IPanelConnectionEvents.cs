/*
 * Groups communication, security, configuration and logging callbacks, including credential and
 * configuration methods that take a warning callback for exceptions.
 */
using System;
using System.Collections.Generic;
using ZENBEZA.Utilities;

namespace ZENBEZA.Panel.Connection
{
    public interface IPanelConnectionEvents
    {
        // communication events
        void CommunicationTimeout(String message);

        // security events
        byte[] GetMasterEncryptionKey(EncryptionMode mode);
        KeyValuePair<String, String> GetLoginCredentials(Action<Exception> warn);

        // configuration file events
        void VerifyConfiguration(IDeviceDiscoveryData onlineInfo, Action<Exception> warn, bool upload, bool download);

        // configuration settings events
        int ReadConfigurationSetting(String name, int defaultValue);
        void ChangeSystemIdentifier(DeviceDiscoveryData deviceInfo);
        bool CommonUsers();
        /// <summary>
        /// This string overload takes no default, unlike the int form above.
        /// </summary>
        String ReadConfigurationSetting(String name);
        void AppLogInfo(string message);
    }
}
