/*
 * Top-level service settings, serialized as XML through the CommonSettings base. They hold debug
 * options, lists of modem, OH and TCP server entries, an options block, a user culture, and
 * SafetelSettings under the TDA75xx element. XmlElement on a list leaves out a wrapping element,
 * so each server list appears as repeated ModemServer, OHServer or TcpServer elements directly
 * under the root.
 */
namespace ZalvaRel.Settings
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public sealed class ServiceSettings : CommonSettings<ServiceSettings>
    {
        private ServiceDebugSettings debug;
        private List<ModemServerSettings> modemServers;
        private List<OHServerSettings> ohServers;
        private ServiceOptionsSettings options;
        private List<TcpServerSettings> tcpServers;
        private string userCulture;
        private SafetelSettings safetel;

        /// <summary>
        /// Every list and nested block except UserCulture gets a fresh default instance here. Code
        /// that reads a new object, or one deserialized from XML that lacks those elements,
        /// therefore finds empty lists and default nested settings instead of null.
        /// </summary>
        public ServiceSettings()
        {
            if (this.TcpServers == null)
            {
                this.TcpServers = new List<TcpServerSettings>();
            }

            if (this.ModemServers == null)
            {
                this.ModemServers = new List<ModemServerSettings>();
            }

            if (this.OHServers == null)
            {
                this.OHServers = new List<OHServerSettings>();
            }

            if (this.Options == null)
            {
                this.Options = new ServiceOptionsSettings();
            }

            if (this.Debug == null)
            {
                this.Debug = new ServiceDebugSettings();
            }

            if (this.TDA75xx == null)
            {
                this.TDA75xx = new SafetelSettings();
            }
        }

        [XmlElement(ElementName = "Debug")]
        public ServiceDebugSettings Debug
        {
            get => this.debug;
            set => this.debug = value;
        }

        [XmlElement(ElementName = "ModemServer")]
        public List<ModemServerSettings> ModemServers
        {
            get => this.modemServers;
            set => this.modemServers = value;
        }

        [XmlElement(ElementName = "OHServer")]
        public List<OHServerSettings> OHServers
        {
            get => this.ohServers;
            set => this.ohServers = value;
        }

        [XmlElement(ElementName = "Options")]
        public ServiceOptionsSettings Options
        {
            get => this.options;
            set => this.options = value;
        }

        [XmlElement(ElementName = "TcpServer")]
        public List<TcpServerSettings> TcpServers
        {
            get => this.tcpServers;
            set => this.tcpServers = value;
        }

        [XmlElement(ElementName = "UserCulture")]
        public string UserCulture
        {
            get => this.userCulture;
            set => this.userCulture = value;
        }

        /// <summary>
        /// The XML element name is TDA75xx, taken from the property name; the value is a
        /// SafetelSettings held in the safetel field.
        /// </summary>
        [XmlElement(ElementName = "TDA75xx")]
        public SafetelSettings TDA75xx
        {
            get => this.safetel;
            set => this.safetel = value;
        }
    }
}
