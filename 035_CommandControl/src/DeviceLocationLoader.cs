/*
 * Fills status-device records with location ranges and per-index device entries taken from XML
 * location data, loader classes and the database. UpdateStatusDevices sends each device that has a
 * table name to SetDeviceData. SetDeviceData builds location ranges through
 * GetLocationIdFiltration, which can query positional-system tables through
 * GetLocationDevicesFromDB. It then reads the entity count, queries index/name rows, and
 * PopulateRecordData turns index ranges into records, enabling those found in the rows. Each query
 * opens and disposes its own connection.
 */
using ZENBEZA.CommandControl;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;

/// <summary>
/// Loads device and location data of status devices
/// </summary>
internal sealed class DeviceLocationLoader : IStatusDataReceiver
{
    private readonly IUdDbConnectionFactory mDbConnectionFactory;

    private readonly XmlLocationParser mXmlParser;

    private readonly DeviceLocationTable mSqlCommandBuilder;

    /// <summary>
    /// Passed to GetLocationIdFiltration as the lookup-id count and formatted into the device
    /// queries as their last argument.
    /// </summary>
    private readonly int mLcmDeviceVersion;

    private readonly ILoaderContext mClassLoader;

    internal DeviceLocationLoader(IUdDbConnectionFactory aDbConnectionFactory, XmlLocationParser aXmlParser, string dbName, int aLcmDeviceVersion, ILoaderContext aLoader)
    {
        mDbConnectionFactory = aDbConnectionFactory;
        mXmlParser = aXmlParser;

        mLcmDeviceVersion = aLcmDeviceVersion;
        // The table helper is built from the database name, the loader and a decoded resource
        // string, and it later supplies the entity count.
        mSqlCommandBuilder = new DeviceLocationTable(dbName, aLoader, ResourceDecoder.GetString(1698624750));
        mClassLoader = aLoader;
    }

    /// <summary>Fills device and location data of the status devices</summary>
    /// <param name="aList">List of status devices</param>
    void IStatusDataReceiver.UpdateStatusDevices(IEnumerable<StatusDeviceData> aList)
    {
        foreach (StatusDeviceData data in aList)
        {
            // Devices without a table name keep their existing lists and limits.
            if (data.TableName != null)
            {
                SetDeviceData(data);
            }
        }
    }

    private bool IsDeviceLocationSimple()
    {
        return mClassLoader.IsClassDefined(CommonConstants.ClassDeviceLocationSimple);
    }

    private void SetDeviceData(StatusDeviceData aData)
    {
        // The list is replaced rather than appended to, so calling this again does not duplicate
        // records.
        aData.DeviceList = new List<RecordData>();

        ZENBEZADevices device = (ZENBEZADevices)aData.Id; 
        // aAddAll is true, so every numbered location is listed even when the database has no row
        // for it.
        IDictionary<string, DeviceLocation> locationSorted = GetLocationIdFiltration(device, mLcmDeviceVersion, true);
        // Null comes back for unsupported devices or the simple location layout, and LocationList
        // is then left unchanged.
        if (locationSorted != null)
        {
            aData.LocationList = new List<LocationData>();

            // Location ids are 1-based and follow the dictionary's enumeration order.
            int index = 1;
            foreach (KeyValuePair<string, DeviceLocation> keyValuePair in locationSorted)
            {
                LocationData location = new LocationData();
                location.Id = index;
                location.Min = keyValuePair.Value.StartGlobalNo;
                // Max is inclusive: a start of 101 with 32 items gives 101 to 132.
                location.Max = (keyValuePair.Value.StartGlobalNo + keyValuePair.Value.ItemsCount) - 1;

                //for extended start global number
                if(keyValuePair.Value.SecondGlobalNo > 0)
                {
                    location.Min2 = keyValuePair.Value.SecondGlobalNo;
                    location.Max2 = (keyValuePair.Value.SecondGlobalNo + keyValuePair.Value.ItemsCount) - 1;
                }

                location.Name = keyValuePair.Key.ToString();
                aData.LocationList.Add(location);
                index++;
            }
        }

        string fieldNames;
        int count;
        // The count becomes the upper index limit, and the last branch below also uses it as the
        // upper bound.
        mSqlCommandBuilder.GetEntityCount(device, out fieldNames, out count);
        aData.Min = 1;
        aData.Max = count;

        // The Eol device gets a query assembled from three decoded pieces, while every other
        // device uses one format.
        string sql = device != ZENBEZADevices.eSmartLoop321Eol ? String.Format(ResourceDecoder.GetString(1698607118), aData.IndexField, aData.NameField, aData.TableName, mLcmDeviceVersion) 
            : String.Format(ResourceDecoder.GetString(1698607397), aData.IndexField, aData.NameField, aData.TableName, mLcmDeviceVersion) + ResourceDecoder.GetString(1698607490) + String.Format(ResourceDecoder.GetString(1698607505), aData.IndexField, aData.NameField, aData.TableName, mLcmDeviceVersion);

        List<object[]> SimpleList = null;
        using (IDbConnection dbConnection = mDbConnectionFactory.CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                SimpleList = DBMgr.GetArray(dbCommand, sql);
            }
        }
        // A tilt device with no rows gets a fixed list instead, which overwrites DeviceList, Min
        // and Max but keeps LocationList.
        if (device == ZENBEZADevices.eTiltDevice && SimpleList.Count == 0)
        {
            GetSpecialTiltDeviceData(aData);
            return;
        }

