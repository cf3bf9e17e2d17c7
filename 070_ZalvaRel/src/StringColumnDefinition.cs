/*
 * Converts string columns to and from XML text. When the process is not user-interactive, each
 * char that is not valid in XML is replaced with '?' before writing, while valid surrogate pairs
 * are kept. Interactive runs write the value unchanged.
 */
using System;
using System.Data;
using System.Xml;
using ZalvaRel;

internal sealed class StringColumnDefinition : ColumnDefinition {
	internal StringColumnDefinition(string name, IntegerIterator counter, bool nullable) : base(name, counter, nullable) {
	}

	internal override void WriteXml(IDataReader reader, XmlWriter writer, int column) {
		if (!Environment.UserInteractive) {
			var characters = reader.GetString(column).ToCharArray();
			for (int index = 0; index < characters.Length; index++) {
				if (index + 1 < characters.Length && XmlConvert.IsXmlSurrogatePair(characters[index + 1], characters[index]))
					index++;
				else if (!XmlConvert.IsXmlChar(characters[index]))
					characters[index] = '?';
			}
			writer.WriteValue(new string(characters));
			return;
		}
		writer.WriteValue(reader.GetString(column));
	}

	internal override object ReadXml(XmlReader reader) {
		return reader.ReadContentAsString();
	}
}
