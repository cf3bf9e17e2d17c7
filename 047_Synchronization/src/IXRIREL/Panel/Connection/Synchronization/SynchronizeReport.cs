// Joined from the EvteTix connection (014 Synchronization/SynchronizeReport.cs, itself from BraleNix 006) into the IXRIREL family;
// IXRIREL.Panel.Connection1.cs, which also declares RecordChangedStatus, can't compile (db, ControlPort exist nowhere).
using System;

namespace IXRIREL.Panel.Connection.Synchronization
{
    /// <summary>
    /// Defines synchronization states.
    /// </summary>
    public enum RecordChangedStatus
    {
        /// <summary>Record does not need synchronization.</summary>
        Normal = 0,

        /// <summary>Record does not exist in the panel.</summary>
        Database = 1,

        /// <summary>
        /// Record does not exist in the database or is different
        /// enough to require deletion first.
        /// </summary>
        Panel = 2,

        /// <summary>
        /// Record must be deleted first then added at the appropriate index.
        /// </summary>
        Both = 3,
        // 001's synchronisation report: a record only the panel has (added), one only the
        // database has (deleted) and one both changed (modified).
        A = Panel,
        D = Database,
        M = Both
    }

    /// <summary>
    /// Defines the reason why a panel database needs to be synchronized
    /// with its database.  Each instance provides reporting on the
    /// differences between each side (panel and database).
    /// </summary>
    public class SynchronizeReport
    {
        /// <summary>
        /// Caller-defined record type, kept unchanged and returned by RecordType.
        /// </summary>
        private readonly int _type;
        /// <summary>
        /// Inclusive range of record states; null means there are no differences.
        /// </summary>
        private readonly ChangeRange<RecordChangedStatus> _block;

        internal SynchronizeReport(int type, ChangeRange<RecordChangedStatus> block)
        {
            _type = type;
            _block = block;
        }

        /// <summary>
        /// Obtains the user defined record type set when this instance was created.
        /// </summary>
        public int RecordType
        {
            get { return _type; }
        }

        /// <summary>
        /// Obtains the number of records represented in this instance.
        /// </summary>
        public int Count
        {
            get
            {
                if (null == _block)
                {
                    return 0;
                }

                // Start and Stop are both inclusive, so Start 5 and Stop 7 give a count of 3.
                return _block.Stop - _block.Start + 1;
            }
        }

        /// <summary>
        /// Obtains the list of reports describing the differences found.
        /// </summary>
        /// <returns>returns object array of reports</returns>
        public SynchronizeReportItem[] GetItems()
        {
            // A null range yields an empty array, never null.
            if (null == _block)
            {
                return new SynchronizeReportItem[0];
            }

            SynchronizeReportItem[] items = new SynchronizeReportItem[Count];
            for (int i = _block.Start; i <= _block.Stop; i++)
            {
                // Each item keeps the panel storage index, while the array position is offset from
                // Start.
                items[i - _block.Start] = new SynchronizeReportItem(i, _block[i]);
            }

            return items;
        }
    }

    /// <summary>
    /// Reports an individual record's differences.
    /// </summary>
    public struct SynchronizeReportItem
    {
        /// <summary>
        /// Panel storage index of the record, not its position in the report array.
        /// </summary>
        private readonly int _index;
        private readonly RecordChangedStatus _state;

        internal SynchronizeReportItem(int index, RecordChangedStatus state)
        {
            _index = index;
            _state = state;
        }

        /// <summary>
        /// Obtains the panel storage index the synchronize operation will work with.
        /// </summary>
        public int Index
        {
            get { return _index; }
        }

        /// <summary>
        /// Obtains the differences found between the panel and the database for
        /// this record.
        /// </summary>
        public RecordChangedStatus Status
        {
            get { return _state; }
        }
    }
}
