using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace ZalvaRel.Configuration
{
    /// <summary>
    /// Additional data for devices with additional parameters (for example music files).
    /// </summary>
    public struct AdditionalDeviceData
    {
        private readonly object paramValue;
        private readonly string deviceType;
        private readonly string tableName;
        private readonly string visibility;
        private readonly string defVisibility;

        /// <summary>
        /// Only code in this assembly can create instances; default instances have every field
        /// null.
        /// </summary>
        internal AdditionalDeviceData(object value, string devType, string table, string visibility, string defVisibility)
        {
            this.paramValue = value;
            this.deviceType = devType;
            this.tableName = table;
            this.visibility = visibility;
            this.defVisibility = defVisibility;
        }

        /// <summary>
        /// The param. value as the index of the device it selects.
        /// </summary>
        public object IndexValue
        {
            get => paramValue;
        }

        /// <summary>
        /// The property whose editor shows this device type; null when not given.
        /// </summary>
        public string Visibility
        {
            get => visibility;
        }

        /// <summary>
        /// The default shown for the device type; null when not given.
        /// </summary>
        public string DefVisibility
        {
            get => defVisibility;
        }

        /// <summary>
        /// Returns param. value (of <c>object</c> type). Casting can be done to proper type or use <see cref="IFormattable.ToString(string, IFormatProvider)"/> method.
        /// </summary>
        public object ParamValue
        {
            get => paramValue;
        }

        /// <summary>
        /// Returns <c>Device type</c> ID.
        /// </summary>
        public string DeviceType
        {
            get => deviceType;
        }

        /// <summary>
        /// Returns name of lookup table.
        /// </summary>
        public string TableName
        {
            get => tableName;
        }
    }

    /// <summary>
    /// Additional data for device list.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Not used")]
    public class AdditionalGridData
    {
        private readonly string fieldName;
        private readonly IEnumerable<AdditionalDeviceData> deviceData;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AdditionalGridData"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the parameter.</param>
        /// <param name="deviceData">Bound device data.</param>
        public AdditionalGridData(string fieldName, IEnumerable<AdditionalDeviceData> deviceData)
        {
            this.fieldName = fieldName;
            this.deviceData = deviceData;
        }

        /// <summary>
        /// Gets Name of value.
        /// </summary>
        public string FieldName
        {
            get => fieldName;
        }

        /// <summary>
        /// Binded values (catalog table for devices).
        /// </summary>
        public IEnumerable<AdditionalDeviceData> DeviceData
        {
            get => deviceData;
        }

        /// <summary>
        /// Find additional data for device by param name.
        /// </summary>
        /// <param name="paramValue">Value of parameter to find.</param>
        /// <param name="result">Result of search (device info if found).</param>
        /// <returns>True if found</returns>
        public bool FindDeviceDataByParam(int paramValue, out AdditionalDeviceData result)
        {
            // Returns the first match in enumeration order; later entries with the same value are
            // ignored.
            foreach (AdditionalDeviceData devData in DeviceData)
            {
                // int value always
                if (Convert.ToInt32(devData.ParamValue, CultureInfo.InvariantCulture) == paramValue)
                {
                    result = devData;
                    return true;
                }
            }

            // On a miss result is the default struct with all properties null.
            result = default;
            return false;
        }

        /// <summary>
        /// Find additional data for device by device type.
        /// </summary>
        /// <param name="devType">Value of device type to find.</param>
        /// <param name="result">Result of search (device info if found).</param>
        /// <returns>True if found</returns>
        public bool FindDeviceDataByDevType(string devType, out AdditionalDeviceData result)
        {
            foreach (AdditionalDeviceData devData in DeviceData)
            {
                // Ordinal, case-sensitive comparison, unlike GetNodeByType in the device tree.
                if (devData.DeviceType == devType)
                {
                    result = devData;
                    return true;
                }
            }

            result = default;
            return false;
        }
    }
}
