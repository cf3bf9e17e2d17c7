/*
 * Deletes or checks rows in schedules_assignations that match a panel id, a device type code and a
 * sequence number. Each method turns an ATSDevices value and an index into a (device_type, seq)
 * pair through GetDeviceKey, builds a condition or query string, and runs it on the caller's
 * command through DBMgr. Schedule and GlobalSchedule always map to the pair (8, 1), so the index
 * passed with them has no effect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BraleNix.Utilities;
using ZalvaRel.Configuration;

internal static class DeviceDataCleaner
{
    internal static void DeleteDeviceSchedule(TTreeDeviceData deviceData, int index, IDbCommand dataCommand)
    {
        // Any DevType defined in DGPTypes becomes "DGP" before the ATSDevices check; other types
        // keep their own name.
        string deviceType = Enum.IsDefined(typeof(BraleNix.ConfigurationControl.DGPTypes), deviceData.DevType) ? "DGP" : deviceData.DevType;

        // Types not defined in ATSDevices are skipped, and nothing is deleted.
        if (Enum.IsDefined(typeof(ATSDevices), deviceType))
        {
            KeyValuePair<int, int> deviceKey = GetDeviceKey((ATSDevices)Enum.Parse(typeof(ATSDevices), deviceType, true), index);
            string condition = string.Format("id_panel={0} AND device_type={1} AND seq={2}", deviceData.PanelId, deviceKey.Key, deviceKey.Value);
            string query = SqlCommandBuilder.BuildDeleteSQLCommand("schedules_assignations", condition);
            ZalvaRel.Configuration.DBMgr.ModifyData(dataCommand, query);
        }
    }

    internal static bool HasSingleRecord(int idPanel, string deviceType, int index, IDbCommand dataCommand)
    {
        if (Enum.IsDefined(typeof(ATSDevices), deviceType))
        {
            KeyValuePair<int, int> deviceKey = GetDeviceKey((ATSDevices)Enum.Parse(typeof(ATSDevices), deviceType, true), index);
            string query = string.Format("SELECT id_panel FROM schedules_assignations WHERE id_panel={0} AND device_type={1} AND seq={2}", idPanel, deviceKey.Key, deviceKey.Value);
            // True only when exactly one row matches; zero rows or several rows give false.
            return ZalvaRel.Configuration.DBMgr.GetSingleValuesArray(dataCommand, query).Count == 1;
        }

        // A type not defined in ATSDevices returns true without running a query.
        return true;
    }

    internal static void DeleteDeviceRecords(int idPanel, ATSDevices deviceType, int index, IDbCommand dataCommand)
    {
        KeyValuePair<int, int> deviceKey = GetDeviceKey(deviceType, index);
        string condition = string.Format("id_panel={0} AND device_type={1} AND seq={2}", idPanel, deviceKey.Key, deviceKey.Value);
        string query = SqlCommandBuilder.BuildDeleteSQLCommand("schedules_assignations", condition);
        ZalvaRel.Configuration.DBMgr.ModifyData(dataCommand, query);
    }

    private static KeyValuePair<int, int> GetDeviceKey(ATSDevices deviceType, int index)
    {
        // For example, Schedule with index 5 gives (8, 1), while any other type with index 5 gives
        // (its enum integer, 5).
        if (deviceType == ATSDevices.Schedule || deviceType == ATSDevices.GlobalSchedule)
            return new KeyValuePair<int, int>(8, 1);

        return new KeyValuePair<int, int>((int)deviceType, index);
    }
}
