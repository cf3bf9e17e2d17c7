// The rest of InvertedWalkTestControl, written from its callers: a report line writes itself into the
// report (WriteReport), and DeviceTestReporter makes the report the control sends as its file.
using System.Globalization;
using System.Linq;
using System.IO;
using System.Xml;

sealed partial class InvertedWalkTestControl
{
    private sealed partial class ReportEntry
    {
        /// <summary>
        /// One element per tested input: its number, whether it passed, the seconds it took and its
        /// caption.
        /// </summary>
        internal void SetXmlRecord(XmlWriter writer)
        {
            writer.WriteStartElement("ReportEntry");
            writer.WriteAttributeString("number", number.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("passed", passed ? "true" : "false");
            writer.WriteAttributeString("duration", ((int)duration.TotalSeconds).ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("caption", caption ?? string.Empty);
            writer.WriteEndElement();
        }
    }
}

/// <summary>
/// The inverted walk test's report (InvertedWalkTestControl, CommandControlReporter).
/// </summary>
internal static partial class DeviceTestReporter
{
    /// <summary>
    /// The control's report as an XML document.
    /// </summary>
    internal static byte[] CreateReport(InvertedWalkTestControl control)
    {
        using (var memory = new MemoryStream())
        {
            // Disposing the writer flushes it; only then does memory hold the whole document.
            using (XmlWriter writer = XmlWriter.Create(memory, new XmlWriterSettings()))
            {
                control.WriteReport(writer);
            }

            return memory.ToArray();
        }
    }
}

internal static partial class DeviceTestReporter
{
    /// <summary>
    /// Adds the control's report to a diagnostic report: one line per tested input, with its
    /// number, whether it passed, the seconds it took and its caption.
    /// </summary>
    internal static void AddToReport(InvertedWalkTestControl control, ZalvaRel.Html.Html html)
    {
        var document = new XmlDocument();
        using (var stream = new MemoryStream(CreateReport(control)))
        {
            document.Load(stream);
        }

        foreach (XmlElement entry in document.DocumentElement.ChildNodes.OfType<XmlElement>())
        {
            ZalvaRel.Html.Div row = html.AddTag<ZalvaRel.Html.Div>(string.Empty, "box", string.Empty);
            row.AddTag<ZalvaRel.Html.Span>(string.Empty, entry.GetAttribute("passed") == "true" ? "state_result_on" : "state_result_off",
                string.Join(" ", entry.GetAttribute("number"), entry.GetAttribute("duration"), entry.GetAttribute("caption")));
        }
    }
}
