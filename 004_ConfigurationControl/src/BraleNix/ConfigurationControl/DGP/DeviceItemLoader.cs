// Joined from EvteTix 012 (DeviceItemLoader.cs): the device lists of DGPSensor_PID's field layouts.
using System;
using System.Collections.Generic;
using System.Data;
using BraleNix.Utilities;
using ZalvaRel;
using ZalvaRel.Configuration;

/// <summary>
/// Class to get Panel number to be added in Device list and leak sensor lists
/// </summary>
internal sealed class DeviceItemLoader
{
    internal IDbCommand command;             // Data Base command object
    internal int panelNumber;                // Current Panel number.
    /// <summary>
    /// {0} is the inclusive first device index and {1} the exclusive end; a third format argument
    /// is passed by the callers but not used by this text.
    /// </summary>
    internal string rangeQueryFormat = "(SELECT SENSOR.SENSOR_INDEX,SENSOR.SENSOR_INDEX || ' - ' || SENSOR.DESCRIPTION " +
                                     "from SENSOR join PROPERTYNODE on PROPERTYNODE.PROPERTYNO = SENSOR.DEVICE_INDEX where " +
                                     "PROPERTYNODE.FILEID = 0 and SENSOR.TYPE = 4 and SENSOR.DEVICE_INDEX >= {0} and " +
                                     "SENSOR.DEVICE_INDEX < {1} order by SENSOR.SENSOR_INDEX)";

    /// <summary>
    /// Intialize the variables
    /// </summary>
    /// <param name="dbCmd">DB command</param>
    /// <param name="panelNo">Panel number</param>
    internal DeviceItemLoader(IDbCommand dbCmd, int panelNo)
    {
        command = dbCmd;
        panelNumber = panelNo;
    }

    /// <summary>
    /// Get the Leak Sensor list of the current panel
    /// </summary>
    /// <returns></returns>
    public List<DeviceListItem> LoadDeviceItems()
    {
        int i, j;
        // Get the parameters from the configuration table.
        string sqlTemp = string.Format(StringLookup.Lookup(653583122) + panelNumber.ToString(), new object[0]);
        // The first row supplies the device index, the on panel number and the sensor
        // configuration; with no rows all three stay 0.
        var vResult = DBMgr.GetArray(command, sqlTemp);
        int nDeviceIndex = 0;
        int nOnPanel = 0;
        int nSensorConfig = 0;

        if (vResult.Count > 0)
        {
            nDeviceIndex = (int)vResult[0][0];
            nOnPanel = (int)vResult[0][1];
            nSensorConfig = (int)vResult[0][2];
        }
        var devData = PanelModelData.GetPanelData(command, nDeviceIndex);
        // No panel data for the device index ends the load with an exception.
        if (devData == null)
        {
            throw new Exception("Invalid device index");
        }
        var panelData = PanelModelData.ValueOf((PanelModel)devData.Model);
        int startIndex = 0;
        int endIndex = 0;
        int secondStartIndex = 0;
        int secondEndIndex = 0;
        var deviceList = new List<DeviceListItem>();
        foreach (var locdata in panelData.GetLocationDevice(devData.FwVersion).Get("DEVICE_HANDLING"))
        {
            if(locdata.Location.Equals(ELocation.InsideTransmitter))
            {
                // The group's block starts ItemsCount times (nOnPanel - 1) past StartGlobalNo:
                // with 16 items, start 1 and group 3, the range is 33 to 49, the end being
                // exclusive.
                startIndex = (nOnPanel - 1) * locdata.ItemsCount + locdata.StartGlobalNo;
                endIndex = startIndex + locdata.ItemsCount;
                // Only sensor configuration 2 reads a second range, taken from the group after
                // nOnPanel.
                if (nSensorConfig != 2)
                    break;
                secondStartIndex = nOnPanel * locdata.ItemsCount + locdata.StartGlobalNo;
                secondEndIndex = secondStartIndex + locdata.ItemsCount;
                break;
            }
        }

        // Both indexes stay 0 when no inside transmitter location is found, so no query runs and
        // the list comes back empty.
        if (startIndex < endIndex)
        {
            // Create the template for the sensors and replace with values.
            var templSensor = string.Format(rangeQueryFormat, startIndex, endIndex, nDeviceIndex);

            // Select all the possible leak sensors.
            var vResult2 = DBMgr.GetArray(command, templSensor);

            for (i = 0; i < vResult2.Count; i++)
            {
                // Get two values, one for displaying, second for the global index.
                deviceList.Add(new DeviceListItem(Convert.ToInt32(vResult2[i][0]), Convert.ToString(vResult2[i][0]) + " -  " + Convert.ToString(vResult2[i][1])));
            }
        }

        // Handle 2 leak sensor logic.
        if (secondStartIndex < secondEndIndex)
        {
            // Create the template for the sensors and replace with values.
            var templSensor2 = string.Format(rangeQueryFormat, secondStartIndex, secondEndIndex, nDeviceIndex);

            // Select all the possible leak sensors.
            var vResult3 = DBMgr.GetArray(command, templSensor2);

            // Add every row of the second range.
            for (j = 0; j < vResult3.Count; j++)
            {
                // Get two values, one for displaying, second for the global index.
                deviceList.Add(new DeviceListItem(Convert.ToInt32(vResult3[j][0]), Convert.ToString(vResult3[j][0]) + " -  " + Convert.ToString(vResult3[j][1])));
            }
        }

        return deviceList;
    }
}
