/*
 * Writes the report list as an indented HTML-like XML document to Data.FileName. Generate opens a
 * StreamWriter it owns and wraps it in an XmlWriter that leaves the stream open, so the finally
 * block is what closes the file. The document holds a shaded title table from
 * WriteStartCellColored, a table with the export time, panel name and filter values, a column
 * header table, and then a table of numbered rows built with ColorData. Empty filter fields in
 * Data are overwritten with the localized ALL text as a side effect.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Data;
using System.Text;
using UdPluginApi;
using SYTELOR.Config;

namespace SYTELOR.Log
{
    public class LogHtmlReport : LogReport
    {
        public LogHtmlReport()
            :base()
        { }

        public override string DefaultExt
        {
            get { return "html"; }
        }

        public override string Filter
        {
            get
            {
                return "HTML Files (.html)|*.html|All Files (*.*)|*.*";
            }
        }

        public override void Generate()
        {
            // Created before the try so that the finally block can dispose it; if this constructor
            // throws, nothing is left open.
            StreamWriter fs = new StreamWriter(Data.FileName);
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = ("\t");
                // With CloseOutput false, closing the XmlWriter does not close fs, which the
                // finally block disposes.
                settings.CloseOutput = false;

                // Write out HTML
                XmlWriter wr = XmlWriter.Create(fs, settings);
                // The argument true writes standalone="yes" in the XML declaration.
                wr.WriteStartDocument(true);

                // Html start
                wr.WriteStartElement("html");

                // Star all filters cell defined with a background color
                WriteStartCellColored(wr, CultureResources.GetString("RPT_HEADER"));
                // This table stays open until the third end call after the row loop.
                wr.WriteStartElement("table");
                wr.WriteElementString("caption", CultureResources.GetString("RPT_HEADER"));
                wr.WriteElementString("span", string.Format(CultureResources.GetString("RPT_EXPORT_DATE"), CultureResources.GetString("EXPORT_DATE"), DateTime.Now));
                wr.WriteElementString("span", CultureResources.GetString("RPT_PANEL_NAME") + " : " + Data.PanelName);

                wr.WriteElementString("span", CultureResources.GetString("RPT_FILTERS"));
                string filterDate = string.Empty;
                // Equal start and end strings mean no date range was chosen.
                if (Data.StartDate == Data.EndDate)
                {
                    filterDate = CultureResources.GetString("ALL");
                }
                else
                {
                    filterDate = string.Format("from {0} to {1}", Data.StartDate, Data.EndDate);
                }
                wr.WriteElementString("span", CultureResources.GetString("RPT_DATE") + " : " + filterDate);
                // Equals is called on the field, so it must not be null; an empty value is
                // replaced in Data itself and stays replaced after Generate returns.
                if (Data.EventBufferType.Equals(string.Empty))
                {
                    Data.EventBufferType = CultureResources.GetString("ALL");
                }
                wr.WriteElementString("span", CultureResources.GetString("RPT_EVT_BUFFER_TYPE") + " : " + Data.EventBufferType);
                // Same in-place replacement as above, for the event type filter.
                if (Data.EventType.Equals(string.Empty))
                {
                    Data.EventType = CultureResources.GetString("ALL");
                }
                wr.WriteElementString("span", CultureResources.GetString("RPT_EVT_TYPE") + " : " + Data.EventType);
                if (Data.EventSrc.Equals(string.Empty))
                {
                    Data.EventSrc = CultureResources.GetString("ALL");
                }
                wr.WriteElementString("span", CultureResources.GetString("RPT_EVT_ORIGIN") + " : " + Data.EventSrc);

                // Write result
                // Start result cell
                wr.WriteStartElement("td");
                // The attribute is written on this td element itself.
                wr.WriteAttributeString("cellpadding", "1px");

                int id = 0;

                // Table header
                wr.WriteStartElement("table");
                wr.WriteStartElement("tr");
                wr.WriteElementString("td", "Id");
                wr.WriteElementString("td", CultureResources.GetString("COL_UPLOADDATE"));
                wr.WriteElementString("td", CultureResources.GetString("COL_EVENTTYPE"));
                wr.WriteElementString("td", CultureResources.GetString("COL_EVENT_BUFFER_TYPE"));
                wr.WriteElementString("td", CultureResources.GetString("COL_EVENTDATE"));
                wr.WriteElementString("td", CultureResources.GetString("COL_EVENTDATA"));
                wr.WriteEndElement();

                // Closes the column header table; the data rows go into a separate table opened
                // next.
                wr.WriteEndElement();

                wr.WriteStartElement("table");

                // With no entries, the method closes the document and leaves here after the column
                // header. The finally block still disposes the file.
                if (Lst.Count==0)
                {
                    wr.WriteEndDocument();
                    wr.Flush();
                    wr.Close();
                    return;
                }

                // id counts from 1 and numbers rows in Lst order.
                foreach (LogReportItem item in Lst)
                {
                    id++;
                    // Data body rows tag
                    wr.WriteStartElement("tr");
                    wr.WriteElementString("td", id.ToString());
                    // Every data cell after Id goes through ColorData, so an empty value still
                    // produces a td with content.
                    ColorData(wr, item.UploadDate.ToString());
                    ColorData(wr, item.LogType); 
                    ColorData(wr, item.EventType);
                    ColorData(wr, item.EventDate.ToShortDateString());
                    ColorData(wr, item.EventData);
                    wr.WriteEndElement();
                }
                // Closes the rows table opened before the loop.
                wr.WriteEndElement();

                // Closes the td opened for the results.
                wr.WriteEndElement();

                // Closes the filter table opened after the title block.
                wr.WriteEndElement();


                // Html end
                wr.WriteEndElement();
                wr.WriteEndDocument();

                wr.Flush();
                wr.Close();
            }
            finally
            {
                fs.Dispose();
            }
        }

        /// <summary>
        /// Only an exactly empty string is replaced, by the single character with code 160; null
        /// passes unchanged to WriteElementString.
        /// </summary>
        private void ColorData(XmlWriter wr, string value)
        {
            if (value == string.Empty)
                value = Convert.ToString(Convert.ToChar(160));
            wr.WriteElementString("td", value);
        }

        /// <summary>
        /// Writes a self-contained table: a shaded row holding one ColorData cell, an empty row
        /// with only alignment attributes, then a td holding the value directly under the table.
        /// Every element opened here is closed here, so the caller's nesting is unchanged.
        /// </summary>
        private void WriteStartCellColored(XmlWriter wr, string value)
        {
            wr.WriteStartElement("table");
            wr.WriteStartElement("tr");
            // The same shade is set through two attribute names on the row.
            wr.WriteAttributeString("background-color", "#E0E0E0");
            wr.WriteAttributeString("bgcolor", "#E0E0E0");
            ColorData(wr, "");
            wr.WriteEndElement();
            wr.WriteStartElement("tr");
            wr.WriteAttributeString("align", "left");
            wr.WriteAttributeString("valign", "middle");
            wr.WriteEndElement();
            wr.WriteElementString("td", value);
            wr.WriteEndElement();
        }



        /// <summary>
        /// Streams content read from a LoaderStream at path into the current element as text, 1000
        /// bytes at a time, decoding each chunk as ASCII. A read of 0 bytes ends the loop, and the
        /// stream is disposed even if a write throws.
        /// </summary>
        private void ColorData(string path, XmlWriter wr)
        {
            LoaderStream l = new LoaderStream(path);
            try
            {
                byte[] buffer = new byte[1000];
                ASCIIEncoding a = new ASCIIEncoding();
                while (true)
                {
                    int count = l.Read(buffer, 0, buffer.Length);
                    if (count == 0)
                        break;
                    string s = a.GetString(buffer, 0, count);
                    wr.WriteValue(s);
                }
            }
            finally
            {
                l.Dispose();
            }
        }
    }
}
