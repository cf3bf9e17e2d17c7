/*
 * Sets up a RAS blocklock in the panel database inside one RepeatableRead transaction. The zone
 * steps run first: lock alarm, second lock monitor, then door contact. Then, for the area, a
 * filter is built, the output is pointed at it, and the RAS is updated and retyped. Each step runs
 * only when its index is above 0, and each zone or output touched adds a display line to
 * createdElements. The transaction is committed and success is set only when the filter check
 * passes. Any exception rolls everything back and shows a warning box.
 */
using EvteTix.Config;
using EvteTix.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

namespace EvteTix.ConfigurationControl.Blocklock.Creators
{
    public class LockWithRASCreator : BaseCreator
    {
        public LockWithRASCreator(TTreeDeviceData zonesDev,
            TTreeDeviceData outputDev,
            TTreeDeviceData filtersDev,
            TTreeDeviceData rasDev,
            TTreeDeviceData areasDev,
            IUdDbConnectionFactory dbConnectionFactory, PropertyBuilder propertyBuilder, int panelId)
            : base(zonesDev, outputDev, filtersDev, rasDev, areasDev, dbConnectionFactory, propertyBuilder, panelId)
        {
        }

        public override CreatedElements Create(ConfigurationOptions options)
        {
            using (IDbConnection connection = dbConnectionFactory.CreateConnection())
            {
                using (IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    try
                    {
                        // Goes through the keyswitch routine, so this zone is stored with zone
                        // type 1 defaults and assigned to the area.
                        if (options.LockAlarmZoneIndex > 0)
                        {
                            string name = UpdateKeyswitchZoneForBlocklock(options.LockAlarmZoneIndex, transaction, options.AreaIndex, options.BlocklockName, "_Lock Alarm");

                            // A non-empty name means a new zone row was inserted, giving title,
                            // prefix, index and that name (for index 5: "<title>
                            // <prefix>-5:<name>"). An empty name means an existing zone was
                            // updated, and the line ends with LockAlarmZoneName instead of the
                            // index.
                            createdElements.ZonesCreated.Add(!name.IsNullOrEmpty()
                                ? string.Format("{0} {1}-{2}:{3}",
                                    CultureResources.GetString("S_PROP_ZONE_TITLE"),
                                    CultureResources.GetString("S_ZO_FILTER_NAME"),
                                    options.LockAlarmZoneIndex,
                                    name)
                                : string.Format("{0} {1}-{2}", CultureResources.GetString("S_PROP_ZONE_TITLE"), CultureResources.GetString("S_ZO_FILTER_NAME"), options.LockAlarmZoneName));
                        }
                        
                        if (options.LockMonitorZone2Index > 0)
                        {
                            // The second monitor zone goes through the base monitor routine with
                            // its own suffix, so its generated name differs from the first
                            // monitor's.
                            string name = UpdateLockMonitorZoneForBlocklock(options.LockMonitorZone2Index, transaction, options.AreaIndex, options.BlocklockName, "_Lock Monitor_new");

                            createdElements.ZonesCreated.Add(!name.IsNullOrEmpty()
                                ? string.Format("{0} {1}-{2}:{3}",
                                    CultureResources.GetString("S_PROP_INPUT_TITLE"),
                                    CultureResources.GetString("S_ZO_FILTER_NAME"),
                                    options.LockMonitorZone2Index,
                                    name)
                                : string.Format("{0} {1}-{2}", CultureResources.GetString("S_PROP_INPUT_TITLE"), CultureResources.GetString("S_ZO_FILTER_NAME"), options.LockMonitorZone2Name));
                        }

                        // Door contact is written by the same monitor routine, via
                        // UpdateDoorContactZone.
                        if (options.DoorContactZoneIndex > 0)
                        {
                            string name = UpdateDoorContactZone(options.DoorContactZoneIndex, transaction, options.AreaIndex, options.BlocklockName, "_Door Contact");

                            createdElements.ZonesCreated.Add(!name.IsNullOrEmpty()
                                ? string.Format("{0} {1}-{2}:{3}",
                                    CultureResources.GetString("S_PROP_INPUT_TITLE"),
                                    CultureResources.GetString("S_ZO_FILTER_NAME"),
                                    options.DoorContactZoneIndex,
                                    name)
                                : string.Format("{0} {1}-{2}", CultureResources.GetString("S_PROP_INPUT_TITLE"), CultureResources.GetString("S_ZO_FILTER_NAME"), options.DoorContactZoneName));
                        }

                        // Without an area, no filter, output or RAS step runs.
                        if (options.AreaIndex > 0)
                        {
                            // The filter layout depends on whether a door contact was chosen; see
                            // GetFilterId.
                            var filterId = GetFilterId(options.AreaIndex, options.LockAlarmZoneIndex, options.DoorContactZoneIndex, transaction, options.BlocklockName);
                            // This result gates both the output link below and the final commit.
                            filterCreated = CheckIfFilterCreated(transaction, filterId);

                            if (options.OutputIndex > 0 && filterCreated)
                            {
                                // The output is bound to the filter id just created, so it must
                                // follow filter creation.
                                string name = UpdateOutputForBlocklock(options.OutputIndex, filterId, transaction, options.BlocklockName);

                                createdElements.OutputsCreated.Add(!name.IsNullOrEmpty()
                                    ? string.Format("{0} {1}-{2}:{3}",
                                        CultureResources.GetString("S_PROP_OUTPUT_TITLE"),
                                        CultureResources.GetString("S_OUTPUT_NAME_PREFIX"),
                                        options.OutputIndex,
                                        name)
                                    : string.Format("{0} {1}-{2}", CultureResources.GetString("S_PROP_OUTPUT_TITLE"), CultureResources.GetString("S_OUTPUT_NAME_PREFIX"), options.OutputName));
                            }

                            // RAS data is updated first and its type is set afterwards; both use
                            // the same transaction.
                            if (options.RasId > 0)
                            {
                                UpdateRasData(options.RasId, options.AreaIndex, transaction);
                                SetRasType(options.RasId, options.AreaIndex, transaction);
                            }
                        }

                        // Zone writes made above are committed only together with a created
                        // filter; with no filter they are not committed here.
                        if (filterCreated)
                        {
                            transaction.Commit();
                            createdElements.success = true;
                        }
                    }
                    catch (Exception ex)
                    {

                        // Undoes every zone, filter, output and RAS write of this run; success
                        // stays false and the exception text is shown to the user.
                        transaction.Rollback();
                        MessageBox.Show(CultureResources.GetString("S_CREATION_PROBLEM") + CultureResources.GetString("S_PROP_OUTPUT_TITLE") + " module." +
                            Environment.NewLine + Environment.NewLine + "Please reset ATS2845 and try again." +
                            Environment.NewLine + Environment.NewLine + ex.Message, CultureResources.GetString("S_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    finally
                    {
                        transaction.Dispose();
                    }
                }
            }
            // Returned after both success and failure, so callers must check success rather than
            // the lists alone.
            return createdElements;
        }

        /// <summary>
        /// Sets Type to 1 on the RAS row that matches this panel and RASId. It then calls
        /// DeviceDataAccess.DeleteDevice for that RAS on the same command, so both run inside the
        /// caller's transaction.
        /// </summary>
        void SetRasType(int RASId, int areaIndex, IDbTransaction transaction)
        {
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;

                var properties = new Dictionary<string, object> { { "Type", 1 } };
                var searchProperties = new Dictionary<string, int> { { "PanelId", base.panelId }, { "ObjectId", RASId } };

                PrepareUpdateCommandForItem(command, properties, searchProperties, rasDev);
                command.ExecuteNonQuery();

                DeviceDataAccess.DeleteDevice(base.panelId, ATSDevices.Ras, RASId, command);
            }
        }

        /// <summary>
        /// GetDeviceId returning 0 means the zone has no row yet. In that case a zone of type 1 is
        /// inserted under a name built from the blocklock name and suffix, and that name is
        /// returned. Otherwise the existing row is reset to the type 1 defaults and an empty string
        /// is returned; callers use this to choose their display format. Either way, DeleteDevice
        /// runs next and the zone is then assigned to the area.
        /// </summary>
        string UpdateKeyswitchZoneForBlocklock(int zoneId, IDbTransaction transaction, int areaId, string blocklockName, string suffix)
        {
            string name;
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;

                int deviceId = GetDeviceId(zoneId, command, zonesDev);

                if (deviceId == 0)
                {
                    var properties = new Dictionary<string, object> { { "Name", CreateName(blocklockName, suffix) } };
                    // Captured before the insert so the caller can show the name that was written.
                    name = properties["Name"].ToString();
                    PrepareInsertZone(zoneId, command, 1, properties);
                }
                else
                {
                    Dictionary<string, object> properties = GetDefaultValuesForZoneType(1);
                    Dictionary<string, int> searchProperties = new Dictionary<string, int>
                    {
                        {"PanelId", panelId},
                        {"ObjectId", zoneId},
                    };
                    // An empty result tells the caller that an existing zone was updated rather
                    // than created.
                    name = string.Empty;
                    PrepareUpdateCommandForItem(command, properties, searchProperties, zonesDev);
                }
                command.ExecuteNonQuery();

                DeviceDataAccess.DeleteDevice(panelId, ATSDevices.Zone, zoneId, command);

                // filterId here holds the zone's device id, looked up again after the insert or
                // update so that a freshly inserted row also has an id to assign to the area.
                int filterId = GetDeviceId(zoneId, command, zonesDev);
                SetAreasZonesAssign(command, filterId, areaId);
            }
            return name;
        }

        /// <summary>
        /// Door contact zones are written exactly like lock monitor zones; only the suffix differs.
        /// </summary>
        string UpdateDoorContactZone(int zoneId, IDbTransaction transaction, int areaId, string blocklockName, string suffix)
        {
            return UpdateLockMonitorZoneForBlocklock(zoneId, transaction, areaId, blocklockName, suffix);
        }

        /// <summary>
        /// Both layouts name the filter from the blocklock name and use the lock alarm zone as
        /// DirectorId. With a door contact, the first tree node tests that contact (device type 1)
        /// as an end node and forks on the area (device type 2). Without one, the single node tests
        /// the area directly, with action 0, and is not an end node. Example: door contact 7, area
        /// 2, lock alarm 3 gives DirectorId 3, DecisionTreeDeviceId 7 and DecTreeDeviceId 2. The id
        /// returned by CreateFilter is passed back.
        /// </summary>
        int GetFilterId(int areaIndex, int lockAlarmZoneIndex, int doorContactZoneIndex, IDbTransaction transaction, string blocklockName)
        {
            if (doorContactZoneIndex > 0)
            {
                return CreateFilter(transaction,
                    new Dictionary<string, object>
                    {
                        {"Name", CreateName(blocklockName, "_Filter")},
                        {"DescriptorId", 1},
                        {"DirectorId", lockAlarmZoneIndex},
                        {"LinkId", 1},
                        {"TypeProcessId", 1},
                        {"IsPublic", true},
                        {"DecisionTreeDeviceType", 1},
                        {"DecisionTreeDeviceId", doorContactZoneIndex},
                        {"DecisionTreeCounter", 1},
                        {"DecisionTreeActionId", 1},
                        {"DecisionTreeIsEndNode", true},
                        {"DecTreeDeviceType", 2},
                        {"DecTreeDeviceId", areaIndex},
                        {"DecTreeForkCounter", 1},
                        {"DecTreeForkResult", 0},
                        {"DecTreeIsEndLeaf", false},
                        {"Description", CultureResources.GetString("S_BLOCKLOCK_CREATION_DESC")}
                    });
            }

            return CreateFilter(transaction,
                new Dictionary<string, object>
                {
                    {"Name", CreateName(blocklockName, "_Filter")},
                    {"DescriptorId", 1},
                    {"DirectorId", lockAlarmZoneIndex},
                    {"LinkId", 1},
                    {"TypeProcessId", 1},
                    {"IsPublic", true},
                    {"DecisionTreeDeviceType", 2},
                    {"DecisionTreeDeviceId", areaIndex },
                    {"DecisionTreeCounter", 1},
                    {"DecisionTreeActionId", 0},
                    {"DecisionTreeIsEndNode", false},
                    {"Description", CultureResources.GetString("S_BLOCKLOCK_CREATION_DESC")}
                });
        }
    }
}
