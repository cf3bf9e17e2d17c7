/*
 * A sensor row with a caption labelled through LocalizedDisplayName("LOCATION") and a nullable
 * RSSI. Both stay null until set.
 */
namespace IXRIREL.Utilities
{
    public class WirelessSensorData
    {
        string _caption;
        int? _rssi;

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
