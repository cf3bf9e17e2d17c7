using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZENBEZA.ConfigurationControl.DoorGroupsSchedules;
using ZENBEZA.ConfigurationControl.DoorGroupsSchedules.Entities;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

/// <summary>
///     Menedzer u pozadini za grupiasne matrice.
/// </summary>
internal sealed class DoorScheduleMatrix
{
	/// <summary>
	/// Receives the database command, the ids and the loaded state; all other members depend on
	/// Initialize having run first.
	/// </summary>
	private readonly IUdFailureLog mFailureLog;
	private IDbCommand mDbCommand;
	private int mDeviceId;
	private int mObjectId;
	private AccessRecord mMatrix;
	private List<DoorGroupDoorSchedule> mDoorGroupDoorSchedules;
	private List<Door> mDoors;
	private List<DoorGroup> mDoorgroups;
	private DoorGroupLoader mDoorGroupLoader;
	private Dictionary<CellKey, CellValue> mSortedTable;

	public DoorScheduleMatrix(IUdFailureLog failureLog, IDbCommand dbCommand, int deviceId, int objectId)
	{
		mFailureLog = failureLog;
		mDbCommand = dbCommand;
		mDeviceId = deviceId;
		mObjectId = objectId;
	}

	/// <summary>
	///     Vraca sve nazive vrata sortirane po poziciji.
	/// </summary>
	/// <returns>Sve nazive vrata sortirane po poziciji.</returns>
	public string[] GetDoorNames()
	{
		var orderedDoors = mDoors.OrderBy(x => x.IdIndex);
		return orderedDoors.Select(x => x.Name).ToArray();
	}

	/// <summary>
	///     Vraca sva imena grupa vrata sortirana po poziciji.
	/// </summary>
	/// <returns>Sva imena grupa vrata sortirana po poziciji.</returns>
	public string[] GetDoorGroupNames()
	{
		var orderedDoorGroups = mDoorgroups.OrderBy(x => x.IdIndex);
		return orderedDoorGroups.Select(x => x.Name).ToArray();
	}

	/// <summary>
	/// Must run before GetCells, SaveCells or ValidateCells, because those read the lists and table
	/// filled here. A null argument makes it load the record from the database using the device id.
	/// </summary>
	public void Initialize(AccessRecord datesBindingEntity)
	{
		mMatrix = datesBindingEntity ?? AccessRecord.GetMatrix(mFailureLog, mDbCommand, mDeviceId);
		mDoorGroupDoorSchedules = LoadSchedules(mDbCommand, mObjectId, mDeviceId);

		mDoorGroupLoader = new DoorGroupLoader(mFailureLog, mDbCommand, mObjectId);
		mDoors = mDoorGroupLoader.GetDoors();
		mDoorgroups = mDoorGroupLoader.GetDoorGroups();
		// Has to come last, because the table is built from the door groups, doors and schedule
		// rows loaded above.
		mSortedTable = GetSortedTable(mDeviceId);
	}

	public CellValue[,] GetCells()
	{
		return ToMatrix(mSortedTable);
	}

	public void SaveCells(CellValue[,] cellValues)
	{
		// The grid is read back with the same list order that ToMatrix used, so index [x, y] maps
		// to the same door group and door.
		Dictionary<CellKey, CellValue> flatCellValues = FlatGrid(cellValues);
		SortChanges(mSortedTable, flatCellValues, out var deletedValues, out var insertedValues);
		// Deletions are written before insertions, and each step returns early when its list is
		// empty.
		ManageDoorGroupsScheduleUserConfigurationDataDeleteChanges(mObjectId, mDeviceId, deletedValues);
		ManageDoorGroupsScheduleUserConfigurationDataInsertChanges(mObjectId, mDeviceId, insertedValues);
	}

