using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using ZalvaRel.Templates;

/// <summary>
/// Exports one id's rows as XML. For each configured table it builds a SELECT, with LEFT JOINs for
/// columns that reference other tables, runs it on a single reused command and writes a table
/// element per row with column elements inside. Options and the id decide which tables and columns
/// appear. WriteDocument is called once and closes the XmlWriter; Dispose frees the command.
/// </summary>
internal sealed class XmlReportWriter : IDisposable {
	/// <summary>
	/// Used in every WHERE clause. The id passed to WriteDocument is used for the export attribute
	/// and the ContainsRow and Contains checks.
	/// </summary>
	readonly int rowId;
	readonly XmlWriter writer;
	readonly IDbCommand command;
	readonly UdDeviceTemplateOptions options;

	internal XmlReportWriter(IDbConnection connection, int id, TextWriter output, UdDeviceTemplateOptions options) {
		command = connection.CreateCommand();
		rowId = id;
		var settings = new XmlWriterSettings();
		settings.Indent = true;
		settings.IndentChars = "\t";
		// Closing the XmlWriter leaves the caller's TextWriter open.
		settings.CloseOutput = false;
		writer = XmlWriter.Create(output, settings);
		this.options = options;
	}

	public void Dispose() {
		Dispose(true);
	}

	internal void WriteDocument(string name, int id, ReportConfigReader config) {
		writer.WriteStartDocument(true);
		writer.WriteStartElement("export");
		AttributePairs.WriteAttributePair(writer, name, id);
		foreach (TableDefinition table in config.GetItems()) {
			// Root tables filter on their identity column and tables with a label column filter on
			// that column. Other tables filter through their joined references.
			if (table.IsRoot())
				WriteTable(id, table, BuildSelect(table, table.IdentityColumn()));
			else if (table.LabelColumn() != null)
				WriteTable(id, table, BuildSelect(table, table.LabelColumn()));
			else
				WriteTable(id, table, BuildSelect(table, null));
		}
		writer.WriteEndDocument();
		writer.Flush();
		writer.Close();
	}

	void Dispose(bool disposing) {
		if (disposing)
			command.Dispose();
	}

	void WriteTable(int id, TableDefinition table, string statement) {
		// A skipped table writes nothing at all, not even an empty element.
		if (!table.AcceptsOptions(options) || !table.ContainsRow(id))
			return;
		command.CommandText = statement;
		using (var reader = command.ExecuteReader()) {
			while (reader.Read()) {
				writer.WriteStartElement("table");
				writer.WriteStartAttribute("name");
				writer.WriteValue(table.TableName());
				writer.WriteEndAttribute();
				int keyIndex = -1;
				int index = 0;
				foreach (ColumnBase column in table.Columns()) {
					// keyIndex is set only once the loop reaches the key column, so an error in an
					// earlier column gets no key added.
					if (column == table.KeyColumn())
						keyIndex = index;
					// A column that passes the check but holds a database null is written as an
					// empty element.
					if (column.SensitiveData(options) && column.Contains(id)) {
						writer.WriteStartElement("column");
						writer.WriteStartAttribute("name");
						writer.WriteValue(column.ColumnName());
						writer.WriteEndAttribute();
						if (!reader.IsDBNull(index)) {
							try {
								column.WriteXml(reader, writer, index);
							} catch (ArgumentException e) {
								// The context is attached to the exception, and a bare throw
								// rethrows it with its stack intact.
								e.Data.Add("table", table.TableName());
								e.Data.Add("column", column.ColumnName());
								if (keyIndex >= 0)
									e.Data.Add("key", table.KeyColumn().ReadInt(reader, keyIndex));
								throw;
							}
						}
						writer.WriteEndElement();
					}
					index++;
				}
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Example: table T with columns Id and Ref, where Ref references U (key K, identity I, label
	/// L), no filter column and rowId 5, gives "SELECT T.Id,R0.K FROM T LEFT JOIN U R0 ON
	/// R0.I=T.Ref WHERE  R0.L=5 ORDER BY 1,2".
	/// </summary>
	string BuildSelect(TableDefinition table, ColumnBase filterColumn) {
		var select = new StringBuilder("SELECT ");
		int alias, position;
		var references = new List<ColumnBase>();
		bool separator = false;
		alias = 0;
		foreach (ColumnBase column in table.Columns()) {
			if (separator)
				select.Append(',');
			var referenced = column.GetValueType();
			// A referencing column selects the referenced table's key through the alias Rn instead
			// of its raw value. Aliases are numbered in column order, and the join and WHERE loops
			// walk the references list in the same order, so the numbers line up.
			if (referenced != null) {
				references.Add(column);
				select.Append('R');
				select.Append(alias);
				select.Append('.');
				select.Append(referenced.KeyColumn().ColumnName());
				alias++;
			} else {
				select.Append(table.TableName());
				select.Append('.');
				select.Append(column.ColumnName());
			}
			separator = true;
		}
		select.Append(" FROM ");
		select.Append(table.TableName());
		alias = 0;
		foreach (var column in references) {
			var referenced = column.GetValueType();
			select.Append(" LEFT JOIN ");
			select.Append(referenced.TableName());
			select.Append(" R");
			select.Append(alias);
			select.Append(" ON R");
			select.Append(alias);
			select.Append('.');
			select.Append(referenced.IdentityColumn().ColumnName());
			select.Append('=');
			select.Append(table.TableName());
			select.Append('.');
			select.Append(column.ColumnName());
			alias++;
		}
		select.Append(" WHERE ");
		if (filterColumn != null) {
			select.Append(table.TableName());
			select.Append('.');
			select.Append(filterColumn.ColumnName());
			select.Append('=');
			select.Append(rowId);
		} else {
			alias = 0;
			foreach (TypedIntColumn column in references) {
				if (alias > 0)
					select.Append(" OR ");
				var referenced = column.GetValueType();
				select.Append(" R");
				select.Append(alias);
				select.Append('.');
				select.Append(referenced.LabelColumn().ColumnName());
				select.Append('=');
				select.Append(rowId);
				alias++;
			}
		}
		// Orders by the first two select positions, or only position 1 when the table has a single
		// column.
		position = 0;
		foreach (ColumnBase column in table.Columns()) {
			position++;
			select.Append(position == 1 ? " ORDER BY " : ",").Append(position);
			if (position >= 2)
				break;
		}
		return select.ToString();
	}
}
