/*
 * A plain value struct describing one DGP item: its device category, DGP id, source table, type
 * and field names, sensor type, item count, starting index and owning panel.
 */
using Classic.Utilities;

namespace Classic.ConfigurationControl.DGP
{  
    public struct DGPItemData
    {
        public DGPDeviceType deviceType;
        public int DGPId;
        public string tableName;
        public string typeName;
        public string keyFieldName;
        public string selectedFieldName;
        public string sensorType;
        public int itemsCount;
        public int startingIndex;
        public int panelID;   
    }

}
