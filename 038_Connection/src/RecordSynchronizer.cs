/*
 * Keeps a configured group of indexed records in step between a database and a panel connection.
 * The constructor turns the group's entries into index ranges and sizes a ValueTree and two
 * change-flag arrays over the span from the lowest start to the highest end. The nested tasks
 * share that state and depend on one another's output. ValueLoadTask fills values and change flags
 * from the database and the panel. PopulateTask reads those flags to put a Push or Pull operation
 * on each index. ChangeResolverTask and BitmaskSyncTask then apply the operations, and BuildReport
 * summarizes the flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvaRel.Extensions;
using Ace;
using ZENBEZA.Config;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Panel.Connection.Synchronization;
using ZENBEZA.Utilities;

/// <summary>
/// 記錄同步處理者。
/// </summary>
internal sealed partial class RecordSynchronizer : System.IDisposable
{
	#region 成員變數
	/// <summary>
	/// 表示面板上沒有值的標記。
	/// </summary>
	private const int NoValue = -65536;

	/// <summary>
	/// 錯誤發生時的處理函式。
	/// </summary>
	internal readonly Action<Exception> ErrorHandler;

	/// <summary>
	/// 面板連線。
	/// </summary>
	internal readonly PanelConnection Connection;

	private readonly ConfigGroup group;
	private readonly ValueTree values;
	/// <summary>
	/// Base context: per-index contexts are built from it, and it supplies the database connection
	/// for loading and saving values.
	/// </summary>
	private readonly SyncContext context;
	/// <summary>
	/// Starts true for every index. LoadDatabaseStatus clears only the indices its query returns,
	/// so any index it does not return still counts as changed in the database.
	/// </summary>
	private readonly RangeArray<bool> databaseChanged;
	/// <summary>
	/// Starts false. It is set only when a compare finds that the panel value differs from the
	/// stored one.
	/// </summary>
	private readonly RangeArray<bool> panelChanged;
	private readonly StatusCommand statusCommand;
	private readonly UpdateCommand updateCommand;
	/// <summary>
	/// Reused for every panel read. ReadRemoteValue and ReadBlock lock on it while they set its
	/// properties and send it.
	/// </summary>
	private readonly IMessage readMessage;
	/// <summary>
	/// Created only in one branch of the constructor's switch and null otherwise, which is why
	/// every write goes through ?.
	/// </summary>
	private readonly TraceLog trace;
	/// <summary>
	/// Pairs of (start, count) sorted by start. The list is built once, so the repeated Any scans
	/// do not re-run CollectPairs.
	/// </summary>
	private readonly IEnumerable<KeyValuePair<int, int>> ranges;
	/// <summary>
	/// Null until PopulateTask assigns it. Every reader of this field needs that task to have run
	/// first.
	/// </summary>
	private RangeArray<RecordOperation> operations;
	/// <summary>
	/// Lowest start and highest last index over all ranges. Indices that fall in gaps between
	/// ranges are still part of the arrays but are skipped by EnumerateIndices.
	/// </summary>
	private readonly int minimumIndex;
	private readonly int maximumIndex;
	private readonly SyncMode mode;
	private readonly bool useZoneScheme;
	#endregion

	#region 建構函式
	/// <summary>
	/// 建構函式。
	/// </summary>
	/// <param name="context">同步處理時的內容。</param>
	/// <param name="errorHandler">錯誤發生時的處理函式。</param>
	/// <param name="dbConnection">資料庫連線。</param>
	/// <param name="connection">面板連線。</param>
	/// <param name="group">設定群組。</param>
	/// <param name="mode">同步模式。</param>
	internal RecordSynchronizer(SyncContext context, Action<Exception> errorHandler, IDbConnection dbConnection, PanelConnection connection, ConfigGroup group, SyncMode mode)
	{
		this.context = context;
		ErrorHandler = errorHandler;
		Connection = connection;
		this.group = group;
		// Min and Max below throw InvalidOperationException when no pair survives CollectPairs, so
		// the group must yield at least one range with a positive count.
		ranges = CollectPairs(context, group.GetEntries()).OrderBy(range => range.Key).ToList();
		minimumIndex = ranges.Min(range => range.Key);
		// For example, ranges (10,5) and (20,3) give minimum 10 and maximum 20+3-1 = 22.
		maximumIndex = ranges.Max(range => range.Key + range.Value - 1);
		int upperIndex = GetMaximumIndex() == 0 ? Math.Max(GetMinimumIndex(), GetMaximumIndex()) : GetMaximumIndex();
		// Every slot begins as NoValue until LoadStoredValues or a panel read fills it.
		values = new ValueTree(GetMinimumIndex(), upperIndex, NoValue);
		databaseChanged = new RangeArray<bool>(GetMinimumIndex(), upperIndex, true);
		panelChanged = new RangeArray<bool>(GetMinimumIndex(), upperIndex, false);
		readMessage = connection.CreateMessage(group.GetTitle());
		statusCommand = new StatusCommand(dbConnection);
		// Device and group are bound once on both commands, so UpdateStatus only has to set the
		// index before each run.
		statusCommand.SetDevice(connection.GetDeviceIdentifier());
		statusCommand.SetGroup(group.GetIndex());
		updateCommand = new UpdateCommand(dbConnection);
		updateCommand.SetDevice(connection.GetDeviceIdentifier());
		updateCommand.SetGroup(group.GetIndex());
		this.mode = mode;
		// The group index picks the extra setup: one index gets a trace log and no zone scheme,
		// two take the zone scheme from the connection info, and all others run without either.
		switch (group.GetIndex())
		{
			case 16:
				// The log is opened from a custom setting read from the connection. Its first
				// entry records the minimum, the maximum and the group's entries.
				trace = TraceLog.Create(connection.ReadCustomSetting(StringResolver.Lookup(1061102037)), true);
				trace?.WriteEntry(string.Format(StringResolver.Lookup(1061102021), GetMinimumIndex(), GetMaximumIndex(),
					string.Join(StringResolver.Lookup(1061038793), this.group.GetEntries().Select(target => target.ToString()))), Array.Empty<object>());
				useZoneScheme = false;
				return;
			case 0:
			case 36:
				useZoneScheme = connection.Info.ZoneScheme == (ZoneScheme)1;
				return;
			default:
				useZoneScheme = false;
				return;
		}
	}

	/// <summary>
	/// Dispose(false) releases nothing, so the two commands are freed only by an explicit Dispose.
	/// </summary>
	~RecordSynchronizer()
	{
		Dispose(false);
	}
	#endregion

	#region 屬性方法
	private int GetMinimumIndex()
	{
		return minimumIndex;
	}

	private int GetMaximumIndex()
	{
		return maximumIndex;
	}

	internal DeviceSource GetTargetInfo()
	{
		return group.GetSource();
	}

	internal string GetTargetName()
	{
		return group.GetLabel();
	}

	/// <summary>
	/// A non-empty note also gates the batch fallback in ReadAllValues and names the request that
	/// ReadBitmask sends.
	/// </summary>
	internal bool HasPanelTarget()
	{
		return !string.IsNullOrEmpty(group.GetNote());
	}

	internal SyncMode GetMode()
	{
		return mode;
	}

	internal bool UsesZoneScheme()
	{
		return useZoneScheme;
	}
	#endregion

	#region 公開方法
	/// <summary>
	/// 取得設定項目所對應的索引範圍（起始索引與數量）。
	/// </summary>
	/// <param name="context">同步處理時的內容。</param>
	/// <param name="targets">設定項目。</param>
	/// <returns>回傳索引範圍。</returns>
	internal static IEnumerable<KeyValuePair<int, int>> CollectPairs(SyncContext context, IEnumerable<ConnectionTarget> targets)
	{
		// Keeps the targets whose target matches the context, parses the name as the start and the
		// key as the count, and drops counts of zero or less. For example, name "10" and key "5"
		// give (10,5), which covers 10 through 14. The result is lazy and is evaluated again each
		// time it is enumerated.
		return targets
			.Where(target => target.GetTarget().Matches(context))
			.Select(target => new KeyValuePair<int, int>(ParseIndex(context, target.GetName()), ParseIndex(context, target.GetKey())))
			.Where(range => range.Value > 0);
	}

	/// <summary>
	/// 列舉連線的索引。
	/// </summary>
	/// <param name="descending">是否由最大索引往最小索引列舉。</param>
	/// <returns>回傳落在設定範圍內的索引。</returns>
	internal IEnumerable<int> EnumerateIndices(bool descending)
	{
		// Walks every integer from minimum to maximum in the chosen direction and yields only
		// those inside some range. For example, ranges (10,2) and (14,1) walked ascending yield
		// 10, 11 and 14, while 12 and 13 are skipped. Each check scans the whole range list.
		int n = GetMaximumIndex() - GetMinimumIndex() + 1;
		int start = descending ? GetMaximumIndex() : GetMinimumIndex();
		int step = descending ? -1 : 1;
		for (int index = start; 0 < n; index += step, n--)
			if (ranges.Any(range => range.Key <= index && index <= range.Key + range.Value - 1))
			{
				yield return index;
			}
	}

	/// <summary>
	/// PopulateTask must have run first, because operations is null before then.
	/// </summary>
	internal bool HasOperations()
	{
		for (int index = operations.MinimumIndex; index <= operations.MaximumIndex; index++)
		{
			if (operations[index] != null) return true;
		}
		return false;
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Both passes run one operation with the caller's context instead of a per-index context, and
	/// this push is given no link.
	/// </summary>
	internal void RunInitialPass(SyncContext context)
	{
		new PushOperation(this, context, group.GetTarget(), null).Execute();
	}

	internal void RunFinalPass(SyncContext context)
	{
		new PullOperation(this, context, group.GetLeft(), group.GetRight()).Execute();
	}

	/// <summary>
	/// 產生同步結果報告。
	/// </summary>
	/// <returns>回傳同步結果報告。</returns>
	internal SynchronizeReport BuildReport()
	{
		// The array is created only when the first index with a non-Normal status appears, so the
		// report gets null when nothing changed. The loop covers every index in the span, gaps
		// included.
		RangeArray<RecordChangedStatus> statuses = null;
		for (int index = GetMinimumIndex(); index <= GetMaximumIndex(); index++)
		{
			bool database = databaseChanged[index];
			bool panel = panelChanged[index];
			RecordChangedStatus status = RecordChangedStatus.Normal;
			// Both flags true gives Both. Otherwise the database flag is checked before the panel
			// flag. For example, database true and panel false gives Database.
			if (database & panel)
			{
				status = RecordChangedStatus.Both;
			}
			else if (database)
			{
				status = RecordChangedStatus.Database;
			}
			else if (panel)
			{
				status = RecordChangedStatus.Panel;
			}
			if (status != RecordChangedStatus.Normal)
			{
				if (statuses == null)
				{
					statuses = new RangeArray<RecordChangedStatus>(GetMinimumIndex(), GetMaximumIndex(), RecordChangedStatus.Normal);
				}
				statuses[index] = status;
			}
		}
		return new SynchronizeReport(group.GetIndex(), statuses);
	}

	internal void PersistIndex(int index)
	{
		// Writes the tree's current value for the index to the database, then records its status
		// row.
		values.Save(context.GetConnection(), Connection.GetDeviceIdentifier(), group.GetIndex(), index);
		UpdateStatus(index);
	}

	internal void SetValueAndPersist(int index, int value)
	{
		values[index] = value;
		PersistIndex(index);
	}

	internal IMessage SendRequest(PanelLink link, IMessage request)
	{
		// The link is tried first when it is available. A missing link or a null reply falls back
		// to a send and receive on the connection itself.
		if (!PanelLink.IsUnavailable(link))
		{
			IMessage reply = link.TrySend(request);
			if (reply != null)
			{
				return reply;
			}
		}
		return Connection.EndReceiveMessage(Connection.BeginSendMessage(request, null));
	}
	#endregion

	#region 私用方法
	private static int ParseIndex(SyncContext context, string text)
	{
		int value;
		// A literal integer is used as is. Any other text is evaluated as an expression in the
		// context and converted to int.
		if (!int.TryParse(text, out value))
		{
			value = (int)context.Evaluate(text, typeof(int));
		}
		return value;
	}

	/// <summary>
	/// 由面板讀取所有索引的值。
	/// </summary>
	private int[] ReadAllValues(PanelLink link)
	{
		// Holds one slot per index in the span, at offset index minus minimum.
		int[] result = new int[GetMaximumIndex() - GetMinimumIndex() + 1];
		// Gives the 1-based item in the current reply that feeds the next index. A new request is
		// sent only when it is back at 1. For example, a reply with Count 4 requested at index 10
		// fills 10 through 13, and then a fresh request starts at 14.
		int position = 1;
		IMessage reply = null;
		for (int index = GetMinimumIndex(); index <= GetMaximumIndex(); index++)
		{
			if (position == 1)
			{
				readMessage.SetProperty(StringResolver.Lookup(1061041187), 0, 0);
				readMessage.SetProperty(StringResolver.Lookup(1061049575), 0, index);
				reply = link.TrySend(readMessage);
			}
			if (reply == null)
			{
				// With no note, the read goes straight to the connection. With a note, the batch
				// request must first succeed through the link before the read is sent on the
				// connection.
				if (string.IsNullOrEmpty(group.GetNote()) || SendBatchRequest(index, link))
				{
					reply = Connection.EndReceiveMessage(Connection.BeginSendMessage(readMessage, null));
				}
			}
			if (reply == null)
			{
				// With no reply, position stays at 1, so the next index sends its own request
				// again.
				result[index - GetMinimumIndex()] = NoValue;
			}
			else
			{
				result[index - GetMinimumIndex()] = (int)reply.GetProperty(StringResolver.Lookup(1061049537), position, typeof(int));
				position++;
				if (position > reply.Count)
				{
					position = 1;
				}
			}
		}
		return result;
	}

	private bool SendBatchRequest(int index, PanelLink link)
	{
		// Only the first named group of the target is used. The request is skipped unless that
		// group's owner is the default BatchOptions instance, it has exactly one item and the
		// group index is not 26.
		NamedGroup batch = group.GetTarget().GetGroups()[0];
		if (!ReferenceEquals(batch.GetOwner(), BatchOptions.GetDefault()) || batch.GetItems().Count != 1 || group.GetIndex() == 26)
		{
			return false;
		}
		if (!ranges.Any(range => range.Key <= index && index <= range.Key + range.Value - 1))
		{
			return false;
		}
		IMessage request = Connection.CreateMessage(batch.GetName());
		// Each item's value is evaluated in a context bound to this index, so the request carries
		// index-specific values.
		SyncContext itemContext = new SyncContext(context, index);
		foreach (BatchItem item in batch.GetItems())
		{
			request.SetProperty(item.GetName(), 0, item.GetValueSource().Evaluate(itemContext));
		}
		// Succeeds only when the link returns a reply. A null reply makes ReadAllValues record
		// NoValue for this index.
		return link.TrySend(request) != null;
	}

	private bool HasValue(int index)
	{
		return values[index] != NoValue;
	}

	private int ReadRemoteValue(int level, int index)
	{
		// Reads one node at the given level and index and takes the value from item 0 of the
		// reply.
		lock (readMessage)
		{
			readMessage.SetProperty(StringResolver.Lookup(1061041187), 0, level);
			readMessage.SetProperty(StringResolver.Lookup(1061049575), 0, index);
			return (int)Connection.EndReceiveMessage(Connection.BeginSendMessage(readMessage, null)).GetProperty(StringResolver.Lookup(1061049423), 0, typeof(int));
		}
	}

	/// <summary>
	/// Sends one request named by the group note for a block starting at start, along with the
	/// mask. Reply items are 1-based, and bit b maps to index start+b. For example, mask 0b101 at
	/// start 40 reads items 1 and 3 into indices 40 and 42, and each is persisted. At most min(32,
	/// reply.Count) bits are examined.
	/// </summary>
	private void ReadBitmask(int start, int mask)
	{
		IMessage request = Connection.CreateMessage(group.GetNote());
		request.SetProperty(StringResolver.Lookup(1061049575), 0, start);
		request.SetProperty(StringResolver.Lookup(1061102124), 0, mask);
		IMessage reply = Connection.EndReceiveMessage(Connection.BeginSendMessage(request, null));
		for (int count = Math.Min(32, reply.Count), bit = 0; bit < count; bit++)
		{
			if ((mask & 1 << bit) != 0)
			{
				int value = (int)reply.GetProperty(StringResolver.Lookup(1061049537), bit + 1, typeof(int));
				SetValueAndPersist(start + bit, value);
			}
		}
	}

	/// <summary>
	/// Sends nothing to the panel. Each masked index is set to NoValue and persisted.
	/// </summary>
	private void ClearBitmask(int start, int mask)
	{
		for (int bit = 0; bit < 32; bit++)
		{
			if ((mask & 1 << bit) != 0)
			{
				SetValueAndPersist(start + bit, NoValue);
			}
		}
	}

	private int[] ReadBlock(int level, int index, IDictionary<KeyValuePair<int, int>, int> cache)
	{
		// A (level, index) pair is sent at most once. Each reply item is cached under (level,
		// index+offset), so later calls that start inside the same reply hit the cache. Add throws
		// if a new reply overlaps keys that are already cached.
		if (!cache.ContainsKey(new KeyValuePair<int, int>(level, index)))
		{
			lock (readMessage)
			{
				readMessage.SetProperty(StringResolver.Lookup(1061041187), 0, level);
				readMessage.SetProperty(StringResolver.Lookup(1061049575), 0, index);
				IMessage reply = Connection.EndReceiveMessage(Connection.BeginSendMessage(readMessage, null));
				for (int offset = 0; offset < reply.Count; offset++)
				{
					cache.Add(new KeyValuePair<int, int>(level, index + offset), (int)reply.GetProperty(StringResolver.Lookup(1061049537), offset + 1, typeof(int)));
				}
			}
		}
		List<int> result = new List<int>();
		// Returns up to 16 consecutive cached values starting at index and stops at the first
		// missing key. For example, a reply with Count 8 at index 17 yields 17 through 24, which
		// is 8 values.
		while (result.Count < 16)
		{
			int value;
			KeyValuePair<int, int> key = new KeyValuePair<int, int>(level, index++);
			if (!cache.TryGetValue(key, out value))
			{
				break;
			}
			result.Add(value);
		}
		return result.ToArray();
	}

	private void UpdateStatus(int index)
	{
		statusCommand.SetIndex(index);
		// The update command runs only when TryExecute on the status command returns false.
		if (!statusCommand.TryExecute())
		{
			updateCommand.SetIndex(index);
			updateCommand.ExecuteUpdate();
		}
	}

	private void Dispose(bool disposing)
	{
		if (disposing)
		{
			((IDisposable)statusCommand).Dispose();
			((IDisposable)updateCommand).Dispose();
		}
	}
	#endregion

	#region 基底類別 - 同步作業
	/// <summary>
	/// 同步作業的基底類別。
	/// </summary>
	internal abstract class SyncTask : PanelTaskBase
	{
		#region 成員變數
		/// <summary>
		/// 所屬的記錄同步處理者。
		/// </summary>
		protected internal readonly RecordSynchronizer owner;
		#endregion

		#region 建構函式
		/// <summary>
		/// 建構函式。
		/// </summary>
		/// <param name="stepCount">步驟總數。</param>
		/// <param name="owner">所屬的記錄同步處理者。</param>
		/// <param name="message">進度訊息。</param>
		internal SyncTask(int stepCount, RecordSynchronizer owner, string message) :
			base(stepCount, CultureResources.GetString(message + owner.GetTargetName()))
		{
			this.owner = owner;
		}
		#endregion

		#region 保護方法
		/// <summary>
		/// 取得要從資料庫讀取或寫入面板的索引數量。
		/// </summary>
		/// <param name="owner">所屬的記錄同步處理者。</param>
		/// <returns>回傳要從資料庫讀取或寫入面板的索引數量。</returns>
		protected internal static int CountIndices(RecordSynchronizer owner)
		{
			// Counts the whole span, including indices that lie in gaps between ranges.
			return owner.GetMaximumIndex() - owner.GetMinimumIndex() + 1;
		}

		/// <summary>
		/// 對每個索引執行處理函式並推進進度。
		/// </summary>
		/// <param name="descending">是否由最大索引往最小索引處理。</param>
		/// <param name="action">處理函式。</param>
		protected internal void ProcessIndices(bool descending, Action<int> action)
		{
			// Each yielded index runs the action, advances progress by one step and adds a trace
			// entry.
			foreach (int index in owner.EnumerateIndices(descending))
			{
				action(index);
				_AddStep(1);
				owner.trace?.WriteEntry(StringResolver.Lookup(1061101506), new object[] { index });
			}
		}
		#endregion
	}
	#endregion

	#region 衍生類別 - 變更解析作業
	/// <summary>
	/// 變更解析作業。
	/// </summary>
	internal sealed partial class ChangeResolverTask : SyncTask
	{
		/// <summary>
		/// Supplies the probe result that becomes the pending queue, and it is passed to each
		/// operation's Apply.
		/// </summary>
		private readonly IPanelStatusSource statusSource;

		internal ChangeResolverTask(RecordSynchronizer owner, IPanelStatusSource statusSource) :
			base(CountSteps(owner), owner, StringResolver.Lookup(1061101716))
		{
			this.statusSource = statusSource;
		}

		/// <summary>
		/// The order matters. All indices are compared, then resolved, then pending messages are
		/// sent and their values stored. Operations are applied last, and only when the target info
		/// is not None.
		/// </summary>
		internal override void ExecuteWorker()
		{
			DateTime startTime = DateTime.Now;
			owner.trace?.WriteEntry(StringResolver.Lookup(1061101819), new object[] { startTime });
			PendingMessageQueue pending = statusSource.GetProbe().CreateResult();
			ResolveChanges(pending);
			ApplyPending(pending);
			if (owner.GetTargetInfo() != DeviceSource.None)
			{
				ApplyOperations();
			}
			DateTime endTime = DateTime.Now;
			owner.trace?.WriteEntry(StringResolver.Lookup(1061101766), new object[] { endTime, endTime - startTime });
		}

		/// <summary>
		/// For example, a span of 10 indices with a target source gives (4+1)*10 = 50 steps, and
		/// without one it gives 40.
		/// </summary>
		private static int CountSteps(RecordSynchronizer owner)
		{
			int stepsPerIndex = 4;
			int extra;
			if (owner.GetTargetInfo() == DeviceSource.None)
			{
				extra = 0;
			}
			else
			{
				extra = 1;
			}
			return (stepsPerIndex + extra) * CountIndices(owner);
		}

		private void ResolveChanges(PendingMessageQueue pending)
		{
			owner.trace?.WriteEntry(StringResolver.Lookup(1061101868), new object[] { DateTime.Now });
			ProcessIndices(false, index => CompareIndex(index, pending));
			owner.trace?.WriteEntry(StringResolver.Lookup(1061101943), new object[] { DateTime.Now });
			ProcessIndices(false, index => ResolveIndex(index, pending));
		}

		private void ApplyPending(PendingMessageQueue pending)
		{
			owner.trace?.WriteEntry(StringResolver.Lookup(1061101906), new object[] { DateTime.Now });
			int stepCount = CountIndices(owner);
			// With no queue or an empty one, the whole share of steps is credited at once so
			// progress still reaches its total.
			if (pending == null)
			{
				_AddStep(stepCount);
				return;
			}
			if (pending.EntryCount() <= 0)
			{
				_AddStep(stepCount);
				return;
			}
			// The scheduler is given _AddStep, the entry count and the step share. SendAndCollect
			// advances it while it gathers replies on the connection.
			PollScheduler scheduler = new PollScheduler(_AddStep, pending.EntryCount(), stepCount);
			ICollection<KeyValuePair<int, int>> received = pending.SendAndCollect(owner.Connection, scheduler.Advance);
			owner.trace?.WriteEntry(StringResolver.Lookup(1061102008), new object[] { DateTime.Now });
			// Each received pair is (index, value). It is written into the tree and persisted with
			// a status update.
			foreach (KeyValuePair<int, int> pair in received)
			{
				owner.values[pair.Key] = pair.Value;
				owner.PersistIndex(pair.Key);
				owner.trace?.WriteEntry(StringResolver.Lookup(1061101506), new object[] { pair.Key });
			}
			scheduler.Advance(received.Count);
		}

		private void ApplyOperations()
		{
			owner.trace?.WriteEntry(StringResolver.Lookup(1061101962), new object[] { DateTime.Now });
			ProcessIndices(false, ApplyOperation);
		}

		/// <summary>
		/// Indices that PopulateTask left without an operation are passed over.
		/// </summary>
		private void ApplyOperation(int index)
		{
			RecordOperation operation = owner.operations[index];
			if (operation != null)
			{
				operation.Apply(statusSource);
			}
		}
	}
	#endregion

	#region 衍生類別 - 數值載入作業
	/// <summary>
	/// 由資料庫與面板載入數值並比對的作業。
	/// </summary>
	internal sealed class ValueLoadTask : SyncTask
	{
		/// <summary>
		/// Optional values looked up by group index, used only at the tree's top level in
		/// CompareBlock.
		/// </summary>
		private readonly IIndexedValues knownValues;
		private readonly PanelLink link;

		internal ValueLoadTask(RecordSynchronizer owner, IIndexedValues knownValues, PanelLink link) :
			base(CountSteps(owner), owner, StringResolver.Lookup(1061100944))
		{
			this.knownValues = knownValues;
			this.link = link;
		}

		/// <summary>
		/// The order matters: database status first, then stored values, then the panel. A usable
		/// link reads every index directly. Otherwise, when known values exist, the tree is
		/// compared in blocks of 16 through a cache, and with neither it is compared node by node
		/// from the root at index 1.
		/// </summary>
		internal override void ExecuteWorker()
		{
			DateTime startTime = DateTime.Now;
			owner.trace?.WriteEntry(StringResolver.Lookup(1061101029), new object[] { startTime });
			LoadDatabaseStatus();
			LoadStoredValues();
			if (!PanelLink.IsUnavailable(link))
			{
				ReadFromLink();
			}
			else if (knownValues != null)
			{
				Dictionary<KeyValuePair<int, int>, int> cache = new Dictionary<KeyValuePair<int, int>, int>();
				CompareBlock(owner.values.GetDepth(), 1, cache);
			}
			else
			{
				CompareNode(owner.values.GetDepth(), 1);
			}
			DateTime endTime = DateTime.Now;
			owner.trace?.WriteEntry(StringResolver.Lookup(1061101106), new object[] { endTime, endTime - startTime });
		}

		private static int CountSteps(RecordSynchronizer owner)
		{
			// Three steps cover the two database loads and the root. Each level from the depth
			// down to 1 then adds the span of child indices one level below. For example, if the
			// root's children span 1 through 4 and theirs span 1 through 16, the total is 3+4+16 =
			// 23.
			int steps = 3;
			int level = owner.values.GetDepth();
			int first = 1;
			int last = first;
			for (; level > 0; level--)
			{
				first = owner.values.GetFirstChild(level, first);
				last = owner.values.GetLastChild(level, last);
				steps += last - first + 1;
			}
			return steps;
		}

		private void LoadDatabaseStatus()
		{
			using (IDbCommand command = owner.context.GetConnection().CreateCommand())
			{
				command.CommandText = StringResolver.Lookup(1061101066);
				command.AddParameter(StringResolver.Lookup(1061050236), DbType.Int32).Value = owner.Connection.GetDeviceIdentifier();
				command.AddParameter(StringResolver.Lookup(1061101188), DbType.Int32).Value = owner.group.GetIndex();
				command.AddParameter(StringResolver.Lookup(1061051221), DbType.Int32).Value = owner.GetMinimumIndex();
				command.AddParameter(StringResolver.Lookup(1061051226), DbType.Int32).Value = owner.GetMaximumIndex();
				command.Prepare();
				using (IDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						// The first column of each row is an index that counts as unchanged in the
						// database.
						owner.databaseChanged[reader.GetInt32(0)] = false;
					}
				}
			}
			_AddStep(1);
		}

		private void LoadStoredValues()
		{
			// The tree now holds the stored values, which the compares check against the panel.
			owner.values.Load(owner.context.GetConnection(), owner.Connection.GetDeviceIdentifier(), owner.group.GetIndex());
			_AddStep(1);
		}

		private void ReadFromLink()
		{
			// Every slot is overwritten, with NoValue where no reply came. This path sets no
			// panelChanged flags and adds no progress steps.
			int[] read = owner.ReadAllValues(link);
			for (int index = owner.GetMinimumIndex(); index <= owner.GetMaximumIndex(); index++)
			{
				owner.values[index] = read[index - owner.GetMinimumIndex()];
			}
		}

		private void CompareNode(int level, int index)
		{
			// One round trip per node visited. When it matches, the node's whole subtree is
			// skipped.
			int remote = owner.ReadRemoteValue(level, index);
			_AddStep(1);
			if (owner.values.GetNodeValue(level, index) == remote)
			{
				int skipped = 1;
				int first = index;
				int last = index;
				for (; level > 0; level--)
				{
					first = owner.values.GetFirstChild(level, first);
					last = owner.values.GetLastChild(level, last);
					skipped += last - first + 1;
				}
				// The node's own step was already added, so only its descendants are credited
				// here.
				_AddStep(skipped - 1);
				return;
			}
			// At a leaf, a differing panel value replaces the stored one and marks the index as
			// changed on the panel.
			if (level == 0)
			{
				owner.values[index] = remote;
				owner.panelChanged[index] = true;
				return;
			}
			int firstChild = owner.values.GetFirstChild(level, index);
			int lastChild = owner.values.GetLastChild(level, index);
			level--;
			// An interior node that differs is resolved by comparing each of its children one
			// level down.
			for (int child = firstChild; child <= lastChild; child++)
			{
				CompareNode(level, child);
			}
		}

		private void CompareBlock(int level, int index, IDictionary<KeyValuePair<int, int>, int> cache)
		{
			int[] remote;
			// At the top level, the known value for the group is tried first, then the cache, and
			// only then a panel read. Lower levels always go through ReadBlock, which itself
			// checks the cache.
			if (owner.values.GetDepth() == level)
			{
				int known;
				if (knownValues.TryGetValue(owner.group.GetIndex(), out known))
				{
					remote = new int[] { known };
				}
				else if (cache.TryGetValue(new KeyValuePair<int, int>(level, index), out known))
				{
					remote = new int[] { known };
				}
				else
				{
					remote = owner.ReadBlock(level, index, cache);
				}
			}
			else
			{
				remote = owner.ReadBlock(level, index, cache);
			}
			// Caps the block at 16 and at the nodes left on this level. For example, with a last
			// index of 20 and index 17 the limit is 4.
			int limit = Math.Min(owner.values.GetLastIndex(level) + 1 - index, 16);
			for (int count = Math.Min(remote.Length, limit), offset = 0; offset < count; offset++)
			{
				if (owner.values.GetNodeValue(level, index + offset) == remote[offset])
				{
					int skipped = 1;
					int first = index + offset;
					int last = index + offset;
					for (int current = level; current > 0; current--)
					{
						first = owner.values.GetFirstChild(current, first);
						last = owner.values.GetLastChild(current, last);
						skipped += last - first + 1;
					}
					// A matching node credits itself and every node below it, so the step total
					// still adds up without visiting the subtree.
					_AddStep(skipped);
				}
				else
				{
					_AddStep(1);
					if (level == 0)
					{
						owner.values[index + offset] = remote[offset];
						owner.panelChanged[index + offset] = true;
					}
					else
					{
						int firstChild = owner.values.GetFirstChild(level, index + offset);
						int lastChild = owner.values.GetLastChild(level, index + offset);
						// Each ReadBlock call covers up to 16 children, so a new block starts
						// every 16 child indices.
						for (int child = firstChild; child <= lastChild; child += 16)
						{
							CompareBlock(level - 1, child, cache);
						}
					}
				}
			}
		}
	}
	#endregion

	#region 衍生類別 - 資料庫命令
	/// <summary>
	/// The text is prepared once. Device, group and index come from the base class parameters.
	/// </summary>
	private sealed class UpdateCommand : RangeCommandBase
	{
		internal UpdateCommand(IDbConnection dbConnection) : base(dbConnection)
		{
			GetCommand().CommandText = StringResolver.Lookup(1061101252);
			GetCommand().Prepare();
		}

		internal void ExecuteUpdate()
		{
			GetCommand().ExecuteNonQuery();
		}
	}

	private abstract partial class RangeCommandBase : DbCommandHolder
	{
		/// <summary>
		/// Three Int32 parameters for device, group and index, added in that order. The
		/// synchronizer fills them through SetDevice, SetGroup and SetIndex.
		/// </summary>
		private readonly IDbDataParameter deviceParameter;
		private readonly IDbDataParameter groupParameter;
		private readonly IDbDataParameter indexParameter;

		internal RangeCommandBase(IDbConnection dbConnection) : base(dbConnection)
		{
			deviceParameter = GetCommand().CreateParameter();
			groupParameter = GetCommand().CreateParameter();
			indexParameter = GetCommand().CreateParameter();
			deviceParameter.ParameterName = StringResolver.Lookup(1061048732);
			groupParameter.ParameterName = StringResolver.Lookup(1061101534);
			indexParameter.ParameterName = StringResolver.Lookup(1061051366);
			deviceParameter.DbType = DbType.Int32;
			groupParameter.DbType = DbType.Int32;
			indexParameter.DbType = DbType.Int32;
			GetCommand().Parameters.Add(deviceParameter);
			GetCommand().Parameters.Add(groupParameter);
			GetCommand().Parameters.Add(indexParameter);
		}
	}

	private sealed partial class StatusCommand : RangeCommandBase
	{
		/// <summary>
		/// Prepared once. UpdateStatus calls TryExecute on it and falls back to UpdateCommand when
		/// that returns false.
		/// </summary>
		internal StatusCommand(IDbConnection dbConnection) : base(dbConnection)
		{
			GetCommand().CommandText = StringResolver.Lookup(1061100917);
			GetCommand().Prepare();
		}
	}
	#endregion

	#region 衍生類別 - 連線關閉作業
	/// <summary>
	/// A single-step task that runs the probe against the connection.
	/// </summary>
	internal sealed class ConnectionCloseTask : PanelTaskBase
	{
		private readonly ConnectionProbe probe;
		private PanelConnection connection;

		internal ConnectionCloseTask(PanelConnection connection, ConnectionProbe probe) :
			base(1, CultureResources.GetString(StringResolver.Lookup(1061101301)))
		{
			this.connection = connection;
			this.probe = probe;
		}

		internal override void ExecuteWorker()
		{
			probe.Probe(connection);
		}
	}
	#endregion

	#region 衍生類別 - 作業產生
	/// <summary>
	/// 依同步模式為每個索引產生同步作業。
	/// </summary>
	internal sealed class PopulateTask : SyncTask
	{
		private PanelLink link;
		private readonly SyncStrategy strategy;

		internal PopulateTask(RecordSynchronizer owner, PanelLink link, SyncStrategy strategy) :
			base(CountIndices(owner), owner, StringResolver.Lookup(1061101433))
		{
			this.link = link;
			this.strategy = strategy;
		}

		internal override void ExecuteWorker()
		{
			DateTime startTime = DateTime.Now;
			owner.trace?.WriteEntry(StringResolver.Lookup(1061101391), new object[] { startTime });
			// A fresh array over the whole span, with every slot null until the chosen action
			// fills it. BitmaskSyncTask and ApplyOperation read it afterward.
			owner.operations = new RangeArray<RecordOperation>(owner.GetMinimumIndex(), owner.GetMaximumIndex());
			ProcessIndices(false, SelectAction());
			DateTime endTime = DateTime.Now;
			owner.trace?.WriteEntry(StringResolver.Lookup(1061101485), new object[] { endTime, endTime - startTime });
		}

		/// <summary>
		/// Mode and strategy together pick the action. For example, Auto with Pull gives
		/// PullChanged, and Auto with an unlisted strategy gives Resolve. PushChanged or PushAll
		/// with Pull gives Skip, PullChanged or PullAll with Merge gives Merge, and Compare with
		/// anything other than Push or Pull gives Merge. An unknown mode throws
		/// NotSupportedException.
		/// </summary>
		private Action<int> SelectAction()
		{
			switch (owner.GetMode())
			{
				case SyncMode.None:
					return Skip;
				case SyncMode.Compare:
					if (strategy == SyncStrategy.Push)
					{
						return PushChanged;
					}
					if (strategy == SyncStrategy.Pull)
					{
						return PullChanged;
					}
					return Merge;
				case SyncMode.Auto:
					switch (strategy)
					{
						case SyncStrategy.Pull:
							return PullChanged;
						case SyncStrategy.Merge:
							return Merge;
						case SyncStrategy.Push:
							return PushChanged;
						default:
							return Resolve;
					}
				case SyncMode.PushChanged:
					if (strategy == SyncStrategy.Pull)
					{
						return Skip;
					}
					return PushChanged;
				case SyncMode.PullChanged:
					if (strategy != SyncStrategy.Merge)
					{
						return PullChanged;
					}
					return Merge;
				case SyncMode.PushAll:
					if (strategy == SyncStrategy.Pull)
					{
						return Skip;
					}
					return PushAll;
				case SyncMode.PullAll:
					if (strategy != SyncStrategy.Merge)
					{
						return PullAll;
					}
					return Merge;
				default:
					throw new NotSupportedException(StringResolver.Lookup(1061101558));
			}
		}

		private void Skip(int index)
		{
		}

		/// <summary>
		/// A database change wins and gives a pull. Otherwise a panel change or any target source
		/// gives a push, and an unflagged index with no target source gets nothing.
		/// </summary>
		private void Resolve(int index)
		{
			if (owner.databaseChanged[index])
			{
				SyncContext itemContext = new SyncContext(owner.context, index);
				owner.operations[index] = new PullOperation(owner, itemContext, owner.group.GetLeft(), owner.group.GetRight());
				return;
			}
			if (owner.panelChanged[index] || owner.GetTargetInfo() != DeviceSource.None)
			{
				SyncContext itemContext = new SyncContext(owner.context, index);
				owner.operations[index] = new PushOperation(owner, itemContext, owner.group.GetTarget(), link);
			}
		}

		/// <summary>
		/// Pulls when either flag is set or there is a target source, so an index is pulled
		/// whichever side changed.
		/// </summary>
		private void PullChanged(int index)
		{
			if (owner.databaseChanged[index] || owner.panelChanged[index] || owner.GetTargetInfo() != DeviceSource.None)
			{
				SyncContext itemContext = new SyncContext(owner.context, index);
				owner.operations[index] = new PullOperation(owner, itemContext, owner.group.GetLeft(), owner.group.GetRight());
			}
		}

		/// <summary>
		/// Every in-range index gets a pull, whatever its flags.
		/// </summary>
		private void PullAll(int index)
		{
			SyncContext itemContext = new SyncContext(owner.context, index);
			owner.operations[index] = new PullOperation(owner, itemContext, owner.group.GetLeft(), owner.group.GetRight());
		}

		/// <summary>
		/// The reverse of Resolve: a panel change wins and gives a push, then a database change
		/// gives a pull, and otherwise an index is pushed only when there is a target source.
		/// </summary>
		private void Merge(int index)
		{
			if (owner.panelChanged[index])
			{
				SyncContext itemContext = new SyncContext(owner.context, index);
				owner.operations[index] = new PushOperation(owner, itemContext, owner.group.GetTarget(), link);
				return;
			}
			if (owner.databaseChanged[index])
			{
				SyncContext itemContext = new SyncContext(owner.context, index);
				owner.operations[index] = new PullOperation(owner, itemContext, owner.group.GetLeft(), owner.group.GetRight());
				return;
			}
			if (owner.GetTargetInfo() != DeviceSource.None)
			{
				SyncContext itemContext = new SyncContext(owner.context, index);
				owner.operations[index] = new PushOperation(owner, itemContext, owner.group.GetTarget(), link);
			}
		}

		/// <summary>
		/// Pushes when either flag is set or there is a target source, so a change on either side
		/// is pushed.
		/// </summary>
		private void PushChanged(int index)
		{
			if (owner.databaseChanged[index] || owner.panelChanged[index])
			{
				SyncContext itemContext = new SyncContext(owner.context, index);
				owner.operations[index] = new PushOperation(owner, itemContext, owner.group.GetTarget(), link);
				return;
			}
			if (owner.GetTargetInfo() != DeviceSource.None)
			{
				SyncContext itemContext = new SyncContext(owner.context, index);
				owner.operations[index] = new PushOperation(owner, itemContext, owner.group.GetTarget(), link);
			}
		}

		/// <summary>
		/// Every in-range index gets a push, each with its own context bound to that index.
		/// </summary>
		private void PushAll(int index)
		{
			SyncContext itemContext = new SyncContext(owner.context, index);
			owner.operations[index] = new PushOperation(owner, itemContext, owner.group.GetTarget(), link);
		}
	}
	#endregion

	#region 衍生類別 - 位元遮罩同步作業
	/// <summary>
	/// 以 16 個索引為一組，依位元遮罩讀取或清除面板數值的作業。
	/// </summary>
	internal sealed class BitmaskSyncTask : SyncTask
	{
		/// <summary>
		/// True clears the masked indices to NoValue, and false reads them from the panel.
		/// </summary>
		private readonly bool clearValues;

		internal BitmaskSyncTask(RecordSynchronizer owner, bool clearValues) :
			base(CountIndices(owner), owner, StringResolver.Lookup(1061101619))
		{
			this.clearValues = clearValues;
		}

		internal override void ExecuteWorker()
		{
			DateTime startTime = DateTime.Now;
			owner.trace?.WriteEntry(StringResolver.Lookup(1061101593), new object[] { startTime });
			// Nothing is sent or stored without a panel target, so no progress steps are added
			// either.
			if (owner.HasPanelTarget())
			{
				SyncBitmasks();
			}
			DateTime endTime = DateTime.Now;
			owner.trace?.WriteEntry(StringResolver.Lookup(1061101669), new object[] { endTime, endTime - startTime });
		}

		private void SyncBitmasks()
		{
			bool zoneScheme = owner.UsesZoneScheme();
			Action<int, int> apply = clearValues ? new Action<int, int>(owner.ClearBitmask) : new Action<int, int>(owner.ReadBitmask);
			// Rounds the span up to whole blocks of 16. For example, minimum 10 and maximum 40
			// give (30+16)/16 = 2 blocks, starting at 10 and 26, and the second ends at 40.
			int blockCount = (owner.GetMaximumIndex() - owner.GetMinimumIndex() + 16) / 16;
			for (int block = 0; block < blockCount; block++)
			{
				int start = block * 16 + owner.GetMinimumIndex();
				int end = Math.Min(start + 15, owner.GetMaximumIndex());
				int mask = 0;
				for (int index = start; index <= end; index++)
				{
					RecordOperation operation = owner.operations[index];
					// A bit is set only when the index has an operation and Apply with the zone
					// scheme returns true. This needs PopulateTask to have filled operations.
					if (operation != null && operation.Apply(zoneScheme))
					{
						mask |= 1 << index - start;
					}
					_AddStep(1);
				}
				// An all-zero mask skips the call, so blocks with nothing to do send no request.
				if (mask != 0)
				{
					apply(start, mask);
				}
				owner.trace?.WriteEntry(StringResolver.Lookup(1061101644), new object[] { start, mask });
			}
		}
	}
	#endregion
}
