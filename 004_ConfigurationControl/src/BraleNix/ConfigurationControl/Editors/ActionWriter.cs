// Joined from EvteTix 012 (FunctionRepository.cs: LoadFunction, LoadFunctionList, LoadFunctionEntries, SaveFunction; FunctionAssignment.cs)
// under the names FunctionDisplayEditor calls: reads and writes the function of a configuration row. The SQL is the part's
// string-table text (hidden in 012 as well): each entry is named here and gives its name, as StringTable's named entries do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using BraleNix.ConfigurationControl.Functions;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Reads and writes the function record of a configuration row.
/// </summary>
internal static class ActionWriter
{
	// Named string-table entries: the row's function number ({0} table, {1} key field, key value @key), the ReadSQL
	// placeholders of the function number and the panel, the row's other functions, the panel's function assignments,
	// and the delete and insert of a function.
	private const string FunctionNumberSqlFormat = "#FunctionNumberSqlFormat";
	private const string FunctionNumberPlaceholder = "#FunctionNumberPlaceholder";
	private const string PanelIdPlaceholder = "#PanelIdPlaceholder";
	private const string FunctionListSql = "#FunctionListSql";
	private const string FunctionEntriesSql = "#FunctionEntriesSql";
	private const string FunctionDeleteSql = "#FunctionDeleteSql";
	private const string FunctionInsertSql = "#FunctionInsertSql";
	private const string FunctionFindSql = "#FunctionFindSql";

	/// <summary>
	/// Loads the function of the edited row through the property's ReadSQL. Gives null, with listIndex -1, on any
	/// failure, after logging and showing the message; num then holds 0 or the number read before the failure.
	/// </summary>
	public static FunctionData LoadFunction(IUdFailureLog log, string query, int panelId, TTableData tableData, IDbCommand dbCmd, out int num, out int listIndex)
	{
		num = 0;
		FunctionData result;
		try
		{
			// The row's function number is substituted into the ReadSQL together with the panel id.
			dbCmd.Parameters.Clear();
			dbCmd.AddParameter("@key", DbType.Int64).Value = tableData.keyValuesList[0];
			ArrayList numbers = DBMgr.GetSingleValuesArray(dbCmd, string.Format(FunctionNumberSqlFormat, tableData.tableName, tableData.keyFieldName));
			num = (int)numbers[0];
			string text = query.Replace(FunctionNumberPlaceholder, num.ToString());
			text = text.Replace(PanelIdPlaceholder, panelId.ToString());
			dbCmd.Parameters.Clear();
			List<object[]> rows = DBMgr.GetArray(dbCmd, text);
			// Only the first row is used; an empty result takes the failure path.
			listIndex = (int)rows[0][4];
			result = CreateFunctionData(rows[0]);
		}
		catch (Exception ex)
		{
			if (log.LogOn)
			{
				log.Write(string.Format("ActionWriter: loading the function ({0}, panel {1}, {2}) failed: {3}", query, panelId, tableData.tableName, ex));
			}
			MessageBox.Show(ex.Message);
			listIndex = -1;
			result = null;
		}
		return result;
	}

	/// <summary>
	/// The other functions of the row's function number and list.
	/// </summary>
	public static List<FunctionData> LoadListFunctions(IDbCommand dbCmd, int panelId, int num, int listIndex)
	{
		List<FunctionData> list = new List<FunctionData>();
		dbCmd.Parameters.Clear();
		dbCmd.AddParameter("@panelId", DbType.Int32).Value = panelId;
		dbCmd.AddParameter("@num", DbType.Int32).Value = num;
		dbCmd.AddParameter("@listIndex", DbType.Int32).Value = listIndex;
		foreach (object[] row in DBMgr.GetArray(dbCmd, FunctionListSql))
		{
			list.Add(CreateFunctionData(row));
		}
		return list;
	}

	/// <summary>
	/// The panel's function assignments: the function (columns 0 to 7), its slot (column 4) and its period (columns 9 to 13).
	/// </summary>
	public static List<ActionCodeMapper> LoadAssignments(IDbCommand dbCmd, int panelId)
	{
		List<ActionCodeMapper> list = new List<ActionCodeMapper>();
		dbCmd.Parameters.Clear();
		dbCmd.AddParameter("@panelId", DbType.Int32).Value = panelId;
		foreach (object[] row in DBMgr.GetArray(dbCmd, FunctionEntriesSql))
		{
			AdditionalRecord period = new AdditionalRecord((int)row[9], (int)row[10], (string)row[11], (DateTime)row[12], (DateTime)row[13]);
			list.Add(new ActionCodeMapper(CreateFunctionData(row), period, (int)row[4]));
		}
		return list;
	}

