/*
 * A plain mutable holder for a device's type number, index, description and version; nothing is
 * validated, strings stay null and numbers stay 0 until set.
 */
namespace ZENBEZA.Utilities
{
    public class DeviceData
    {
        private int _deviceType;
        private int _deviceIndex;
        private string _description;
        private string _version;

        public DeviceData()
        {
        }

        public int DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }

        public int DeviceIndex
        {
            get { return _deviceIndex; }
            set { _deviceIndex = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
    }    
}
