using System;
using System.Collections.Generic;

namespace BraleNix.Utilities
{
    [Serializable]
    public class StatusDeviceData : ICloneable
    {
        public StatusDeviceData()
        {
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public string TableName { get; set; }
        public string IndexField { get; set; }
        public string NameField { get; set; }
        public int ReportId { get; set; }

        public List<StatusData> DeviceStatusList { get; set; }
        public List<RecordData> DeviceList { get; set; }
        public List<LocationData> LocationList { get; set; }
        public IList<IdName> CommandList { get; set; }

        /// <summary>
        /// Returns null when DeviceList is null, otherwise the Index of every record whose Show is
        /// true, in list order; an empty array means none are shown.
        /// </summary>
        public int[] GetFilteredDevices
        {
            get
            {
                if (DeviceList == null)
                    return null;

                List<int> filteredindex = new List<int>();
                foreach ( var rd in DeviceList )
                {
                    if (rd.Show == true)
                        filteredindex.Add(rd.Index);
                }

                return filteredindex.ToArray();
            }
        }

        /// <summary>
        /// DeviceList, LocationList and CommandList are shared with the clone, so edits to those
        /// lists show in both objects; only DeviceStatusList is rebuilt with cloned entries.
        /// </summary>
        public object Clone()
        {
            StatusDeviceData cloned = new StatusDeviceData();
            cloned.Id = this.Id; ;
            cloned.IndexField = this.IndexField;
            cloned.Name = this.Name;
            cloned.Max = this.Max;
            cloned.Min = this.Min;
            cloned.TableName = this.TableName;
            cloned.NameField = this.NameField;
            cloned.ReportId = this.ReportId;
            cloned.DeviceList = this.DeviceList;
            cloned.DeviceStatusList = new List<StatusData>();
            cloned.LocationList = this.LocationList;
            cloned.CommandList = this.CommandList;

            // Throws if DeviceStatusList is null. ReportId is copied along with the other
            // scalar fields.
            foreach (StatusData data in DeviceStatusList)
            {
                cloned.DeviceStatusList.Add(data.Clone() as StatusData);
            }

            return cloned;
        }
    }
}