	/// <summary>
	/// Replaces the stored function of the row: the old one is deleted before the new one is inserted.
	/// </summary>
	public static void SaveFunction(FunctionData fd, int panelId, int num, int listIndex, IDbCommand dbCmd)
	{
		dbCmd.Parameters.Clear();
		dbCmd.AddParameter("@panelId", DbType.Int32).Value = panelId;
		dbCmd.AddParameter("@num", DbType.Int32).Value = num;
		dbCmd.AddParameter("@listIndex", DbType.Int32).Value = listIndex;
		DBMgr.ModifyData(dbCmd, FunctionDeleteSql);
		dbCmd.AddParameter("@function", DbType.Int32).Value = fd.Function;
		dbCmd.AddParameter("@mode", DbType.Int32).Value = fd.Mode;
		dbCmd.AddParameter("@deviceIndex", DbType.Int32).Value = fd.DeviceIndex;
		dbCmd.AddParameter("@areas", DbType.Int32).Value = fd.Areas;
		dbCmd.AddParameter("@deviceIndex2", DbType.Int32).Value = fd.DeviceIndex2;
		dbCmd.AddParameter("@deviceIndex3", DbType.Int32).Value = fd.DeviceIndex3;
		dbCmd.AddParameter("@deviceIndex4", DbType.Int32).Value = fd.DeviceIndex4;
		DBMgr.ModifyData(dbCmd, FunctionInsertSql);
	}

	/// <summary>
	/// The function stored at a slot of the panel's period (012's FunctionRepository.FindFunction, for
	/// ScheduleSlotUpdater); none or several give null.
	/// </summary>
	public static FunctionData FindFunction(IDbCommand dbCmd, int panelId, int num, int listIndex)
	{
		dbCmd.Parameters.Clear();
		dbCmd.AddParameter("@panelId", DbType.Int32).Value = panelId;
		dbCmd.AddParameter("@num", DbType.Int32).Value = num;
		dbCmd.AddParameter("@listIndex", DbType.Int32).Value = listIndex;
		List<object[]> rows = DBMgr.GetArray(dbCmd, FunctionFindSql);
		if (rows.Count == 1)
		{
			return CreateFunctionData(rows[0]);
		}
		return null;
	}

	/// <summary>
	/// A schedule action's function (ScheduleRepository): stored as a row's function is, under the schedule's index and
	/// the action's code (012's FunctionRepository.SaveFunction).
	/// </summary>
	public static void InsertFunctionData(FunctionData fd, int panelId, int idIndex, int actionCode, IDbCommand dbCmd)
	{
		SaveFunction(fd, panelId, idIndex, actionCode, dbCmd);
	}

	/// <summary>
	/// Columns 0 to 3 are non-null integers; columns 5 to 7 may be DBNull and then count as 0.
	/// </summary>
	private static FunctionData CreateFunctionData(object[] row)
	{
		int deviceIndex2 = row[5] == DBNull.Value ? 0 : (int)row[5];
		int deviceIndex3 = row[6] == DBNull.Value ? 0 : (int)row[6];
		int deviceIndex4 = row[7] == DBNull.Value ? 0 : (int)row[7];
		return new FunctionData((int)row[0], (int)row[1], (int)row[2], (int)row[3], deviceIndex2, deviceIndex3, deviceIndex4);
	}
}

/// <summary>
/// A function assigned on the panel: the function, the period it holds for and its slot.
/// </summary>
internal sealed class ActionCodeMapper
{
	private readonly FunctionData function;
	private readonly AdditionalRecord period;
	private readonly int slot;

	internal ActionCodeMapper(FunctionData function, AdditionalRecord period, int slot)
	{
		this.function = function;
		this.period = period;
		this.slot = slot;
	}

	internal FunctionData GetFunctionData()
	{
		return function;
	}

	internal AdditionalRecord GetPeriod()
	{
		return period;
	}

	internal int GetSlot()
	{
		return slot;
	}

	// Schedule action slots follow the row functions' list indexes (012's FunctionAssignment.Offset).
	private static readonly int Offset = 19;

	/// <summary>
	/// The function list index of a schedule's action slot (ScheduleRepository; 012's FunctionAssignment.OffsetIndex).
	/// </summary>
	internal static int GetActionCode(int actionId)
	{
		return Offset + actionId;
	}
}
