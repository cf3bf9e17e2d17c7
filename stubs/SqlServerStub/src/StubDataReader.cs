// SqlServerStub (a stand-in for SQL Server, which can't be had here): stands in for SqlClient's data reader,
// giving SQL Server's answers where SQLite's differ.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServerStub
{
	/// <summary>
	/// SQLite's reader with the answers SQL Server gives differently: type names are SQL Server's
	/// (lower case; SQLite's INTEGER key is bigint), COUNT(...) is an int, and so is an identity
	/// value within int's range (an [int] IDENTITY column is SQLite's INTEGER key).
	/// </summary>
	internal sealed class StubDataReader : DbDataReader
	{
		private readonly SqliteDataReader m_Reader;

		internal StubDataReader(SqliteDataReader reader)
		{
			m_Reader = reader;
		}

		public override DataTable GetSchemaTable()
		{
			DataTable table = m_Reader.GetSchemaTable();
			if (table != null && table.Columns.Contains("DataTypeName"))
				foreach (DataRow row in table.Rows)
					row["DataTypeName"] = SqlServerTypeName(Convert.ToString(row["DataTypeName"]));
			return table;
		}

		public override string GetDataTypeName(int ordinal)
		{
			return SqlServerTypeName(m_Reader.GetDataTypeName(ordinal));
		}

		public override Type GetFieldType(int ordinal)
		{
			return IsCount(ordinal) ? typeof(int) : m_Reader.GetFieldType(ordinal);
		}

		public override object GetValue(int ordinal)
		{
			object value = m_Reader.GetValue(ordinal);
			if (value is long l && l >= int.MinValue && l <= int.MaxValue && string.Equals(m_Reader.GetDataTypeName(ordinal), "INTEGER", StringComparison.OrdinalIgnoreCase))
				return (int) l;
			return value is long && IsCount(ordinal) ? (object) checked((int) (long) value) : value;
		}

		public override int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++)
				values[i] = GetValue(i);
			return count;
		}

		public override object this[int ordinal] => GetValue(ordinal);

		public override object this[string name] => GetValue(GetOrdinal(name));

		private bool IsCount(int ordinal)
		{
			return m_Reader.GetName(ordinal).StartsWith("count(", StringComparison.OrdinalIgnoreCase);
		}

		private static string SqlServerTypeName(string name)
		{
			name = (name ?? string.Empty).ToLowerInvariant();
			return name == "integer" ? "bigint" : name;
		}

		public override int Depth => m_Reader.Depth;
		public override int FieldCount => m_Reader.FieldCount;
		public override bool HasRows => m_Reader.HasRows;
		public override bool IsClosed => m_Reader.IsClosed;
		public override int RecordsAffected => m_Reader.RecordsAffected;
		public override bool Read() => m_Reader.Read();
		public override bool NextResult() => m_Reader.NextResult();
		public override void Close() => m_Reader.Close();
		public override bool GetBoolean(int ordinal) => m_Reader.GetBoolean(ordinal);
		public override byte GetByte(int ordinal) => m_Reader.GetByte(ordinal);
		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => m_Reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
		public override char GetChar(int ordinal) => m_Reader.GetChar(ordinal);
		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => m_Reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
		public override DateTime GetDateTime(int ordinal) => m_Reader.GetDateTime(ordinal);
		public override decimal GetDecimal(int ordinal) => m_Reader.GetDecimal(ordinal);
		public override double GetDouble(int ordinal) => m_Reader.GetDouble(ordinal);
		public override float GetFloat(int ordinal) => m_Reader.GetFloat(ordinal);
		public override Guid GetGuid(int ordinal) => m_Reader.GetGuid(ordinal);
		public override short GetInt16(int ordinal) => m_Reader.GetInt16(ordinal);
		public override int GetInt32(int ordinal) => m_Reader.GetInt32(ordinal);
		public override long GetInt64(int ordinal) => m_Reader.GetInt64(ordinal);
		public override string GetName(int ordinal) => m_Reader.GetName(ordinal);
		public override int GetOrdinal(string name) => m_Reader.GetOrdinal(name);
		public override string GetString(int ordinal) => m_Reader.GetString(ordinal);
		public override bool IsDBNull(int ordinal) => m_Reader.IsDBNull(ordinal);
		public override IEnumerator GetEnumerator() => new DbEnumerator(this);

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				m_Reader.Dispose();
			base.Dispose(disposing);
		}
	}
}
