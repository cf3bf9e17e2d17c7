// The default door-function mapping DeviceConfigurator gives a new terminal (FirstFilterEditor's SaveDefaultMapping,
// named cv/agy in its call), joined from EvteTix 012's EntryListDisplay, whose three function editors DeviceFilterEditorBase's
// three filters are (EditorTypeProvider maps them in 012's order): 012's ValidityPeriod is ZENBEZA's AccessRecord and its
// FunctionAssignment writes are FunctionSlot's WriteSettings/WriteLinks. 012's hidden names stay EvteTix's numbers
// (StringLookup) and stop there.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZENBEZA.Utilities;
using ZalvaRel.Extensions;

internal abstract partial class DeviceFilterEditorBase
{
	/// <summary>
	/// The door function each filter stands for (012's editors: 34, 35, 36).
	/// </summary>
	private FunctionType GetFunctionType()
	{
		if (this is FirstFilterEditor)
		{
			return FunctionType.DoorRTE;
		}
		if (this is SecondFilterEditor)
		{
			return FunctionType.DoorLS;
		}
		return FunctionType.DoorUnlocked;
	}

	internal void SaveDefaultMapping(IDbConnection connection, int panelId, int itemId)
	{
		int num = LookupIndex(connection, panelId, itemId);
		Dictionary<int, AccessRecord> dictionary = QueryEntries(connection, panelId).ToDictionary(entry => entry.GetId());
		// The default mapping applies only when a period with id 1 exists; otherwise nothing is
		// written. It adds id 1 to a terminal that has none assigned, so only 012's addition steps run.
		if (dictionary.ContainsKey(1))
		{
			AddAssignments(connection, panelId, num, new HashSet<int> { 1 });
		}
	}

	/// <summary>
	/// Lazy iterator; the reader stays open until enumeration finishes, so callers materialise it
	/// with ToDictionary or ToArray before running other commands.
	/// </summary>
	private IEnumerable<AccessRecord> QueryEntries(IDbConnection connection, int panelId)
	{
		using (IDataReader dataReader = connection.Fetch(StringLookup.Lookup(653556330), connection.CreateCommand().AddParameter(StringLookup.Lookup(653557873), DbType.Int32).SafeSetValue(panelId)
			.AddParameter(StringLookup.Lookup(653556086), DbType.Int32)
			.SafeSetValue((int)GetFunctionType())))
		{
			while (dataReader.Read())
			{
				yield return new AccessRecord(Convert.ToInt32(dataReader[StringLookup.Lookup(653556216)]), Convert.ToInt32(dataReader[StringLookup.Lookup(653557304)]), null, Convert.ToDateTime(dataReader[StringLookup.Lookup(653557172)]), Convert.ToDateTime(dataReader[StringLookup.Lookup(653557087)]));
			}
		}
	}

	private int LookupIndex(IDbConnection connection, int panelId, int itemId)
	{
		using (IDbCommand dbCommand = connection.CreateCommand())
		{
			dbCommand.CommandText = StringLookup.Lookup(653555786);
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			dbCommand.AddParameter(StringLookup.Lookup(653549997), DbType.Int32).Value = itemId;
			return Convert.ToInt32(dbCommand.ExecuteScalar());
		}
	}

	/// <summary>
	/// 012's SyncAssignments for a selection that only adds ids (<paramref name="addedIds"/>) to the index.
	/// </summary>
	private void AddAssignments(IDbConnection connection, int panelId, int index, HashSet<int> addedIds)
	{
		// The index is split into two 32-bit masks: 1..32 go to the first mask, 33..64 to the
		// second. For example, index 5 gives 0x10 and 0; index 40 gives 0 and 0x80. Out-of-range
		// indexes give both masks as 0.
		int firstMask = ((index >= 1 && index <= 32) ? (1 << index - 1) : 0);
		int secondMask = ((index >= 33 && index <= 64) ? (1 << index - 33) : 0);
		using (IDbCommand dbCommand = connection.CreateCommand())
		{
			IDbDataParameter parameter;
			HashSet<int> newIds = new HashSet<int>();
			dbCommand.Parameters.Clear();
			dbCommand.CommandText = StringLookup.Lookup(653557297);
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			dbCommand.AddParameter(StringLookup.Lookup(653556086), DbType.Int32).Value = (int)GetFunctionType();
			parameter = dbCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);
			// Only additions whose count query returns zero or less go on to get a new entry.
			foreach (int id in addedIds)
			{
				parameter.Value = id;
				if (Convert.ToInt32(dbCommand.ExecuteScalar()) <= 0)
				{
					newIds.Add(id);
				}
			}
			Dictionary<int, int> newEntries = new Dictionary<int, int>(addedIds.Count);
			dbCommand.Parameters.Clear();
			dbCommand.CommandText = StringLookup.Lookup(653551382);
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			parameter = dbCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);
			foreach (int id in newIds)
			{
				parameter.Value = id;
				// A new value is fetched for each id with no existing entry, and both are stored
				// in newEntries.
				int newValue = Convert.ToInt32(dbCommand.ExecuteScalar());
				newEntries.Add(id, newValue);
			}
			dbCommand.Parameters.Clear();
			dbCommand.CommandText = StringLookup.Lookup(653557405);
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			dbCommand.AddParameter(StringLookup.Lookup(653556086), DbType.Int32).Value = (int)GetFunctionType();
			IDbDataParameter parameter2 = dbCommand.AddParameter(StringLookup.Lookup(653551230), DbType.Int32);
			parameter = dbCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);
			foreach (KeyValuePair<int, int> entry in newEntries)
			{
				parameter.Value = entry.Key;
				parameter2.Value = entry.Value;
				dbCommand.ExecuteNonQuery();
			}
			FunctionSlot.WriteSettings(dbCommand, panelId, newEntries, true);
			dbCommand.Parameters.Clear();
			dbCommand.CommandText = StringLookup.Lookup(653557008);
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			dbCommand.AddParameter(StringLookup.Lookup(653556086), DbType.Int32).Value = (int)GetFunctionType();
			// The uninverted masks are used here, so this update sets this index's bit for each
			// added id.
			dbCommand.AddParameter(StringLookup.Lookup(653555836), DbType.Int32).Value = firstMask;
			dbCommand.AddParameter(StringLookup.Lookup(653555831), DbType.Int32).Value = secondMask;
			parameter = dbCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);
			foreach (int id in addedIds)
			{
				parameter.Value = id;
				dbCommand.ExecuteNonQuery();
			}
			dbCommand.Parameters.Clear();
			dbCommand.CommandText = StringLookup.Lookup(653551182);
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			parameter = dbCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);
			foreach (int id in addedIds)
			{
				parameter.Value = id;
				dbCommand.ExecuteNonQuery();
			}
		}
	}
}
