using System;
using System.Windows.Forms;
using System.Collections.Generic;
using UdPluginApi;
using Classic.Config;

namespace Classic.Log
{
    /// <summary>
    /// One grid row as it is shown in the report.
    /// </summary>
    public class LogReportItem
    {
        public DateTime UploadDate;
        public string EventType;
        public string LogType;
        public DateTime EventDate;
        public string EventData;
    }

    /// <summary>
    /// Describes the report: the output file, the panel, and the active filters. The dates are kept
    /// as display strings, not DateTime values.
    /// </summary>
    public class LogReportData
    {
        public string FileName;
        public string PanelName;
        public string StartDate;
        public string EndDate;
        public string EventType;
        public string EventSrc;
        public string EventBufferType;

        public string UploadDate;
    }

    /// <summary>
    /// Base for the report formats. Fill Lst and Data first, then call Generate. DefaultExt and
    /// Filter feed a save-file dialog.
    /// </summary>
    public abstract class LogReport
    {
        public List<LogReportItem> Lst;
        public LogReportData Data;
        
        public abstract string DefaultExt
        {
            get;
        }

        public abstract string Filter
        {
            get;
        }

        public abstract void Generate();

        /// <summary>
        /// Lst and Data are never null after construction.
        /// </summary>
        public LogReport()
        {
            Lst = new List<LogReportItem>();
            Data = new LogReportData();
        }

        /// <summary>
        /// Replaces Lst with the grid rows in display order and returns false when the grid has no
        /// rows. A null cell becomes DateTime.MinValue or an empty string through Convert. A
        /// non-date value throws.
        /// </summary>
        public bool LoadData(DataGridView view)
        {
            Lst.Clear();
            foreach (DataGridViewRow row in view.Rows)
            {
                LogReportItem item = new LogReportItem();
                item.UploadDate = Convert.ToDateTime(row.Cells[0].Value);
                item.LogType = Convert.ToString(row.Cells[1].Value);
                item.EventType = Convert.ToString(row.Cells[2].Value);
                // Column 4 holds the event date and column 3 holds the event data, so the grid's
                // column order matters here.
                item.EventDate = Convert.ToDateTime(row.Cells[4].Value);
                item.EventData = Convert.ToString(row.Cells[3].Value);
                Lst.Add(item);
            }
            return Lst.Count > 0;
        }
    }
}
