// Joined from the EvteTix connection (014 IPanelConnectionEvents.cs, itself from BraleNix 006) into the IXRIREL family,
// with the members the IXRIREL plug-in implements (001 PanelDevicePlugin): the failure log, value translator and
// pocket cipher are read through the interface, and settings only in their int form; CommonUsers (014's) for the
// upload and panel-master synchronization.
using System;
using IXRIREL.Utilities;
using UdPluginApi.Utilities;

namespace IXRIREL.Panel.Connection
{
    public interface IPanelConnectionEvents
    {
        IUdFailureLog FailureLog { get; }

        IValueTranslator ValueTranslator { get; }

        IUdPocketCipher PocketCipher { get; }

        void VerifyConfiguration(IDeviceDiscoveryData onlineInfo, Action<Exception> warn, bool upload, bool download);

        void CommunicationTimeout(string message);

        int ReadConfigurationSetting(string name, int defaultValue);

        byte[] GetMasterEncryptionKey(EncryptionMode mode);

        string GetPin(Action<Exception> warn);

        void ChangeSystemIdentifier(DeviceDiscoveryData deviceInfo);

        /// <summary>
        /// Permission to use the common user database and interaction with the system.
        /// </summary>
        /// <returns><c>true</c> if the server has access</returns>
        bool CommonUsers();
    }
}
