/*
 * Reads and writes function records through DBMgr on a caller-supplied command, turning each
 * result row into FunctionData through CreateFuncData. Query texts come from StringLookup. Some
 * methods fill in values by string formatting or replacement, while others clear the command's
 * parameters and bind Int32 parameters, so each call replaces whatever parameters the shared
 * command held. LoadFunction reads a transition condition first and hands it back, and
 * SaveFunction takes such a value to write the record under.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using EvteTix.ConfigurationControl.Functions;
using EvteTix.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal static class FunctionRepository
{
	public static FunctionData LoadFunction(IUdFailureLog log, string query, int keyValue, TTableData cnfVehicleData, IDbCommand dbCmd, out int transitionCond, out int transFlag)
	{
		transitionCond = 0;
		FunctionData result;
		try
		{
			string queryForKey = string.Format(StringLookup.Lookup(653579803), cnfVehicleData.tableName, cnfVehicleData.keyFieldName, cnfVehicleData.keyValuesList[0]);
			ArrayList singleValuesArray = DBMgr.GetSingleValuesArray(dbCmd, queryForKey);
			// The transition condition is the first value the key query returns. If that query
			// returns nothing, the indexing throws and the catch below handles it.
			transitionCond = (int)singleValuesArray[0];
			string text = query.Replace(StringLookup.Lookup(653579850), transitionCond.ToString());
			text = text.Replace(StringLookup.Lookup(653579867), keyValue.ToString());
			List<object[]> array = DBMgr.GetArray(dbCmd, text);
			// Column 4 of the first row is returned as transFlag, which is separate from the
			// FunctionData built from columns 0–3 and 5–7.
			transFlag = (int)array[0][4];
			result = CreateFuncData(array[0]);
		}
		catch (Exception ex)
		{
			if (log.LogOn)
			{
				log.Write(string.Format(StringLookup.Lookup(653579940), new object[]
				{
					query,
					keyValue,
					cnfVehicleData,
					dbCmd,
					ex
				}));
			}
			// On any failure the error is logged only when logging is on, shown to the user, and
			// reported as transFlag -1 with a null result. transitionCond keeps whatever value it
			// reached before the failure.
			MessageBox.Show(ex.Message);
			transFlag = -1;
			result = null;
		}
		return result;
	}

	public static List<FunctionData> LoadFunctionList(IDbCommand dbCmd, int keyValue, int internalKey, int cnfId)
	{
		List<FunctionData> list = new List<FunctionData>();
		string text = StringLookup.Lookup(653579545);
		// Clearing first keeps bindings from an earlier call on the same command from reaching
		// this query.
		dbCmd.Parameters.Clear();
		dbCmd.AddParameter(StringLookup.Lookup(653569248), DbType.Int32).Value = keyValue;
		dbCmd.AddParameter(StringLookup.Lookup(653567550), DbType.Int32).Value = internalKey;
		dbCmd.AddParameter(StringLookup.Lookup(653536051), DbType.Int32).Value = cnfId;
		foreach (object[] array in DBMgr.GetArray(dbCmd, text))
		{
			FunctionData item = CreateFuncData(array);
			list.Add(item);
		}
		return list;
	}

	public static List<FunctionAssignment> LoadFunctionEntries(IDbCommand dbCmd, int deviceId)
	{
		List<FunctionAssignment> list = new List<FunctionAssignment>();
		string text = StringLookup.Lookup(653536030);
		dbCmd.Parameters.Clear();
		dbCmd.AddParameter(StringLookup.Lookup(653569248), DbType.Int32).Value = deviceId;
		foreach (object[] array in DBMgr.GetArray(dbCmd, text))
		{
			FunctionData function = CreateFuncData(array);
			ValidityPeriod areas = new ValidityPeriod((int)array[9], (int)array[10], (string)array[11], (DateTime)array[12], (DateTime)array[13]);
			list.Add(new FunctionAssignment(function, areas, (int)array[4]));
		}
		return list;
	}

	public static FunctionData FindFunction(IDbCommand dbCmd, int deviceId, int keyValue, int internalKey)
	{
		string text = StringLookup.Lookup(653535569);
		dbCmd.Parameters.Clear();
		dbCmd.AddParameter(StringLookup.Lookup(653569248), DbType.Int32).Value = deviceId;
		dbCmd.AddParameter(StringLookup.Lookup(653567550), DbType.Int32).Value = keyValue;
		dbCmd.AddParameter(StringLookup.Lookup(653536051), DbType.Int32).Value = internalKey;
		List<object[]> array = DBMgr.GetArray(dbCmd, text);
		// Zero rows and several rows both yield null, so a caller cannot tell "not found" from
		// "ambiguous".
		if (array.Count == 1)
		{
			return CreateFuncData(array[0]);
		}
		return null;
	}

	/// <summary>
	/// Columns 0–3 are cast directly, so a DBNull there throws InvalidCastException. Columns 5–7
	/// are optional: DBNull becomes 0, so a row with DBNull only at column 6 gives deviceIndex3 =
	/// 0.
	/// </summary>
	private static FunctionData CreateFuncData(object[] funcDataSrc)
	{
		int deviceIndex2 = 0;
		if (funcDataSrc[5] != System.DBNull.Value)
		{
			deviceIndex2 = (int)funcDataSrc[5];
		}
		int deviceIndex3 = 0;
		if (funcDataSrc[6] != System.DBNull.Value)
		{
			deviceIndex3 = (int)funcDataSrc[6];
		}
		int deviceIndex4 = 0;
		if (funcDataSrc[7] != System.DBNull.Value)
		{
			deviceIndex4 = (int)funcDataSrc[7];
		}
		return new FunctionData((int)funcDataSrc[0], (int)funcDataSrc[1], (int)funcDataSrc[2], (int)funcDataSrc[3], deviceIndex2, deviceIndex3, deviceIndex4);
	}

	public static void SaveFunction(FunctionData fd, int id, int internalKey, int transitionCond, IDbCommand dbCmd)
	{
		// For any Function other than 33, the existing entry's type is looked up first.
		if (fd.Function != 33)
		{
			string queryForKey = string.Format(StringLookup.Lookup(653535309), transitionCond, internalKey, id);
			ArrayList singleValuesArray = DBMgr.GetSingleValuesArray(dbCmd, queryForKey);
			// The extra parameterized modification runs only when the lookup returns exactly one
			// value and it equals ftStdEntry.
			if (singleValuesArray.Count == 1 && (FunctionType)singleValuesArray[0] == FunctionType.ftStdEntry)
			{
				string queryForKey2 = StringLookup.Lookup(653535461);
				dbCmd.Parameters.Clear();
				dbCmd.AddParameter(StringLookup.Lookup(653569248), DbType.Int32).Value = id;
				dbCmd.AddParameter(StringLookup.Lookup(653567550), DbType.Int32).Value = internalKey;
				DBMgr.ModifyData(dbCmd, queryForKey2);
			}
		}
		// These two statements always run, in this order. The first is keyed by transitionCond,
		// internalKey and id, and the second writes all fields of fd under the same keys.
		string queryForKey3 = string.Format(StringLookup.Lookup(653537198), transitionCond, internalKey, id);
		DBMgr.ModifyData(dbCmd, queryForKey3);
		string queryForKey4 = string.Format(StringLookup.Lookup(653537264), new object[]
		{
			id,
			transitionCond,
			internalKey,
			fd.Function,
			fd.Mode,
			fd.DeviceIndex,
			fd.Areas,
			fd.DeviceIndex2,
			fd.DeviceIndex3,
			fd.DeviceIndex4
		});
		DBMgr.ModifyData(dbCmd, queryForKey4);
	}

	public static List<FunctionType> GetFunctionTypes(DbCommand dbCmd, int projectKey, int internalKey)
	{
		string queryForKey = string.Format(StringLookup.Lookup(653536955), internalKey, projectKey);
		// Distinct runs on the boxed values before the cast, and boxed integers compare by value,
		// so a type returned twice appears once.
		return DBMgr.GetSingleValuesArray(dbCmd, queryForKey).ToArray().Distinct<object>().Select(item => (FunctionType)item).ToList<FunctionType>();
	}
}
