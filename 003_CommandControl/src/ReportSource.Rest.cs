// The rest of ReportSource (its result entry's XML), which no part holds: written from
// ReportSource.WriteReport, which writes each entry inside the report's root element.
using System.Globalization;
using System.Xml;

internal sealed partial class ReportSource
{
    private sealed partial class ResultEntry
    {
        /// <summary>
        /// One walk-test result: the zone, whether it passed, how long it took and its text.
        /// </summary>
        internal void Write(XmlWriter writer)
        {
            writer.WriteStartElement("result");
            writer.WriteAttributeString("id", id.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("passed", XmlConvert.ToString(passed));
            writer.WriteAttributeString("duration", XmlConvert.ToString(duration));
            writer.WriteString(text ?? string.Empty);
            writer.WriteEndElement();
        }
    }
}
