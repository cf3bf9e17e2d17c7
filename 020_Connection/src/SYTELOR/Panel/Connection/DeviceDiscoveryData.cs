/*
 * Holds what a probe learns about a device: node type, version, serial number, controller mode and
 * name, all fixed at construction. An encryption key and a password can be set afterwards. The
 * panel model is derived from the version's major number rather than passed in. ProbePanel builds
 * one of these from a version reply.
 */
using SYTELOR.Utilities;
using SYTELOR.Utilities.Configuration;

namespace SYTELOR.Panel.Connection
{
    public class DeviceDiscoveryData
    {
        private readonly PanelModel model;
        private readonly string serialNumber;
        private readonly int nodeType;
        private readonly PanelVersion version;
        private readonly char mode;
        private readonly string name;

        /// <summary>
        /// Unlike the other fields, these two are mutable and stay null until the internal setters
        /// assign them.
        /// </summary>
        private byte[] key;
        private string password;

        public DeviceDiscoveryData(
            int nodeType,
            PanelVersion version,
            string serialNumber,
            char controllerMode,
            string name)
        {
            // Major 11 gives ProNic11 and 12 gives ProNic12; every other major, for example 9,
            // falls back to ProNic7.
            model = version.Major == 11 ? PanelModel.ProNic11 : version.Major == 12 ? PanelModel.ProNic12 : PanelModel.ProNic7;
            this.nodeType = nodeType;
            this.version = version;
            this.serialNumber = serialNumber;
            mode = controllerMode;
            this.name = name;
        }

        public PanelModel Model
        {
            get { return model; }
        }

        public string Version
        {
            // Text form of the stored PanelVersion, so it follows that type's ToString.
            get { return PanelVersion.ToString(); }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
        }

        public int NodeType
        {
            get { return nodeType; }
        }

        public PanelVersion PanelVersion
        {
            get { return version; }
        }

        public char Mode
        {
            get { return mode; }
        }

        public string Name
        {
            get { return name; }
        }

        internal byte[] GetEncryptionKey()
        {
            return key;
        }

        internal void SetEncryptionKey(byte[] key)
        {
            this.key = key;
        }

        internal string GetPassword()
        {
            return password;
        }

        internal void SetPassword(string password)
        {
            this.password = password;
        }

        internal string ToDisplayString()
        {
            // A '\0' mode, which ReadModeAsync returns when no mode is read, shows only the
            // version; a mode of '2' shows the version followed by " (2)".
            return Mode != '\0' ? string.Format("{0} ({1})", Version, Mode) : Version;
        }
    }
}
