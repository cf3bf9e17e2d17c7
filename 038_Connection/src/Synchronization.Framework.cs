// The record synchronizer's framework (RecordSynchronizer, ConfigDocument and its reader's parts:
// CommandSetBuilder, NamedGroup, ItemBatch, ConnectionTarget), which no family holds: written from
// their calls. A synchronisation definition (ConfigDocument) names groups of panel records; each
// group (ConfigGroup) has index ranges, the panel message that reads a record's value tree, the panel
// messages that read a record (its target) and write one (its right side) and the database query
// that reads a record (its left side). A record is pushed when it is read from the panel into the
// database and pulled when it is written from the database to the panel.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Ace;
using ZENBEZA.Panel.Connection;

/// <summary>
/// How a synchronisation treats a group's records.
/// </summary>
internal enum SyncMode
{
	None,
	Compare,
	Auto,
	PushChanged,
	PullChanged,
	PushAll,
	PullAll
}

/// <summary>
/// Which side wins when a record changed (SyncMode.Auto resolves by the database's change).
/// </summary>
internal enum SyncStrategy
{
	Resolve,
	Push,
	Pull,
	Merge
}

/// <summary>
/// Whether a group's records are to be read whatever changed (any source but None).
/// </summary>
internal enum DeviceSource
{
	None,
	Panel
}

/// <summary>
/// A database parameter's kind (CommandSetBuilder).
/// </summary>
internal enum DbParameterKind
{
	Boolean,
	Int,
	String,
	DbDateTime,
	ByteArray
}

/// <summary>
/// The values a synchronisation step reads and writes: the database, the panel, the record's
/// index and the values read so far; a record's context sees its group's.
/// </summary>
internal sealed class SyncContext
{
	/// <summary>
	/// The expression that stands for the record's index.
	/// </summary>
	internal const string IndexName = "index";

	private readonly SyncContext parent;
	private readonly IDbConnection database;
	private readonly PanelConnection panel;
	private readonly int? index;
	private readonly IDictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

	internal SyncContext(IDbConnection database, PanelConnection panel)
	{
		this.database = database;
		this.panel = panel;
	}

	internal SyncContext(SyncContext parent, int index)
	{
		this.parent = parent;
		this.database = parent.database;
		this.panel = parent.panel;
		this.index = index;
	}

	internal IDbConnection GetConnection()
	{
		return database;
	}

	internal PanelConnection GetPanel()
	{
		return panel;
	}

	internal void SetValue(string name, object value)
	{
		values[name] = value;
	}

