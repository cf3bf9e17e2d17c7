/*
 * Copies one panel's data between the device and the database in both directions, using the
 * connection, panel id and SendToDevice supplied by DeviceSessionBase. SaveAllRecords first runs a
 * delete command for the panel id, then writes three kinds of rows: one settings row, group rows
 * for indices 1 to 32 and entry rows for indices 1 to 16. Each kind comes from the reply to its
 * own request message. LoadAll goes the other way. It reads rows for the panel id, fills one
 * message per kind keyed by index and sends it to the device. Before the group message is sent,
 * MarkRanges sets two flags per group.
 */
using System;
using System.Data;
using Ace;
using Ace.Ats;
using BraleNix.Panel.Connection;

internal sealed class PanelDataSync : DeviceSessionBase
{
	internal static readonly string[] PreparedQueries = new string[] { StringTable.aeq(-305096297) };

	/// <summary>
	/// Every argument goes to DeviceSessionBase unchanged, and this class keeps no state of its
	/// own.
	/// </summary>
	internal PanelDataSync(Action<Exception> onError, IDbConnection connection, int panelId, PanelConnection panelConnection, AtsDgpDevice device, IMessage message)
		: base(onError, connection, panelId, panelConnection, device, message)
	{
	}

	/// <summary>
	/// Returns the constant 4 for every instance.
	/// </summary>
	internal override int GetDgpType()
	{
		return 4;
	}

