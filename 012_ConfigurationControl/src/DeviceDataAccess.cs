/*
 * Deletes schedule-action rows linked to a panel device and checks whether a device step row is
 * unique. Devices are matched by panel id, the numeric value of an ATSDevices member and a device
 * index. Every method runs on a command supplied by the caller, and both deletes go through
 * SqlCommandBuilder and DBMgr.ModifyData against the table named by the tblSchedulesActions
 * resource.
 */
using System;
using ZalvaRel.Configuration;
using System.Data;
using EvteTix.Utilities;
using EvteTix.Config;
using EvteTix.ConfigurationControl;

internal static class DeviceDataAccess
{
    internal static void DeleteTreeDevice(TTreeDeviceData tTreeDeviceData, int deviceIndex, IDbCommand cmd)
    {
        string deviceType = string.Empty;
        // Any DGPTypes name is folded into the single ATSDevices.DGP type, and other names pass
        // through unchanged.
        if (System.Enum.IsDefined(typeof(DGPTypes), tTreeDeviceData.DevType))
        {
            deviceType = ATSDevices.DGP.ToString();
        }
        else
        {
            deviceType = tTreeDeviceData.DevType;
        }

        // Names that are not ATSDevices members cause no delete at all, and this check is
        // case-sensitive.
        if (System.Enum.IsDefined(typeof(ATSDevices), deviceType))
        {
            string whereStatement = string.Empty;
            int atsDeviceEnumIndex = (Int32)System.Enum.Parse(typeof(ATSDevices), deviceType);

            // Zone rows are removed for the whole panel and type, so deviceIndex is ignored in
            // this branch.
            if (deviceType.Equals("ATSZone", StringComparison.InvariantCultureIgnoreCase))
            {
                whereStatement = string.Format(
@"IdPanel = {0} 
AND DeviceType = {1}",
tTreeDeviceData.PanelId,
atsDeviceEnumIndex);
            }
            else
            {
                whereStatement = string.Format(
@"IdPanel = {0} 
AND DeviceType = {1} 
AND DeviceIndex = {2}",
tTreeDeviceData.PanelId,
atsDeviceEnumIndex,
deviceIndex);
            }

            string cmdText = SqlCommandBuilder.BuildDeleteSQLCommand(CultureResources.GetString("tblSchedulesActions"), whereStatement);

            DBMgr.ModifyData(cmd, cmdText);
        }
    }
    internal static bool HasSingleRecord(int PanelId, string DeviceType, int DeviceIndex, IDbCommand cmd)
    {
        if (System.Enum.IsDefined(typeof(ATSDevices), DeviceType))
        {
            int atsDeviceEnumIndex = (Int32)System.Enum.Parse(typeof(ATSDevices), DeviceType);
            string cmdText = string.Format(CultureResources.GetString("CheckStepDeviceIndex"), PanelId, atsDeviceEnumIndex, DeviceIndex);

            // True only when the query returns exactly one value; zero or several values give
            // false.
            return DBMgr.GetSingleValuesArray(cmd, cmdText).Count == 1;
        }
        else
        {
            // Device types outside ATSDevices are never queried and count as single.
            return true;
        }

    }

    internal static void DeleteDevice(int PanelId, ATSDevices atsDeviceEnum, int DeviceIndex, IDbCommand cmd)
    {
        string whereStatement = string.Empty;
        // This is the same filter as the non-zone branch of DeleteTreeDevice, but the enum arrives
        // already typed, so no name lookup is needed.
        int atsDeviceEnumIndex = (Int32)atsDeviceEnum;
        whereStatement = string.Format(
@"IdPanel = {0} 
AND DeviceType = {1} 
AND DeviceIndex = {2}",
PanelId,
atsDeviceEnumIndex,
DeviceIndex);

        string cmdText = SqlCommandBuilder.BuildDeleteSQLCommand(CultureResources.GetString("tblSchedulesActions"), whereStatement);

        DBMgr.ModifyData(cmd, cmdText);
    }
}
