/*
 * Column that carries only a name, with no row set and a false flag. Both XML methods throw
 * NotSupportedException, so its values must be supplied another way.
 */
using System;
using System.Data;
using System.Xml;

internal sealed class PlaceholderColumn : ColumnBase
{
    internal PlaceholderColumn(string name) : base(name, null, false)
    {
    }

    internal override void WriteXml(IDataReader dataReader, XmlWriter writer, int ordinal)
    {
        throw new NotSupportedException();
    }

    internal override object ReadXml(XmlReader reader)
    {
        throw new NotSupportedException();
    }
}
