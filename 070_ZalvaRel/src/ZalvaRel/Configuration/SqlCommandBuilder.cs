using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvaRel.Extensions;

namespace ZalvaRel.Configuration {

	public static class SqlCommandBuilder {

		#region MSSQL

	    /// <summary>Конструктор SqlCommand для Select запроса</summary>
	    /// <param name="tblName">Название таблицы</param>
	    /// <param name="fields">Поля</param>
	    /// <param name="conditions">Условие (может быть пустым)</param>
	    /// <param name="orderField">Поле (может быть пустым)</param>
	    /// <returns>Select-запрос</returns>
		public static string BuildSelectSQLCommand(string tblName, string fields, string conditions, string orderField) {
	        // The parts are joined with single spaces. The condition clause is added only when
	        // conditions is not blank.
	        var command = new StringBuilder(StringResources.mp(-649238452));
		    var commandBuilder = command.Append(' ').Append(fields).Append(' ').Append(StringResources.mp(-649234848))
		        .Append(' ').Append(tblName);
		    if (!string.IsNullOrWhiteSpace(conditions)) {
		        commandBuilder.Append(' ').Append(StringResources.mp(-649234819))
		            .Append(' ').Append(conditions);
		    }

	        // The ordering clause is added only for a non-blank field name.
	        if (!string.IsNullOrWhiteSpace(orderField)) {
	            commandBuilder.Append(' ');
	            commandBuilder.Append(StringResources.mp(-649234807));
	            commandBuilder.Append(' ');
	            commandBuilder.Append(orderField);
	        }

	        return commandBuilder.ToString();
	    }

	    /// <summary> Конструктор SqlCommand для Delete запроса</summary>
	    /// <param name="tblName">Название таблицы</param>
	    /// <param name="whereStr">Условие удаления</param>
	    /// <returns>Delete-запрос</returns>
	    public static string BuildDeleteSQLCommand(string tblName, string whereStr) {
	        var command = new StringBuilder(StringResources.mp(-649238479));

            return command.Append(' ').Append(StringResources.mp(-649234848)).Append(' ').Append(tblName)
		        .Append(' ').Append(StringResources.mp(-649234819)).Append(' ').Append(whereStr).ToString();
	    }

	    /// <summary>Конструктор SqlCommand для массовой вставки в таблицу</summary>
	    /// <param name="command">Команда БД</param>
	    /// <param name="tblName">Название таблицы</param>
	    /// <param name="defaultValues">Настройка - значение</param>
		public static void PrepareInsertSQLCommand(IDbCommand command, string tblName,
			IDictionary<string, object> defaultValues) {
		    object dataFieldValue;
		    DbType dataFieldType;
		    // Null values are dropped, so they appear neither as a column nor as a parameter.
		    var nonNullValues = defaultValues
		        .Where(pair => pair.Value != null)
		        .ToList();
		    var columnsForInsert = string.Join(", ",
			    nonNullValues.Select(pair => pair.Key));
		    var paramsForInsert = string.Join(", ",
			    nonNullValues.Select(pair => "@" + pair.Key));

		    // Keys are used directly as column names and parameter names.
		    command.CommandText = "INSERT INTO " + tblName + " (" + columnsForInsert + ")" +
				    "\r\nVALUES (" + paramsForInsert + ")";

		    // Clearing first lets the same command object be reused across calls.
		    command.Parameters.Clear();
		    foreach (var defValue in nonNullValues) {
		        dataFieldValue = defValue.Value;
		        dataFieldType = DbType.Object;
                int size = 0;

		        if (dataFieldValue == null)
		            throw new InvalidOperationException(
		                string.Format("БД Настройки: Параметру {0} назначен значении null", defValue.Key));
		        if (dataFieldValue is DateTime)
		            dataFieldType = DbType.DateTime;
		        else if (dataFieldValue is Int32)
		            dataFieldType = DbType.Int32;
		        else if (dataFieldValue is Boolean)
		            dataFieldType = DbType.Boolean;
		        else if (dataFieldValue is byte[])
		            dataFieldType = DbType.Binary;
		        else if (dataFieldValue is string) {
		            var str = (string)dataFieldValue;

		            dataFieldType = DbType.String;
		            // The size is at least 1, so an empty string still declares a size of 1.
		            size = Math.Max(1, str.Length);
		        }
		        else
		            throw new NotSupportedException(
		                string.Format("БД Настройки: Параметру {0} назначено значении типа {1}, что не может быть преобразовано (значение {2})",
		                    defValue.Key, dataFieldValue.GetType(), dataFieldValue));

		        var dbPrm = command.AddParameter("@" + defValue.Key, dataFieldType, size);

                dbPrm.Value = dataFieldValue;
            }
		}

