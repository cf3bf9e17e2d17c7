namespace ZalvaRel.Settings
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Xml.Serialization;

    /// <summary>
    /// A modem server: the serial port of the modem, its line settings, the AT strings sent to set
    /// it up and the network it dials into.
    /// </summary>
    [Serializable]
    public sealed class ModemServerSettings : ServerSettings
    {
        public ModemServerSettings()
        {
            this.InitString = new List<string>();
        }

        [XmlElement(ElementName = "SerialPort")]
        public string SerialPort
        {
            get;
            set;
        }

        [XmlElement(ElementName = "BaudRate")]
        public int BaudRate
        {
            get;
            set;
        }

        [XmlElement(ElementName = "Parity")]
        public Parity Parity
        {
            get;
            set;
        }

        [XmlElement(ElementName = "StopBits")]
        public StopBits StopBits
        {
            get;
            set;
        }

        [XmlElement(ElementName = "InitString")]
        public List<string> InitString
        {
            get;
            set;
        }

        [XmlElement(ElementName = "NetworkId")]
        public string NetworkId
        {
            get;
            set;
        }
    }
}
