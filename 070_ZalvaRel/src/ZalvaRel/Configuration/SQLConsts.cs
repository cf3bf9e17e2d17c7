namespace ZalvaRel.Configuration
{
	/// <summary>
	/// SQL fragments the property builder formats with table and field names from the definition.
	/// </summary>
	internal static class SQLConsts
	{
		/// <summary>{0} panel field, {1} panel id.</summary>
		internal const string WherePanelIDInvariant = "{0} = {1}";

		/// <summary>{0} panel field, {1} panel id, {2} index field, {3} the index the search starts after.</summary>
		internal const string WherePanelIDAndIndex = "{0} = {1} AND {2} > {3}";

		/// <summary>{0} key field, {1} key value.</summary>
		internal const string WherePanelIndex = "{0} = {1}";

		/// <summary>{0} key field, {1} key value.</summary>
		internal const string WherekeyFieldEqualsIDO = "{0} = {1}";

		/// <summary>{0} key field, {1} key value, {2} panel field, {3} panel id.</summary>
		internal const string StandardDeviceQuery = "{0} = {1} AND {2} = {3}";

		/// <summary>The key given to the row the last insert made.</summary>
		internal const string ConstLastInsertId = "SELECT SCOPE_IDENTITY()";

		/// <summary>Marks a parameter whose value is the newest key: {0} the parameter (table.field), {1} panel field, {2} panel id.</summary>
		internal const string KeyParamStr = "MAX(";

		internal const string TimAppIDAtPanel = "SELECT {0} WHERE {1} = {2}";

		/// <summary>Wraps a field name in custom SQL, for example %KeyField%.</summary>
		internal const string SQLParametrSeparator = "%";
	}

	/// <summary>
	/// Runs SQL text on a command and reads its rows.
	/// </summary>
	public static partial class DBMgr
	{
		/// <summary>
		/// All rows, each as an array of its column values.
		/// </summary>
		public static System.Collections.Generic.List<object[]> GetArray(System.Data.IDbCommand command, string sql)
		{
			var rows = new System.Collections.Generic.List<object[]>();
			command.CommandText = sql;
			using (System.Data.IDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					var row = new object[reader.FieldCount];
					reader.GetValues(row);
					rows.Add(row);
				}
			}
			return rows;
		}

		/// <summary>
		/// The first column of every row.
		/// </summary>
		public static System.Collections.ArrayList GetSingleValuesArray(System.Data.IDbCommand command, string sql)
		{
			var values = new System.Collections.ArrayList();
			foreach (object[] row in GetArray(command, sql))
			{
				values.Add(row[0]);
			}
			return values;
		}

		public static int ModifyData(System.Data.IDbCommand command, string sql)
		{
			command.CommandText = sql;
			return command.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// Failure log texts of the property builder.
	/// </summary>
	internal static class TXT
	{
		internal const string T112 = "PropertyBuilder: reading the data of {0} = {1} failed: {2}";
		internal const string T113 = "PropertyBuilder: applying the dependent options failed: {0}";
	}

	/// <summary>
	/// Image list keys.
	/// </summary>
	internal static class Constants
	{
		internal const string IMAGE_LIST_TAG_DEFAULT = "default";
	}

	/// <summary>
	/// The values of a validation rule's result test attribute.
	/// </summary>
	internal static class ValidationResult
	{
		internal static class Test
		{
			internal const string GT = "GT";
			internal const string EQU = "EQU";
			internal const string LT = "LT";
			internal const string COMPARE = "COMPARE";
			internal const string CUSTOM = "CUSTOM";
			internal const string NULL = "NULL";
		}
	}
}

namespace ZalvaRel.Configuration
{
	/// <summary>
	/// The text catalog used when a caller gives no text function: the identifier is its own text.
	/// </summary>
	internal static class Catalog
	{
		internal static string GetString(string identifier)
		{
			return identifier;
		}
	}
}