	/// <summary>
	/// Reports only the first cell that is both disabled and set. A single conflicting schedule row
	/// also loads that schedule's record. With no matching rows the type is left unset.
	/// </summary>
	public ValidationResult ValidateCells()
	{
		var matrixId = new ValidationResult();
		matrixId.SetAllGood(true);
		foreach (var cellValuePair in mSortedTable)
			if (!cellValuePair.Value.Enabled && cellValuePair.Value.Value)
			{
				matrixId.SetAllGood(false);
				// Single throws unless exactly one door and one door group match the key's ids.
				matrixId.SetDoorName(mDoors.Where(x => x.IdDoor == cellValuePair.Key.IdDoor).Single().Name);
				matrixId.SetDoorgroupName(mDoorgroups.Where(x => x.IdDoorGroup == cellValuePair.Key.IdDoorGroup).Single().Name);

				var singleScheduleValue = mDoorGroupDoorSchedules
					.Where(x => x.IdDoorGroup == cellValuePair.Key.IdDoorGroup && x.IdDoor == cellValuePair.Key.IdDoor).ToList();
				if(singleScheduleValue.Count == 1)
				{
					matrixId.SetType(ConflictKind.SchedulesSingle);
					matrixId.SetScheduleEntity(AccessRecord.GetMatrix(mFailureLog, mDbCommand, singleScheduleValue[0].ScheduleId));
				}
				else if (singleScheduleValue.Count > 1)
                    matrixId.SetType(ConflictKind.SchedulesMultiple);
				break;
			}
		return matrixId;
	}

	/// <summary>
	/// Compares each stored cell with the grid cell under the same key. When the key is missing
	/// from the grid, TryGetValue leaves the default value and the comparison uses that. The
	/// direction of a change comes from the stored value, not from the grid value.
	/// </summary>
	private void SortChanges(Dictionary<CellKey, CellValue> newSortedTable,
		Dictionary<CellKey, CellValue> flatCellValues, out List<CellKey> deletedValues, out List<CellKey> insertedValues)
	{
		deletedValues = new List<CellKey>();
		insertedValues = new List<CellKey>();

		foreach (var element in newSortedTable)
		{
			flatCellValues.TryGetValue(element.Key, out var value);
			if (element.Value.Value == value.Value)
				continue;
			if (element.Value.Value)
				insertedValues.Add(element.Key);
			else
				deletedValues.Add(element.Key);
		}
	}

	/// <summary>
	/// The first index is the door group and the second is the door, in list order. For example, 3
	/// groups and 4 doors give a 3×4 array. Every key must exist in the table, or the indexer
	/// throws.
	/// </summary>
	private CellValue[,] ToMatrix(Dictionary<CellKey, CellValue> cellValues)
	{
		var columnCount = mDoorgroups.Count();
		var rowCount = mDoors.Count();
		var tempMatrix = new CellValue[columnCount, rowCount];
		var x = 0;
		foreach (var doorGroup in mDoorgroups)
		{
			var y = 0;
			foreach (var door in mDoors)
			{
				var value = cellValues[new CellKey(doorGroup.IdDoorGroup, door.IdDoor)];
				tempMatrix[x, y] = value;
				++y;
			}

			++x;
		}

		return tempMatrix;
	}

	/// <summary>
	///     Pretvara matricu u recnik vrijednosti
	/// </summary>
	/// <param name="cellValues">Matrica vrijednosti</param>
	/// <returns>Recnik vrijednosti</returns>
	private Dictionary<CellKey, CellValue> FlatGrid(CellValue[,] cellValues)
	{
		var flattedCellValues = new Dictionary<CellKey, CellValue>();
		// The array must be at least groups × doors in size, or it throws
		// IndexOutOfRangeException. Duplicate door or door group ids make Add throw.
		for (var x = 0; x < mDoorgroups.Count(); x++)
		{
			var doorGroupId = mDoorgroups[x].IdDoorGroup;
			for (var y = 0; y < mDoors.Count(); y++)
			{
				var doorId = mDoors[y].IdDoor;
				var cellValue = cellValues[x, y];
				flattedCellValues.Add(new CellKey(doorGroupId, doorId), cellValue);
			}
		}

		return flattedCellValues;
	}

	/// <summary>
	///     Inicijalno kreira matricu obeojenih i neobojenih dugmadi.
	/// </summary>
	/// <param name="deviceId"> Id kontrolera </param>
	/// <returns>Kljuc je lista vrijednosti</returns>
	private Dictionary<CellKey, CellValue> GetSortedTable(int deviceId)
	{
		var table = GetTable(mDoorgroups, mDoors);
		// Start from a table of default cells and then mark the cells using the schedule rows.
		table = BindSchedulesToTable(table, mDoorGroupDoorSchedules, deviceId);
		return table;
	}

