/*
 * Builds a blocklock-with-remote-access setup for one panel inside a single database transaction.
 * It creates or updates zones, a chain of filters and several outputs, and adds a readable line
 * for each to createdElements. SetUnconfiguredOutputResults must be called before Create, which
 * draws free output slots from that pool and removes each slot it uses. Private helpers fill a
 * property dictionary for each filter or output and hand it to the base class, and each returned
 * id is checked and passed to later steps, so the order of steps is fixed. The shared flag
 * filterCreated skips the remaining chained steps after the first failed check, and the
 * transaction commits only when the whole chain succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using EvteTix.Config;
using EvteTix.Utilities;
using UdPluginApi.Framework;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

namespace EvteTix.ConfigurationControl.Blocklock.Creators {
    /// <summary>
    /// Works through the base class's device descriptors, connection factory and panelId, plus the
    /// inherited filterCreated flag and createdElements result, both of which Create reads and
    /// writes.
    /// </summary>
    public class BlocklockBWithRASCreator : BaseCreator {
        /// <summary>
        /// Pool of free output slots, keyed by output id with the output's name as value; Create
        /// removes every slot it takes or that the user has already chosen.
        /// </summary>
        private Dictionary<int, string> unconfiguredOutputs;

        /// <summary>
        /// Passes every argument straight to the base class and adds no state of its own; the
        /// output pool stays null until SetUnconfiguredOutputResults is called.
        /// </summary>
        public BlocklockBWithRASCreator(TTreeDeviceData zonesDev, TTreeDeviceData outputDev,
            TTreeDeviceData filtersDev, TTreeDeviceData rasDev, TTreeDeviceData areasDev,
            IUdDbConnectionFactory dbConnectionFactory, PropertyBuilder propertyBuilder, int panelId) :
            base(zonesDev, outputDev, filtersDev, rasDev, areasDev, dbConnectionFactory, propertyBuilder, panelId) {
        }

        /// <summary>
        /// Must be called before Create, because Create reads the pool right away. The dictionary
        /// is stored as given, not copied, so the removals Create makes are visible to the caller's
        /// dictionary as well.
        /// </summary>
        public void SetUnconfiguredOutputResults(Dictionary<int, string> unconfiguredOutputResults) {
            // Later calls replace the pool entirely rather than merging into it.
            unconfiguredOutputs = unconfiguredOutputResults;
        }

        /// <summary>
        /// Returns createdElements whether the work committed, stopped early or failed. Lines added
        /// before an exception stay in its lists even though the database changes are rolled back.
        /// </summary>
        public override CreatedElements Create(ConfigurationOptions options) {
            // Removes the user's chosen lock output from the free pool so that it is never handed
            // out again as an automatic slot. The name is matched on the text between the first
            // and second '-', trimmed of spaces: "12 - Door Lock" gives " Door Lock", which
            // becomes "Door Lock". The name must therefore contain a '-'.
            if (unconfiguredOutputs.ContainsValue(options.OutputName.Split('-')[1].Trim(' '))) {
                // Only the first entry with a matching name is removed; any other slot that shares
                // the same name stays in the pool.
                unconfiguredOutputs.Remove(unconfiguredOutputs.First(e
                    => e.Value == options.OutputName.Split('-')[1].Trim(' ')).Key);
            }

            // The set-confirm output is removed from the pool by the same name rule, so neither
            // user-chosen output can be reused for a generated one.
            if (unconfiguredOutputs.ContainsValue(options.SetConfirmOutputName.Split('-')[1].Trim(' '))) {
                unconfiguredOutputs.Remove(unconfiguredOutputs.First(e
                    => e.Value == options.SetConfirmOutputName.Split('-')[1].Trim(' ')).Key);
            }

            // Every helper below gets the transaction and builds its own command on
            // trans.Connection, so all inserts, updates and deletes belong to one unit of work.
            using (var conn = dbConnectionFactory.CreateConnection()) {
                // ReadCommitted lets the existence checks within this transaction see the rows
                // that earlier steps of the same transaction have written.
                using (var trans = conn.BeginTransaction(IsolationLevel.ReadCommitted)) {
                    // Any exception thrown from this point on, including indexing into an empty
                    // pool, reaches the catch below, which rolls back.
                    try {
                        #region Add Ouput and Zone CB-Device

                        // An index of 0 or less means the user picked no zone, so the step is
                        // skipped and nothing is reported. The same rule applies to the other zone
                        // and output indexes below.
                        if (options.KeyswitchZoneIndex > 0) {
                            // The area index is passed as the creator argument, so the zone is
                            // assigned to that area once it is written.
                            var id = CreateCbZone(options.KeyswitchZoneIndex, trans, options.AreaIndex, options.BlocklockName);

                            // A non-empty result means a new zone was inserted under a generated
                            // name, so the report shows its index and that name. An empty result
                            // means an existing zone was updated, so the report shows the name the
                            // user already gave it.
                            createdElements.ZonesCreated.Add(
                                !id.IsNullOrEmpty()
                                    ? string.Format(StringLookup.Lookup(653573736),
                                        CultureResources.GetString("cb_zone"),
                                        CultureResources.GetString("stext_card_reader"),
                                        options.KeyswitchZoneIndex, id)
                                    : string.Format(StringLookup.Lookup(653573665),
                                        CultureResources.GetString("cb_zone"),
                                        CultureResources.GetString("stext_card_reader"),
                                        options.KeyswitchZoneName));
                        }

                        if (options.LockMonitorZoneIndex > 0) {
                            // The lock monitor zone gets the blocklock name and one looked-up
                            // text, and it is reported by the same non-empty or empty rule as the
                            // CB zone.
                            var id = UpdateLockMonitorZoneForBlocklock(options.LockMonitorZoneIndex, trans, options.AreaIndex, options.BlocklockName,
                                StringLookup.Lookup(653573781));

                            createdElements.ZonesCreated.Add(
                                !id.IsNullOrEmpty()
                                    ? string.Format(StringLookup.Lookup(653573736),
                                        CultureResources.GetString("lock_monitor_zone"),
                                        CultureResources.GetString("stext_card_reader"),
                                        options.LockMonitorZoneIndex, id)
                                    : string.Format(StringLookup.Lookup(653573665),
                                        CultureResources.GetString("lock_monitor_zone"),
                                        CultureResources.GetString("stext_card_reader"),
                                        options.LockMonitorZoneName));
                        }

                        if (options.DoorContactZoneIndex > 0) {
                            // The door contact zone takes the same area and blocklock name, and
                            // its result is reported like the other zones.
                            var id = UpdateDoorContactZoneForBlocklock(options.DoorContactZoneIndex, trans, options.AreaIndex, options.BlocklockName);
                            createdElements.ZonesCreated.Add(
                                !id.IsNullOrEmpty()
                                    ? string.Format(StringLookup.Lookup(653573736),
                                        CultureResources.GetString("door_contact_zone"),
                                        CultureResources.GetString("stext_card_reader"),
                                        options.DoorContactZoneIndex, id)
                                    : string.Format(StringLookup.Lookup(653573665),
                                        CultureResources.GetString("door_contact_zone"),
                                        CultureResources.GetString("stext_card_reader"),
                                        options.DoorContactZoneName));
                        }

                        if (options.TamperZoneIndex > 0) {
                            // The tamper zone is handled the same way. The four zone steps do not
                            // read or set filterCreated, so none of them can stop the filter chain
                            // below.
                            var id = UpdateTamperZoneForBlocklock(options.TamperZoneIndex, trans, options.AreaIndex, options.BlocklockName);
                            createdElements.ZonesCreated.Add(
                                !id.IsNullOrEmpty()
                                    ? string.Format(StringLookup.Lookup(653573736),
                                        CultureResources.GetString("tamper_zone"),
                                        CultureResources.GetString("stext_card_reader"),
                                        options.TamperZoneIndex, id)
                                    : string.Format(StringLookup.Lookup(653573665),
                                        CultureResources.GetString("tamper_zone"),
                                        CultureResources.GetString("stext_card_reader"),
                                        options.TamperZoneName));
                        }

                        #endregion

                        #region RAS RTE OUTPUT AND ZONE

                        // Stays 0 when no keypad is set, and that 0 is then passed on to
                        // CreateOffFilter and CreateExtraFilter.
                        var rasOFilOutID = 0;

                        // Without a keypad, the whole RAS block is skipped and filterCreated keeps
                        // the value it held before Create, which then decides whether the
                        // following steps run.
                        if (options.KeypadId > 0) {
                            // The RAS device row is updated before any filter is made, so the
                            // filters below refer to a RAS that is already configured for this
                            // area.
                            UpdateRasData(options.RasId, options.AreaIndex, trans);
                            UpdateRasInput(options.RasId, options.AreaIndex, trans);
                            // The AND filter is keyed to the RAS id, and its returned id is the
                            // first input of the on-filter output.
                            var filter1 = CreateAndFilter(options.RasId, trans, options.BlocklockName);

                            // Each filter id is checked against the database right after it is
                            // made, and the result drives every later step.
                            filterCreated = CheckIfFilterCreated(trans, filter1);
                            // Stays 0 when no area is set, in which case the on-filter output gets
                            // 0 as its second input.
                            var filter2 = 0;

                            // The OR filter is made only for a real area and only after the AND
                            // filter was confirmed.
                            if (options.AreaIndex > 0 && filterCreated) {
                                filter2 = CreateOrFilter(options.AreaIndex, trans, options.BlocklockName);
                                filterCreated = CheckIfFilterCreated(trans, filter2);
                            }

                            if (filterCreated) {
                                // The output takes whichever pool entry the dictionary enumerates
                                // first. If the pool is empty, the indexing throws and the catch
                                // rolls everything back.
                                rasOFilOutID = CreateOnFilterOutput(filter1, filter2, trans,
                                    unconfiguredOutputs.ToArray()[0].Key, options.BlocklockName);

                                // The output helper returns the slot id it was given, so this
                                // check confirms that a row now exists at that slot.
                                filterCreated = CheckIfOutputCreated(trans, rasOFilOutID);

                                if (filterCreated) {
                                    // The slot is removed only after the output is confirmed, so
                                    // the next output step draws a different entry.
                                    unconfiguredOutputs.Remove(
                                        unconfiguredOutputs.ToArray()[0].Key);

                                    // The report uses the same generated name that
                                    // CreateOnFilterOutput gave the output.
                                    createdElements.OutputsCreated.Add(
                                        string.Format(StringLookup.Lookup(653573736),
                                            CultureResources.GetString("on_filter"),
                                            CultureResources.GetString("stext_output"),
                                            rasOFilOutID, CreateName(options.BlocklockName, CultureResources.GetString("on_filter"))));
                                }
                            }
                        }

                        var offFilterId = 0;

                        // The off filter depends only on the area index and runs whenever the
                        // chain is still intact, even when the keypad block did not run.
                        if (filterCreated) {
                            offFilterId = CreateOffFilter(options.AreaIndex, rasOFilOutID, trans, options.BlocklockName);
                            filterCreated = CheckIfFilterCreated(trans, offFilterId);
                        }

                        // Stays 0 when there is no unset delay. CreateExtraFilter then leaves out
                        // its delay-linked properties, and CreateDoorOpenFilter receives 0.
                        var extraFilter = 0;

                        // An unset delay above 0 adds three steps: a default filter, a
                        // not-energized filter built on it, and a delay output driven by that
                        // filter.
                        if (options.UnsetDelay > 0) {
                            var filter2 = 0;

                            if (filterCreated) {
                                // The default filter has only constant properties, and its id
                                // becomes the first input of the not-energized filter.
                                filter2 = CreateDefaultFilter(trans, options.BlocklockName);
                                filterCreated = CheckIfFilterCreated(trans, filter2);
                            }

                            var filter3 = 0;

                            if (filterCreated) {
                                // Links the default filter id with the area index; the resulting
                                // id drives the delay output.
                                filter3 = CreateNotEnergizedFilter(options.AreaIndex, trans, options.BlocklockName, filter2);
                                filterCreated = CheckIfFilterCreated(trans, filter3);
                            }

                            if (filterCreated) {
                                // The unset delay itself is passed in and stored on the output.
                                // Like the on-filter output, it takes the first free pool slot.
                                extraFilter = CreateExtraFilterOutput(options.AreaIndex, filter3, options.UnsetDelay, trans,
                                    unconfiguredOutputs.ToArray()[0].Key, options.BlocklockName);

                                filterCreated = CheckIfOutputCreated(trans, extraFilter);

                                if (filterCreated) {
                                    // Releasing the slot after confirmation keeps the locked
                                    // reporting output below from taking the same id.
                                    unconfiguredOutputs.Remove(
                                        unconfiguredOutputs.ToArray()[0].Key);

                                    createdElements.OutputsCreated.Add(
                                        string.Format(StringLookup.Lookup(653573736),
                                            CultureResources.GetString("extra_filter"),
                                            CultureResources.GetString("stext_output"),
                                            extraFilter, CreateName(options.BlocklockName, CultureResources.GetString("extra_filter"))));
                                }
                            }
                        }

                        // The ids below keep their 0 start values for every step the chain skips,
                        // and later steps that take them as arguments receive 0.
                        var filter3Id = 0;
                        var lockFilter = 0;
                        var filter4 = 0;
                        var lockOutId = 0;
                        var filterLock = 0;
                        var outputId = 0;
                        var enableExtendedDelayTimeFilter = 0;

                        if (filterCreated) {
                            // Combines the area, the on-filter output id and the delay output id;
                            // the delay-linked properties are added only when both the delay and
                            // that id are above 0.
                            filter3Id = CreateExtraFilter(options.AreaIndex, options.UnsetDelay, rasOFilOutID, extraFilter, trans, options.BlocklockName);
                            filterCreated = CheckIfFilterCreated(trans, filter3Id);
                        }

                        if (filterCreated) {
                            // Its id becomes the third input of the secured filter.
                            lockFilter = CreateDoorOpenFilter(options.AreaIndex, options.UnsetDelay, options.OutputIndex, extraFilter, trans, options.BlocklockName);
                            filterCreated = CheckIfFilterCreated(trans, lockFilter);
                        }

                        if (filterCreated) {
                            // The secured filter joins the off filter, the extra filter and the
                            // door open filter. Its id feeds both common filters and the user's
                            // lock output at the end.
                            filter4 = CreateSecuredFilter(offFilterId, filter3Id, lockFilter, trans, options.BlocklockName);
                            filterCreated = CheckIfFilterCreated(trans, filter4);
                        }

                        if (filterCreated) {
                            // The common filter pairs the keyswitch zone index with the secured
                            // filter. Its id is the first link of the locked reporting output.
                            lockOutId = CreateCommonFilter(options.KeyswitchZoneIndex, filter4, trans, options.BlocklockName);
                            filterCreated = CheckIfFilterCreated(trans, lockOutId);
                        }

                        if (filterCreated) {
                            // Built from the same inputs as the previous filter and differing from
                            // it only in one flag, its description and its name; its id is the
                            // second link of that output.
                            filterLock = CreateCommonFilterSrs(options.KeyswitchZoneIndex, filter4, trans, options.BlocklockName);
                            filterCreated = CheckIfFilterCreated(trans, filterLock);
                        }

                        if (filterCreated) {
                            // The set-confirm filter is keyed to the area alone, and its id is
                            // written into the user's set-confirm output below.
                            enableExtendedDelayTimeFilter = CreateSetConfirmFilter(options.AreaIndex, trans, options.BlocklockName);
                            filterCreated = CheckIfFilterCreated(trans, enableExtendedDelayTimeFilter);
                        }

                        if (filterCreated) {
                            // A third pool slot is taken here, so with both optional outputs
                            // above, Create uses up to three free slots.
                            outputId = CreateLockedReportingOutput(lockOutId, filterLock, trans,
                                unconfiguredOutputs.ToArray()[0].Key, options.BlocklockName);

                            // Whether this output was confirmed does not gate the set-confirm step
                            // just below, but it does decide the commit.
                            filterCreated = CheckIfOutputCreated(trans, outputId);

                            if (filterCreated) {
                                unconfiguredOutputs.Remove(
                                    unconfiguredOutputs.ToArray()[0].Key);

                                // The reported name is built from a fixed English label, while the
                                // output row itself is named from a different fixed label in
                                // CreateLockedReportingOutput.
                                createdElements.OutputsCreated.Add(
                                    string.Format(StringLookup.Lookup(653573736),
                                        CultureResources.GetString("locked_report_online_filter"),
                                        CultureResources.GetString("stext_output"),
                                        outputId, CreateName(options.BlocklockName, "Locked Reporting Online Filter")));
                            }

                            if (options.SetConfirmOutputIndex > 0) {
                                // Points the user's existing set-confirm output at the set-confirm
                                // filter made above.
                                var id = UpdateSetConfirmOutput(options.SetConfirmOutputIndex, enableExtendedDelayTimeFilter, trans, options.BlocklockName);

                                // The report chooses its text by whether a non-empty name came
                                // back, in the same way as the zone steps.
                                createdElements.OutputsCreated.Add(
                                    !id.IsNullOrEmpty()
                                        ? string.Format(StringLookup.Lookup(653573665),
                                            CultureResources.GetString("set_confirm_output"),
                                            options.SetConfirmOutputIndex, id)
                                        : string.Format(StringLookup.Lookup(653573665),
                                            CultureResources.GetString("set_confirm_output"),
                                            CultureResources.GetString("stext_output"),
                                            options.SetConfirmOutputName));
                            }
                        }

                        #endregion

                        // Only a chain whose every check passed reaches the remote-setting step
                        // and the commit. Otherwise the transaction is disposed uncommitted and
                        // success is not set here.
                        if (filterCreated) {
                            #region Remote Sec

                            if (options.SetUnsetZoneIndex > 0) {
                                // The return zone links the keypad as its input and the locked
                                // reporting output as its filter, so it can only be made after
                                // that output exists.
                                var id = CreateRasRtnZone(options.SetUnsetZoneIndex, trans, options.AreaIndex, options.BlocklockName, options.KeypadId, outputId);

                                createdElements.ZonesCreated.Add(
                                    !id.IsNullOrEmpty()
                                        ? string.Format(StringLookup.Lookup(653573736),
                                            CultureResources.GetString("ras_rtn_zone"),
                                            CultureResources.GetString("stext_card_reader"),
                                            options.SetUnsetZoneIndex, id)
                                        : string.Format(StringLookup.Lookup(653573665),
                                            CultureResources.GetString("ras_rtn_zone"),
                                            CultureResources.GetString("stext_card_reader"),
                                            options.SetUnsetZoneName));
                            }

                            // The user's lock output always gets the secured filter here, and this
                            // step runs only when the chain succeeded.
                            var id1 = UpdateOutputForBlocklock(options.OutputIndex, filter4, trans, options.BlocklockName);

                            createdElements.OutputsCreated.Add(
                                !id1.IsNullOrEmpty()
                                    ? string.Format(StringLookup.Lookup(653573736),
                                        CultureResources.GetString("lockout_output"),
                                        CultureResources.GetString("stext_output"),
                                        options.OutputIndex, id1)
                                    : string.Format(StringLookup.Lookup(653573665),
                                        CultureResources.GetString("lockout_output"),
                                        CultureResources.GetString("stext_output"),
                                        options.OutputName));

                            #endregion

                            // The commit is the last database action, so none of the earlier
                            // writes last unless every step above has succeeded.
                            trans.Commit();
                            createdElements.success = true;
                        }
                    } catch (Exception) {
                        // Undoes all zone, filter and output writes made so far, then tells the
                        // user through a modal warning. No exception leaves Create.
                        trans.Rollback();
                        MessageBox.Show(
                            StringLookup.Lookup(653573724)
                            + CultureResources.GetString("lockout_output")
                            + StringLookup.Lookup(653573804) + Environment.NewLine
                            + Environment.NewLine
                            + StringLookup.Lookup(653573795) + Environment.NewLine
                            + Environment.NewLine
                            + StringLookup.Lookup(653572548),
                            StringLookup.Lookup(653572201),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                }
            }

            // Partly filled lists are possible here, since report lines are added as each step
            // finishes.
            return createdElements;
        }

        /// <summary>
        /// Returns the generated zone name when the zone is new, or an empty string when an
        /// existing zone is rewritten; Create uses that difference to choose its report text. The
        /// me argument is the zone index and creator is the area index.
        /// </summary>
        private string CreateCbZone(int me, IDbTransaction trans, int creator, string formName) {
            using (var cmd = trans.Connection.CreateCommand()) {
                cmd.Transaction = trans;
                // An id of 0 means no zone row exists at this index yet, which chooses the insert
                // path.
                var id = GetDeviceId(me, cmd, zonesDev);

                string message;

                if (id == 0) {
                    // The insert path sets only these values and passes zone type 9 to
                    // PrepareInsertZone.
                    var properties = new Dictionary<string, object> {
                        {StringLookup.Lookup(653567624), 0},
                        {StringLookup.Lookup(653567724), 0},
                        {StringLookup.Lookup(653567646), 0},
                        {StringLookup.Lookup(653567164), 1},
                        {StringLookup.Lookup(653572475), CreateName(formName, "CB Zone")}
                    };

                    // The message is taken from the properties dictionary so that it matches the
                    // name written to the row.
                    message = properties[StringLookup.Lookup(653572475)].ToString();

                    PrepareInsertZone(me, cmd, 9, properties);
                } else {
                    // The update path starts from the defaults for zone type 9, so any of the
                    // existing zone's settings that are not overridden here are reset to those
                    // defaults.
                    var properties = GetDefaultValuesForZoneType(9);
                    properties[StringLookup.Lookup(653567724)] = 0;
                    properties[StringLookup.Lookup(653567624)] = 0;
                    properties.Add(StringLookup.Lookup(653567646), 0);
                    properties[StringLookup.Lookup(653567164)] = 1;

                    // The update is limited to this panel and this zone index.
                    var conditions = new Dictionary<string, int> {
                        {StringLookup.Lookup(653572426), panelId},
                        {StringLookup.Lookup(653572441), me}
                    };

                    message = string.Empty;

                    PrepareUpdateCommandForItem(cmd, properties, conditions, zonesDev);
                }

                // One execution serves both paths, because each prepare call only loads the
                // command.
                cmd.ExecuteNonQuery();

                DeviceDataAccess.DeleteDevice(panelId, ATSDevices.ZONE, me, cmd);

                // The id is read again because on the insert path it was 0 before the row existed,
                // and the area assignment needs the real id.
                id = GetDeviceId(me, cmd, zonesDev);

                // Assigns the zone to the area passed as creator.
                SetAreasZonesAssign(cmd, id, creator);

                return message;
            }
        }

        /// <summary>
        /// Follows the same insert-or-update pattern as CreateCbZone, but also stores the keypad id
        /// as input and the locked reporting output id as filter, so both must exist before this
        /// runs.
        /// </summary>
        private string CreateRasRtnZone(int me, IDbTransaction trans, int creator, string formName, int input, int filter) {
            using (var cmd = trans.Connection.CreateCommand()) {
                cmd.Transaction = trans;
                var id = GetDeviceId(me, cmd, zonesDev);

                string message;

                if (id == 0) {
                    var properties = new Dictionary<string, object> {
                        {StringLookup.Lookup(653567624), 1},
                        {StringLookup.Lookup(653567724), 2},
                        {StringLookup.Lookup(653567646), 1},
                        {StringLookup.Lookup(653567333), 2},
                        {StringLookup.Lookup(653567344), input},
                        {StringLookup.Lookup(653573412), filter},
                        {StringLookup.Lookup(653567164), 1},
                        {StringLookup.Lookup(653572475), CreateName(formName, "RAS RTN Zone")}
                    };

                    message = properties[StringLookup.Lookup(653572475)].ToString();

                    PrepareInsertZone(me, cmd, 9, properties);
                } else {
                    // As in CreateCbZone, the update path starts from the type 9 defaults and
                    // overrides them with the same values the insert path uses.
                    var properties = GetDefaultValuesForZoneType(9);
                    properties[StringLookup.Lookup(653567624)] = 1;
                    properties[StringLookup.Lookup(653567724)] = 2;
                    properties.Add(StringLookup.Lookup(653567646), 1);
                    properties.Add(StringLookup.Lookup(653567333), 2);
                    properties.Add(StringLookup.Lookup(653567344), input);
                    properties.Add(StringLookup.Lookup(653573412), filter);
                    properties[StringLookup.Lookup(653567164)] = 1;

                    var conditions = new Dictionary<string, int> {
                        {StringLookup.Lookup(653572426), panelId},
                        {StringLookup.Lookup(653572441), me}
                    };

                    message = string.Empty;

                    PrepareUpdateCommandForItem(cmd, properties, conditions, zonesDev);
                }

                cmd.ExecuteNonQuery();

                DeviceDataAccess.DeleteDevice(panelId, ATSDevices.ZONE, me, cmd);

                id = GetDeviceId(me, cmd, zonesDev);

                SetAreasZonesAssign(cmd, id, creator);

                return message;
            }
        }

        /// <summary>
        /// Writes the output into the deviceId slot chosen by the caller and returns that same id.
        /// Here me is the common filter id and input is the SRS common filter id.
        /// </summary>
        private int CreateLockedReportingOutput(int me, int input, IDbTransaction trans, int deviceId, string formName) {
            InsertOutput(trans, deviceId, new Dictionary<string, object> {
                {StringLookup.Lookup(653574087), CreateName(formName, "Red On Output")},
                {StringLookup.Lookup(653574130), me},
                {StringLookup.Lookup(653574143), 3},
                {StringLookup.Lookup(653573380), input}
            });
            return deviceId;
        }

        /// <summary>
        /// Returns the id that CreateFilter gives back; Create checks that id before using it. Here
        /// me is the RAS id.
        /// </summary>
        private int CreateAndFilter(int me, IDbTransaction trans, string formName) {
            var properties = new Dictionary<string, object> {
                {StringLookup.Lookup(653572208), CreateName(formName, "AND Filter")},
                {StringLookup.Lookup(653572186), 3},
                {StringLookup.Lookup(653572258), me},
                {StringLookup.Lookup(653572239), 17},
                {StringLookup.Lookup(653572248), 0},
                {StringLookup.Lookup(653572335), false},
                {StringLookup.Lookup(653567983), CultureResources.GetString("locked_monitoring_action_filter")}
            };
            return CreateFilter(trans, properties);
        }

        /// <summary>
        /// Built like the AND filter but keyed to the area index, with different constant values
        /// and description.
        /// </summary>
        private int CreateOrFilter(int me, IDbTransaction trans, string formName) {
            var properties = new Dictionary<string, object> {
                {StringLookup.Lookup(653572208), CreateName(formName, "OR Filter")},
                {StringLookup.Lookup(653572186), 2},
                {StringLookup.Lookup(653572258), me},
                {StringLookup.Lookup(653572239), 1},
                {StringLookup.Lookup(653572248), 0},
                {StringLookup.Lookup(653572335), false},
                {StringLookup.Lookup(653567983), CultureResources.GetString("lock_monitoring_action_filter")}
            };
            return CreateFilter(trans, properties);
        }

        /// <summary>
        /// Stores the AND filter id and the optional OR filter id, 0 when absent, on the output in
        /// the caller's slot, and returns that slot id.
        /// </summary>
        private int CreateOnFilterOutput(int me, int input, IDbTransaction trans, int deviceId, string formName) {
            InsertOutput(trans, deviceId, new Dictionary<string, object> {
                {StringLookup.Lookup(653574087), CreateName(formName, CultureResources.GetString("on_filter"))},
                {StringLookup.Lookup(653574130), me},
                {StringLookup.Lookup(653574143), 1},
                {StringLookup.Lookup(653573567), 15},
                {StringLookup.Lookup(653573380), input}
            });
            return deviceId;
        }

        /// <summary>
        /// Same shape as CreateCommonFilterSrs; the two differ only in the boolean flag, which is
        /// false here, and in their name and description.
        /// </summary>
        private int CreateCommonFilter(int me, int input, IDbTransaction trans, string formName) {
            var properties = new Dictionary<string, object> {
                {StringLookup.Lookup(653572208), CreateName(formName, "COMMON Filter")},
                {StringLookup.Lookup(653572186), 8},
                {StringLookup.Lookup(653572258), input},
                {StringLookup.Lookup(653572239), 1},
                {StringLookup.Lookup(653572248), 1},
                {StringLookup.Lookup(653572335), false},
                {StringLookup.Lookup(653573507), 1},
                {StringLookup.Lookup(653573611), me},
                {StringLookup.Lookup(653573616), 1},
                {StringLookup.Lookup(653573569), 0},
                {StringLookup.Lookup(653573584), false},
                {StringLookup.Lookup(653567983), CultureResources.GetString("common_filter_for_outputs_that_use_buzzer_or_strobe_for_samsung_11th_or_vista")}
            };
            return CreateFilter(trans, properties);
        }

        /// <summary>
        /// The flag set to true here is the only stored value that differs from CreateCommonFilter.
        /// </summary>
        private int CreateCommonFilterSrs(int me, int input, IDbTransaction trans, string formName) {
            var properties = new Dictionary<string, object> {
                {StringLookup.Lookup(653572208), CreateName(formName, "COMMON Filter SRS")},
                {StringLookup.Lookup(653572186), 8},
                {StringLookup.Lookup(653572258), input},
                {StringLookup.Lookup(653572239), 1},
                {StringLookup.Lookup(653572248), 1},
                {StringLookup.Lookup(653572335), false},
                {StringLookup.Lookup(653573507), 1},
                {StringLookup.Lookup(653573611), me},
                {StringLookup.Lookup(653573616), 1},
                {StringLookup.Lookup(653573569), 0},
                {StringLookup.Lookup(653573584), true},
                {StringLookup.Lookup(653567983), CultureResources.GetString("common_filter_srs")}
            };
            return CreateFilter(trans, properties);
        }

        /// <summary>
        /// Replaces whatever output row holds deviceId: it starts from the defaults for that slot,
        /// overrides them with the given properties, deletes any existing row, then inserts a fresh
        /// one. The parameter named conn is the transaction.
        /// </summary>
        private void InsertOutput(IDbTransaction conn, int deviceId, Dictionary<string, object> properties) {
            using (var cmd = conn.Connection.CreateCommand()) {
                cmd.Transaction = conn;
                IDictionary<string, object> dictionary = new Dictionary<string, object>();
                // The empty dictionary made on the line above is replaced at once by the slot
                // defaults.
                dictionary = GetOutputsDefaults(deviceId, cmd);

                // Remove then Add lets the caller's values replace defaults with the same key and
                // adds any keys the defaults lack.
                foreach (var property in properties) {
                    if (dictionary.ContainsKey(property.Key)) dictionary.Remove(property.Key);

                    dictionary.Add(property.Key, property.Value);
                }

                // Deleting the old row first means the insert cannot leave two rows for the same
                // panel and slot.
                if (CheckIfOutputCreated(cmd.Transaction, deviceId)) {
                    cmd.CommandText = SqlCommandBuilder.BuildDeleteSQLCommand(outputDev.TableName,
                        $"flagPanel = {panelId} and flagKeyField = {deviceId}");
                    cmd.ExecuteNonQuery();
                }

                // Clears any parameters left on the command by the earlier calls that used it, so
                // that only the insert's own parameters are bound.
                cmd.Parameters.Clear();
                InsertSQLBuilder(cmd, dictionary, outputDev.TableName);

                cmd.ExecuteNonQuery();

                // Runs after the insert, with the same panel, device kind and slot id, like the
                // zone helpers after their writes.
                DeviceDataAccess.DeleteDevice(panelId, ATSDevices.OUTPUT, deviceId, cmd);
            }
        }

        /// <summary>
        /// Keyed only to the area index passed as port; its name text comes from a string lookup
        /// rather than a literal.
        /// </summary>
        private int CreateOffFilter(int port, int deviceId, IDbTransaction trans, string formName) {
            var properties = new Dictionary<string, object> {
                {StringLookup.Lookup(653572208), CreateName(formName, StringLookup.Lookup(653572160))},
                {StringLookup.Lookup(653572186), 2},
                {StringLookup.Lookup(653572258), port},
                {StringLookup.Lookup(653572239), 61},
                {StringLookup.Lookup(653572248), 1},
                {StringLookup.Lookup(653572335), false},
                {StringLookup.Lookup(653567983), CultureResources.GetString("door_is_secure_and_the_system_is_off_normal")}
            };
            return CreateFilter(trans, properties);
        }

        /// <summary>
        /// Builds three linked condition groups from the area index (used twice) and the on-filter
        /// output id. A fourth group, linked to the delay output, is added only when both the delay
        /// and that output id are above 0; with an unset delay of 0 the filter has three groups.
        /// </summary>
        private int CreateExtraFilter(int port, int delay, int filter, int cbId, IDbTransaction trans, string formName) {
            var properties = new Dictionary<string, object> {
                {StringLookup.Lookup(653572208), CreateName(formName, StringLookup.Lookup(653573213))},
                {StringLookup.Lookup(653572186), 2},
                {StringLookup.Lookup(653572258), port},
                {StringLookup.Lookup(653572239), 1},
                {StringLookup.Lookup(653572248), 0},
                {StringLookup.Lookup(653572335), false},
                {StringLookup.Lookup(653573507), 2},
                {StringLookup.Lookup(653573611), port},
                {StringLookup.Lookup(653573616), 4},
                {StringLookup.Lookup(653573569), 1},
                {StringLookup.Lookup(653573584), false},
                {StringLookup.Lookup(653573200), 7},
                {StringLookup.Lookup(653573304), filter},
                {StringLookup.Lookup(653573253), 1},
                {StringLookup.Lookup(653573270), 0},
                {StringLookup.Lookup(653573349), false},
                {StringLookup.Lookup(653567983), CultureResources.GetString("extra_filter_that_allows_door_and_tamper_to_be_used_to_activate_setup_menu_when_the_10st_is_an_alarm")}
            };

            // Here cbId is the delay output id, which stays 0 whenever its step did not run.
            if (delay > 0 && cbId > 0) {
                properties[StringLookup.Lookup(653573330)] = 7;
                properties[StringLookup.Lookup(653570874)] = cbId;
                properties[StringLookup.Lookup(653570823)] = 1;
                properties[StringLookup.Lookup(653570832)] = false;
            }

            return CreateFilter(trans, properties);
        }

        /// <summary>
        /// All stored values are constants apart from the generated name, so the arguments do not
        /// change the filter it makes.
        /// </summary>
        private int CreateDoorOpenFilter(int port, int delay, int output, int filter, IDbTransaction trans, string formName) {
            var properties = new Dictionary<string, object> {
                {StringLookup.Lookup(653572208), CreateName(formName, StringLookup.Lookup(653570915))},
                {StringLookup.Lookup(653572186), 2},
                {StringLookup.Lookup(653572258), 0},
                {StringLookup.Lookup(653572239), 14},
                {StringLookup.Lookup(653572248), 0},
                {StringLookup.Lookup(653572335), false},
                {StringLookup.Lookup(653573507), 2},
                {StringLookup.Lookup(653573611), 0},
                {StringLookup.Lookup(653573616), 24},
                {StringLookup.Lookup(653573569), 0},
                {StringLookup.Lookup(653573584), false},
                {StringLookup.Lookup(653567983), CultureResources.GetString("dummy")}
            };
            return CreateFilter(trans, properties);
        }

        /// <summary>
        /// Writes the off filter id, the extra filter id and the door open filter id into three
        /// condition slots. Its result is the secured filter that guards the lock output.
        /// </summary>
        private int CreateSecuredFilter(int port, int input, int filter, IDbTransaction trans, string formName) {
            var properties = new Dictionary<string, object> {
                {StringLookup.Lookup(653572208), CreateName(formName, StringLookup.Lookup(653570896))},
                {StringLookup.Lookup(653572186), 8},
                {StringLookup.Lookup(653572258), port},
                {StringLookup.Lookup(653572239), 1},
                {StringLookup.Lookup(653572248), 0},
                {StringLookup.Lookup(653572335), false},
                {StringLookup.Lookup(653573507), 8},
                {StringLookup.Lookup(653573611), input},
                {StringLookup.Lookup(653573616), 1},
                {StringLookup.Lookup(653573569), 0},
                {StringLookup.Lookup(653573584), false},
                {StringLookup.Lookup(653573200), 8},
                {StringLookup.Lookup(653573304), filter},
                {StringLookup.Lookup(653573253), 1},
                {StringLookup.Lookup(653573270), 0},
                {StringLookup.Lookup(653573349), false},
                {StringLookup.Lookup(653567983), CultureResources.GetString("readers_are_secure")}
            };
            return CreateFilter(trans, properties);
        }

        /// <summary>
        /// Every value is a constant apart from the generated name, so each blocklock gets its own
        /// copy of the same filter.
        /// </summary>
        private int CreateDefaultFilter(IDbTransaction conn, string formName) {
            var properties = new Dictionary<string, object> {
                {StringLookup.Lookup(653572208), CreateName(formName, StringLookup.Lookup(653570951))},
                {StringLookup.Lookup(653572186), 2},
                {StringLookup.Lookup(653572258), 0},
                {StringLookup.Lookup(653572239), 4},
                {StringLookup.Lookup(653572248), 0},
                {StringLookup.Lookup(653572335), false},
                {StringLookup.Lookup(653573507), 2},
                {StringLookup.Lookup(653573611), 0},
                {StringLookup.Lookup(653573616), 34},
                {StringLookup.Lookup(653573569), 0},
                {StringLookup.Lookup(653573584), false},
                {StringLookup.Lookup(653573200), 2},
                {StringLookup.Lookup(653573304), 0},
                {StringLookup.Lookup(653573253), 29},
                {StringLookup.Lookup(653573270), 0},
                {StringLookup.Lookup(653573349), false},
                {StringLookup.Lookup(653573330), 2},
                {StringLookup.Lookup(653570874), 0},
                {StringLookup.Lookup(653570823), 19},
                {StringLookup.Lookup(653570832), false},
                {StringLookup.Lookup(653567983), CultureResources.GetString("the_filter_that_will_be_used_if_no_filter_is_assigned_in_maps")}
            };
            return CreateFilter(conn, properties);
        }

        /// <summary>
        /// Puts the default filter id in the first slot and the area index, passed as input, in the
        /// third slot.
        /// </summary>
        private int CreateNotEnergizedFilter(int input, IDbTransaction conn, string formName, int filter) {
            var properties = new Dictionary<string, object> {
                {StringLookup.Lookup(653572208), CreateName(formName, StringLookup.Lookup(653571016))},
                {StringLookup.Lookup(653572186), 8},
                {StringLookup.Lookup(653572258), filter},
                {StringLookup.Lookup(653572239), 1},
                {StringLookup.Lookup(653572248), 0},
                {StringLookup.Lookup(653572335), false},
                {StringLookup.Lookup(653573507), 2},
                {StringLookup.Lookup(653573611), 0},
                {StringLookup.Lookup(653573616), 52},
                {StringLookup.Lookup(653573569), 1},
                {StringLookup.Lookup(653573584), false},
                {StringLookup.Lookup(653573200), 2},
                {StringLookup.Lookup(653573304), input},
                {StringLookup.Lookup(653573253), 1},
                {StringLookup.Lookup(653573270), 0},
                {StringLookup.Lookup(653573349), false},
                {StringLookup.Lookup(653567983), CultureResources.GetString("period")}
            };
            return CreateFilter(conn, properties);
        }

        /// <summary>
        /// Stores the not-energized filter id as input and the unset delay, passed as creator, on
        /// the output in the caller's slot, and returns that slot id.
        /// </summary>
        private int CreateExtraFilterOutput(int me, int input, int creator, IDbTransaction trans, int deviceId, string formName) {
            InsertOutput(trans, deviceId, new Dictionary<string, object> {
                {StringLookup.Lookup(653574087), CreateName(formName, CultureResources.GetString("extra_filter"))},
                {StringLookup.Lookup(653574130), input},
                {StringLookup.Lookup(653574143), false},
                {StringLookup.Lookup(653570623), creator}
            });
            return deviceId;
        }

        /// <summary>
        /// Sets two values to 1 on the RAS row for this panel and RAS id; input (the area index) is
        /// not used.
        /// </summary>
        private void UpdateRasInput(int me, int input, IDbTransaction trans) {
            using (var cmd = trans.Connection.CreateCommand()) {
                cmd.Transaction = trans;
                var properties = new Dictionary<string, object> { {StringLookup.Lookup(653570568), 1}, {StringLookup.Lookup(653570576), 1 } };

                var conditions = new Dictionary<string, int> {{StringLookup.Lookup(653572426), panelId},{StringLookup.Lookup(653572441), me }};
                PrepareUpdateCommandForItem(cmd, properties, conditions, rasDev);

                cmd.ExecuteNonQuery();

                // Called after the update with the COMM_CARD device kind, in the same way the zone
                // and output helpers call it after their own writes.
                DeviceDataAccess.DeleteDevice(panelId, ATSDevices.COMM_CARD, me, cmd);
            }
        }
    }
}