	    /// <summary>Конструктор SqlCommand для Update запроса</summary>
	    /// <param name="tblName">Название таблицы</param>
	    /// <param name="setList">Значения полей для обновления</param>
	    /// <param name="condition">Условие для UPDATE запроса</param>
	    /// <returns>Update-запрос</returns>
	    public static string BuildUpdateSQLCommand(string tblName, string setList, string condition) {
	        var command = new StringBuilder(StringResources.mp(-649234667));

	        return command.Append(' ').Append(tblName).Append(' ')
	            .Append(StringResources.mp(-649234656)).Append(' ').Append(setList)
	            .Append(' ').Append(StringResources.mp(-649234819)).Append(' ').Append(condition).ToString();
	    }

	    /// <summary>Конструктор строки для выборки по определённым условиям</summary>
	    /// <param name="fullKeyField">Название таблицы для выборки + название полей для выборки</param>
	    /// <param name="itemsList">Лист, из которого выбираем элементы для выборки в SQL-запросе</param>
	    /// <returns>Строка (с входящим листом itemsList)</returns>
		public static string BuildINConditions(string fullKeyField, System.Collections.IEnumerable itemsList) {
            // An empty sequence still yields the opening text followed by ")".
            var command = new StringBuilder(fullKeyField).Append(StringResources.mp(-649234626));
		    var enumerator = itemsList.GetEnumerator();

	        if (enumerator.MoveNext()) {
	            command.Append(enumerator.Current.ToString());

	            while (enumerator.MoveNext()) {
	                command.Append(',').Append(enumerator.Current.ToString());
	            }
	        }

	        return command.Append(')').ToString();
	    }

	    /// <summary>Конструктор строки для выборки по определённым условиям</summary>
	    /// <param name="fullKeyField">Название таблицы для выборки + название полей для выборки</param>
	    /// <param name="iFrom">С какого id запись обновлять (цикл)</param>
	    /// <param name="iTo">По какой id запись обновлять (цикл)</param>
	    /// <param name="nextStart">Начиная с какого номера новой записи начн. вставлять цикл iFrom-iTo</param>
	    /// <returns>Строка (с с определенными параметрами)</returns>
	    public static string BuildINConditions(string fullKeyField, int iFrom, int iTo, int nextStart) {
            var command = new StringBuilder(fullKeyField + StringResources.mp(-649234626));

	        for (int i = iFrom; i <= iTo; i++) {
	            command.Append(i.ToString());
	            if (i != iTo) {
	                command.Append(',');
	            }
	        }

	        if (nextStart > 0) {
	            command.Append(',');
	            // Example: iFrom=3, iTo=5, nextStart=10 gives "3,4,5,10,11,12)". The second run is
	            // as long as the first.
	            int count = iTo - iFrom;

	            for (int i = nextStart; i <= nextStart + count; i++) {
	                command.Append(i.ToString());
	                if (i != nextStart + count) {
	                    command.Append(',');
	                }
	            }
	        }

	        command.Append(')');

	        return command.ToString();
	    }

	    #endregion

        #region SQLite

        private static readonly char[] Separator1 = { '{', '}' };

        /// <summary>Задействованных параметров в sql-строке</summary>
        /// <param name="sqlStr">Строка запроса</param>
        /// <returns>int</returns>
        public static int IsStrOfParamType(string sqlStr) {
	        // Splits on both braces into at most 20 parts. For example, "a{x}b{y}c" gives 5 parts,
	        // which counts as 2 parameters.
	        var array = sqlStr.Split(Separator1, 20);

	        return array.Length / 2;
	    }

	    /// <summary>Получить задействованные в запросе Sql имена параметров</summary>
	    /// <param name="sqlStr">Строка запроса</param>
	    /// <returns>IList</returns>
	    internal static IList<string> GetParamNames(string sqlStr) {
	        int i;
	        string[] strings = sqlStr.Split(Separator1, 20);
	        int parameterCount = strings.Length / 2;
	        var strsParms = new List<string>(parameterCount);

	        for (i = 0; i < parameterCount; i++) {
	            // Parameter names sit at the odd indexes between each "{" and "}".
	            int placeholderIndex = (i * 2) + 1;
	            strsParms.Add(strings[placeholderIndex]);
	        }

	        return strsParms;
	    }

	    /// <summary>Задать значения параметров в sql-строке</summary>
	    /// <param name="sqlStr">Строка запроса</param>
	    /// <param name="param">Параметры запроса</param>
	    /// <returns>None</returns>
	    public static void SetParams(ref string sqlStr, object[] param) {
	        var array = sqlStr.Split(Separator1, 20);
	        int upperBound = array.Length;

	        for (int i = 0; i < param.Length; i++) {
	            int placeholderIndex = (i * 2) + 1;

	            // Extra values beyond the placeholders are ignored.
	            if (upperBound <= placeholderIndex) {
	                break;
	            }
	            array[placeholderIndex] = param[i].ToString();
	        }
	        // The braces are dropped by Split, so "id={p}" with value 5 becomes "id=5".
	        sqlStr = string.Join(string.Empty, array);
	    }
	    #endregion

	}
}
