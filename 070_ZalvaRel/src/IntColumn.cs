/// <summary>
/// Column of 32-bit integers: WriteXml writes the reader's Int32 at the ordinal as a typed XML
/// value, ReadXml parses it back as a boxed int, and ReadInt returns the same value unboxed.
/// </summary>
internal sealed class IntColumn : ColumnBase {
    internal IntColumn(string name) : base(name, null, false) {
    }

    internal override void WriteXml(System.Data.IDataReader reader, System.Xml.XmlWriter writer, int ordinal) {
        writer.WriteValue(reader.GetInt32(ordinal));
    }

    internal override object ReadXml(System.Xml.XmlReader reader) {
        return reader.ReadContentAsInt();
    }

    internal int ReadInt(System.Data.IDataReader reader, int ordinal) {
        return reader.GetInt32(ordinal);
    }
}
