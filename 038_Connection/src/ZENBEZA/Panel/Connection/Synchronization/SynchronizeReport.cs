using System;

namespace ZENBEZA.Panel.Connection.Synchronization
{
    public enum RecordChangedStatus
    {
        /// <summary>
        /// Both the database and panel records are marked normal.
        /// </summary>
        Normal = 0x00,
        /// <summary>
        /// The database contains changes that are not uploaded to the panel.
        /// </summary>
        Database = 0x01,
        /// <summary>
        /// The panel contains changes that are not downloaded to the database.
        /// </summary>
        Panel = 0x02,
        /// <summary>
        /// The database and panel are not in sync, but may or may not have the same record.
        /// </summary>
        Both = Database | Panel,
    }

    /// <summary>
    /// Per-record sync status of one record type between the database and the panel.
    /// </summary>
    public class SynchronizeReport
    {
        private readonly int m_recordType;
        private readonly RangeArray<RecordChangedStatus> m_recordList;

        internal SynchronizeReport(int recordType, RangeArray<RecordChangedStatus> recordList)
        {
            m_recordType = recordType;
            m_recordList = recordList;
        }

        public int RecordType { get { return m_recordType; } }

        /// <summary>
        /// Counts MaxRangeExclusive as included, so with min 0 and max 9 the count is 10, matching
        /// the inclusive loop in GetItems.
        /// </summary>
        public int Count
        {
            get
            {
                // A report without a record list is treated as empty.
                if (m_recordList == null)
                    return 0;

                return m_recordList.MaxRangeExclusive - m_recordList.MinRangeInclusive + 1;
            }
        }

        /// <summary>
        /// Returns one item per index from min to max, both ends included; item position is index
        /// minus min.
        /// </summary>
        public SynchronizeReportItem[] GetItems()
        {
            if (m_recordList == null)
                return new SynchronizeReportItem[0];

            SynchronizeReportItem[] items = new SynchronizeReportItem[Count];
            for (int i = m_recordList.MinRangeInclusive; i <= m_recordList.MaxRangeExclusive; i++)
                items[i - m_recordList.MinRangeInclusive] = new SynchronizeReportItem(i, m_recordList[i]);

            return items;
        }
    }

    public struct SynchronizeReportItem
    {
        private readonly int m_index;
        private readonly RecordChangedStatus m_status;

        internal SynchronizeReportItem(int index, RecordChangedStatus status)
        {
            m_index = index;
            m_status = status;
        }

        public int Index { get { return m_index; } }

        public RecordChangedStatus Status { get { return m_status; } }
    }
}
