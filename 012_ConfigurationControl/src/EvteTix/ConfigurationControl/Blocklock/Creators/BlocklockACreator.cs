/*
 * Configures a blocklock on a panel by writing zone, filter, output and remote-access rows through
 * one database transaction. Create works in a fixed order. It inserts or updates the keyswitch
 * zone, updates the lock-monitor, door-contact and tamper zones, then creates two filters for the
 * area and checks each one. Outputs, remote-access data and the commit happen only when the second
 * filter check passes. Each zone or output step adds a localized success or error line to the
 * inherited createdElements, which Create returns whether or not anything was committed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EvteTix.Config;
using EvteTix.Utilities;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using System.Windows.Forms;


namespace EvteTix.ConfigurationControl.Blocklock.Creators
{
    /// <summary>
    /// The device trees, the panel id, and the createdElements and filterCreated fields used below
    /// all come from BaseCreator.
    /// </summary>
    public class BlocklockACreator : BaseCreator
    {
        public BlocklockACreator(TTreeDeviceData zonesDev,
                                   TTreeDeviceData outputDev,
                                   TTreeDeviceData filtersDev,
                                   TTreeDeviceData rasDev,
                                   TTreeDeviceData areasDev,
                                   IUdDbConnectionFactory dbConnectionFactory,
                                   PropertyBuilder propertyBuilder,
                                   int panelId) : base(zonesDev, outputDev, filtersDev, rasDev, areasDev, dbConnectionFactory,
                                                        propertyBuilder, panelId)
        {
        }

        /// <summary>
        /// Every step shares trans, so an exception from any helper lets the catch block undo all
        /// earlier writes. An index of 0 in options skips that element, because each step is
        /// guarded by a greater-than-zero test.
        /// </summary>
        public override CreatedElements Create(ConfigurationOptions options)
        {
            using (var dbConnection = dbConnectionFactory.CreateConnection())
            {
                // RepeatableRead keeps rows read by the device-id lookups stable until commit, so
                // an insert-or-update decision still holds while later steps run.
                using (var trans = dbConnection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    try
                    {
                        int filterIndex;
                        int setConfirmFilterIndex;

                        //Create Zone A
                        if (options.KeyswitchZoneIndex > 0)
                        {
                            // KeypadId is passed as the input point number, which ends up in the
                            // zone-number column.
                            var name = CreateZoneAForBlocklock(options.KeyswitchZoneIndex, trans, options.AreaIndex, options.BlocklockName,
                                options.KeypadId);
                            // A non-empty name selects the success format with the index and that
                            // name; an empty one selects the error format with the name already
                            // held in options. For example, keyswitch index 3 inserted as a new
                            // row gives a success line with 3 and the generated name. An existing
                            // zone 3 updated in place returns string.Empty, so it gives the
                            // error-format line.
                            createdElements.ZonesCreated.Add(!name.IsNullOrEmpty() ? 
                                string.Format(Constants.STR_CREATE_SUCCESS, CultureResources.GetString("STR_ZONE"), CultureResources.GetString("STR_NAME"), options.KeyswitchZoneIndex, name) :
                                string.Format(Constants.STR_CREATE_ERROR, CultureResources.GetString("STR_ZONE"), CultureResources.GetString("STR_NAME"), options.KeyswitchZoneName));
                        }


                        //Create Zone B
                        if (options.LockMonitorZoneIndex > 0)
                        {
                            // The lock-monitor, door-contact and tamper steps follow the same
                            // pattern: update through a base helper, then log by whether the
                            // returned name is empty.
                            var name = UpdateLockMonitorZoneForBlocklock(options.LockMonitorZoneIndex, trans, options.AreaIndex, options.BlocklockName, "STR_ZONE_B_NAME");
                            createdElements.ZonesCreated.Add(!name.IsNullOrEmpty() ?
                                string.Format(Constants.STR_CREATE_SUCCESS, CultureResources.GetString("STR_LOCK_MONITOR_ZONE"), CultureResources.GetString("STR_NAME"), options.LockMonitorZoneIndex, name) :
                                string.Format(Constants.STR_CREATE_ERROR, CultureResources.GetString("STR_LOCK_MONITOR_ZONE"), CultureResources.GetString("STR_NAME"), options.LockMonitorZoneName));
                        }

                        if (options.DoorContactZoneIndex > 0)
                        {
                            var name = UpdateDoorContactZoneForBlocklock(options.DoorContactZoneIndex, trans, options.AreaIndex, options.BlocklockName);
                            createdElements.ZonesCreated.Add(!name.IsNullOrEmpty() ?
                                string.Format(Constants.STR_CREATE_SUCCESS, CultureResources.GetString("STR_DOOR_CONTACT_ZONE"), CultureResources.GetString("STR_NAME"), options.DoorContactZoneIndex, name) :
                                string.Format(Constants.STR_CREATE_ERROR, CultureResources.GetString("STR_DOOR_CONTACT_ZONE"), CultureResources.GetString("STR_NAME"), options.DoorContactZoneName));
                        }

                        if (options.TamperZoneIndex > 0)
                        {
                            var name = UpdateTamperZoneForBlocklock(options.TamperZoneIndex, trans, options.AreaIndex, options.BlocklockName);
                            createdElements.ZonesCreated.Add(!name.IsNullOrEmpty() ?
                                string.Format(Constants.STR_CREATE_SUCCESS, CultureResources.GetString("STR_TAMPER_ZONE"), CultureResources.GetString("STR_NAME"), options.TamperZoneIndex, name) :
                                string.Format(Constants.STR_CREATE_ERROR, CultureResources.GetString("STR_TAMPER_ZONE"), CultureResources.GetString("STR_NAME"), options.TamperZoneName));
                        }

                        // This stays 0 when no area is chosen, and that 0 still reaches the first
                        // check and the alarm output.
                        filterIndex = 0;
                        if (options.AreaIndex > 0)
                        {
                            filterIndex = CreateFilterForOtherZones(options.AreaIndex, options.LockMonitorZoneIndex, trans, options.BlocklockName);
                        }


                        // This first result only decides whether the set-confirm filter is
                        // attempted.
                        filterCreated = CheckIfFilterCreated(trans, filterIndex);


                        setConfirmFilterIndex = 0;

                        if (options.AreaIndex > 0 && filterCreated)
                        {
                        
                        setConfirmFilterIndex = CreateSetConfirmFilter(options.AreaIndex, trans, options.BlocklockName);

                        }


                        // This overwrites filterCreated, so the gate below depends only on the
                        // set-confirm index. That index is 0 when the area is 0 or the first
                        // filter was not found.
                        filterCreated = CheckIfFilterCreated(trans, setConfirmFilterIndex);

                        // When this test fails, no commit is issued, success is not set and no
                        // message is shown. The zone lines added above stay in the result.
                        if (filterCreated)
                        {

                        


                        //Create output for alarm zone
                        if (options.OutputIndex > 0)
                        {
                            // The alarm output is linked to the other-zones filter, not the
                            // set-confirm one.
                            var name = UpdateOutputForBlocklock(options.OutputIndex, filterIndex, trans, options.BlocklockName);
                            createdElements.OutputsCreated.Add(!name.IsNullOrEmpty() ?
                                string.Format(Constants.STR_CREATE_SUCCESS, CultureResources.GetString("STR_SELF_VERIFY_CONFIRM_OUTPUT"), CultureResources.GetString("STR_NUMBER"), options.OutputIndex, name) :
                                string.Format(Constants.STR_CREATE_ERROR, CultureResources.GetString("STR_SELF_VERIFY_CONFIRM_OUTPUT"), CultureResources.GetString("STR_NUMBER"), options.OutputName));
                        }


                        //Create RAs
                        if (options.KeypadId > 0)
                        {
                            UpdateRasData(options.KeypadId, options.AreaIndex, trans);
                        }


                        if (options.SetConfirmOutputIndex > 0)
                        {
                            // The set-confirm output is linked to the second filter's index.
                            var name = UpdateSetConfirmOutput(options.SetConfirmOutputIndex, setConfirmFilterIndex, trans, options.BlocklockName);
                            createdElements.OutputsCreated.Add(!name.IsNullOrEmpty() ?
                                string.Format(Constants.STR_CREATE_SUCCESS, CultureResources.GetString("STR_SET_CONFIRM_OUTPUT"), CultureResources.GetString("STR_NUMBER"), options.SetConfirmOutputIndex, name) :
                                string.Format(Constants.STR_CREATE_ERROR, CultureResources.GetString("STR_SET_CONFIRM_OUTPUT"), CultureResources.GetString("STR_NUMBER"), options.SetConfirmOutputName));
                        }
                        // Commit comes last so that zones, outputs and remote-access data are
                        // stored together; success is set only after it returns.
                        trans.Commit();
                        createdElements.success = true;
                        }
                    }

                    catch (Exception)
                    {
                        // Rollback undoes every write made through trans in this call, including
                        // zones already listed in createdElements.
                        trans.Rollback();
                        MessageBox.Show(Constants.STR_CREATE_PREFIX + CultureResources.GetString("STR_SELF_VERIFY_CONFIRM_OUTPUT") + Constants.STR_CREATE_SUFFIX + Environment.NewLine + Environment.NewLine +
                            Constants.STR_TRANSACTION_ROLLBACK + Environment.NewLine + Environment.NewLine + StringLookup.Lookup(653572548), Constants.STR_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    finally
                    {
                        trans.Dispose();
                    }
                    // This is returned on every path, so callers must read success rather than the
                    // message lists to know whether anything was stored.
                    return createdElements;
                }
            }
        }

        /// <summary>
        /// Inserts the keyswitch zone when no row exists at deviceIndex and otherwise updates it.
        /// It then removes the folder device at the same index and assigns the zone to the area. It
        /// returns the generated name on insert and string.Empty on update.
        /// </summary>
        private string CreateZoneAForBlocklock(int deviceIndex, IDbTransaction trans, int areaNumber, string blocklockName, int inputPointNumber)
        {
            Dictionary<string, object> generalOptions;
            int deviceId;
            string name;
            using (var command = trans.Connection.CreateCommand())
            {
                // Enlisting the command in trans keeps its statements inside the transaction that
                // Create commits or rolls back.
                command.Transaction = trans;
                deviceId = GetDeviceId(deviceIndex, command, zonesDev);
                // An id of 0 means no zone row exists for this index, so a new row is prepared.
                if (deviceId == 0)
                {
                    var values = new Dictionary<string, object>()
                        {
                            {Constants.STR_MODE, (int) InputMode.Secure},
                            {Constants.STR_RESTORE_MODE, (int) RestoreMode.AutoReset},
                            {Constants.STR_TAMPER_RESPONSE, (int) TamperDisabled.No},
                            {Constants.STR_EXIT_TIME, (int) ExitTimeEnabled.No},
                            {Constants.STR_ENTRY_TIME, (int) EntryTimeEnabled.No},
                            {Constants.STR_ZONE_NUMBER, inputPointNumber},
                            {Constants.STR_NAME, CreateName(blocklockName, "STR_ALARM_ZONE")}
                        };
                    PrepareInsertZone(deviceIndex, command, (int)IOExpansionDevIds.Blocklock, values);
                    // The name is read back from the dictionary, so the caller reports exactly
                    // what was inserted.
                    name = values[Constants.STR_NAME].ToString();

                }
                else
                {
                    // The update starts from the blocklock type defaults and overrides the same
                    // restore, tamper, exit and entry settings that the insert path uses.
                    generalOptions = GetDefaultValuesForZoneType((int)IOExpansionDevIds.Blocklock);
                    generalOptions[Constants.STR_IODEVDT_TYPE] = (int)IOExpansionDevIds.Blocklock;
                    generalOptions[Constants.STR_RESTORE_MODE] = (int)RestoreMode.AutoReset;
                    generalOptions[Constants.STR_TAMPER_RESPONSE] = (int)TamperDisabled.No;
                    generalOptions[Constants.STR_EXIT_TIME] = (int)ExitTimeEnabled.No;
                    generalOptions[Constants.STR_ENTRY_TIME] = (int)EntryTimeEnabled.No;
                    // Unlike the indexer, Add throws if the defaults already hold these keys. That
                    // exception reaches Create's catch, which rolls the transaction back.
                    generalOptions.Add(Constants.STR_MODE, (int)InputMode.Secure);
                    generalOptions.Add(Constants.STR_ZONE_NUMBER, inputPointNumber);
                    var updateOptions = new Dictionary<string, int>
                        {
                            {Constants.STR_PANEL_ID, panelId},
                            {Constants.STR_ADM_NUMBER, deviceIndex}
                        };
                    name = string.Empty;
                    PrepareUpdateCommandForItem(command, generalOptions, updateOptions, zonesDev);
                }

                // Runs whichever statement the insert or update branch prepared on this command.
                command.ExecuteNonQuery();
                DeviceDataAccess.DeleteDevice(panelId, ATSDevices.ATS_DEV_FOLDER, deviceIndex, command);
                // The id is looked up again because the insert branch began with 0, and the area
                // assignment needs the real id.
                deviceId = GetDeviceId(deviceIndex, command, zonesDev);
                SetAreasZonesAssign(command, deviceId, areaNumber);
            }
            return name;
        }
    }
}
