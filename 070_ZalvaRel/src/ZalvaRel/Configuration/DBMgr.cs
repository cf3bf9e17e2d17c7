using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using UdPluginApi.Utilities;

namespace ZalvaRel.Configuration
{
	/// <summary>
	/// Reads rows into objects and writes objects as rows. A class is mapped through its
	/// attributes: DbTable names its table, DbColumn the column of a property, DbPrimaryKey the key
	/// the database gives; DbNotMapped properties are left out, and a property without DbColumn
	/// maps to the column of its own name.
	/// </summary>
	public static partial class DBMgr
	{
		/// <summary>
		/// The newest time zone setting of a panel, {0} its id: offset and the daylight saving start
		/// and end (month, week).
		/// </summary>
		public const string GET_LATEST_UTC_SETTING_QUERY_TEMPLATE =
			"SELECT TOP 1 Utc, StartDaylightMonth, StartDaylightWeek, EndDaylightMonth, EndDaylightWeek FROM UtcSettings WHERE DeviceId = {0} ORDER BY Id DESC";

		/// <summary>
		/// The ids of a panel's events (@devId) up to a time (@eventTime).
		/// </summary>
		public const string GET_CR_IDS_BETWEEN_DATES_QUERY_TEMPLATE =
			"SELECT Id FROM Events WHERE DeviceId = @devId AND EventTime <= @eventTime";

		/// <summary>
		/// Deletes a panel's events (@devId) up to a time (@eventTime).
		/// </summary>
		public const string DELETE_DEVICE_EVENT_QUERY_TEMPLATE =
			"DELETE FROM Events WHERE DeviceId = @devId AND EventTime <= @eventTime";

		/// <summary>
		/// Runs the command's text and returns one object per row.
		/// </summary>
		public static List<T> GetList<T>(IUdFailureLog failureLog, IDbCommand command) where T : new()
		{
			var items = new List<T>();
			try
			{
				using (IDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						items.Add(ReadItem<T>(reader));
					}
				}
			}
			catch (Exception ex)
			{
				if (failureLog.LogOn)
					failureLog.Write(string.Format("DBMgr.GetList<{0}>({1}) failed: {2}", typeof(T).Name, command.CommandText, ex));
				throw;
			}
			return items;
		}

		public static List<T> GetList<T>(IUdFailureLog failureLog, IDbCommand command, string sql) where T : new()
		{
			command.CommandText = sql;
			return GetList<T>(failureLog, command);
		}

		/// <summary>
		/// The first row as an object, or null when there is none.
		/// </summary>
		public static T GetSingle<T>(IUdFailureLog failureLog, IDbCommand command) where T : class, new()
		{
			return GetList<T>(failureLog, command).FirstOrDefault();
		}

		public static T GetSingle<T>(IUdFailureLog failureLog, IDbCommand command, string sql) where T : class, new()
		{
			command.CommandText = sql;
			return GetSingle<T>(failureLog, command);
		}

		/// <summary>
		/// Inserts the object into its table and returns the key the database gave it, or null
		/// when it gave none.
		/// </summary>
		public static int? InsertSingle<T>(IDbCommand command, T item)
		{
			var columns = Columns(typeof(T)).Where(column => !column.Key).ToList();
			command.Parameters.Clear();
			command.CommandText = "INSERT INTO " + TableName(typeof(T)) + " (" + string.Join(", ", columns.Select(column => column.Name)) + ") VALUES ("
				+ string.Join(", ", columns.Select((column, index) => "@p" + index)) + "); SELECT SCOPE_IDENTITY()";
			for (int index = 0; index < columns.Count; index++)
			{
				IDbDataParameter parameter = command.CreateParameter();
				parameter.ParameterName = "@p" + index;
				parameter.Value = ToDbValue(columns[index].Property.GetValue(item, null));
				command.Parameters.Add(parameter);
			}
			object key = command.ExecuteScalar();
			command.Parameters.Clear();
			return key == null || key is DBNull ? (int?)null : Convert.ToInt32(key);
		}

