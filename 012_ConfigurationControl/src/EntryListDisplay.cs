/*
 * Edits which validity periods, at most two, are assigned to one index of a panel, for a function
 * type that each nested subclass fixes. EditValue looks up the index of the first record key and
 * loads the panel's periods for that function type. It then opens PairSelectionDialog with the
 * current assignment preselected and passes the before and after id sets to SyncAssignments.
 * SyncAssignments turns the difference into a series of database commands on one reused command
 * object, setting or clearing the index's bit in two 32-bit masks. SaveDefaultMapping runs the
 * same sync to add period 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal abstract partial class EntryListDisplay : ZalvaRel.Configuration.UITypeEditorDisplay
{
	/// <summary>
	/// Each nested editor only fixes the function type passed to the private constructor, and every
	/// query and command of the instance uses that type.
	/// </summary>
	internal sealed class FirstFunctionEditor : EntryListDisplay
	{
		public FirstFunctionEditor() : base(EvteTix.Utilities.FunctionType.DoorRTE)
		{
		}
	}

	internal sealed class SecondFunctionEditor : EntryListDisplay
	{
		public SecondFunctionEditor() : base(EvteTix.Utilities.FunctionType.DoorLS)
		{
		}
	}

	internal sealed class ThirdFunctionEditor : EntryListDisplay
	{
		public ThirdFunctionEditor() : base(EvteTix.Utilities.FunctionType.DoorUnlocked)
		{
		}
	}

	private readonly EvteTix.Utilities.FunctionType functionType;

	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	}

	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		// Without a context no editor is offered; with one, EditValue opens a modal dialog.
		if (context == null)
		{
			return UITypeEditorEditStyle.None;
		}
		return UITypeEditorEditStyle.Modal;
	}

	[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		if (context == null || provider == null || context.Instance == null)
		{
			return base.EditValue(provider, value);
		}
		PropBag propBag = (PropBag)context.Instance;
		IList<long> keyValues = propBag.AdditionlData.keyValuesList;
		// When no record keys are present, nothing is edited and the value is returned unchanged.
		if (keyValues == null || keyValues.Count <= 0)
		{
			return value;
		}
		IDbConnection connection = propBag.DBCommand.Connection;
		int panelID = propBag.PanelID;
		// Only the first key is used, so when several records are selected they share the index
		// and the periods found for the first record.
		int index = LookupIndex(connection, panelID, (int)keyValues[0]);
		_ = (PropertySpecDescriptor)(object)context.PropertyDescriptor;
		// Periods are keyed by id, so a repeated id makes ToDictionary throw. The dialog and
		// SyncAssignments share this dictionary.
		Dictionary<int, ValidityPeriod> entries = QueryEntries(connection, panelID).ToDictionary(entry => entry.GetId());
		if (!entries.Any())
		{
			MessageBox.Show(ResourceStrings.GetText24(), ResourceStrings.GetText25(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			return value;
		}

		// ToArray runs the iterator at once, before the dialog opens, including the command it
		// issues when a period with id 0 exists. Only the first two results are preselected and
		// remembered.
		ValidityPeriod[] current = QueryEntriesExcept(connection, panelID, index, entries).ToArray();
		using (PairSelectionDialog dialog = new PairSelectionDialog(entries))
		{
			HashSet<int> previousIds = new HashSet<int>();
			if (current.Length >= 1)
			{
				dialog.SetFirstId(current[0].GetId());
				previousIds.Add(current[0].GetId());
				if (current.Length >= 2)
				{
					dialog.SetSecondId(current[1].GetId());
					previousIds.Add(current[1].GetId());
				}
			}
			// Example: periods 3 and 5 were assigned and the user picks 5 and 7, so previousIds is
			// {3,5} and selectedIds is {5,7}. Leaving both lists empty gives an empty set and
			// removes both periods.
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				HashSet<int> selectedIds = new HashSet<int>();
				int? id;
				if ((id = dialog.GetFirstId()).HasValue)
				{
					selectedIds.Add(id.Value);
				}
				if ((id = dialog.GetSecondId()).HasValue)
				{
					selectedIds.Add(id.Value);
				}
				SyncAssignments(connection, panelID, index, entries, previousIds, selectedIds);
				// The constant 1 is returned instead of the picked ids, because the assignment
				// itself is stored in the database by SyncAssignments.
				return 1;
			}
		}
		return value;
	}

	public override object ToDisplayValue(List<object[]> rows, TypeMaker typeMaker)
	{
		StringBuilder builder = new StringBuilder();
		for (int num = 0; num < rows.Count; num++)
		{
			// Each row becomes its first two columns in one format, followed by a separator that
			// is also added after the last row; no rows give an empty string.
			builder.AppendFormat(StringLookup.Lookup(653580417), rows[num][0], rows[num][1]);
			builder.Append(StringLookup.Lookup(653551333));
		}
		return builder.ToString();
	}

	private EntryListDisplay(EvteTix.Utilities.FunctionType functionType)
	{
		this.functionType = functionType;
	}

	internal void SaveDefaultMapping(IDbConnection connection, int panelId, int itemId)
	{
		int index = LookupIndex(connection, panelId, itemId);
		Dictionary<int, ValidityPeriod> entries = QueryEntries(connection, panelId).ToDictionary(entry => entry.GetId());
		// Period 1 is assigned only when it exists for this function type. The empty previous set
		// makes it an addition and leaves any other assigned periods untouched.
		if (entries.ContainsKey(1))
		{
			HashSet<int> previousIds = new HashSet<int>();
			HashSet<int> selectedIds = new HashSet<int>();
			selectedIds.Add(1);
			SyncAssignments(connection, panelId, index, entries, previousIds, selectedIds);
		}
	}

	private IEnumerable<ValidityPeriod> QueryEntries(IDbConnection connection, int panelId)
	{
		// This runs lazily: the reader opens on the first MoveNext and is disposed when
		// enumeration ends or the enumerator is disposed, so the connection must stay usable while
		// callers enumerate.
		using (IDataReader dataReader = connection.Fetch(StringLookup.Lookup(653556330), connection.CreateCommand().AddParameter(StringLookup.Lookup(653557873), DbType.Int32).SafeSetValue(panelId)
			.AddParameter(StringLookup.Lookup(653556086), DbType.Int32)
			.SafeSetValue((int)functionType)))
		{
			while (dataReader.Read())
			{
				yield return new ValidityPeriod(Convert.ToInt64(dataReader[StringLookup.Lookup(653556216)]), Convert.ToInt32(dataReader[StringLookup.Lookup(653557304)]), (long)dataReader[StringLookup.Lookup(653551052)], Convert.ToInt64(dataReader[StringLookup.Lookup(653550827)]), Convert.ToInt64(dataReader[StringLookup.Lookup(653557768)]), Convert.ToInt64(dataReader[StringLookup.Lookup(653557754)]), Convert.ToDateTime(dataReader[StringLookup.Lookup(653557172)]), Convert.ToDateTime(dataReader[StringLookup.Lookup(653557087)]));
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
			// Convert.ToInt32 turns a null scalar into index 0, and SyncAssignments maps index 0
			// to two empty masks.
			return Convert.ToInt32(dbCommand.ExecuteScalar());
		}
	}

	private IEnumerable<ValidityPeriod> QueryEntriesExcept(IDbConnection connection, int panelId, int index, IDictionary<int, ValidityPeriod> entries)
	{
		// The periods already assigned to this index (its bit in the masks), not all of the panel's.
		foreach (ValidityPeriod entry in Create(connection, panelId, index, entries))
		{
			yield return entry;
		}
		// Without a period of id 0, the sequence ends after Create's results. With one, a command
		// runs for this index and function type, and that period is yielded last.
		if (!entries.TryGetValue(0, out var value))
		{
			yield break;
		}
		using (IDbCommand dbCommand = connection.CreateCommand())
		{
			dbCommand.CommandText = StringLookup.Lookup(653555745);
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			dbCommand.AddParameter(StringLookup.Lookup(653549997), DbType.Int32).Value = index;
			dbCommand.AddParameter(StringLookup.Lookup(653556074), DbType.Int32).Value = value.GetId();
			dbCommand.AddParameter(StringLookup.Lookup(653550896), DbType.Int32).Value = (int)functionType;
			dbCommand.ExecuteNonQuery();
		}
		yield return value;
	}

	private void SyncAssignments(IDbConnection connection, int panelId, int index, IDictionary<int, ValidityPeriod> entries, HashSet<int> previousIds, HashSet<int> selectedIds)
	{
		HashSet<int> removedIds = new HashSet<int>(previousIds);
		removedIds.ExceptWith(selectedIds);
		HashSet<int> addedIds = new HashSet<int>(selectedIds);
		addedIds.ExceptWith(previousIds);
		// Example: previous {3,5} and selected {5,7} give removed {3} and added {7}. Equal sets
		// return here without running any command.
		if (!removedIds.Any() && !addedIds.Any())
		{
			return;
		}
		// An index from 1 to 32 sets bit index-1 of lowMask, and an index from 33 to 64 sets bit
		// index-33 of highMask. For example, 5 gives lowMask 16 and 40 gives highMask 128; any
		// other index leaves both masks at 0.
		int lowMask = ((index >= 1 && index <= 32) ? (1 << index - 1) : 0);
		int highMask = ((index >= 33 && index <= 64) ? (1 << index - 33) : 0);
		using (IDbCommand dbCommand = connection.CreateCommand())
		{
			dbCommand.CommandText = StringLookup.Lookup(653555843);
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			dbCommand.AddParameter(StringLookup.Lookup(653556086), DbType.Int32).Value = functionType;
			// The complements have every bit set except this index's bit; for example, ~16 is -17.
			dbCommand.AddParameter(StringLookup.Lookup(653555836), DbType.Int32).Value = ~lowMask;
			dbCommand.AddParameter(StringLookup.Lookup(653555831), DbType.Int32).Value = ~highMask;
			// One parameter object is rebound for each id, so the same command runs once per
			// removed id.
			IDbDataParameter parameter = dbCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);
			foreach (int id in removedIds)
			{
				parameter.Value = id;
				dbCommand.ExecuteNonQuery();
			}
			Dictionary<int, int> removedValues = new Dictionary<int, int>();
			dbCommand.CommandText = StringLookup.Lookup(653557569);
			// Parameters are cleared at each stage because every command text takes its own
			// parameter set.
			dbCommand.Parameters.Clear();
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			dbCommand.AddParameter(StringLookup.Lookup(653556086), DbType.Int32).Value = functionType;
			parameter = dbCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);
			foreach (int id in removedIds)
			{
				parameter.Value = id;
				object value = dbCommand.ExecuteScalar();
				// Only an int scalar is kept; null, DBNull or any other type leaves that id out of
				// removedValues.
				if (value != DBNull.Value && value != null && value is int)
				{
					removedValues.Add(id, (int)value);
				}
			}
			FunctionAssignment.WriteSlotValues(dbCommand, panelId, removedValues, false);
			FunctionAssignment.WriteSlotIds(dbCommand, panelId, removedValues);
			HashSet<int> newIds = new HashSet<int>();
			dbCommand.Parameters.Clear();
			dbCommand.CommandText = StringLookup.Lookup(653557297);
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			dbCommand.AddParameter(StringLookup.Lookup(653556086), DbType.Int32).Value = functionType;
			parameter = dbCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);
			foreach (int id in addedIds)
			{
				parameter.Value = id;
				// Added ids whose scalar is 0 or less are collected as new, and they get a value
				// in the next stage.
				if (Convert.ToInt32(dbCommand.ExecuteScalar()) <= 0)
				{
					newIds.Add(id);
				}
			}
			Dictionary<int, int> newValues = new Dictionary<int, int>(addedIds.Count);
			dbCommand.Parameters.Clear();
			dbCommand.CommandText = StringLookup.Lookup(653551382);
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			parameter = dbCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);
			foreach (int id in newIds)
			{
				parameter.Value = id;
				// A new value is fetched for each id with no existing entry, and both are stored
				// in newValues.
				int newValue = Convert.ToInt32(dbCommand.ExecuteScalar());
				newValues.Add(id, newValue);
			}
			dbCommand.Parameters.Clear();
			dbCommand.CommandText = StringLookup.Lookup(653557405);
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			dbCommand.AddParameter(StringLookup.Lookup(653556086), DbType.Int32).Value = functionType;
			IDbDataParameter parameter2 = dbCommand.AddParameter(StringLookup.Lookup(653551230), DbType.Int32);
			parameter = dbCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);
			foreach (KeyValuePair<int, int> entry in newValues)
			{
				parameter.Value = entry.Key;
				parameter2.Value = entry.Value;
				dbCommand.ExecuteNonQuery();
			}
			FunctionAssignment.WriteSlotValues(dbCommand, panelId, newValues, true);
			dbCommand.Parameters.Clear();
			dbCommand.CommandText = StringLookup.Lookup(653557008);
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			dbCommand.AddParameter(StringLookup.Lookup(653556086), DbType.Int32).Value = functionType;
			dbCommand.AddParameter(StringLookup.Lookup(653555836), DbType.Int32).Value = lowMask;
			dbCommand.AddParameter(StringLookup.Lookup(653555831), DbType.Int32).Value = highMask;
			parameter = dbCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);
			// Each added id runs with the plain masks, the counterpart of the complemented masks
			// used for removed ids.
			foreach (int id in addedIds)
			{
				parameter.Value = id;
				dbCommand.ExecuteNonQuery();
			}
			dbCommand.Parameters.Clear();
			dbCommand.CommandText = StringLookup.Lookup(653551182);
			dbCommand.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			parameter = dbCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);
			// This last command runs for every removed id and then for every added id.
			foreach (int id in removedIds)
			{
				parameter.Value = id;
				dbCommand.ExecuteNonQuery();
			}
			foreach (int id in addedIds)
			{
				parameter.Value = id;
				dbCommand.ExecuteNonQuery();
			}
		}
	}
}
