namespace ZalvaRel.Settings
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// An OH server: the application side host and port and the panel side host.
    /// </summary>
    [Serializable]
    public sealed class OHServerSettings : ServerSettings
    {
        public OHServerSettings()
        {
        }

        [XmlElement(ElementName = "AppHost")]
        public string AppHost
        {
            get;
            set;
        }

        [XmlElement(ElementName = "AppPort")]
        public string AppPort
        {
            get;
            set;
        }

        [XmlElement(ElementName = "PanelHost")]
        public string PanelHost
        {
            get;
            set;
        }
    }
}