	/// <summary>
	///     Dodjeljuje dugmadima u matrici ukljuceno i iskljuceno
	/// </summary>
	/// <param name="table"> Matrica sa validim i neaktivnim dugmadima. </param>
	/// <param name="doorGroupDoorSchedule"> Sadrzi id skenda na kojem se dugme nalazi. </param>
	/// <param name="deviceId"> Trazeni id skenda. </param>
	/// <returns> Vraca matricu dugmadi sa neaktivnim i validnim vrijednostima </returns>
	private Dictionary<CellKey, CellValue> BindSchedulesToTable(Dictionary<CellKey, CellValue> table,
		List<DoorGroupDoorSchedule> doorGroupDoorSchedule, int deviceId)
	{
		// A row whose schedule id equals the device id sets that cell. The cell is changed through
		// the shared instance in the dictionary, so the code depends on CellValue being a
		// reference type. A row for a pair not in the table throws KeyNotFoundException.
		foreach (var element in doorGroupDoorSchedule)
			if (element.ScheduleId == deviceId)
			{
				var cellValue = table[new CellKey(element.IdDoorGroup, element.IdDoor)];
				cellValue.Value = true;
			}

		// Finds pairs that appear more than once under other schedules. For example, two rows for
		// group 5 and door 2 give a count of 2, so that cell is disabled.
		var doorGroupDoorScheduleErrors = doorGroupDoorSchedule
			.Where(x => x.ScheduleId != deviceId)
			.GroupBy(x => new CellKey(x.IdDoorGroup, x.IdDoor))
			.Select(x => new KeyValuePair<CellKey, int>(x.Key, x.Count()))
			.Where(x => x.Value > 1)
			.ToList();

		foreach (var element in doorGroupDoorScheduleErrors)
		{
			var cellKey = table[new CellKey(element.Key.IdDoorGroup, element.Key.IdDoor)];
			cellKey.Enabled = false;
		}

		// Any row under another schedule disables its cell. That covers every pair the grouped
		// pass above already disabled.
		var doorGroupDoorScheduleErrorsOnTargetDevice = doorGroupDoorSchedule
			.Where(x => x.ScheduleId != deviceId)
			.ToList();
		foreach (var element in doorGroupDoorScheduleErrorsOnTargetDevice)
		{
			var cellKey = table[new CellKey(element.IdDoorGroup, element.IdDoor)];
			cellKey.Enabled = false;
		}

		return table;
	}

	/// <summary>
	///     Sadrzi listu vrijednosti skenda.
	/// </summary>
	/// <param name="deviceId"> Id kontrolera </param>
	/// <returns> Vraca listu vrijednosti skenda </returns>
	public List<DoorGroupDoorSchedule> LoadSchedules(IDbCommand dbCommand, int doorId, int deviceId)
	{
		dbCommand.Parameters.Clear();
		dbCommand.CommandText = StringTable.GetString2(908885235);
		dbCommand.AddParameter(StringTable.GetString2(908890857), DbType.Int32).Value = doorId;
		dbCommand.AddParameter(StringTable.GetString2(908885739), DbType.Int32).Value = deviceId;

		return ZalvaRel.Configuration.DBMgr.GetList<DoorGroupDoorSchedule>(mFailureLog, dbCommand);
	}

	/// <summary>
	///     Kreira matricu sa pocetnim vrijednostima za sve grupe vrata i vrata.
	/// </summary>
	/// <param name="doorGroups">Lista grupa vrata.</param>
	/// <param name="doors">Lista vrata.</param>
	/// <returns>Matrica sa pocetnim vrijednostima.</returns>
	private Dictionary<CellKey, CellValue> GetTable(List<DoorGroup> doorGroups, List<Door> doors)
	{
		// Holds one cell for every door group and door pair. For example, 3 groups and 4 doors
		// give 12 entries. Duplicate pairs make Add throw.
		var table = new Dictionary<CellKey, CellValue>();
		foreach (var doorGroup in doorGroups)
		foreach (var door in doors)
			table.Add(new CellKey(doorGroup.IdDoorGroup, door.IdDoor), new CellValue());

		return table;
	}

