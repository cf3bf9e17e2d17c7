/*
 * Abstract base for server entries: a description, a plugin parameter string and a plugin type
 * Guid, each an XML element. TcpServerSettings derives from it and adds a port, and PluginType
 * defaults to Guid.Empty.
 */
namespace ZalvaRel.Settings
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public abstract class ServerSettings
    {
        protected ServerSettings()
        {
        }

        [XmlElement(ElementName = "Description")]
        public string Description
        {
            get;
            set;
        }

        [XmlElement(ElementName = "PluginParameters")]
        public string PluginParameters
        {
            get;
            set;
        }

        [XmlElement(ElementName = "PluginType")]
        public Guid PluginType
        {
            get;
            set;
        }
    }
}