        //we need to add STD/NSTD object status data from app. classes
        if (device == ZENBEZADevices.eNetworkDevice)
        {
            // int.Parse throws if the loaded value is not an integer string.
            int networkMax = int.Parse(mClassLoader.TryLoadIntegerValue(CommonConstants.ClassTotalZENBEZANetworkDevices));
            int nstdMax = int.Parse(mClassLoader.TryLoadIntegerValue(CommonConstants.ClassTotalCPPNSTDDevices));
            //we need to distinguish between database and application status
            PopulateRecordData(aData, 1, networkMax, SimpleList); //normaly 1 - 128 devs.
            // Both ranges go into the same DeviceList, and the second parameter is an inclusive
            // upper bound: with nstdMax 1128 this adds indexes 1001 to 1128, but with nstdMax
            // below 1001 it adds nothing.
            PopulateRecordData(aData, 1001, nstdMax, SimpleList); //normaly 1001 - 1128 devs.
        }
        else if (device == ZENBEZADevices.eFiberAlarm)
        {
            int iomm = int.Parse(mClassLoader.TryLoadIntegerValue(CommonConstants.ClassMaxUsedIomm));
            int max = int.Parse(mClassLoader.TryLoadIntegerValue(CommonConstants.ClassMaxFieldDevices));
            PopulateRecordData(aData, 1, iomm, SimpleList);
            // Records are appended for indexes 1 to iomm, then for 33 to max.
            PopulateRecordData(aData, 33, max, SimpleList);
        }
        else
        {
            PopulateRecordData(aData, 1, count, SimpleList); //aList (internal/3'rd party both all statuss.
        }
    }

    /// <summary>
    /// For each index from first through count inclusive, the method scans the rows linearly, and
    /// the first row whose column 0 equals the index supplies the name and enables the record.
    /// Unmatched indexes stay disabled with an empty name but visible. Column 0 must hold a boxed
    /// int, because the cast throws otherwise. When first is greater than count, nothing is added.
    /// </summary>
    private static void PopulateRecordData(StatusDeviceData aData, int first, int count, IList<object[]> aList)
    {
        for (int index = first; index <= count; ++index)
        {
            RecordData record = new RecordData() { Index = index, Name = String.Empty, Enable = false, Show = true };

            foreach (object[] simpleItem in aList)
            {
                if (index == ((int)simpleItem[CommonConstants.FIELD_INDEX_0]))
                {
                    record.Name = simpleItem[CommonConstants.FIELD_INDEX_1].ToString();
                    record.Enable = true;
                    break;
                }
            }

            aData.DeviceList.Add(record);
        }
    }

    /// <summary>
    /// Chooses an XML location set and loop/area labels for the device, then maps each location to
    /// a display label. Module and PirCam return null when the simple location class is defined,
    /// and any other device type returns null. Dictionary.Add throws if two locations produce the
    /// same label, for example two Loop entries.
    /// </summary>
    private IDictionary<String, DeviceLocation> GetLocationIdFiltration(ZENBEZADevices aDevice, int aNoOfLookupIds, bool aAddAll)
    {
        DeviceLocation[] locations;
        string cLoop, cArea;
        switch (aDevice)
        {
            case ZENBEZADevices.eModule:
                if (IsDeviceLocationSimple())
                {
                    return null;
                }

                locations = mXmlParser.Get(ResourceDecoder.GetString(1698626932));
                cLoop = CultureResources.GetString(ResourceDecoder.GetString(1698607257));
                cArea = CultureResources.GetString(ResourceDecoder.GetString(1698607339));
                break;
            case ZENBEZADevices.eNetworkDevice:
                locations = mXmlParser.Get(ResourceDecoder.GetString(1698607300));
                cLoop = CultureResources.GetString(ResourceDecoder.GetString(1698607307));
                cArea = CultureResources.GetString(ResourceDecoder.GetString(1698607909));
                break;
            case ZENBEZADevices.eNSTD:
                locations = mXmlParser.Get(ResourceDecoder.GetString(1698607926));
                cLoop = CultureResources.GetString(ResourceDecoder.GetString(1698607307));
                cArea = CultureResources.GetString(ResourceDecoder.GetString(1698607909));
                break;
            case ZENBEZADevices.ePirCam:
                if (IsDeviceLocationSimple())
                {
                    return null;
                }

                locations = mXmlParser.Get(ResourceDecoder.GetString(1698607928));
                cLoop = CultureResources.GetString(ResourceDecoder.GetString(1698607257));
                cArea = CultureResources.GetString(ResourceDecoder.GetString(1698607339));
                break;
            default:
                return null; // for other future devices, we don't have the split loops based
        }

        Dictionary<string, DeviceLocation> locationSorted = new Dictionary<string, DeviceLocation>();
        // The where-clause fragment carries the lookup-id count and is used for both
        // positional-system queries.
        string globalNo = string.Format(CommonConstants.DEVICE_LOCATION_GLOBALNO_CLAUSE, aNoOfLookupIds.ToString());
        foreach (DeviceLocation l in locations)
        {
            switch (l.Location)
            {
                case ELocation.Module:
                    // Copies keep the item count and start but set the device number and second
                    // global number to 0, so these kinds never get a second range.
                    locationSorted.Add(CultureResources.GetString(SR.STR_OFFICE_PACKAGE_MODULE), new DeviceLocation(ELocation.Module, 0, l.ItemsCount, l.StartGlobalNo, 0));
                    break;
                case ELocation.Loop:
                    locationSorted.Add(cLoop, new DeviceLocation(ELocation.Loop, 0, l.ItemsCount, l.StartGlobalNo, 0));
                    break;
                case ELocation.Extended:
                    locationSorted.Add(cArea, new DeviceLocation(ELocation.Extended, 0, l.ItemsCount, l.StartGlobalNo, 0));
                    break;
                case ELocation.Fbf:
                    GetLocationDevicesFromDB(locationSorted, l, SqlCommandBuilder.BuildSelectSQLCommand(CommonConstants.TABLE_POSITIONAL_SYSTEM_FBF_STATUS, CommonConstants.E_Positional_System_GlobalNo, globalNo, CommonConstants.System_Enabled), CultureResources.GetString(SR.STR_Device_Location_SMZ_Decimal), aAddAll);
                    break;
                case ELocation.Ofbf:
                    GetLocationDevicesFromDB(locationSorted, l, SqlCommandBuilder.BuildSelectSQLCommand(CommonConstants.TABLE_POSITIONAL_SYSTEM_OFZ_STATUS, ResourceDecoder.GetString(1698607956), globalNo, CommonConstants.System_Enabled), CultureResources.GetString(SR.STR_Device_Location_OFZ_Decimal), aAddAll);
                    break;
                case ELocation.Dummy:
                    // A Dummy location with no items is left out of the result.
                    if (l.ItemsCount > 0)
                    {
                        locationSorted.Add(LocalizedStrings.GetResourceText102(), new DeviceLocation(ELocation.Dummy, 0, l.ItemsCount, l.StartGlobalNo, 0));
                    }
                    break;
            }
        }

        return locationSorted;
    }

    /// <summary>
    /// Runs the query, then walks numbers 1 through DeviceNo and looks for a row whose column 0
    /// equals the number. A matched number takes its description from column 1. With flagIt true,
    /// every number is added, using an empty description when no row matches.
    /// </summary>
    private void GetLocationDevicesFromDB(IDictionary<string, DeviceLocation> aDictionary, DeviceLocation aLocation, string aCommand, string aFormat, bool flagIt)
    {
        List<object[]> objs = null;
        using (IDbConnection dbConnection = mDbConnectionFactory.CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                objs = DBMgr.GetArray(dbCommand, aCommand);
            }
        }
        for (int i = 1; i <= aLocation.DeviceNo; i++)
        {
            string cDescr = String.Empty;
            bool flagThis = false;
            foreach (object[] item in objs)
            {
                int cAreaNo = Convert.ToInt32(item[0], CultureInfo.InvariantCulture);
                if (i == cAreaNo)
                {
                    flagThis = true;
                    cDescr = item[CommonConstants.NUMBER_ONE].ToString();
                    break;
                }
            }
            if (flagThis || flagIt)
            {
                // Each number gets its own block of items: number 3 with 16 items from start 1
                // begins at 33.
                int start = (((i - CommonConstants.NUMBER_ONE) * aLocation.ItemsCount) + aLocation.StartGlobalNo);
                // The second start is computed only when SecondGlobalNo exceeds StartGlobalNo, and
                // otherwise stays 0.
                int start2 = aLocation.SecondGlobalNo > aLocation.StartGlobalNo ? (((i - CommonConstants.NUMBER_ONE) * aLocation.ItemsCount) + aLocation.SecondGlobalNo) : 0;
                DeviceLocation cLocation = new DeviceLocation(aLocation.Location, i, aLocation.ItemsCount, start, start2);
                // The key is formatted from the number and description, and a duplicate key makes
                // Add throw.
                string cString = String.Format(aFormat, i, cDescr);
                aDictionary.Add(cString, cLocation);
            }
        }
    }

    private void GetSpecialTiltDeviceData(StatusDeviceData e)
    {
        e.DeviceList = new List<RecordData>();
        e.Min = 1;
        e.Max = 255; //Remote Tilt 1-255 (main SMU) addresses
        for (int i = e.Min; i <= e.Max; i++)
        {
            // All 255 entries are enabled and labelled as not used.
            e.DeviceList.Add(new RecordData() { Index = i, Name = CultureResources.GetString(SR.eNotUsed), Enable = true, Show = true });
        }
    }
}
