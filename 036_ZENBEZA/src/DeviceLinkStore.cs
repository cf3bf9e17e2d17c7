/*
 * Reads and writes per-slot integer values for one device, then reconciles the records of a
 * configuration against the database. GetSlotValues folds query rows into at most two values per
 * slot index. SaveSlotValues writes each present value back as its own row, so a slot round-trips
 * as up to two rows. It then makes several passes over the records whose keys the database returns
 * for the configuration, handing the ids it finds or creates to FunctionSlot for settings and
 * links.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvaRel.Extensions;

internal sealed partial class DeviceLinkStore : DeviceMappingEditor
{
    protected override string Title => Resources2.GetDoorOpen_ImgLocation();

    protected override bool IsEditable => false;

    /// <summary>
    /// Rows arrive in query order as (index, value) pairs. The first value for an index creates the
    /// entry with High null, a second value fills High, and any later rows for that index are
    /// dropped. Example: rows (3,10), (3,20), (3,30) give one entry for index 3 holding 10 with
    /// High 20. A device with no rows yields an empty dictionary.
    /// </summary>
    protected override IDictionary<int, SlotValues> GetSlotValues(IDbCommand command, int deviceId)
    {
        var result = new Dictionary<int, SlotValues>();
        // Only the connection of the given command is used; a separate command is created here and
        // disposed at the end.
        using (var cmd = command.Connection.CreateCommand())
        {
            cmd.CommandText = StringTable.GetString2(908981343);
            cmd.AddParameter(StringTable.GetString2(908981272), DbType.Int32).Value = deviceId;
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    int index = reader.GetInt32(0);
                    int value = reader.GetInt32(1);
                    SlotValues values;
                    if (!result.TryGetValue(index, out values))
                    {
                        values = new SlotValues(index, value, null);
                        result.Add(index, values);
                    }
                    else if (!values.High.HasValue)
                    {
                        values.High = value;
                    }
                }
            }
        }
        return result;
    }

    protected override void SaveSlotValues(IDbCommand command, int configurationId, int deviceId, IDictionary<int, SlotValues> slotValues, IDictionary<int, AccessRecord> records)
    {
        // A null slot map ends the save before any statement runs, so the record passes below are
        // skipped as well.
        if (slotValues == null)
        {
            return;
        }
        using (var cmd = command.Connection.CreateCommand())
        {
            cmd.CommandText = StringTable.GetString2(908981294);
            cmd.AddParameter(StringTable.GetString2(908981272), DbType.Int32).Value = deviceId;
            cmd.ExecuteNonQuery();

            cmd.Parameters.Clear();
            cmd.CommandText = StringTable.GetString2(908981724);
            cmd.AddParameter(StringTable.GetString2(908981272), DbType.Int32).Value = deviceId;
            var indexParam = cmd.AddParameter(StringTable.GetString2(908981693), DbType.Int32);
            var valueParam = cmd.AddParameter(StringTable.GetString2(908981569), DbType.Int32);
            // The statement is prepared once and re-executed with new parameter values. Each slot
            // writes one row for each of Low and High that has a value, so a slot with neither
            // writes nothing.
            cmd.Prepare();
            foreach (var slot in slotValues.Values)
            {
                indexParam.Value = slot.Index;
                if (slot.Low.HasValue)
                {
                    valueParam.Value = slot.Low.Value;
                    cmd.ExecuteNonQuery();
                }
                if (slot.High.HasValue)
                {
                    valueParam.Value = slot.High.Value;
                    cmd.ExecuteNonQuery();
                }
            }

            var existingIds = new HashSet<int>();
            cmd.Parameters.Clear();
            cmd.CommandText = StringTable.GetString2(908981585);
            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = configurationId;
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    existingIds.Add(reader.GetInt32(0));
                }
            }

            var updatedIds = new HashSet<int>();
            var foundIds = new Dictionary<int, int>();
            cmd.CommandText = StringTable.GetString2(908981982);
            cmd.Parameters.Clear();
            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = configurationId;
            var recordParam = cmd.AddParameter(StringTable.GetString2(908904167), DbType.Int32);
            // Only records whose dictionary key was returned above are looked up, and each lookup
            // passes the record's GetId rather than its key. A result is kept only when it is a
            // boxed Int32, and foundIds.Add throws if two such records share a GetId.
            foreach (var pair in records.Where(x => existingIds.Contains(x.Key)))
            {
                recordParam.Value = pair.Value.GetId();
                object result = cmd.ExecuteScalar();
                if (result != DBNull.Value && result != null && result is int)
                {
                    foundIds.Add(pair.Value.GetId(), (int)result);
                }
            }
            FunctionSlot.WriteSettings(cmd, configurationId, foundIds, false);
            FunctionSlot.WriteLinks(cmd, configurationId, foundIds);

            var missingIds = new HashSet<int>();
            cmd.Parameters.Clear();
            cmd.CommandText = StringTable.GetString2(908981857);
            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = configurationId;
            var countParam = cmd.AddParameter(StringTable.GetString2(908904167), DbType.Int32);
            // Each id read from the database is used as a key into records, so records must
            // contain all of them or the indexer throws. Convert.ToInt32 turns a null scalar into
            // 0, which counts as missing like any count at or below zero.
            foreach (int id in existingIds)
            {
                countParam.Value = records[id].GetId();
                if (Convert.ToInt32(cmd.ExecuteScalar()) <= 0)
                {
                    missingIds.Add(id);
                }
            }

            var createdIds = new Dictionary<int, int>(missingIds.Count);
            cmd.Parameters.Clear();
            cmd.CommandText = StringTable.GetString2(908982260);
            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = configurationId;
            var insertParam = cmd.AddParameter(StringTable.GetString2(908904167), DbType.Int32);
            // createdIds is keyed by the record's GetId, although missingIds holds dictionary
            // keys; the scalar is taken as the new row's id.
            foreach (int id in missingIds)
            {
                insertParam.Value = records[id].GetId();
                int newId = Convert.ToInt32(cmd.ExecuteScalar());
                createdIds.Add(records[id].GetId(), newId);
            }

            cmd.Parameters.Clear();
            cmd.CommandText = StringTable.GetString2(908982016);
            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = configurationId;
            var linkParam = cmd.AddParameter(StringTable.GetString2(908980364), DbType.Int32);
            var keyParam = cmd.AddParameter(StringTable.GetString2(908904167), DbType.Int32);
            // Example: a record under key 5 with GetId 50 and no match gets new id 901, so this
            // runs with 50 and 901. If a row is affected, 50 joins updatedIds and the last pass
            // runs for it.
            foreach (var pair in createdIds)
            {
                keyParam.Value = pair.Key;
                linkParam.Value = pair.Value;
                if (cmd.ExecuteNonQuery() >= 1)
                {
                    updatedIds.Add(pair.Key);
                }
            }
            FunctionSlot.WriteSettings(cmd, configurationId, createdIds, true);

            cmd.Parameters.Clear();
            cmd.CommandText = StringTable.GetString2(908980380);
            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = configurationId;
            var updateParam = cmd.AddParameter(StringTable.GetString2(908904167), DbType.Int32);
            foreach (int id in updatedIds)
            {
                updateParam.Value = id;
                cmd.ExecuteNonQuery();
            }
        }
    }
}
