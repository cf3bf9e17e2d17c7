// The other half of InvertedWalkTest (its report rows) and the report builder its callers name
// (InvertedWalkTest's report file, CommandControlReporter's section), which no part holds: written from
// their callers. The file is the report's XML (the control sends it as ContentType.Xml); the section is
// built from it with the tags the reporter's other sections use.
using System.IO;
using System.Xml;
using System.Xml.Linq;
using IXRIREL.Config;
using ZalvaRel.Html;

namespace IXRIREL.CommandControl
{
    internal sealed partial class InvertedWalkTest
    {
        private sealed partial class ReportRow
        {
            /// <summary>
            /// One element per area: its number, whether it passed, the time it took and its text.
            /// </summary>
            internal void Write(XmlWriter writer)
            {
                writer.WriteStartElement("area");
                writer.WriteAttributeString("id", XmlConvert.ToString(areaId));
                writer.WriteAttributeString("passed", XmlConvert.ToString(passed));
                writer.WriteAttributeString("duration", XmlConvert.ToString(duration));
                writer.WriteString(text);
                writer.WriteEndElement();
            }
        }
    }

    internal static class ReportBuilder
    {
        /// <summary>
        /// The test's report as XML (InvertedWalkTest.WriteReport).
        /// </summary>
        internal static byte[] GetReportXml(this InvertedWalkTest source)
        {
            using (var memory = new MemoryStream())
            {
                // Disposing the writer flushes it; only then does memory hold the whole document.
                using (XmlWriter writer = XmlWriter.Create(memory, new XmlWriterSettings()))
                {
                    source.WriteReport(writer);
                }

                return memory.ToArray();
            }
        }

        /// <summary>
        /// The diagnostic report's section: a heading, then one row per area with its text, its
        /// result and the time it took.
        /// </summary>
        internal static void GenerateInvertedWalkTestReportHtml(InvertedWalkTest source, Html html)
        {
            XDocument report;
            using (var memory = new MemoryStream(GetReportXml(source)))
            {
                report = XDocument.Load(memory);
            }

            html.AddTag<H1>(string.Empty, string.Empty, CultureResources.GetString("InvertedWalkTestReport"));
            foreach (XElement area in report.Root.Elements())
            {
                var div = html.AddTag<Div>(string.Empty, "report_line_row", string.Empty);
                div.AddTag<Span>(string.Empty, "report_line_item", (string)area.Attribute("id") + " " + area.Value);
                div.AddTag<Span>(string.Empty, "report_condition", CultureResources.GetString((bool)area.Attribute("passed") ? "Passed" : "Failed"));
                div.AddTag<Span>(string.Empty, "report_line_item", XmlConvert.ToTimeSpan((string)area.Attribute("duration")).ToString());
            }
        }
    }
}