	/// <summary>
	/// Runs one non-query whose only parameter is the panel id as Int32. SaveAllRecords calls it
	/// before any of the three write steps.
	/// </summary>
	private void DeleteExisting()
	{
		using (IDbCommand dbCommand = base.GetConnection().CreateCommand())
		{
			dbCommand.CommandText = StringTable.aeq(-305099626);
			IDbDataParameter dbDataParameter = dbCommand.CreateParameter();
			dbDataParameter.ParameterName = StringTable.aeq(-305082461);
			dbDataParameter.DbType = DbType.Int32;
			dbCommand.Parameters.Add(dbDataParameter);
			// The value is assigned after Add. This works because the collection holds the same
			// parameter object, so the command sees the value when it executes.
			dbDataParameter.Value = this.GetPanelId();
			dbCommand.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// The order is fixed: delete, then settings, then groups, then entries. Each write step sends
	/// its own request to the device and waits on the reply before inserting.
	/// </summary>
	protected internal override void SaveAllRecords(IPanelCapabilities capabilities)
	{
		this.DeleteExisting();
		this.SaveSettings();
		this.SaveGroups();
		this.SaveEntries();
	}

	/// <summary>
	/// Reads every setting from a single device reply at index 0 and binds them all to one command.
	/// That command is executed once, so a save produces at most one settings row.
	/// </summary>
	private void SaveSettings()
	{
		using (IDbCommand dbCommand = base.GetConnection().CreateCommand())
		{
			dbCommand.CommandText = StringTable.aeq(-305099928);
			// The properties below are read from the reply returned by SendToDevice, not from the
			// request that was just created.
			IMessage imessage = DeviceSessionBase.CreateMessageFactory().CreateMessage(StringTable.aeq(-305101478));
			IMessage message = base.SendToDevice(imessage);
			this.AddIntParameter(dbCommand, StringTable.aeq(-305082461), this.GetPanelId());
			// The (int) and (bool) casts unbox object results. If GetProperty yields null for any
			// of these keys, the cast throws before ExecuteNonQuery, and no settings row is
			// written.
			this.AddIntParameter(dbCommand, StringTable.aeq(-305095700), (int)message.GetProperty(StringTable.aeq(-305101441), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305095712), false);
			this.AddBoolParameter(dbCommand, StringTable.aeq(-305095694), (bool)message.GetProperty(StringTable.aeq(-305098615), 0, typeof(bool)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305097727), (int)message.GetProperty(StringTable.aeq(-305099306), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305097687), (int)message.GetProperty(StringTable.aeq(-305099295), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305097650), (int)message.GetProperty(StringTable.aeq(-305099255), 0, typeof(int)));
			this.AddBoolParameter(dbCommand, StringTable.aeq(-305097641), (bool)message.GetProperty(StringTable.aeq(-305098268), 0, typeof(bool)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305101426), (int)message.GetProperty(StringTable.aeq(-305101411), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305101397), (int)message.GetProperty(StringTable.aeq(-305101388), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305101376), (int)message.GetProperty(StringTable.aeq(-305101334), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305101321), (int)message.GetProperty(StringTable.aeq(-305101310), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305101296), (int)message.GetProperty(StringTable.aeq(-305101251), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305101239), (int)message.GetProperty(StringTable.aeq(-305101229), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305101188), (int)message.GetProperty(StringTable.aeq(-305101173), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305101159), (int)message.GetProperty(StringTable.aeq(-305101150), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305101106), (int)message.GetProperty(StringTable.aeq(-305101096), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305101083), (int)message.GetProperty(StringTable.aeq(-305101072), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305101026), (int)message.GetProperty(StringTable.aeq(-305101013), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305101001), (int)message.GetProperty(StringTable.aeq(-305100991), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305100950), (int)message.GetProperty(StringTable.aeq(-305100935), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305100921), (int)message.GetProperty(StringTable.aeq(-305100912), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305100868), (int)message.GetProperty(StringTable.aeq(-305100858), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305100845), (int)message.GetProperty(StringTable.aeq(-305100803), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305102842), (int)message.GetProperty(StringTable.aeq(-305102802), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305102791), (int)message.GetProperty(StringTable.aeq(-305102754), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305102746), (int)message.GetProperty(StringTable.aeq(-305102731), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305102717), (int)message.GetProperty(StringTable.aeq(-305102676), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305102664), (int)message.GetProperty(StringTable.aeq(-305102654), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305102609), (int)message.GetProperty(StringTable.aeq(-305102597), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305102586), (int)message.GetProperty(StringTable.aeq(-305102576), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305102531), (int)message.GetProperty(StringTable.aeq(-305102524), 0, typeof(int)));
			this.AddIntParameter(dbCommand, StringTable.aeq(-305102482), (int)message.GetProperty(StringTable.aeq(-305102471), 0, typeof(int)));
			dbCommand.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// Takes the value as object and stores it as given. The only difference from AddBoolParameter
	/// is the declared DbType. The parameter is appended, so calling this twice with the same name
	/// on one command adds two parameters.
	/// </summary>
	private void AddIntParameter(IDbCommand command, string name, object value)
	{
		IDbDataParameter dbDataParameter = command.CreateParameter();
		dbDataParameter.DbType = DbType.Int32;
		dbDataParameter.ParameterName = name;
		dbDataParameter.Value = value;
		command.Parameters.Add(dbDataParameter);
	}

	/// <summary>
	/// Same steps as AddIntParameter, except that DbType is Boolean.
	/// </summary>
	private void AddBoolParameter(IDbCommand command, string name, object value)
	{
		IDbDataParameter dbDataParameter = command.CreateParameter();
		dbDataParameter.DbType = DbType.Boolean;
		dbDataParameter.ParameterName = name;
		dbDataParameter.Value = value;
		command.Parameters.Add(dbDataParameter);
	}

	/// <summary>
	/// Sends one request and walks indices 1 to 32 of the reply, reusing a single command. A row is
	/// inserted only for groups whose first property is present.
	/// </summary>
	private void SaveGroups()
	{
		using (IDbCommand dbCommand = base.GetConnection().CreateCommand())
		{
			dbCommand.CommandText = StringTable.aeq(-305102461);
			IMessage imessage = DeviceSessionBase.CreateMessageFactory().CreateMessage(StringTable.aeq(-305102239));
			IMessage message = base.SendToDevice(imessage);
			for (int group = 1; group <= 32; group++)
			{
				// Casting to int? turns a null result into an empty nullable instead of throwing.
				// That is what lets absent groups be skipped.
				int? groupValue = (int?)message.GetProperty(StringTable.aeq(-305071101), group, typeof(int));
				if (groupValue != null)
				{
					this.AddIntParameter(dbCommand, StringTable.aeq(-305082461), this.GetPanelId());
					this.AddIntParameter(dbCommand, StringTable.aeq(-305070739), group);
					this.AddIntParameter(dbCommand, StringTable.aeq(-305098974), groupValue.GetValueOrDefault());
					// These remaining fields use hard casts, so any group that has its first
					// property is expected to carry all the others as well.
					this.AddIntParameter(dbCommand, StringTable.aeq(-305070874), (int)message.GetProperty(StringTable.aeq(-305084685), group, typeof(int)));
					this.AddIntParameter(dbCommand, StringTable.aeq(-305098952), (int)message.GetProperty(StringTable.aeq(-305098855), group, typeof(int)));
					this.AddBoolParameter(dbCommand, StringTable.aeq(-305098937), (bool)message.GetProperty(StringTable.aeq(-305099653), group, typeof(bool)));
					this.AddBoolParameter(dbCommand, StringTable.aeq(-305098920), (bool)message.GetProperty(StringTable.aeq(-305099639), group, typeof(bool)));
					this.AddIntParameter(dbCommand, StringTable.aeq(-305098904), (int)message.GetProperty(StringTable.aeq(-305098841), group, typeof(int)));
					dbCommand.ExecuteNonQuery();
				}
				// The parameters are cleared on every pass, including skipped groups. Without
				// this, the next group would append a second set of parameters with the same names
				// onto the command.
				dbCommand.Parameters.Clear();
			}
		}
	}

	/// <summary>
	/// Same pattern as SaveGroups but over indices 1 to 16. Only two fields come from the reply.
	/// The rest are fixed values: 1 for one column and 0 for four others.
	/// </summary>
	private void SaveEntries()
	{
		using (IDbCommand dbCommand = base.GetConnection().CreateCommand())
		{
			dbCommand.CommandText = StringTable.aeq(-305102203);
			IMessage imessage = DeviceSessionBase.CreateMessageFactory().CreateMessage(StringTable.aeq(-305101972));
			IMessage message = base.SendToDevice(imessage);
			for (int entry = 1; entry <= 16; entry++)
			{
				int? entryValue = (int?)message.GetProperty(StringTable.aeq(-305071101), entry, typeof(int));
				// The & operator evaluates both sides, but a null value already fails the first
				// test because GetValueOrDefault gives 0. A null entry is skipped, as is 0 or any
				// negative value. A value of 7 inserts a row.
				if (entryValue.GetValueOrDefault() > 0 & entryValue != null)
				{
					this.AddIntParameter(dbCommand, StringTable.aeq(-305082461), this.GetPanelId());
					this.AddIntParameter(dbCommand, StringTable.aeq(-305070739), entry);
					this.AddIntParameter(dbCommand, StringTable.aeq(-305070874), 1);
					this.AddIntParameter(dbCommand, StringTable.aeq(-305098974), entryValue.Value);
					this.AddIntParameter(dbCommand, StringTable.aeq(-305101965), 0);
					this.AddBoolParameter(dbCommand, StringTable.aeq(-305101948), 0);
					this.AddBoolParameter(dbCommand, StringTable.aeq(-305101927), 0);
					this.AddIntParameter(dbCommand, StringTable.aeq(-305101909), 0);
					this.AddIntParameter(dbCommand, StringTable.aeq(-305101891), (int)message.GetProperty(StringTable.aeq(-305101877), entry, typeof(int)));
					dbCommand.ExecuteNonQuery();
					// Clearing here, inside the if, is enough because skipped entries never add
					// parameters.
					dbCommand.Parameters.Clear();
				}
			}
		}
	}

	/// <summary>
	/// Loads settings, then groups, then entries. Each step builds its message from the database
	/// and sends it on its own.
	/// </summary>
	protected internal override void LoadAll(IPanelCapabilities capabilities)
	{
		this.LoadSettings();
		this.LoadGroups();
		this.LoadEntries();
	}

	/// <summary>
	/// The panel id is placed into the command text with string.Format rather than bound as a
	/// parameter.
	/// </summary>
	private void LoadSettings()
	{
		using (IDbCommand dbCommand = base.GetConnection().CreateCommand())
		{
			dbCommand.CommandText = string.Format(StringTable.aeq(-305101888), this.GetPanelId());
			dbCommand.Prepare();
			IMessage imessage = DeviceSessionBase.CreateMessageFactory().CreateMessage(StringTable.aeq(-305087229));
			using (IDataReader dataReader = dbCommand.ExecuteReader())
			{
				// If the panel has no settings row there is nothing to load.
				if (!dataReader.Read())
				{
					// Returning here also skips the SendToDevice call at the end, so no settings
					// message reaches the device at all.
					return;
				}
				// Only the first row is read. The property keys are the same ones SaveSettings
				// reads from the device reply, so this message carries those fields in the
				// opposite direction. The column names belong to the reader's query.
				imessage.SetProperty(StringTable.aeq(-305101441), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305096847))));
				imessage.SetProperty(StringTable.aeq(-305099306), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305096832))));
				imessage.SetProperty(StringTable.aeq(-305099295), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305096747))));
				imessage.SetProperty(StringTable.aeq(-305099255), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305098689))));
				imessage.SetProperty(StringTable.aeq(-305098615), 0, dataReader.GetBoolean(dataReader.GetOrdinal(StringTable.aeq(-305098601))));
				// This property is a bool, but the column is read as an integer and converted with
				// != 0. So 2 becomes true and 0 becomes false.
				imessage.SetProperty(StringTable.aeq(-305098268), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305098226))) != 0);
				imessage.SetProperty(StringTable.aeq(-305102471), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305087193))));
				imessage.SetProperty(StringTable.aeq(-305101411), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305087183))));
				imessage.SetProperty(StringTable.aeq(-305101388), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305087137))));
				imessage.SetProperty(StringTable.aeq(-305101334), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305087125))));
				imessage.SetProperty(StringTable.aeq(-305101310), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305087116))));
				imessage.SetProperty(StringTable.aeq(-305101251), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305087102))));
				imessage.SetProperty(StringTable.aeq(-305101229), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305087058))));
				imessage.SetProperty(StringTable.aeq(-305101173), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305087045))));
				imessage.SetProperty(StringTable.aeq(-305101150), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305087031))));
				imessage.SetProperty(StringTable.aeq(-305101096), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305087019))));
				imessage.SetProperty(StringTable.aeq(-305101072), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086978))));
				imessage.SetProperty(StringTable.aeq(-305101013), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086964))));
				imessage.SetProperty(StringTable.aeq(-305100991), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086952))));
				imessage.SetProperty(StringTable.aeq(-305100935), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086939))));
				imessage.SetProperty(StringTable.aeq(-305100912), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086925))));
				imessage.SetProperty(StringTable.aeq(-305100858), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086881))));
				imessage.SetProperty(StringTable.aeq(-305100803), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086872))));
				imessage.SetProperty(StringTable.aeq(-305102802), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086859))));
				imessage.SetProperty(StringTable.aeq(-305102754), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086820))));
				imessage.SetProperty(StringTable.aeq(-305102731), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086812))));
				imessage.SetProperty(StringTable.aeq(-305102676), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086798))));
				imessage.SetProperty(StringTable.aeq(-305102654), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086754))));
				imessage.SetProperty(StringTable.aeq(-305102597), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086741))));
				imessage.SetProperty(StringTable.aeq(-305102576), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086730))));
				imessage.SetProperty(StringTable.aeq(-305102524), 0, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.aeq(-305086717))));
			}
			// The filled message is handed to SendToDevice to be applied. Its return value is ignored here,
			// unlike in the save methods.
			base.SendToDevice(imessage);
		}
	}

	/// <summary>
	/// Fills a 32-slot message from one row per group, using the group number from the row as the
	/// index. It then sets the range flags and sends the message.
	/// </summary>
	private void LoadGroups()
	{
		IMessage imessage;
		int group;
		using (IDbCommand dbCommand = base.GetConnection().CreateCommand())
		{
			dbCommand.CommandText = string.Format(StringTable.aeq(-305086675), this.GetPanelId());
			imessage = DeviceSessionBase.CreateMessageFactory().CreateMessage(StringTable.aeq(-305086541));
			// The count matches the indices 1 to 32 that MarkRanges walks.
			imessage.Count = 32;
			using (IDataReader dataReader = dbCommand.ExecuteReader())
			{
				// Ordinals are looked up once, before the loop, and reused for every row.
				int ordinal = dataReader.GetOrdinal(StringTable.aeq(-305082381));
				int ordinal2 = dataReader.GetOrdinal(StringTable.aeq(-305100230));
				int ordinal3 = dataReader.GetOrdinal(StringTable.aeq(-305100214));
				int ordinal4 = dataReader.GetOrdinal(StringTable.aeq(-305100200));
				dataReader.GetOrdinal(StringTable.aeq(-305100189));
				dataReader.GetOrdinal(StringTable.aeq(-305100173));
				int ordinal5 = dataReader.GetOrdinal(StringTable.aeq(-305100129));
				while (dataReader.Read())
				{
					group = dataReader.GetInt32(ordinal);
					imessage.SetProperty(StringTable.aeq(-305071101), group, dataReader.GetInt32(ordinal2));
					imessage.SetProperty(StringTable.aeq(-305084685), group, dataReader.GetInt32(ordinal3));
					imessage.SetProperty(StringTable.aeq(-305098855), group, dataReader.GetInt32(ordinal4));
					// Both flags start as false for each loaded group, so the only true values are
					// the ones MarkRanges writes afterwards.
					imessage.SetProperty(StringTable.aeq(-305099653), group, false);
					imessage.SetProperty(StringTable.aeq(-305099639), group, false);
					imessage.SetProperty(StringTable.aeq(-305098841), group, dataReader.GetInt32(ordinal5));
				}
			}
			// MarkRanges runs after the reader has closed and every row is in the message. It
			// compares neighbouring groups, so it needs the whole set.
			this.MarkRanges(imessage);
		}
		// Sending happens after the command is disposed. By then the message already holds all the
		// values it needs.
		base.SendToDevice(imessage);
	}

	/// <summary>
	/// Scans groups 1 to 32 in order, looking for runs of consecutive present groups that share
	/// both the first and the second value. The first group of a run gets the start flag, and each
	/// later group gets the continuation flag. For example, groups 1 to 3 hold (5,1), (5,1), (5,1)
	/// and group 4 holds (5,2). Group 1 gets the start flag, groups 2 and 3 get the continuation
	/// flag, and group 4 begins a new candidate. A lone group stays unflagged.
	/// </summary>
	private void MarkRanges(IMessage message)
	{
		// Both values start at -1, and are reset to -1 after a missing group, to mark that there
		// is no previous group.
		int previousSecond = -1;
		int previousFirst = -1;
		bool startMarked = false;
		for (int group = 1; group <= 32; group++)
		{
			int? firstValue = (int?)message.GetProperty(StringTable.aeq(-305071101), group, typeof(int));
			if (firstValue == null)
			{
				// A missing group breaks any run, so the next present group can only start a new
				// candidate and is never a continuation.
				previousSecond = -1;
				previousFirst = -1;
				startMarked = false;
			}
			else
			{
				// The hard cast expects every group that has a first value to have a second value
				// too.
				int secondValue = (int)message.GetProperty(StringTable.aeq(-305084685), group, typeof(int));
				int? first = firstValue;
				// Either value differing from the previous present group starts a new candidate
				// run. The nullable comparison is false when firstValue is null, but that case is
				// already handled above.
				if (!(previousFirst == first.GetValueOrDefault() & first != null) || previousSecond != secondValue)
				{
					previousSecond = secondValue;
					previousFirst = firstValue.Value;
					// Resetting startMarked lets the next matching group write a start flag for
					// this new run.
					startMarked = false;
				}
				else
				{
					// The start flag is written only once per run, on the group before the first
					// match, which is group - 1 and so never below 1.
					if (!startMarked)
					{
						message.SetProperty(StringTable.aeq(-305099653), group - 1, true);
						startMarked = true;
					}
					// The continuation flag is set on every matching group, so a run of n groups
					// ends up with n-1 of them flagged.
					message.SetProperty(StringTable.aeq(-305099639), group, true);
				}
			}
		}
	}

	/// <summary>
	/// Works like LoadGroups but with 16 slots and two properties per entry. The command is
	/// disposed in a finally block rather than a using block, which still disposes it if reading or
	/// sending throws.
	/// </summary>
	private void LoadEntries()
	{
		IDbCommand dbCommand = base.GetConnection().CreateCommand();
		try
		{
			dbCommand.CommandText = string.Format(StringTable.aeq(-305086506), this.GetPanelId());
			IMessage imessage = DeviceSessionBase.CreateMessageFactory().CreateMessage(StringTable.aeq(-305088443));
			imessage.Count = 16;
			using (IDataReader dataReader = dbCommand.ExecuteReader())
			{
				int ordinal = dataReader.GetOrdinal(StringTable.aeq(-305082381));
				int ordinal2 = dataReader.GetOrdinal(StringTable.aeq(-305100230));
				int ordinal3 = dataReader.GetOrdinal(StringTable.aeq(-305097923));
				while (dataReader.Read())
				{
					int entry = dataReader.GetInt32(ordinal);
					imessage.SetProperty(StringTable.aeq(-305071101), entry, dataReader.GetInt32(ordinal2));
					// This column is read with GetInt64, so the message receives a long value
					// here, not an int.
					imessage.SetProperty(StringTable.aeq(-305101877), entry, dataReader.GetInt64(ordinal3));
				}
			}
			// Unlike LoadGroups, the send happens while the command is still alive, inside the try
			// block.
			base.SendToDevice(imessage);
		}
		finally
		{
			if (dbCommand != null)
			{
				dbCommand.Dispose();
			}
		}
	}
}
