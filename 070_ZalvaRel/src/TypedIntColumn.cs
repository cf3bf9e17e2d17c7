/// <summary>
/// Int32 column that also carries a TableDefinition, fixed at construction and returned by
/// GetValueType; it writes and reads values exactly as a plain integer column does.
/// </summary>
internal sealed class TypedIntColumn : ColumnBase {
    internal TypedIntColumn(string name, TableDefinition valueType) : base(name, null, false) {
        this.valueType = valueType;
    }

    internal override TableDefinition GetValueType() {
        return valueType;
    }

    internal override void WriteXml(System.Data.IDataReader reader, System.Xml.XmlWriter writer, int ordinal) {
        writer.WriteValue(reader.GetInt32(ordinal));
    }

    internal override object ReadXml(System.Xml.XmlReader reader) {
        return reader.ReadContentAsInt();
    }

    private readonly TableDefinition valueType;
}
