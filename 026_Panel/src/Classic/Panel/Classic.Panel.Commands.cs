/*
 * Turns XML configuration nodes into parameterised SQL actions and runs them through any ADO.NET
 * IDbCommand. SQLCommand collects write statements, a panel-id parameter name, an optional row
 * filter and an optional per-index record, then runs the statements once, once per array element,
 * or once per index in a range. SQLSelect runs one query keyed by the panel id and returns a
 * header row of column names followed by the data rows. That header-then-rows list is the shape
 * SQLCommand's list overload reads, so a select result can be replayed as writes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using Classic.Panel.Connection;
using Classic.Panel.Connection.Commands;
using Classic.Utilities;
using ZalvaRel;

namespace Classic.Panel
{
	public class SQLBase
	{
		public SQLBase()
		{
		}

		/// <summary>
		/// Builds the parameter through command.CreateParameter so it takes the provider's own
		/// parameter type, then attaches it to the command.
		/// </summary>
		internal void AddParameter(IDbCommand command, string name, object data)
		{
			IDbDataParameter dbDataParameter = command.CreateParameter();
			dbDataParameter.ParameterName = name;
			dbDataParameter.Value = data;
			command.Parameters.Add(dbDataParameter);
		}
	}

	public class SQLCommand : SQLBase
	{
		/// <summary>
		/// Each entry is one SQL text, and each is run in turn against the same command object.
		/// </summary>
		private readonly List<string> m_sqlStatement;

		internal string PanelIdName;

		internal DeviceIndexData DeviceIndex;

		internal Dictionary<string, DevicePropertyData> DeviceProperties;

		internal string ExecutionMode;

		internal string Scope;

		internal AttributeMatcher RowFilter;

		private SqlDeviceRecord m_rp;

		/// <summary>
		/// Init runs first, so a Scope value set for this node name overrides whatever Init left in
		/// place.
		/// </summary>
		public SQLCommand(XmlNode node)
		{
			this.m_sqlStatement = new List<string>();
			this.PanelIdName = string.Empty;
			this.DeviceIndex = null;
			this.DeviceProperties = new Dictionary<string, DevicePropertyData>();
			this.ExecutionMode = string.Empty;
			this.Scope = string.Empty;
			this.RowFilter = null;
			this.m_rp = null;

			this.Init(node);
			if (node.Name == StringResolver.ResolveString(-296957331))
			{
				this.Scope = StringResolver.ResolveString(-296965774);
			}
		}

		private void Init(XmlNode node)
		{
			// Only the execution-mode attribute is read, and any other attribute is ignored. If
			// the attribute appears more than once, the last one wins.
			foreach (XmlAttribute att in node.Attributes)
			{
				if (att.Name == StringResolver.ResolveString(-296947773))
				{
					this.ExecutionMode = att.Value;
				}
			}
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string xmlName = childNode.Name;

				if (xmlName == StringResolver.ResolveString(-296957358))
				{
					this.m_sqlStatement.Add(childNode.InnerText);
					continue;
				}

				if (xmlName == StringResolver.ResolveString(-296965817))
				{
					// Throws if the child element lacks the expected attribute, because the
					// indexer then returns null.
					this.PanelIdName = childNode.Attributes[StringResolver.ResolveString(-296959442)].Value;
					continue;
				}

				if (xmlName == StringResolver.ResolveString(-296956930))
				{
					this.DeviceIndex = new DeviceIndexData(childNode);
					continue;
				}

				if (xmlName == StringResolver.ResolveString(-296957373))
				{
					this.RowFilter = new AttributeMatcher(childNode);
					continue;
				}

				if (xmlName == StringResolver.ResolveString(-296965691))
				{
					this.m_rp = new SqlDeviceRecord(childNode);
					continue;
				}

				// Unknown child elements are rejected, unlike SQLSelect.Init, which skips them
				// silently.
				throw new Exception(StringResolver.ResolveString(-296965797) + childNode.Name);
			}
		}

		/// <summary>
		/// Uses the repeated path when a per-index record was configured and the statement path
		/// otherwise. The return value is 0 in both cases.
		/// </summary>
		public int ExecuteCommand(IDbCommand command, object[] names, object[] data, int panelID)
		{
			if (this.m_rp == null)
			{
				this.ExecuteStatements(command, names, data, panelID);
			}
			else
			{
				this.ExecuteRepeated(command, names, data, panelID);
			}
			return 0;
		}

		/// <summary>
		/// data[0] is the header row of parameter names and each later element is one row of
		/// values, so the list must hold at least one element. No panel-id parameter is added here,
		/// and nothing runs when a per-index record is set.
		/// </summary>
		public void ExecuteCommand(IDbCommand command, List<object[]> data)
		{
			if (this.m_rp == null)
			{
				object[] names = data[0];
				for (int i = 1; i < data.Count; i++)
				{
					object[] values = data[i];
					// Rows the filter rejects are skipped for every statement. With no filter,
					// every row is written.
					if (this.RowFilter != null && !this.RowFilter.Matches(names, values))
					{
						continue;
					}
					for (int j = 0; j < this.m_sqlStatement.Count; j++)
					{
						command.Parameters.Clear();
						command.CommandText = this.m_sqlStatement[j];
						for (int k = 0; k < names.Length; k++)
						{
							string parameterName = names[k].ToString();
							object value = values[k];
							// A name becomes a parameter only when it appears as a substring of
							// the statement text, so one values array can feed statements that use
							// different subsets of columns.
							if (command.CommandText.Contains(parameterName))
							{
								this.AddParameter(command, parameterName, value);
							}
						}
						command.ExecuteNonQuery();
					}
				}
			}
		}

		/// <summary>
		/// Linear search by the name's string form; returns the first match, or null when no name
		/// matches.
		/// </summary>
		protected object FindValue(string name, object[] names, object[] values)
		{
			int index = -1;
			for (int i = 0; i < names.Length; i++)
			{
				if (names[i].ToString() == name)
				{
					index = i;
					break;
				}
			}
			if (index == -1)
			{
				return null;
			}
			return values[index];
		}

		/// <summary>
		/// The panel-id parameter is added ahead of the named values on every execution, so each
		/// statement may refer to it.
		/// </summary>
		private void ExecuteStatements(IDbCommand command, object[] names, object[] values, int connectionId)
		{
			// Array mode: column values that are arrays are indexed by i, and scalar values are
			// reused on every pass. Example: values {7, [a,b,c]} gives 3 passes, with parameters
			// 7/a, 7/b and 7/c.
			if (this.ExecutionMode == StringResolver.ResolveString(-296965691))
			{
				int totalValuesCount = GetValueCount(values);
				for (int i = 0; i < totalValuesCount; i++)
				{
					for (int j = 0; j < this.m_sqlStatement.Count; j++)
					{
						command.Parameters.Clear();
						command.CommandText = this.m_sqlStatement[j];
						this.AddParameter(command, this.PanelIdName, connectionId);
						for (int k = 0; k < names.Length; k++)
						{
							string parameterName = names[k].ToString();
							object parameterValue;
							// Every array value must have at least totalValuesCount elements, or
							// indexing by i throws.
							if (values[k] is object[])
							{
								parameterValue = ((object[])values[k])[i];
							}
							else
							{
								parameterValue = values[k];
							}
							if (command.CommandText.Contains(parameterName))
							{
								this.AddParameter(command, parameterName, parameterValue);
							}
						}
						command.ExecuteNonQuery();
					}
				}
				return;
			}

			for (int l = 0; l < this.m_sqlStatement.Count; l++)
			{
				// The filter is evaluated against the same names and values for each statement, so
				// it either skips all of them or none.
				if (this.RowFilter != null && !this.RowFilter.Matches(names, values))
				{
					continue;
				}
				command.Parameters.Clear();
				command.CommandText = this.m_sqlStatement[l];
				this.AddParameter(command, this.PanelIdName, connectionId);
				for (int m = 0; m < names.Length; m++)
				{
					string parameterName = names[m].ToString();
					object parameterValue = values[m];
					if (command.CommandText.Contains(parameterName))
					{
						this.AddParameter(command, parameterName, parameterValue);
					}
				}
				// Stops at the first statement that reports affected rows. Example: if statement 0
				// updates no row and statement 1 updates one, a statement 2 is never run.
				if (command.ExecuteNonQuery() != 0)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Returns the length of the last array-valued entry, or 1 when there is none, so a call
		/// with only scalar values runs a single pass.
		/// </summary>
		private int GetValueCount(object[] values)
		{
			int result = 1;
			foreach (object obj in values)
			{
				if (obj is object[])
				{
					result = ((object[])obj).Length;
				}
			}
			return result;
		}

		private void ExecuteRepeated(IDbCommand command, object[] names, object[] values, int connectionId)
		{
			// Both bounds are inclusive. The filter is checked per index with MatchesAt, and the
			// record writes the parameters for that index.
			for (int i = this.m_rp.Channel(); i <= this.m_rp.Offset(); i++)
			{
				if (this.RowFilter != null && !this.RowFilter.MatchesAt(names, values, i))
				{
					continue;
				}
				for (int j = 0; j < this.m_sqlStatement.Count; j++)
				{
					command.Parameters.Clear();
					command.CommandText = this.m_sqlStatement[j];
					this.AddParameter(command, this.PanelIdName, connectionId);
					this.m_rp.WriteSegments(command, i, names, values);
					// Leaving the inner loop moves on to the next index, so at most one statement
					// per index affects rows.
					if (command.ExecuteNonQuery() != 0)
					{
						break;
					}
				}
			}
		}
	}

	public class SQLSelect : SQLBase
	{
		internal string Query;

		internal string PanelIdName;

		internal DeviceIndexData DeviceIndex;

		public SQLSelect(XmlNode node)
		{
			this.Query = string.Empty;
			this.PanelIdName = string.Empty;
			this.DeviceIndex = null;

			this.Init(node);
		}

		/// <summary>
		/// Unlike SQLCommand.Init, unknown child elements are skipped rather than rejected. If the
		/// statement element repeats, the last one becomes the query.
		/// </summary>
		private void Init(XmlNode node)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				string xmlName = childNode.Name;

				if (xmlName == StringResolver.ResolveString(-296957358))
				{
					this.Query = childNode.InnerText;
					continue;
				}

				if (xmlName == StringResolver.ResolveString(-296965817))
				{
					this.PanelIdName = childNode.Attributes[StringResolver.ResolveString(-296959442)].Value;
					continue;
				}

				if (xmlName == StringResolver.ResolveString(-296956930))
				{
					this.DeviceIndex = new DeviceIndexData(childNode);
					continue;
				}
			}
		}

		/// <summary>
		/// The reader is fully loaded into a DataTable before any row is copied, and each row is
		/// copied into an array ordered like the header row.
		/// </summary>
		public List<object[]> ExecuteCommand(IDbCommand command, int panelID)
		{
			List<object[]> list = new List<object[]>();
			command.Parameters.Clear();
			command.CommandText = this.Query;
			this.AddParameter(command, this.PanelIdName, panelID);
			IDataReader dataReader = command.ExecuteReader();
			DataTable dataTable = new DataTable();
			dataTable.Load(dataReader);
			// An empty result yields null rather than an empty list, so callers must test for
			// null.
			if (dataTable.Rows.Count == 0)
			{
				return null;
			}
			object[] columnNames = new object[dataTable.Columns.Count];
			for (int i = 0; i < dataTable.Columns.Count; i++)
			{
				columnNames[i] = dataTable.Columns[i].ColumnName;
			}
			list.Add(columnNames);
			DataRowCollection rows = dataTable.Rows;
			foreach (DataRow dataRow in rows)
			{
				object[] rowValues = new object[columnNames.Length];
				for (int k = 0; k < columnNames.Length; k++)
				{
					rowValues[k] = dataRow[columnNames[k].ToString()];
				}
				list.Add(rowValues);
			}
			return list;
		}

		public List<object[]> ExecuteCommand(IDbCommand command, Dictionary<string, object> m_data)
		{
			List<object[]> list = new List<object[]>();
			command.Parameters.Clear();
			command.CommandText = this.Query;
			// The panel id comes from the data dictionary under the configured parameter name. A
			// missing key throws KeyNotFoundException.
			this.AddParameter(command, this.PanelIdName, m_data[this.PanelIdName]);
			IDataReader dataReader = command.ExecuteReader();
			DataTable dataTable = new DataTable();
			dataTable.Load(dataReader);
			if (dataTable.Rows.Count == 0)
			{
				return null;
			}
			object[] columnNames = new object[dataTable.Columns.Count];
			for (int i = 0; i < dataTable.Columns.Count; i++)
			{
				columnNames[i] = dataTable.Columns[i].ColumnName;
			}
			list.Add(columnNames);
			DataRowCollection rows = dataTable.Rows;
			foreach (DataRow dataRow in rows)
			{
				object[] rowValues = new object[columnNames.Length];
				for (int k = 0; k < columnNames.Length; k++)
				{
					rowValues[k] = dataRow[columnNames[k].ToString()];
				}
				list.Add(rowValues);
			}
			return list;
		}
	}
}