	/// <summary>
	///     Upisuje vrijednosti u schemu i azurira vremensku oznaku grupa vrata.
	/// </summary>
	/// <param name="deviceId"> Uredjaj na kojem se zapisuju promjene.</param>
	/// <param name="doorId"> Sve promjena koje se ticu ovih vrata se azuriraju.</param>
	/// <param name="deletedValues">Vrijednosti koje se upisuju.</param>
	private void ManageDoorGroupsScheduleUserConfigurationDataDeleteChanges(int doorId, int deviceId,
		List<CellKey> deletedValues)
	{
		// Writes one record per cleared cell. After that, each affected door group id gets exactly
		// one timestamp update.
		if (deletedValues.IsNullOrEmpty())
			return;
		var schedulesForCheck = deletedValues.Select(value => new DoorGroupsData
		{
			IdDoorGroup = value.IdDoorGroup,
			ScheduleId = deviceId,
			IdDoor = value.IdDoor
		}).ToList();
		ZalvaRel.Configuration.DBMgr.InsertList(mDbCommand, schedulesForCheck);
		ManageDoorgroupsScheduleUserConfigurationDataUpdateTimestamp(doorId,
			deletedValues.Select(x => x.IdDoorGroup).Distinct().ToList());
	}

	/// <summary>
	///     Brise pojedinacne vrijednosti i azurira vremensku oznaku grupa vrata.
	/// </summary>
	/// <param name="deviceId">Id kontrolera</param>
	/// <param name="doorId">Id skenda</param>
	/// <param name="insertedValues">Liste vrijednosti koje se brisu iz scheme</param>
	private void ManageDoorGroupsScheduleUserConfigurationDataInsertChanges(int doorId, int deviceId,
		List<CellKey> insertedValues)
	{
		// Runs one parameterised statement for each set cell, clearing the parameters each time so
		// values from the earlier row are not carried over.
		if (insertedValues.IsNullOrEmpty())
			return;
		var query = StringTable.GetString2(908885752);
		foreach (var value in insertedValues)
		{
			mDbCommand.Parameters.Clear();
			mDbCommand.AddParameter(StringTable.GetString2(908885543), DbType.Int32).Value = value.IdDoorGroup;
			mDbCommand.AddParameter(StringTable.GetString2(908897376), DbType.Int32).Value = value.IdDoor;
			mDbCommand.AddParameter(StringTable.GetString2(908885739), DbType.Int32).Value = deviceId;
			ZalvaRel.Configuration.DBMgr.ModifyData(mDbCommand, query);
		}

		ManageDoorgroupsScheduleUserConfigurationDataUpdateTimestamp(doorId,
			insertedValues.Select(x => x.IdDoorGroup).Distinct().ToList());
	}

	/// <summary>
	/// Issues one statement per distinct door group id. An empty list issues nothing.
	/// </summary>
	private void ManageDoorgroupsScheduleUserConfigurationDataUpdateTimestamp(int doorId, List<int> doorGroupIds)
	{
		var query = StringTable.GetString2(908885546);
		foreach (var groupId in doorGroupIds)
		{
			mDbCommand.Parameters.Clear();
			mDbCommand.AddParameter(StringTable.GetString2(908890857), DbType.Int32).Value = doorId;
			mDbCommand.AddParameter(StringTable.GetString2(908885543), DbType.Int32).Value = groupId;
			ZalvaRel.Configuration.DBMgr.ModifyData(mDbCommand, query);
		}
	}

	/// <summary>
	///     Resetuje matricu (postavlja u inicijualno stanje).
	/// </summary>
	/// <param name="dbCommand"> Komanda baze.</param>
	/// <param name="doorId"> Id skenda.</param>
	public static void ClearSchedule(IDbCommand dbCommand, int doorId)
	{
		// This method is static and uses only the command that is passed in, so it can be called
		// without an initialised matrix.
		var query = StringTable.GetString2(908885885);
		dbCommand.Parameters.Clear();
		dbCommand.AddParameter(StringTable.GetString2(908890857), DbType.Int32).Value = doorId;
		ZalvaRel.Configuration.DBMgr.ModifyData(dbCommand, query);
	}
}
