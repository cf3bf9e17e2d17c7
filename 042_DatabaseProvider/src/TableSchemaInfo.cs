/*
 * Describes a table's columns by running SELECT * with CommandBehavior.SchemaOnly and keeping the
 * schema table the reader returns. Every name passes through ParseName, which maps placeholder
 * tokens to concrete names and back. It then runs the validator's UnquoteIdentifier and wraps
 * names flagged by IsReservedOrUnsafe in brackets. Column lookups ignore case. Type queries map
 * SQL Server type names to DbType and size, and throw NotSupportedException for any type not
 * listed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseProvider;

sealed class TableSchemaInfo : ITableSchemaInfo
{
    readonly IProviderBackend m_provider;
    readonly DataTable m_schemaTable;

    /// <summary>
    /// These are handles to the schema table's own metadata columns, looked up once by name in the
    /// constructor and reused for every row read.
    /// </summary>
    readonly DataColumn m_columnName, m_columnDataTypeName, m_columnSchemaType, m_columnDataTypeSize;

    TableSchemaInfo(IProviderBackend provider, DataTable schemaTable)
    {
        m_provider = provider;
        m_schemaTable = schemaTable;
        m_columnName = m_schemaTable.Columns[@"ColumnName"];
        m_columnDataTypeName = m_schemaTable.Columns[@"DataTypeName"];
        m_columnSchemaType = m_schemaTable.Columns[@"DataType"];
        m_columnDataTypeSize = m_schemaTable.Columns[@"ColumnSize"];
    }


    static readonly SqlIdentifierValidator IdentifierValidator = new SqlIdentifierValidator();

    internal static ITableSchemaInfo Load(IProviderBackend provider, IDbConnection connection, string tableName)
    {
        // Passing check=true and back=false turns a token into its concrete name, so "$PLUGINS$"
        // becomes "[UD].[PLUGINS]". A name that matches no pair goes through unquoting and
        // bracketing instead.
        var effectiveDBTableName = ParseName(provider, tableName, true, false);

        using (var command = connection.CreateCommand())
        {
            command.CommandText = @"SELECT * FROM " + effectiveDBTableName;

            // SchemaOnly returns only column metadata, so no data rows are read from the table.
            using (var reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
            {
                var schemaTable = reader.GetSchemaTable();
                // The effective name is stored on the schema table so that GetTableName can later
                // map it back to the token.
                schemaTable.TableName = effectiveDBTableName;
                return new TableSchemaInfo(provider, schemaTable); 
            }
        }
    }

    /// <summary>
    /// With raw set, the stored name is mapped back through the pairs, so "[UD].[PLUGINS]" returns
    /// "$PLUGINS$". Without raw, the stored effective name is returned as it is.
    /// </summary>
    string ITableSchemaInfo.GetTableName(bool raw) => raw ? ParseName(m_provider, m_schemaTable.TableName, true, true) : m_schemaTable.TableName;

    /// <summary>
    /// Returns null for an unknown column instead of throwing. Otherwise it returns the schema's
    /// spelling of the name, bracketed when flagged unless raw is set.
    /// </summary>
    string ITableSchemaInfo.GetColumnName(string columnName, bool raw) 
    {
        var columnRow = FindColumnRow(columnName, true);
        return columnRow != null ? ParseName(m_provider, (string)columnRow[m_columnName], false, raw) : null;
    }

    IEnumerable<string> ITableSchemaInfo.GetColumnNames()
    {
        foreach (DataRow row in m_schemaTable.Rows)
        {
            string result = ParseName(m_provider, (string)row[m_columnName], false, false);
            yield return result;
        }
    }

    DbType ITableSchemaInfo.GetDbType(string columnName)
    {
        // An unknown column throws ArgumentException from FindColumnRow before any type mapping
        // happens.
        var schemaType = System.Convert.ToString(FindColumnRow(columnName, false)[m_columnDataTypeName]);

        switch (schemaType)
        {
            case @"bit":
                return DbType.Boolean;

            case @"tinyint":
                return DbType.Byte;

            case @"int":
                return DbType.Int32;

            case @"bigint":
                return DbType.Int64;

            case @"uniqueidentifier":
                return DbType.Guid;

            case @"date":
                return DbType.Date;

            case @"datetime":
                return DbType.DateTime;

            case @"nvarchar":
                return DbType.String;

            case @"char":
            case @"text":
                return DbType.AnsiString;

            case @"image":
            case @"varbinary":
                return DbType.Binary;

            // The SQL real type is mapped to DbType.Double here.
            case @"real":
                return DbType.Double;

            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Fixed-size types report 0. Variable-length types return the schema's ColumnSize converted to
    /// int, so an nvarchar column reports its declared length.
    /// </summary>
    int ITableSchemaInfo.GetDbTypeSize(string columnName) 
    {
        var schemaRow = FindColumnRow(columnName, false);
        var schemaType = System.Convert.ToString(schemaRow[m_columnDataTypeName]);

        switch (schemaType)
        {
            case @"bit":
            case @"tinyint":
            case @"int":
            case @"bigint":
            case @"uniqueidentifier":
            case @"date":
            case @"datetime":
            case @"real":
                return 0;

            case @"nvarchar":
            case @"char":
            case @"text":
            case @"image":
            case @"varbinary":
                return Convert.ToInt32(schemaRow[m_columnDataTypeSize]);

            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Returns the CLR type that the reader reported for the column, not a mapping of the SQL type
    /// name.
    /// </summary>
    Type ITableSchemaInfo.GetValueType(string columnName) => (Type)FindColumnRow(columnName, false)[m_columnSchemaType];

    /// <summary>
    /// Whitespace or null input throws ArgumentException. With check set, an exact ordinal match on
    /// either side of a pair returns that pair's Key when back is set and its Value otherwise. With
    /// back set, the result is never re-bracketed.
    /// </summary>
    static string ParseName(IProviderBackend provider, string s, bool check, bool back) 
    {
        if (String.IsNullOrWhiteSpace(s))
            throw new ArgumentException();

        // Only table names are checked against the pairs, so column names never resolve to tokens.
        if (check) 
        {
            foreach (var item in provider.EnumParameterDBName())
                if (StringComparer.Ordinal.Equals(s, item.Key) || StringComparer.Ordinal.Equals(s, item.Value))
                    return back ? item.Key : item.Value;
        }

        var separateName = IdentifierValidator.UnquoteIdentifier(s);
        return !back && IdentifierValidator.IsReservedOrUnsafe(separateName)
            ? @"[" + separateName + @"]" : separateName;
    }

    DataRow FindColumnRow(string columnName, bool canReturnNull) 
    {
        // The requested name is unquoted without re-bracketing and then compared
        // case-insensitively, and the first matching row wins. For example, "ID" finds a column
        // whose schema name is "Id".
        var effectiveDBColumnName = ParseName(m_provider, columnName, false, true);

        for (int i = 0; i < m_schemaTable.Rows.Count; i++) 
        {
            var row = m_schemaTable.Rows[i];
            if (StringComparer.OrdinalIgnoreCase.Equals(effectiveDBColumnName, (string)row[m_columnName]))
                return row;
        }

        // Callers that need a row get ArgumentException for a missing column, while GetColumnName
        // gets null.
        if (!canReturnNull)
            throw new ArgumentException();

        return null;
    }
}
