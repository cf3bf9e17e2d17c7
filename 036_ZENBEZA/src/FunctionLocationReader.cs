/*
 * Lists the device points of a panel's signal line circuit as DeviceEntry items captioned
 * "number：name". First it reads the panel's interface type, loop number and model from
 * tbl_PaneIInformation. It then gets the model's location layout through PanelModelData and takes
 * the first Internal signal_line_circuit location. From that it computes a 16-number range for the
 * loop, plus a second range for the next loop when uwModel is 2. Each non-empty range leads to a
 * LocationQuery read whose rows become entries.
 */
using System;
using System.Collections.Generic;
using System.Data;

internal sealed class FunctionLocationReader
{
    internal IDbCommand Command;
    internal int PanelId;
    internal string LocationQuery = "Select * from tbl_PaneIInformation where Index = @PanelID";

    internal FunctionLocationReader(IDbCommand dbCommand, int PanelID)
    {
        this.Command = dbCommand;
        this.PanelId = PanelID;
    }

    public List<DeviceEntry> ReadFunctions()
    {
        int loopNum = 0;
        int interfaceNum = 0;
        int uwModel = 0;
        int inLocation = 0;
        int outLocation = 0;
        int nextInLocation = 0;
        int nextOutLocation = 0;

        string query = string.Empty;
        List<object[]> dsData;

        // The columns are read back by position, 0 to 2, in the order listed here.
        query = @"Select uwLoopConnectTableType, uwLoopNum, uwModel from tbl_PaneIInformation where Index =" + PanelId.ToString() + "";
        dsData = ZalvaRel.Configuration.DBMgr.GetArray(Command, query);

        // With no row, interfaceNum, loopNum and uwModel all stay 0.
        if (dsData.Count > 0)
        {
            interfaceNum = (int)dsData[0][0];
            loopNum = (int)dsData[0][1];
            uwModel = (int)dsData[0][2];
        }
        ZalvaRel.Configuration.DeviceItemData deviceItemData = ZENBEZA.Utilities.PanelModelData.GetPanelData(Command, interfaceNum);

        // The method throws when no panel data is found for the interface type.
        if (deviceItemData == null)
        {
            throw new Exception("SQL Query Failure");
        }

        ZENBEZA.Utilities.PanelModelData panelModelData = ZENBEZA.Utilities.PanelModelData.ValueOf((ZENBEZA.Utilities.PanelModel)deviceItemData.Model);

        inLocation = 0;
        outLocation = 0;
        nextInLocation = 0;
        nextOutLocation = 0;
        List<DeviceEntry> deviceIndexCaptionList = new List<DeviceEntry>();

        foreach (ZalvaRel.Configuration.DeviceLocation deviceLocation in panelModelData.GetLocationDevice(deviceItemData.FwVersion).Get("signal_line_circuit"))
        {
            if (deviceLocation.Location.Equals(ZalvaRel.Configuration.ELocation.Internal))
            {
                // For example, with loopNum 3, ItemsCount 16 and StartGlobalNo 1, inLocation =
                // 2*16+1 = 33 and outLocation = 48. With uwModel 2, the next range is 49 to 64.
                // The break keeps only the first Internal location.
                inLocation = ((loopNum - 1) * deviceLocation.ItemsCount + deviceLocation.StartGlobalNo);
                outLocation = inLocation + 15;
                if (uwModel == 2)
                {
                    nextInLocation = (loopNum * deviceLocation.ItemsCount + deviceLocation.StartGlobalNo);
                    nextOutLocation = nextInLocation + 15;
                }
                break;
            }
        }
        string sqlQuery = string.Empty;
        List<object[]> deviceData;
        // This is true whenever an Internal location was found, because outLocation is inLocation
        // + 15. If none was found, both stay 0 and no query runs.
        if (inLocation < outLocation)
        {
            sqlQuery = string.Format(LocationQuery, inLocation, outLocation, interfaceNum);
            deviceIndexCaptionList = new List<DeviceEntry>();
            deviceData = ZalvaRel.Configuration.DBMgr.GetArray(this.Command, sqlQuery);
            for (int i = 0; i < deviceData.Count; i++)
            {
                // Column 0 becomes the entry's index and leads the caption. Column 1 follows after
                // a full-width colon.
                deviceIndexCaptionList.Add(new DeviceEntry(Convert.ToInt32(deviceData[i][0]), Convert.ToString(deviceData[i][0]) + @"：" + Convert.ToString(deviceData[i][1])));
            }
        }
        if (nextInLocation < nextOutLocation)
        {
            sqlQuery = string.Format(LocationQuery, nextInLocation, nextOutLocation, interfaceNum);
            deviceData = ZalvaRel.Configuration.DBMgr.GetArray(this.Command, sqlQuery);
            // This loop starts at i = 1, so the first row of the second read is not added.
            for (int i = 1; i < deviceData.Count; i++)
            {
                deviceIndexCaptionList.Add(new DeviceEntry(Convert.ToInt32(deviceData[i][0]), Convert.ToString(deviceData[i][0]) + @"：" + Convert.ToString(deviceData[i][1])));
            }
        }
        return deviceIndexCaptionList;
    }

}
