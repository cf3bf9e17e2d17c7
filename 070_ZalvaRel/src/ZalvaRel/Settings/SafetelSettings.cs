/*
 * Holds connection settings that are serialized as XML elements: a host and port, a certificate,
 * login credentials, three timeouts, and ping and pong values. It has no base class and is stored
 * inside ServiceSettings under the TDA75xx element. The constructor gives every member a value, so
 * a fresh instance, or XML that lacks some elements, still has usable settings.
 */
namespace ZalvaRel.Settings
{
    using System;
    using System.Xml.Serialization;

    public sealed class SafetelSettings
    {
        /// <summary>
        /// Backing fields for the XML-mapped properties below. Each property is a plain get and set
        /// with no checks, so any value is accepted, including null or a negative number.
        /// </summary>
        private string host;
        private int port;
        private string certificate;
        private string login;
        private string password;
        private int loginTimeout;
        private int connectTimeout;
        private int quitTimeout;
        private int ping;
        private int pong;

        /// <summary>
        /// Host and Certificate come from StringTable lookups, and Login and Password start as
        /// empty strings rather than null. The numeric defaults are Port 10004, LoginTimeout and
        /// QuitTimeout 5000, ConnectTimeout 90000, Ping 30000 and Pong 5000. The code here gives no
        /// unit for these values.
        /// </summary>
        public SafetelSettings()
        {
            this.Host = StringTable.Get(-649255294);
            this.Port = 10004;
            this.Certificate = StringTable.Get(-649255276);
            this.Login = String.Empty;
            this.Password = String.Empty;
            this.LoginTimeout = 5000;
            this.ConnectTimeout = 90000;
            this.QuitTimeout = 5000;
            this.Ping = 30000;
            this.Pong = 5000;
        }

        [XmlElement(ElementName = "Host")]
        public string Host
        {
            get => this.host;
            set => this.host = value;
        }

        [XmlElement(ElementName = "Port")]
        public int Port
        {
            get => this.port;
            set => this.port = value;
        }

        [XmlElement(ElementName = "Certificate")]
        public string Certificate
        {
            get => this.certificate;
            set => this.certificate = value;
        }

        [XmlElement(ElementName = "Login")]
        public string Login
        {
            get => this.login;
            set => this.login = value;
        }

        [XmlElement(ElementName = "Password")]
        public string Password
        {
            get => this.password;
            set => this.password = value;
        }

        [XmlElement(ElementName = "LoginTimeout")]
        public int LoginTimeout
        {
            get => this.loginTimeout;
            set => this.loginTimeout = value;
        }

        [XmlElement(ElementName = "ConnectTimeout")]
        public int ConnectTimeout
        {
            get => this.connectTimeout;
            set => this.connectTimeout = value;
        }

        [XmlElement(ElementName = "QuitTimeout")]
        public int QuitTimeout
        {
            get => this.quitTimeout;
            set => this.quitTimeout = value;
        }

        [XmlElement(ElementName = "Ping")]
        public int Ping
        {
            get => this.ping;
            set => this.ping = value;
        }

        [XmlElement(ElementName = "Pong")]
        public int Pong
        {
            get => this.pong;
            set => this.pong = value;
        }
    }
}
