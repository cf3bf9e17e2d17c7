/*
 * Writes a binary column to XML as base64 and reads it back into a byte array, copying through an
 * 8-byte buffer in both directions.
 */
using System.Data;
using System.IO;
using System.Xml;
using ZalvaRel;

internal sealed class BinaryColumnDefinition : ColumnDefinition {
	internal BinaryColumnDefinition(string name, IntegerIterator counter, bool nullable) : base(name, counter, nullable) {
	}

	internal override void WriteXml(IDataReader reader, XmlWriter writer, int column) {
		var buffer = new byte[8];
		long read;
		long offset = 0L;
		// GetBytes returns how many bytes it copied, and 0 at the end, so offset moves forward by
		// each chunk until the value is used up.
		while ((read = reader.GetBytes(column, offset, buffer, 0, buffer.Length)) > 0L) {
			writer.WriteBase64(buffer, 0, (int)read);
			offset += read;
		}
	}

	internal override object ReadXml(XmlReader reader) {
		using (var stream = new MemoryStream()) {
			var buffer = new byte[8];
			int read;
			while ((read = reader.ReadContentAsBase64(buffer, 0, buffer.Length)) > 0)
				stream.Write(buffer, 0, read);
			return stream.ToArray();
		}
	}
}
