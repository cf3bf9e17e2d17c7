/*
 * Deletes device extra-data rows and checks whether one exists, keyed by panel, device type and
 * slot. Device type names are checked against the ZENBEZADevices enum and turned into a (type,
 * slot) key by GetDeviceKey, which maps all three DGP variants onto DGP with slot 1. The SQL comes
 * from StringTable format strings filled with the panel id and that key, then runs through DBMgr.
 */
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;

internal static class DeviceSqlHelper
{
    internal static void DeleteDeviceEntries(TTreeDeviceData device, int slot, IDbCommand command)
    {
        string deviceType;

        // A device type defined in DGPTypes is replaced by one fixed table string before the enum
        // check; any other type name is used as is.
        if (System.Enum.IsDefined(typeof(ZENBEZA.ConfigurationControl.DGPTypes), device.DevType))
            deviceType = StringTable.GetString2(908906044);
        else
            deviceType = device.DevType;

        // Types not named in ZENBEZADevices are skipped, so nothing is deleted for them and no
        // error is raised.
        if (System.Enum.IsDefined(typeof(ZENBEZA.Utilities.ZENBEZADevices), deviceType))
        {
            // IsDefined matches names case-sensitively, so only exact-case names reach Parse,
            // whatever its ignore-case flag.
            KeyValuePair<int, int> key = GetDeviceKey((ZENBEZA.Utilities.ZENBEZADevices)System.Enum.Parse(typeof(ZENBEZA.Utilities.ZENBEZADevices), deviceType, true), slot);
            string condition = string.Format(StringTable.GetString2(908971197), device.PanelId, key.Key, key.Value);

            string sql = SqlCommandBuilder.BuildDeleteSQLCommand("tbldeviceextradata", condition);

            DBMgr.ModifyData(command, sql);
        }
    }

    /// <summary>
    /// Returns true without querying when the type is not a defined name. Otherwise it is true only
    /// when the query returns exactly one value, so zero or several rows give false.
    /// </summary>
    internal static bool HasSingleDeviceRow(int panelId, string deviceType, int slot, IDbCommand command)
    {
        if (System.Enum.IsDefined(typeof(ZENBEZA.Utilities.ZENBEZADevices), deviceType))
        {
            KeyValuePair<int, int> key = GetDeviceKey((ZENBEZA.Utilities.ZENBEZADevices)System.Enum.Parse(typeof(ZENBEZA.Utilities.ZENBEZADevices), deviceType, true), slot);
            string query = string.Format(StringTable.GetString2(908971011), panelId, key.Key, key.Value);

            return DBMgr.GetSingleValuesArray(command, query).Count == 1;
        }

        return true;
    }


    /// <summary>
    /// Takes the enum directly, so there is no name check, unlike DeleteDeviceEntries. It uses the
    /// same condition format and table.
    /// </summary>
    internal static void DeleteDeviceRow(int panelId, ZENBEZA.Utilities.ZENBEZADevices device, int slot, IDbCommand command)
    {
        KeyValuePair<int, int> key = GetDeviceKey(device, slot);

        string condition = string.Format(StringTable.GetString2(908971197), panelId, key.Key, key.Value);

        string sql = SqlCommandBuilder.BuildDeleteSQLCommand("tbldeviceextradata", condition);

        DBMgr.ModifyData(command, sql);
    }




    /// <summary>
    /// Example: DGP3 with slot 4 gives (value of DGP, 1), while any other device X with slot 4
    /// gives ((int)X, 4). All DGP variants therefore share one row per panel.
    /// </summary>
    private static KeyValuePair<int, int> GetDeviceKey(ZENBEZA.Utilities.ZENBEZADevices device, int slot)
    {

        if (device == ZENBEZA.Utilities.ZENBEZADevices.DGP ||
            device == ZENBEZA.Utilities.ZENBEZADevices.DGP2 ||
            device == ZENBEZA.Utilities.ZENBEZADevices.DGP3)
            return new KeyValuePair<int, int>((int)ZENBEZA.Utilities.ZENBEZADevices.DGP, 1);

        return new KeyValuePair<int, int>((int)device, slot);
    }
}
