using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace BraleNix.Log {

    public partial class LogControl {

        sealed partial class EventTypeItem {
            /// <summary>
            /// The catalog classifier of the entry.
            /// </summary>
            internal string GetKey() {
                return key;
            }
        }

        /// <summary>
        /// Draws the event column: the catalog icon of the event's classifier (the sub-item's Tag),
        /// then the event name to its right.
        /// </summary>
        void DrawEventSubItem(DrawListViewSubItemEventArgs e) {
            Rectangle rect = e.Bounds;
            int imageSize = rect.Height - 2;
            Image eventIcon = EventTextCatalog.GetImage(e.SubItem.Tag as string);

            e.Graphics.DrawImage(eventIcon,
                new Rectangle(rect.Left + 2, rect.Top + 1, imageSize, imageSize),
                new Rectangle(0, 0, eventIcon.Width, eventIcon.Height),
                GraphicsUnit.Pixel);

            TextRenderer.DrawText(e.Graphics,
                e.SubItem.Text,
                e.SubItem.Font,
                new Rectangle(rect.Left + imageSize + 4, rect.Top, rect.Width - imageSize - 4, rect.Height),
                e.SubItem.ForeColor,
                TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Writes the markup report: the header, then one Line element per event, styled with the
        /// color of its event type.
        /// </summary>
        void DoExport(ReportParameters parameters) {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(parameters.FileName, settings)) {
                writer.WriteStartElement("Report");
                writer.WriteAttributeString("Panel", parameters.PanelName);
                writer.WriteAttributeString("From", parameters.RangeFrom);
                writer.WriteAttributeString("To", parameters.RangeTo);
                writer.WriteAttributeString("Utc", parameters.DeviceUtc);

                ExportMarkupHeader(writer, DateTime.Now.ToString());

                foreach (int id in parameters.Ids) {
                    var line = GetExportString(id, deviceNameResolver.LookupDeviceName);
                    writer.WriteStartElement("Line");
                    writer.WriteAttributeString("Color", GetRtfColorCode(EventTextCatalog.GetEventText(line.Key)));
                    writer.WriteString(line.Value);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one semicolon-separated line per event.
        /// </summary>
        void DoExportToCsv(ReportParameters parameters) {
            using (StreamWriter writer = new StreamWriter(parameters.FileName, false, Encoding.UTF8)) {
                foreach (int id in parameters.Ids) {
                    writer.WriteLine(GetExportString(id, deviceNameResolver.LookupDeviceName).Value);
                }
            }
        }
    }
}
