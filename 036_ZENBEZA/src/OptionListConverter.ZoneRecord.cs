using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;

/// <summary>
/// OptionListConverter's halves its own files call but don't hold, written from their calls: ZoneRecord's
/// accessors (the names ConflictChecker calls them by) and Load (the panel's loop points from TBL_LPDC_LP_LINK),
/// and OptionQueryState, the state QueryOptions (OptionListConverter.QueryOptions.cs) matches records and devices with.
/// </summary>
internal abstract partial class OptionListConverter
{
    private sealed partial class ZoneRecord
    {
        /// <summary>The loop point's id (LPDC_LP_ID).</summary>
        internal int GetId()
        {
            return id;
        }

        /// <summary>The zone the loop point is on (LPDC_DPE_ID).</summary>
        internal int GetZone()
        {
            return zone;
        }

        /// <summary>The slot after it.</summary>
        internal int GetNextSlot()
        {
            return nextSlot;
        }

        /// <summary>The child device's id.</summary>
        internal int GetChildId()
        {
            return childId;
        }

        /// <summary>The slot before it.</summary>
        internal int GetPreviousSlot()
        {
            return previousSlot;
        }

        /// <summary>Whether it also holds the slot after its next one.</summary>
        internal bool IsLocked()
        {
            return isLocked;
        }

        internal int GetIndex()
        {
            return weight;
        }

        /// <summary>
        /// The panel's loop points; a null column reads as 0 (false for the lock).
        /// </summary>
        internal static IList<ZoneRecord> Load(IDbCommand command, int panelId)
        {
            IList<ZoneRecord> records = new List<ZoneRecord>();

            command.Parameters.Clear();
            command.CommandText =
                "select LPDC_LP_ID, LPDC_DPE_ID, PARENT_ID, CHILD_ID, NEXT_SLOT, PREVIOUS_SLOT, WEIGHT, LOCKED " +
                "from TBL_LPDC_LP_LINK where PANEL_ID=@panelId order by LPDC_LP_ID";
            command.AddParameter("@panelId", DbType.Int32).Value = panelId;

            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    ZoneRecord record = new ZoneRecord();
                    record.id = IntOrZero(reader, 0);
                    record.zone = IntOrZero(reader, 1);
                    record.parentId = IntOrZero(reader, 2);
                    record.childId = IntOrZero(reader, 3);
                    record.nextSlot = IntOrZero(reader, 4);
                    record.previousSlot = IntOrZero(reader, 5);
                    record.weight = IntOrZero(reader, 6);
                    record.isLocked = !reader.IsDBNull(7) && reader.GetBoolean(7);
                    records.Add(record);
                }
            }

            return records;
        }

        private static int IntOrZero(IDataReader reader, int column)
        {
            return reader.IsDBNull(column) ? 0 : reader.GetInt32(column);
        }
    }

    /// <summary>
    /// The converter, its checker and the loop point's range (its id and zone) for one QueryOptions run.
    /// </summary>
    private sealed class OptionQueryState
    {
        public OptionListConverter Owner;

        public ConflictChecker Checker;

        public KeyValuePair<int, int> Range;

        /// <summary>The record of the range's loop point.</summary>
        public bool Matches(ZoneRecord record)
        {
            return record.GetId() == Range.Key;
        }

        /// <summary>The devices on the range's zone.</summary>
        public bool Matches(ZoneDevice device)
        {
            return device.GetZone() == Range.Value;
        }
    }
}