	/// <summary>
	/// An expression is a number, the record's index, a value read so far or, failing those, a
	/// property of the panel's messages; it is converted to the type asked for.
	/// </summary>
	internal object Evaluate(string expression, Type type)
	{
		if (string.IsNullOrEmpty(expression))
		{
			return null;
		}
		object value;
		int number;
		if (int.TryParse(expression, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
		{
			value = number;
		}
		else if (StringComparer.OrdinalIgnoreCase.Equals(IndexName, expression) && GetIndex() != null)
		{
			value = GetIndex().Value;
		}
		else if (!TryGetValue(expression, out value))
		{
			value = panel.GetPropertyOrDefault(expression, type);
		}
		return value == null || value is DBNull || type == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	private int? GetIndex()
	{
		return index ?? parent?.GetIndex();
	}

	private bool TryGetValue(string name, out object value)
	{
		for (SyncContext context = this; context != null; context = context.parent)
		{
			if (context.values.TryGetValue(name, out value))
			{
				return true;
			}
		}
		value = null;
		return false;
	}
}

/// <summary>
/// When a definition's part applies: always (the default), or when its condition holds.
/// </summary>
internal sealed class BatchOptions
{
	private static readonly BatchOptions Default = new BatchOptions(null);

	private readonly string condition;

	internal BatchOptions(string condition)
	{
		this.condition = condition;
	}

	internal static BatchOptions GetDefault()
	{
		return Default;
	}

	internal bool Matches(SyncContext context)
	{
		return condition == null || Convert.ToBoolean(context.Evaluate(condition, typeof(bool)), CultureInfo.InvariantCulture);
	}
}

/// <summary>
/// A value of a message property or database parameter: its kind, size and the expression it is
/// taken from, shown through a format where it has one.
/// </summary>
internal sealed class BatchValue
{
	private readonly DbParameterKind kind;
	private readonly int size;
	private readonly string expression;
	private readonly Func<int, string> format;

	internal BatchValue(DbParameterKind kind, int size, string expression, Func<int, string> format)
	{
		this.kind = kind;
		this.size = size;
		this.expression = expression;
		this.format = format;
	}

	internal DbParameterKind GetKind()
	{
		return kind;
	}

	internal int GetSize()
	{
		return size;
	}

	internal object Evaluate(SyncContext context)
	{
		if (format != null)
		{
			object number = context.Evaluate(expression, typeof(int));
			return number == null ? null : format((int)number);
		}
		return context.Evaluate(expression, GetClrType());
	}

	private Type GetClrType()
	{
		switch (kind)
		{
			case DbParameterKind.Boolean:
				return typeof(bool);
			case DbParameterKind.Int:
				return typeof(int);
			case DbParameterKind.DbDateTime:
				return typeof(DateTime);
			case DbParameterKind.ByteArray:
				return typeof(byte[]);
			default:
				return typeof(string);
		}
	}
}

/// <summary>
/// A named value of a message or command.
/// </summary>
internal sealed class BatchItem
{
	private readonly string name;
	private readonly BatchValue value;

	internal BatchItem(string name, BatchValue value)
	{
		this.name = name;
		this.value = value;
	}

	internal string GetName()
	{
		return name;
	}

	internal BatchValue GetValueSource()
	{
		return value;
	}
}

/// <summary>
/// A database parameter of a command set (CommandSetBuilder).
/// </summary>
internal sealed class ParameterDefinition
{
	private readonly string name;
	private readonly DbParameterKind kind;
	private readonly int size;

	internal ParameterDefinition(string name, DbParameterKind kind, int size)
	{
		this.name = name;
		this.kind = kind;
		this.size = size;
	}

	internal string GetName()
	{
		return name;
	}

	internal DbParameterKind GetKind()
	{
		return kind;
	}

	internal int GetSize()
	{
		return size;
	}
}

/// <summary>
/// A named set of panel messages, and the database commands that store what their replies bring.
/// </summary>
internal sealed class XmlAttributeDef
{
	private readonly string name;
	private readonly List<NamedGroup> groups = new List<NamedGroup>();
	private readonly ItemBatch store;

	internal XmlAttributeDef(string name, IList<NamedGroup> groups, ItemBatch store)
	{
		this.name = name;
		this.groups.AddRange(groups);
		this.store = store;
	}

	internal string GetName()
	{
		return name;
	}

	internal IList<NamedGroup> GetGroups()
	{
		return groups.AsReadOnly();
	}

	internal ItemBatch GetStore()
	{
		return store;
	}
}

/// <summary>
/// A named database command set of a definition, with its parameters' values (ConfigDocument.GetEntries).
/// </summary>
internal sealed class ChannelRecord
{
	private readonly string name;
	private readonly ItemBatch batch;

	internal ChannelRecord(string name, ItemBatch batch)
	{
		this.name = name;
		this.batch = batch;
	}

	internal string GetName()
	{
		return name;
	}

	internal ItemBatch GetBatch()
	{
		return batch;
	}
}

/// <summary>
/// A group of panel records the synchronizer keeps in step (RecordSynchronizer).
/// </summary>
internal sealed class ConfigGroup
{
	private readonly int index;
	private readonly string title;
	private readonly string label;
	private readonly string note;
	private readonly DeviceSource source;
	private readonly List<ConnectionTarget> entries = new List<ConnectionTarget>();
	private readonly XmlAttributeDef target;
	private readonly ItemBatch left;
	private readonly XmlAttributeDef right;

	internal ConfigGroup(int index, string title, string label, string note, DeviceSource source, IList<ConnectionTarget> entries, XmlAttributeDef target, ItemBatch left, XmlAttributeDef right)
	{
		this.index = index;
		this.title = title;
		this.label = label;
		this.note = note;
		this.source = source;
		this.entries.AddRange(entries);
		this.target = target;
		this.left = left;
		this.right = right;
	}

	/// <summary>
	/// The group's number, under which its values and status are kept.
	/// </summary>
	internal int GetIndex()
	{
		return index;
	}

	/// <summary>
	/// The panel message that reads the group's value tree.
	/// </summary>
	internal string GetTitle()
	{
		return title;
	}

	/// <summary>
	/// The group's name in progress texts.
	/// </summary>
	internal string GetLabel()
	{
		return label;
	}

	/// <summary>
	/// The panel message that reads the records a bit mask selects (none: the group has no bit
	/// mask read).
	/// </summary>
	internal string GetNote()
	{
		return note;
	}

	internal DeviceSource GetSource()
	{
		return source;
	}

	/// <summary>
	/// The group's index ranges.
	/// </summary>
	internal IEnumerable<ConnectionTarget> GetEntries()
	{
		return entries.AsReadOnly();
	}

	/// <summary>
	/// The panel messages that read a record.
	/// </summary>
	internal XmlAttributeDef GetTarget()
	{
		return target;
	}

	/// <summary>
	/// The database query that reads a record.
	/// </summary>
	internal ItemBatch GetLeft()
	{
		return left;
	}

	/// <summary>
	/// The panel messages that write a record.
	/// </summary>
	internal XmlAttributeDef GetRight()
	{
		return right;
	}
}

/// <summary>
/// What the synchronizer does with one record (or, with the group's context, with the group).
/// </summary>
internal abstract class RecordOperation
{
	protected readonly RecordSynchronizer owner;
	protected readonly SyncContext context;
	private bool done;

	protected RecordOperation(RecordSynchronizer owner, SyncContext context)
	{
		this.owner = owner;
		this.context = context;
	}

	internal void Execute()
	{
		if (!done)
		{
			done = true;
			Run();
		}
	}

	/// <summary>
	/// Runs the operation once the panel is ready for it.
	/// </summary>
	internal void Apply(IPanelStatusSource source)
	{
		if (source.IsReady())
		{
			Execute();
		}
	}

	/// <summary>
	/// True when the record's value on the panel is to be read again after the operation.
	/// </summary>
	internal abstract bool Apply(bool zoneScheme);

	/// <summary>
	/// Queues the operation's panel messages for a bulk send instead of sending them; false when it
	/// has none to queue.
	/// </summary>
	internal virtual bool Enqueue(int index, PendingMessageQueue pending)
	{
		return false;
	}

	protected void MarkDone()
	{
		done = true;
	}

	protected abstract void Run();

	/// <summary>
	/// A panel message with its items' values.
	/// </summary>
	protected IMessage Build(NamedGroup group)
	{
		IMessage request = owner.Connection.CreateMessage(group.GetName());
		foreach (BatchItem item in group.GetItems())
		{
			request.SetProperty(item.GetName(), 0, item.GetValueSource().Evaluate(context));
		}
		return request;
	}

	/// <summary>
	/// The batch's commands with their parameters' values worked out in the context.
	/// </summary>
	protected IList<IDbCommand> Prepare(ItemBatch batch)
	{
		IList<IDbCommand> prepared = batch.GetHeader().CreateCommands(context.GetConnection());
		foreach (IDbCommand command in prepared)
		{
			foreach (IDbDataParameter parameter in command.Parameters)
			{
				BatchItem item = batch.GetItems().First(candidate => StringComparer.OrdinalIgnoreCase.Equals(candidate.GetName(), parameter.ParameterName));
				parameter.Value = item.GetValueSource().Evaluate(context) ?? DBNull.Value;
			}
		}
		return prepared;
	}
}

/// <summary>
/// Reads the record from the panel (the link first) and stores what the replies bring.
/// </summary>
internal sealed class PushOperation : RecordOperation
{
	private readonly XmlAttributeDef target;
	private readonly PanelLink link;

	internal PushOperation(RecordSynchronizer owner, SyncContext context, XmlAttributeDef target, PanelLink link) : base(owner, context)
	{
		this.target = target;
		this.link = link;
	}

	internal override bool Apply(bool zoneScheme)
	{
		// A zone group under the panel's zone scheme renumbers what it reads: its value is read again.
		return zoneScheme;
	}

	protected override void Run()
	{
		if (target == null)
		{
			return;
		}
		foreach (NamedGroup group in target.GetGroups())
		{
			if (!group.GetOwner().Matches(context))
			{
				continue;
			}
			IMessage reply = owner.SendRequest(link, Build(group));
			foreach (IPropertyInfo property in reply.Info.Properties)
			{
				if (reply.GetPropertyStatus(property.Id, 0) == PropertyStatus.Ok)
				{
					context.SetValue(property.Id, reply.GetProperty(property.Id, 0, null));
				}
			}
		}
		if (target.GetStore() != null)
		{
			foreach (IDbCommand command in Prepare(target.GetStore()))
			{
				using (command)
				{
					command.ExecuteNonQuery();
				}
			}
		}
	}
}

/// <summary>
/// Reads the record from the database and writes it to the panel.
/// </summary>
internal sealed class PullOperation : RecordOperation
{
	private readonly ItemBatch left;
	private readonly XmlAttributeDef right;

	internal PullOperation(RecordSynchronizer owner, SyncContext context, ItemBatch left, XmlAttributeDef right) : base(owner, context)
	{
		this.left = left;
		this.right = right;
	}

	internal override bool Apply(bool zoneScheme)
	{
		return true;
	}

	internal override bool Enqueue(int index, PendingMessageQueue pending)
	{
		if (right == null)
		{
			return false;
		}
		Load();
		foreach (NamedGroup group in right.GetGroups())
		{
			if (group.GetOwner().Matches(context))
			{
				pending.Enqueue(index, Build(group));
			}
		}
		MarkDone();
		return true;
	}

	protected override void Run()
	{
		if (right == null)
		{
			return;
		}
		Load();
		foreach (NamedGroup group in right.GetGroups())
		{
			if (group.GetOwner().Matches(context))
			{
				owner.SendRequest(null, Build(group));
			}
		}
	}

	/// <summary>
	/// The record's first row: each column becomes a value of the context.
	/// </summary>
	private void Load()
	{
		if (left == null)
		{
			return;
		}
		foreach (IDbCommand command in Prepare(left))
		{
			using (command)
			using (IDataReader reader = command.ExecuteReader())
			{
				if (reader.Read())
				{
					for (int column = 0; column < reader.FieldCount; column++)
					{
						context.SetValue(reader.GetName(column), reader.GetValue(column));
					}
				}
			}
		}
	}
}

/// <summary>
/// The values of a group's records as the panel keeps them: the records' values are the leaves,
/// and each node above holds the combined value of up to sixteen nodes below, up to one root node
/// (index 1 at the top level), so the panel can be compared a block at a time. The combination is
/// written here (the panel's is in no part of the tree), so a real panel may differ.
/// </summary>
internal sealed class ValueTree
{
	private const int Fanout = 16;

	private readonly int minimum;
	private readonly int maximum;
	private readonly int noValue;
	private readonly int[] leaves;
	private readonly int depth;

	internal ValueTree(int minimum, int maximum, int noValue)
	{
		this.minimum = minimum;
		this.maximum = maximum;
		this.noValue = noValue;
		leaves = Enumerable.Repeat(noValue, maximum - minimum + 1).ToArray();
		depth = 1;
		for (int count = (leaves.Length + Fanout - 1) / Fanout; count > 1; count = (count + Fanout - 1) / Fanout)
		{
			depth++;
		}
	}

	internal int this[int index]
	{
		get { return leaves[index - minimum]; }
		set { leaves[index - minimum] = value; }
	}

	internal int GetDepth()
	{
		return depth;
	}

	/// <summary>
	/// The last node index of a level (the leaves are level 0, numbered as the records).
	/// </summary>
	internal int GetLastIndex(int level)
	{
		if (level == 0)
		{
			return maximum;
		}
		int count = leaves.Length;
		for (int current = 1; current <= level; current++)
		{
			count = (count + Fanout - 1) / Fanout;
		}
		return count;
	}

	internal int GetFirstChild(int level, int index)
	{
		int first = (index - 1) * Fanout + 1;
		return level == 1 ? first - 1 + minimum : first;
	}

	internal int GetLastChild(int level, int index)
	{
		return Math.Min(GetFirstChild(level, index) + Fanout - 1, GetLastIndex(level - 1));
	}

	/// <summary>
	/// A leaf's value, or the combined value of a node's children.
	/// </summary>
	internal int GetNodeValue(int level, int index)
	{
		if (level == 0)
		{
			return this[index];
		}
		int value = 0;
		unchecked
		{
			for (int child = GetFirstChild(level, index); child <= GetLastChild(level, index); child++)
			{
				value = value * 31 + GetNodeValue(level - 1, child);
			}
		}
		return value;
	}

	/// <summary>
	/// The group's values stored for the device; the records with none stored keep no value.
	/// </summary>
	internal void Load(IDbConnection connection, int device, int group)
	{
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = "SELECT [ITEM_INDEX], [VALUE] FROM [SYNC_VALUES] WHERE [ID_DEVICE] = @device AND [GROUP_INDEX] = @group";
			AddParameter(command, "@device", device);
			AddParameter(command, "@group", group);
			using (IDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					int index = Convert.ToInt32(reader.GetValue(0), CultureInfo.InvariantCulture);
					if (minimum <= index && index <= maximum)
					{
						this[index] = Convert.ToInt32(reader.GetValue(1), CultureInfo.InvariantCulture);
					}
				}
			}
		}
	}

	/// <summary>
	/// Stores the record's value for the device (a record with no value is removed).
	/// </summary>
	internal void Save(IDbConnection connection, int device, int group, int index)
	{
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = "DELETE FROM [SYNC_VALUES] WHERE [ID_DEVICE] = @device AND [GROUP_INDEX] = @group AND [ITEM_INDEX] = @index";
			AddParameter(command, "@device", device);
			AddParameter(command, "@group", group);
			AddParameter(command, "@index", index);
			command.ExecuteNonQuery();
			if (this[index] != noValue)
			{
				command.CommandText = "INSERT INTO [SYNC_VALUES] ([ID_DEVICE], [GROUP_INDEX], [ITEM_INDEX], [VALUE]) VALUES (@device, @group, @index, @value)";
				AddParameter(command, "@value", this[index]);
				command.ExecuteNonQuery();
			}
		}
	}

	private static void AddParameter(IDbCommand command, string name, int value)
	{
		IDbDataParameter parameter = command.CreateParameter();
		parameter.ParameterName = name;
		parameter.DbType = DbType.Int32;
		parameter.Value = value;
		command.Parameters.Add(parameter);
	}
}
