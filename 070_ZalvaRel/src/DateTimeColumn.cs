/*
 * Column type that writes a row's DateTime value into XML and reads it back, turning empty element
 * content into DBNull.
 */
using System;
using System.Data;
using System.Xml;
using ZalvaRel;

internal sealed class DateTimeColumn : ColumnDefinition
{
    internal DateTimeColumn(string name, IntegerIterator rows, bool flag) : base(name, rows, flag)
    {
    }

    internal override void WriteXml(IDataReader dataReader, XmlWriter writer, int ordinal)
    {
        writer.WriteValue(dataReader.GetDateTime(ordinal));
    }

    internal override object ReadXml(XmlReader reader)
    {
        string text = reader.ReadContentAsString();
        if (!string.IsNullOrEmpty(text))
        {
            // RoundtripKind keeps the UTC, local or unspecified kind carried by the text.
            return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
        }
        return DBNull.Value;
    }
}
