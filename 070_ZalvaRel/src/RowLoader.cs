/*
 * Loads one row from an XML data stream and inserts it into the database table that the row
 * element names. The instance is itself the row: a dictionary from column definition to value.
 * Load fills it with the label value, then one value per child element, and then builds and runs a
 * parameterized command from its keys. The command text and the parameters both iterate the same
 * Keys with no change in between, so column order and parameter order line up.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Xml;
using UdPluginApi.Utilities;

internal sealed class RowLoader : Dictionary<ColumnBase, object>
{
    private readonly IUdFailureLog log;
    private readonly XmlDataReader reader;
    private readonly TableDefinition table;

    internal RowLoader(IUdFailureLog log, XmlDataReader reader, ReportConfigReader config)
    {
        this.log = log;
        this.reader = reader;
        // The table is chosen by an attribute of the element the reader stands on, so the reader
        // must be on the row's start element when the constructor runs.
        string tableName = reader.GetReader().GetAttribute(StringTable.Get(-649235344));
        table = config[tableName];
    }

    internal void Load()
    {
        AddLabel();
        ReadValues();
        Insert();
    }

    private static void AppendColumn(StringBuilder columnNames, StringBuilder parameterNames, string name)
    {
        // Separators go before every name except the first; names A and B give A,B and @A,@B.
        if (columnNames.Length > 0)
        {
            columnNames.Append(',');
            parameterNames.Append(',');
        }
        columnNames.Append(name);
        parameterNames.Append('@');
        parameterNames.Append(name);
    }

    private void AddLabel()
    {
        if (table.LabelColumn() != null)
        {
            // The label column gets the reader's current level, not a value from the XML.
            Add(table.LabelColumn(), reader.GetLevel());
        }
    }

    private void ReadValues()
    {
        while (reader.GetReader().Read())
        {
            // Every node read before the first EndElement is treated as a column element, and
            // reading stops at that EndElement.
            if (reader.GetReader().NodeType == XmlNodeType.EndElement)
            {
                break;
            }
            ReadValue(reader.GetReader().IsEmptyElement);
        }
    }

    private void ReadValue(bool isEmpty)
    {
        ColumnBase column = table.FindColumn(reader.GetReader().GetAttribute(StringTable.Get(-649235344)));
        // An empty element becomes DBNull without reading content. Add throws if the same column
        // appears twice in one row, because dictionary keys must be unique.
        Add(column, isEmpty ? DBNull.Value : ReadColumnValue(column));
    }

    private object ReadColumnValue(ColumnBase column)
    {
        // Moves from the column's start element onto its content before the column parses it.
        reader.GetReader().Read();
        object value = column.ReadXml(reader.GetReader());
        TableDefinition valueType = column.GetValueType();
        if (valueType == null)
        {
            return value;
        }
        // For a column that references another table, the parsed value is cast to int and combined
        // with the current level into a lookup string, and the scalar result of that lookup
        // replaces the value.
        return reader.ExecuteScalarCached(valueType.FormatKey(reader.GetLevel(), (int)value));
    }

    private void Insert()
    {
        using (IDbCommand command = reader.CreateCommand())
        {
            try
            {
                command.CommandText = BuildInsertCommand();
                foreach (ColumnBase column in Keys)
                {
                    IDbDataParameter parameter = command.CreateParameter();
                    parameter.ParameterName = string.Format(CultureInfo.InvariantCulture, StringTable.Get(-649240262), column.ColumnName());
                    if (column is BinaryColumnDefinition)
                    {
                        // Binary parameters get DbType.Binary explicitly, and a non-null array
                        // also sets Size to its length, for example 16 for a 16-byte value.
                        if (this[column] is DBNull)
                        {
                            parameter.DbType = DbType.Binary;
                            parameter.Value = DBNull.Value;
                        }
                        else
                        {
                            byte[] data = (byte[])this[column];
                            parameter.DbType = DbType.Binary;
                            parameter.Size = data.Length;
                            parameter.Value = data;
                        }
                    }
                    else
                    {
                        parameter.Value = this[column];
                    }
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any failure while building or executing the command is logged when logging is on
                // and then swallowed, so Load returns normally even when the row was not stored.
                if (log.LogOn)
                {
                    log.Write(string.Format(StringTable.Get(-649255082), ex));
                }
            }
        }
    }

    private string BuildInsertCommand()
    {
        StringBuilder columnNames = new StringBuilder();
        StringBuilder parameterNames = new StringBuilder();
        foreach (ColumnBase column in Keys)
        {
            AppendColumn(columnNames, parameterNames, column.ColumnName());
        }
        return string.Format(CultureInfo.InvariantCulture, StringTable.Get(-649255009), table.TableName(), columnNames.ToString(), parameterNames.ToString());
    }
}
