/*
 * Describes one database table as read from a configuration XML element: its name, an optional row
 * filter, identity, key and label columns, and a list of data columns. The constructor consumes
 * the element's children in order. A root table takes its first element as the identity column,
 * which also serves as its label. Other tables may start with an identity element followed by a
 * key element. The remaining children are dispatched by element name to column readers until an
 * end element is reached. Referenced tables are resolved through the config reader while reading,
 * and name lookups ignore case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using ZalvaRel;
using ZalvaRel.Templates;

internal sealed class TableDefinition
{
    private readonly bool isRoot;
    private readonly string tableName;
    private readonly IntegerIterator rows;
    private PlaceholderColumn identityColumn;
    private IntColumn keyColumn;
    private PlaceholderColumn labelColumn;
    private readonly List<ColumnBase> columns = new List<ColumnBase>();

    internal TableDefinition(bool isRoot, string tableName, IntegerIterator rows, XmlReader reader, ReportConfigReader config)
    {
        this.isRoot = isRoot;
        this.tableName = tableName;
        if (rows != null)
        {
            this.rows = rows;
        }
        if (isRoot)
        {
            ReadRootIdentity(reader);
        }
        else
        {
            ReadIdentityAndKey(reader);
        }
        ReadColumns(reader, config);
    }

    internal bool IsRoot()
    {
        return isRoot;
    }

    internal string TableName()
    {
        return tableName;
    }

    internal PlaceholderColumn IdentityColumn()
    {
        return identityColumn;
    }

    internal IntColumn KeyColumn()
    {
        return keyColumn;
    }

    internal PlaceholderColumn LabelColumn()
    {
        return labelColumn;
    }

    internal IEnumerable<ColumnBase> Columns()
    {
        return columns;
    }

    internal bool AcceptsOptions(UdDeviceTemplateOptions options)
    {
        return true;
    }

    internal bool ContainsRow(int row)
    {
        // A table without a row filter accepts every row number.
        if (rows == null)
        {
            return true;
        }
        return rows.Contains(row);
    }

    /// <summary>
    /// Builds the lookup string for a referencing column from the identity, label and key column
    /// names plus the two values. It calls ColumnName on all three columns, so it needs a table
    /// where each one was set; a root table, which has no key column, cannot supply it.
    /// </summary>
    internal string FormatKey(int labelValue, int keyValue)
    {
        object[] args = new object[6];
        args[0] = IdentityColumn().ColumnName();
        args[1] = TableName();
        args[2] = LabelColumn().ColumnName();
        args[3] = labelValue;
        args[4] = KeyColumn().ColumnName();
        args[5] = keyValue;
        return string.Format(CultureInfo.InvariantCulture, StringTable.Get(-649255171), args);
    }

    /// <summary>
    /// Checks identity, then key, then label, then the data columns in the order they were read,
    /// and returns the first case-insensitive name match or null. For a root table, identity and
    /// label are the same object.
    /// </summary>
    internal ColumnBase FindColumn(string name)
    {
        if (IsNamed(name, identityColumn))
        {
            return identityColumn;
        }
        if (IsNamed(name, keyColumn))
        {
            return keyColumn;
        }
        if (IsNamed(name, labelColumn))
        {
            return labelColumn;
        }
        foreach (ColumnBase column in columns)
        {
            if (IsNamed(name, column))
            {
                return column;
            }
        }
        return null;
    }

    private static void ReadElement(Dictionary<string, Action<XmlReader, ReportConfigReader>> readers, XmlReader reader, ReportConfigReader config)
    {
        // Only a start element with a registered name is handled. Anything else, such as text or
        // an unknown element, is skipped whole so the loop keeps moving forward.
        if (reader.IsStartElement() && readers.ContainsKey(reader.Name))
        {
            readers[reader.Name].Invoke(reader, config);
            return;
        }
        reader.Skip();
    }

    private static bool IsNamed(string name, ColumnBase column)
    {
        if (column == null)
        {
            return false;
        }
        return name.Equals(column.ColumnName(), StringComparison.OrdinalIgnoreCase);
    }

    private void ReadColumns(XmlReader reader, ReportConfigReader config)
    {
        Dictionary<string, Action<XmlReader, ReportConfigReader>> readers = CreateReaders();
        // Each handler and each Skip moves the reader past one node, which is what lets this loop
        // reach the table's end element.
        while (reader.NodeType != XmlNodeType.EndElement)
        {
            ReadElement(readers, reader, config);
        }
    }

    private Dictionary<string, Action<XmlReader, ReportConfigReader>> CreateReaders()
    {
        // Maps six element names to column readers. The delegates are bound to this instance, so
        // each reader adds to this table's columns.
        return new Dictionary<string, Action<XmlReader, ReportConfigReader>>
        {
            { StringTable.Get(-649255135), ReadReferenceColumn },
            { StringTable.Get(-649255105), ReadNameColumn },
            { StringTable.Get(-649244103), ReadStringColumn },
            { StringTable.Get(-649255115), ReadBooleanColumn },
            { StringTable.Get(-649255101), ReadBinaryColumn },
            { StringTable.Get(-649255079), ReadDateTimeColumn }
        };
    }

    private void ReadDateTimeColumn(XmlReader reader, ReportConfigReader config)
    {
        // The row filter and flag are read from attributes first, because
        // ReadElementContentAsString moves the reader past the element and its attributes.
        IntegerIterator columnRows = config.ReadIterator(reader);
        bool flag = config.IsTrueAttribute(reader);
        columns.Add(new DateTimeColumn(reader.ReadElementContentAsString(), columnRows, flag));
    }

    private void ReadBinaryColumn(XmlReader reader, ReportConfigReader config)
    {
        IntegerIterator columnRows = config.ReadIterator(reader);
        bool flag = config.IsTrueAttribute(reader);
        columns.Add(new BinaryColumnDefinition(reader.ReadElementContentAsString(), columnRows, flag));
    }

    private void ReadBooleanColumn(XmlReader reader, ReportConfigReader config)
    {
        IntegerIterator columnRows = config.ReadIterator(reader);
        bool flag = config.IsTrueAttribute(reader);
        columns.Add(new BooleanColumn(reader.ReadElementContentAsString(), columnRows, flag));
    }

    private void ReadStringColumn(XmlReader reader, ReportConfigReader config)
    {
        IntegerIterator columnRows = config.ReadIterator(reader);
        bool flag = config.IsTrueAttribute(reader);
        columns.Add(new StringColumnDefinition(reader.ReadElementContentAsString(), columnRows, flag));
    }

    private void ReadNameColumn(XmlReader reader, ReportConfigReader config)
    {
        IntegerIterator columnRows = config.ReadIterator(reader);
        bool flag = config.IsTrueAttribute(reader);
        columns.Add(new NameColumn(reader.ReadElementContentAsString(), columnRows, flag));
    }

    private void ReadReferenceColumn(XmlReader reader, ReportConfigReader config)
    {
        // The referenced table name comes from an attribute read before the content read moves the
        // reader on.
        string referencedTable = reader.GetAttribute(StringTable.Get(-649235422));
        string name = reader.ReadElementContentAsString();
        AddReferenceColumn(referencedTable, name, config);
    }

    private void AddReferenceColumn(string referencedTable, string name, ReportConfigReader config)
    {
        TableDefinition referenced = config[referencedTable];
        // A reference to a root table does not become a data column; it sets the label column
        // instead. A table with several such references keeps only the last one.
        if (referenced.IsRoot())
        {
            labelColumn = new PlaceholderColumn(name);
            return;
        }
        // A reference to any other table becomes a typed integer column tied to that table's
        // definition.
        columns.Add(new TypedIntColumn(name, referenced));
    }

    private void ReadRootIdentity(XmlReader reader)
    {
        identityColumn = new PlaceholderColumn(reader.ReadElementContentAsString());
        // For a root table, the identity column also acts as the label column.
        labelColumn = identityColumn;
    }

    private void ReadIdentityAndKey(XmlReader reader)
    {
        // Without the expected identity element, a non-root table has neither an identity nor a
        // key column, and reading goes on with the data columns.
        if (!reader.IsStartElement(StringTable.Get(-649235428)))
        {
            return;
        }
        identityColumn = new PlaceholderColumn(reader.ReadElementContentAsString());
        // The key column name is read from the element that follows the identity element.
        string keyName = reader.ReadElementContentAsString();
        keyColumn = new IntColumn(keyName);
        // The key column is also added to the data columns, so it is inserted and looked up like
        // them.
        columns.Add(keyColumn);
    }
}
