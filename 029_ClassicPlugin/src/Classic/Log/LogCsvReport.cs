using System;
using System.IO;
using ZalvaRel.Export;
using UdPluginApi;
using Classic.Config;

namespace Classic.Log
{
    /// <summary>
    /// Writes the log report as CSV. Each Write call emits one record, so the filter summary lines
    /// come before the column header and the data rows.
    /// </summary>
    public class LogCsvReport : LogReport
    {
        public LogCsvReport()
            : base()
        { }

        public override string DefaultExt
        {
            get { return ".csv"; }
        }

        public override string Filter
        {
            get
            {
                return "CSV Files (.csv)|*.csv|All Files (*.*)|*.*";
            }
        }

        /// <summary>
        /// Creates or overwrites Data.FileName. The order is report header, export date, panel
        /// name, the active filters, column names, then one row per entry in Lst.
        /// </summary>
        public override void Generate()
        {
            CsvWriter cw;
            // The using block disposes the writer, and with it the file, even if a Write throws
            // partway through.
            using (TextWriter wr = File.CreateText(Data.FileName))
            {
                // Create text file headers
                cw = new CsvWriter(wr);
                cw.Write(CultureResources.GetString("RPT_HEADER"));
                cw.Write(string.Format(CultureResources.GetString("RPT_EXPORT_DATE"), CultureResources.GetString("EXPORT_DATE"), DateTime.Now));
                cw.Write(CultureResources.GetString("RPT_PANEL_NAME") + " : " + Data.PanelName);

                cw.Write(CultureResources.GetString("RPT_FILTERS"));
                // Equal start and end dates are taken to mean that no date filter is set, so the
                // report shows the localized "ALL" text instead of a range.
                string filterDate = (Data.StartDate == Data.EndDate) ? CultureResources.GetString("ALL") : string.Format("from {0} to {1}", Data.StartDate, Data.EndDate);
                cw.Write(CultureResources.GetString("RPT_DATE") + " : " + filterDate);
                // A null, empty or whitespace-only filter value counts as unfiltered and prints as
                // "ALL". The same rule applies to event type and source below.
                string filterType = string.IsNullOrWhiteSpace(Data.EventBufferType) ? CultureResources.GetString("ALL") : Data.EventBufferType;
                cw.Write(CultureResources.GetString("RPT_EVT_BUFFER_TYPE") + " : " + filterType);

                string filterEvent = string.IsNullOrWhiteSpace(Data.EventType) ? CultureResources.GetString("ALL") : Data.EventType;
                cw.Write(CultureResources.GetString("RPT_EVT_TYPE") + " : " + filterEvent);

                string filterSource = string.IsNullOrWhiteSpace(Data.EventSrc) ? CultureResources.GetString("ALL") : Data.EventSrc;
                cw.Write(CultureResources.GetString("RPT_EVT_ORIGIN") + " : " + filterSource);

                // Write result
                // Header lines
                cw.Write(new string[] { "Id", CultureResources.GetString("COL_UPLOADDATE"), CultureResources.GetString("COL_EVENTTYPE"), CultureResources.GetString("COL_EVENT_BUFFER_TYPE"), CultureResources.GetString("COL_EVENTDATE"), CultureResources.GetString("COL_EVENTDATA") });

                // Write data

                long id = 0;
                // Ids are numbered from 1 in list order. They are not taken from the grid, so they
                // always run 1..Lst.Count.
                foreach (LogReportItem item in Lst)
                {
                    id++;
                    // The upload date keeps its full date and time, while the event date is cut to
                    // the short date of the current culture.
                    cw.Write(new string[] { id.ToString(), item.UploadDate.ToString(), item.LogType, item.EventType, item.EventDate.ToShortDateString(), item.EventData });
                }
            }
        }
    }
}
