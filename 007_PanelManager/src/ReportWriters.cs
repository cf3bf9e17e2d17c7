using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

/// <summary>
/// The import warnings as an XML report (IReportWriter for the "save warnings" choice).
/// </summary>
internal sealed class XmlReportWriter : IReportWriter
{
	public void WriteReport(Stream output, string caption, string header, string footer, IEnumerable<LogRecord> records)
	{
		using (XmlWriter writer = XmlWriter.Create(output, new XmlWriterSettings { Indent = true, CloseOutput = false }))
		{
			writer.WriteStartElement("report");
			writer.WriteAttributeString("caption", caption ?? string.Empty);
			writer.WriteElementString("header", header ?? string.Empty);
			foreach (KeyValuePair<string, IEnumerable<LogRecord>> group in LogRecord.GroupByCategory(records))
			{
				foreach (LogRecord record in group.Value)
				{
					writer.WriteStartElement("record");
					writer.WriteAttributeString("key", group.Key);
					writer.WriteElementString("category", record.GetCategory());
					writer.WriteElementString("file", record.GetFileName());
					writer.WriteElementString("message", record.GetMessage());
					writer.WriteElementString("title", record.GetFormattedTitle() ?? string.Empty);
					writer.WriteElementString("details", record.GetFormattedDetails() ?? string.Empty);
					writer.WriteElementString("url", record.GetDetailsUrl() ?? string.Empty);
					writer.WriteEndElement();
				}
			}
			writer.WriteElementString("footer", footer ?? string.Empty);
			writer.WriteEndElement();
		}
	}
}

/// <summary>
/// The import warnings as an HTML page, one table row a record.
/// </summary>
internal sealed class HtmlReportWriter : IReportWriter
{
	public void WriteReport(Stream output, string caption, string header, string footer, IEnumerable<LogRecord> records)
	{
		using (XmlWriter writer = XmlWriter.Create(output, new XmlWriterSettings { Indent = true, CloseOutput = false, OmitXmlDeclaration = true, Encoding = Encoding.UTF8 }))
		{
			writer.WriteStartElement("html");
			writer.WriteStartElement("head");
			writer.WriteElementString("title", caption ?? string.Empty);
			writer.WriteEndElement();
			writer.WriteStartElement("body");
			writer.WriteElementString("h1", caption ?? string.Empty);
			writer.WriteElementString("p", header ?? string.Empty);
			writer.WriteStartElement("table");
			writer.WriteAttributeString("border", "1");
			foreach (string fileName in LogRecord.SortedFileNames(records))
			{
				foreach (LogRecord record in records)
				{
					if (record.GetFileName() != fileName)
						continue;
					writer.WriteStartElement("tr");
					writer.WriteElementString("td", record.GetFileName());
					writer.WriteElementString("td", record.GetMessage());
					writer.WriteElementString("td", record.GetFormattedTitle() ?? string.Empty);
					writer.WriteElementString("td", record.GetFormattedDetails() ?? string.Empty);
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
			writer.WriteElementString("p", footer ?? string.Empty);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
	}
}
