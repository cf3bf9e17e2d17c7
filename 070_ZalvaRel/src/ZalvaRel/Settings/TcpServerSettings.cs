/*
 * A server entry from ServerSettings plus a port number, stored as repeated TcpServer elements in
 * ServiceSettings; Port defaults to 0.
 */
namespace ZalvaRel.Settings
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public sealed class TcpServerSettings : ServerSettings
    {
        public TcpServerSettings()
        {
        }

        [XmlElement(ElementName = "Port")]
        public int Port
        {
            get;
            set;
        }
    }
}
