using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using BraleNix.Utilities;

namespace BraleNix.PanelManager
{
	public partial class PanelManager
	{
		private sealed partial class MessageState
		{
			/// <summary> A stylesheet message becomes an import warning (its text is a LogRecord line). </summary>
			internal void OnMessageEncountered(object sender, XsltMessageEncounteredEventArgs e)
			{
				Items.Add(new LogRecord(e.Message));
			}
		}

		private sealed partial class ImportContext
		{
			/// <summary>
			/// Reads the file: a native backup of another product (its root names the source model in
			/// "model" and its firmware in "firmwareVersion") or a device file of this family.
			/// </summary>
			internal void LoadNativeData()
			{
				Document = Owner.ConvertNativeFile(InputStream, false, Warnings);
				XmlElement root = Document.DocumentElement;
				SourceNode = root.SelectSingleNode("model");
				XmlNode metadataModel = root.SelectSingleNode("/panel/Metadata/Model");
				XmlNode version = root.SelectSingleNode("firmwareVersion") ?? root.SelectSingleNode("/panel/Metadata/fwVersion")
					?? root.SelectSingleNode("/panel/Metadata/BaseVersion");
				SourceName = SourceNode != null ? SourceNode.InnerText : metadataModel != null ? metadataModel.InnerText : null;
				SourceInfo = version != null ? version.InnerText : null;
				int panelId;
				XmlNode panelNode = root.SelectSingleNode("panelIndex");
				PanelId = panelNode != null && int.TryParse(panelNode.InnerText, out panelId) ? panelId : -1;
			}
		}

		private sealed partial class ImportSession
		{
			/// <summary>
			/// Converts the file to this family's format with the template chosen in the dialog.
			/// </summary>
			internal void ConvertNativeData()
			{
				XPathDocument template = ImportDialog.GetSelectedTemplateDocument();
				if (template == null)
				{
					Context.Document = null;
					return;
				}
				Context.InputStream.Seek(0, SeekOrigin.Begin);
				XmlDocument converted = Context.Owner.ConvertNativeFile(Context.InputStream, true, Context.Warnings);
				using (MemoryStream input = new MemoryStream())
				using (MemoryStream output = new MemoryStream())
				{
					converted.Save(input);
					input.Seek(0, SeekOrigin.Begin);
					using (XmlWriter writer = XmlWriter.Create(output))
						new ConfigXmlWriter(template, input, writer, ImportDialog.SelectedFirmware)
							.WriteDocument(new Dictionary<string, string> { { "firmwareVersion", ImportDialog.SelectedFirmware } }, PanelModelData.GetHighestDatabaseVersion());
					output.Seek(0, SeekOrigin.Begin);
					XmlDocument document = new XmlDocument();
					document.Load(output);
					Context.Document = document;
				}
			}
		}
	}
}