		public static void InsertList<T>(IDbCommand command, IEnumerable<T> items)
		{
			foreach (T item in items)
			{
				InsertSingle(command, item);
			}
		}

		/// <summary>
		/// The first column of the first row of the SQL text, or null.
		/// </summary>
		public static object GetSingleValue(IDbCommand command, string sql)
		{
			command.CommandText = sql;
			return command.ExecuteScalar();
		}

		/// <summary>
		/// The value of one column in the row whose key column has the key value.
		/// </summary>
		public static object GetSingleValueFromTable(IDbCommand command, string table, string keyColumn, object keyValue, string valueColumn)
		{
			command.Parameters.Clear();
			command.CommandText = "SELECT " + valueColumn + " FROM " + table + " WHERE " + keyColumn + " = @key";
			IDbDataParameter parameter = command.CreateParameter();
			parameter.ParameterName = "@key";
			parameter.Value = ToDbValue(keyValue);
			command.Parameters.Add(parameter);
			object value = command.ExecuteScalar();
			command.Parameters.Clear();
			return value;
		}

		/// <summary>
		/// Sets one column in the row whose key column has the key value.
		/// </summary>
		public static void SetSingleValueInTable<T>(IDbCommand command, string table, string keyColumn, object keyValue, string valueColumn, T value)
		{
			command.Parameters.Clear();
			command.CommandText = "UPDATE " + table + " SET " + valueColumn + " = @value WHERE " + keyColumn + " = @key";
			IDbDataParameter valueParameter = command.CreateParameter();
			valueParameter.ParameterName = "@value";
			valueParameter.Value = ToDbValue(value);
			command.Parameters.Add(valueParameter);
			IDbDataParameter keyParameter = command.CreateParameter();
			keyParameter.ParameterName = "@key";
			keyParameter.Value = ToDbValue(keyValue);
			command.Parameters.Add(keyParameter);
			command.ExecuteNonQuery();
			command.Parameters.Clear();
		}

		private sealed class Column
		{
			internal PropertyInfo Property;
			internal string Name;
			internal bool Key;
		}

		private static string TableName(Type type)
		{
			var table = (DbTable)Attribute.GetCustomAttribute(type, typeof(DbTable));
			return table != null ? table.Name : type.Name;
		}

		private static IEnumerable<Column> Columns(Type type)
		{
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				if (Attribute.IsDefined(property, typeof(DbNotMapped)) || property.GetIndexParameters().Length > 0)
					continue;
				var column = (DbColumn)Attribute.GetCustomAttribute(property, typeof(DbColumn));
				yield return new Column
				{
					Property = property,
					Name = column != null ? column.Name : property.Name,
					Key = Attribute.IsDefined(property, typeof(DbPrimaryKey))
				};
			}
		}

		/// <summary>
		/// Properties whose column is in the result are set; a database null leaves the default.
		/// </summary>
		private static T ReadItem<T>(IDataRecord record) where T : new()
		{
			var item = new T();
			var ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			for (int index = 0; index < record.FieldCount; index++)
			{
				if (!ordinals.ContainsKey(record.GetName(index)))
					ordinals.Add(record.GetName(index), index);
			}
			foreach (Column column in Columns(typeof(T)))
			{
				int ordinal;
				if (!column.Property.CanWrite || !ordinals.TryGetValue(column.Name, out ordinal) || record.IsDBNull(ordinal))
					continue;
				column.Property.SetValue(item, FromDbValue(record.GetValue(ordinal), column.Property.PropertyType), null);
			}
			return item;
		}

		private static object FromDbValue(object value, Type type)
		{
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (target.IsInstanceOfType(value))
				return value;
			if (target.IsEnum)
				return Enum.ToObject(target, Convert.ToInt64(value));
			if (target == typeof(Guid))
				return value is byte[] bytes ? new Guid(bytes) : new Guid(value.ToString());
			return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
		}

		private static object ToDbValue(object value)
		{
			if (value == null)
				return DBNull.Value;
			if (value is Enum)
				return Convert.ToInt32(value);
			return value;
		}
	}
}
