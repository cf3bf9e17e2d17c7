/*
 * Writes a report to an indented XML file through IBulkWriter calls that must come in order.
 * Write(name, time) writes the header, the embedded stylesheet and a Content block of device
 * details, leaving Report and Data open. Write() opens the result Content with one Name per field
 * and then opens ValueData. Write(reader) adds one row per call, Flush closes ValueData and
 * Content, and Cancel closes Data and Report and ends the document. Dispose releases the writer
 * and then the file stream.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using ZalvaRel.CustomReports;
using ZalvaRel.Extensions;

/// <summary>
/// カスタムレポートの出力を行うレポート出力クラスです。
/// </summary>
internal sealed class CustomReportXmlWriter : IBulkWriter, IDisposable
{
	private readonly ZalvaRel.CustomReports.IUdCustomReportsProvider provider;
	private readonly DeviceInfo deviceInfo;
	/// <summary>
	/// Field name and optional format string pairs; the i-th pair is matched to reader column i, so
	/// their order must follow the query's columns.
	/// </summary>
	private readonly IList<KeyValuePair<String, string>>item;

	private readonly Stream Stream;
	private readonly XmlWriter XmlWriter;

	/// <summary>
	/// カスタムレポートのレポート出力クラスです。
	/// </summary>
	/// <param name="provider">カスタムレポートのプロバイダ。</param>
	/// <param name="deviceInfo">デバイス情報。</param>
	/// <param name="path">出力先ファイルのパスです。</param>
	/// <param name="fields">フィールド（名称と書式のペア）。</param>
	internal CustomReportXmlWriter(IUdCustomReportsProvider provider, DeviceInfo deviceInfo, string path, IList<KeyValuePair<string, string>> fields)
	{
		this.provider = provider;
		this.deviceInfo = deviceInfo;
		this.item = fields;
		// File.Create overwrites any existing file at path.
		this.Stream = File.Create(path);
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		settings.IndentChars = "  ";
		this.XmlWriter = XmlWriter.Create(Stream, settings);
	}

	/// <summary>
	/// レポートの出力を開始します。
	/// </summary>
	/// <param name="name">名称。</param>
	/// <param name="creationTime">作成日時。</param>
	void IBulkWriter.Write(String name, DateTime creationTime)
	{
		// Passing true writes standalone="yes" in the XML declaration.
		this.XmlWriter.WriteStartDocument(true);
		this.XmlWriter.WriteDocType("Report", null, "Report.dtd", null);
		this.XmlWriter.WriteStartElement("Report");
		this.XmlWriter.WriteStartElement("Details");
		this.XmlWriter.WriteElementString("Title", name);
		this.XmlWriter.WriteStartElement("AppCryption");
		this.XmlWriter.WriteAttributeString("Appraisal", "SOR");
		this.XmlWriter.WriteAttributeString("dtd", "NEC_TELTELOR_MANAGER_SENSORREPORT|2.5");
		this.XmlWriter.WriteEndElement();
		this.XmlWriter.WriteStartElement("TemplateDocument");
		this.XmlWriter.WriteAttributeString("Version", "1.00");
		// The stylesheet is read whole and written as escaped character content of
		// TemplateDocument, not as markup.
		using (GZipReader resource = new GZipReader("Gallery_lights.xsl"))
		using (StreamReader reader = new StreamReader(resource, Encoding.UTF8))
		{
			this.XmlWriter.WriteString(reader.ReadToEnd());
		}
		this.XmlWriter.WriteEndElement();
		this.XmlWriter.WriteEndElement();
		this.XmlWriter.WriteStartElement("Data");
		this.XmlWriter.WriteElementString("Title", name);
		this.XmlWriter.WriteStartElement("Content");
		this.XmlWriter.WriteAttributeString("Name", "Content");
		this.XmlWriter.WriteAttributeString("DataSourceName", "Data");
		this.XmlWriter.WriteAttributeString("SelectQueryCommand", "Data");
		this.XmlWriter.WriteStartElement("DataSchema");
		this.XmlWriter.WriteElementString("Name", ResourceStrings.ResourceText06());
		this.XmlWriter.WriteElementString("Type", this.deviceInfo.GetDescription());
		this.XmlWriter.WriteEndElement();
		this.XmlWriter.WriteStartElement("DataSchema");
		this.XmlWriter.WriteElementString("Name", ResourceStrings.ResourceText07());
		this.XmlWriter.WriteElementString("Type", this.deviceInfo.GetDisplayModel());
		this.XmlWriter.WriteEndElement();
		this.XmlWriter.WriteStartElement("DataSchema");
		this.XmlWriter.WriteElementString("Name", ResourceStrings.ResourceText08());
		this.XmlWriter.WriteElementString("Type", this.deviceInfo.GetDisplayVersion());
		this.XmlWriter.WriteEndElement();
		this.XmlWriter.WriteStartElement("DataSchema");
		this.XmlWriter.WriteElementString("Name", ResourceStrings.ResourceText04());
		// ToString formats the time in the current culture.
		this.XmlWriter.WriteElementString("Type", creationTime.ToString());
		this.XmlWriter.WriteEndElement();
		this.XmlWriter.WriteEndElement();
	}

	/// <summary>
	/// レポートの結果データの出力（始め）を行います。
	/// </summary>
	void IBulkWriter.Write()
	{
		this.XmlWriter.WriteStartElement("Content");
		this.XmlWriter.WriteAttributeString("Name", "ResultSet");
		this.XmlWriter.WriteAttributeString("DataSourceName", "Data");
		this.XmlWriter.WriteAttributeString("SelectQueryCommand", "Data");
		this.XmlWriter.WriteStartElement("ResultData");
		this.XmlWriter.WriteStartElement("DataSchema");
		foreach (KeyValuePair<string, string> column in this.item)
		{
			this.XmlWriter.WriteElementString("Name", column.Key);
		}
		this.XmlWriter.WriteEndElement();
		this.XmlWriter.WriteEndElement();
		this.XmlWriter.WriteStartElement("ValueData");
	}

	/// <summary>
	/// レポートの結果データの出力を行います。
	/// </summary>
	/// <param name="reader">データリーダー。</param>
	void IBulkWriter.Write(IDataReader reader)
	{
		this.XmlWriter.WriteStartElement("DataSchema");
		Int32 index = 0;
		foreach (KeyValuePair<string, string> column in this.item)
		{
			// A database null becomes null; when the field has a format string the provider still
			// receives it and its result is what gets written.
			String value = !(reader.IsDBNull(index)) ? reader.GetValue(index).ToString() : null;
			if (column.Value != null)
			{
				value = this.provider.FormatValue(column.Value, value);
			}
			this.XmlWriter.WriteElementString("Type", value);
			index++;
		}
		this.XmlWriter.WriteEndElement();
	}

	/// <summary>
	/// レポートの結果データの出力（終り）を行います。
	/// </summary>
	void IBulkWriter.Flush()
	{
		// Closes ValueData and the result Content opened by Write().
		this.XmlWriter.WriteEndElement();
		this.XmlWriter.WriteEndElement();
	}

	/// <summary>
	/// レポートの出力を終了します。
	/// </summary>
	void IBulkWriter.Cancel()
	{
		this.XmlWriter.WriteEndElement();
		this.XmlWriter.WriteEndElement();
		this.XmlWriter.WriteEndDocument();
	}

	void IDisposable.Dispose()
	{
		// The writer is disposed first so its buffered output reaches the stream before the file
		// closes.
		this.XmlWriter.Dispose();
		this.Stream.Dispose();
		GC.SuppressFinalize(this);
	}
}
