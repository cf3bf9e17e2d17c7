using System.Xml.Serialization;

namespace BraleNix.Utilities
{
    /// <summary>
    /// Row data for a wireless sensor; a null RSSI means no reading.
    /// </summary>
    public class WirelessSensorData
    {
        private string _caption;
        private int? _rssi;

        public WirelessSensorData()
        {
        }

        [LocalizedDisplayName("LOCATION")]
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public int? RSSI
        {
            get { return _rssi; }
            set { _rssi = value; }
        }
    }
}
