/*
 * Describes one kind of device for status display: its id range, table and field names, and lists
 * of statuses, devices, locations and commands. GetFilteredDevices derives the indexes to show
 * from DeviceList, and Clone produces a copy whose status list can be edited independently while
 * the other lists stay shared.
 */
using System;
using System.Collections.Generic;

namespace Classic.Utilities
{
    [Serializable]
    public class StatusDeviceData : ICloneable
    {
        public StatusDeviceData() { }

        public int Id { get; set; }

        public string Name { get; set; }

        public int Min { get; set; }

        public int Max { get; set; }

        public string TableName { get; set; }

        public string IndexField { get; set; }

        public string NameField { get; set; }

        public List<StatusData> DeviceStatusList { get; set; }

        public List<RecordData> DeviceList { get; set; }

        public List<LocationData> LocationList { get; set; }

        public List<IdName> CommandList { get; set; }

        /// <summary>
        /// list of device, that are shown on treeview
        /// </summary>
        public int[] GetFilteredDevices
        {
            get
            {
                // No device list gives null, not an empty array; callers must check.
                if (DeviceList == null)
                {
                    return null;
                }

                // Keeps list order and takes only entries with Show set; for example indexes 1
                // (shown), 2 (hidden) and 5 (shown) give [1, 5], and none shown gives an empty
                // array.
                List<int> list = new List<int>();
                foreach (RecordData data in DeviceList)
                {
                    if (data.Show)
                    {
                        list.Add(data.Index);
                    }
                }
                return list.ToArray();
            }
        }

        public object Clone()
        {
            StatusDeviceData result = new StatusDeviceData();
            result.Id = this.Id;
            result.IndexField = this.IndexField;
            result.Name = this.Name;
            result.Max = this.Max;
            result.Min = this.Min;
            result.TableName = this.TableName;
            result.NameField = this.NameField;
            // DeviceList, LocationList and CommandList are assigned by reference, so the clone and
            // the original share the same list objects and their items.
            result.DeviceList = this.DeviceList;
            result.DeviceStatusList = new List<StatusData>();
            result.LocationList = this.LocationList;
            result.CommandList = this.CommandList;
            // Only the status entries are cloned one by one; this loop needs DeviceStatusList to
            // be non-null or it throws NullReferenceException.
            foreach (StatusData data in this.DeviceStatusList)
            {
                result.DeviceStatusList.Add(data.Clone() as StatusData);
            }
            return result;
        }
    }
}
