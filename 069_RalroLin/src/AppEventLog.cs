/*
 * Keeps an application's event log in two halves: ILog.Add checks an event, fills in its operator
 * and writes it to storage under the session identifier, while UpdateEventList reads events newer
 * than the highest id seen so far from storage into a queue capped at MaxEventCount, which
 * IAppLog.LogList exposes. LogChanged fires only after a reload that loaded something. The session
 * timestamp is set by the callback handed to WhenDbInitialized in the constructor, and reading it
 * before then throws. Writes and reloads use separate locks, so storing never waits on a reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using RalroLin.Api;
using UdPluginApi;
using ZalvaRel.Extensions;

internal sealed partial class AppEventLog : IAppLog, ILog {
	private Guid defaultComponent;
	/// <summary>
	/// Holds at most MaxEventCount events; when a new one arrives at capacity, the oldest is
	/// dropped.
	/// </summary>
	private readonly BoundedQueue<RalroLin.Api.LogEvent> events;
	private const int MaxEventCount = 10000;
	private readonly ILogEventStorage storage;
	private readonly IDatabaseProviderInitializer databaseInitializer;
	private readonly IApplicationSession session;
	/// <summary>
	/// Highest event id loaded so far, starting at 0; each reload asks storage only for events
	/// after it.
	/// </summary>
	private long lastEventId;
	private DateTime? sessionTimeStamp;
	private Predicate<RalroLin.Api.LogEvent> isValidEvent;
	private LogLimitationType logLimit;
	private string operatorName;
	private readonly object updateLock = new object();
	private readonly object storeLock = new object();
	private AppEventLog(ILogEventStorage storage, IDatabaseProviderInitializer databaseInitializer, IAppType appType, IApplicationSession session)
	{
		LogInitContext context = new LogInitContext();
		context.session = session;
		context.owner = this;
		events = new BoundedQueue<RalroLin.Api.LogEvent>(MaxEventCount);
		this.storage = storage;
		this.databaseInitializer = databaseInitializer;
		this.session = context.session;
		defaultComponent = appType.Component;
		databaseInitializer.WhenDbInitialized(new Action(context.OnDatabaseInitialized));
	}
	public event Action LogChanged;
	IEnumerable<RalroLin.Api.LogEvent> IAppLog.LogList => events;
	DateTime IAppLog.SessionTimeStamp {
		get {
			// Stays unset until OnDatabaseInitialized runs, so callers must wait for database
			// initialization before reading it.
			if (!sessionTimeStamp.HasValue) {
				throw new Exception(StringLookup.Get(-1350911905));
			}
			return sessionTimeStamp.Value;
		}
	}
	public Predicate<RalroLin.Api.LogEvent> IsValidEvent {
		get {
			return isValidEvent;
		}
		set {
			isValidEvent = value;
		}
	}
	LogLimitationType IAppLog.LogLimit {
		get {
			return logLimit;
		}
		set {
			logLimit = value;
		}
	}
	public string Operator {
		get {
			return operatorName;
		}
		set {
			operatorName = value;
		}
	}
	void IAppLog.Append(RalroLin.Api.LogEvent logEvent)
	{
		events.AddEvent(logEvent);
	}
	void IAppLog.UpdateEventList()
	{
		bool lockTaken = false;
		// Exceptions are swallowed. Events added before a failure stay in the queue and
		// lastEventId keeps their highest id, so the next call resumes after them.
		try {
			// TryEnter without a timeout returns at once, so a call that finds a reload already
			// running loads nothing and returns instead of waiting.
			Monitor.TryEnter(updateLock, ref lockTaken);
			bool hasNewEvents = false;
			if (lockTaken) {
				foreach (RalroLin.Api.LogEvent item in storage.LoadNewEvents(lastEventId, IsValidEvent)) {
					hasNewEvents = true;
					events.AddEvent(item);
					// Ids are compared rather than taken from the last item, so lastEventId stays
					// the maximum even if storage returns events out of order.
					if (item.Id > lastEventId) {
						lastEventId = item.Id;
					}
				}
			}
			if (hasNewEvents) {
				LogChanged?.Invoke();
			}
		}
		catch (Exception) {
		}
		finally {
			if (lockTaken) {
				Monitor.Exit(updateLock);
			}
		}
	}
	Guid ILog.DefaultComponent => defaultComponent;
	void ILog.Add(RalroLin.Api.LogEvent logEvent)
	{
		// Events with a null reference, a blank message or severity None are dropped silently
		// before they reach storage.
		if (string.IsNullOrWhiteSpace(logEvent?.Message)) {
			return;
		}
		if (logEvent.Severity == UdLogSeverity.None) {
			return;
		}
		// An operator already set on the event wins. Otherwise the log's Operator is used, and
		// only when that is null is a name looked up by a nonzero ObjectIndex, which can still
		// leave it null.
		if (logEvent.Operator == null) {
			if (Operator != null) {
				logEvent.Operator = Operator;
			}
			else if (logEvent.ObjectIndex != 0) {
				logEvent.Operator = GetOperatorName(logEvent.ObjectIndex);
			}
		}
		// This writes to storage only; the event shows up in LogList once a later UpdateEventList
		// reads it back.
		lock (storeLock) {
			try {
				storage.StoreEvent(session.SessionIdentifier, logEvent);
				return;
			}
			catch (Exception ex) {
				// A failed store is neither retried nor rethrown; the exception is handed to
				// UdPanic.AlarmAndTerminate.
				ZalvaRel.UdPanic.AlarmAndTerminate(ex);
				return;
			}
		}
	}
	/// <summary>
	/// Opens its own connection on every call and returns the first column of the first row, or
	/// null when there is no row or the value is DBNull.
	/// </summary>
	private string GetOperatorName(int objectIndex)
	{
		using IDbConnection dbConnection = databaseInitializer.GetProvider().GetDbConnection(databaseInitializer.GetConnectionString());
		using IDbCommand dbCommand = dbConnection.CreateCommand();
		dbCommand.CommandText = StringLookup.Get(-1350911934);
		dbCommand.AddParameter(StringLookup.Get(-1350925346), DbType.Int32).Value = objectIndex;
		using IDataReader dataReader = dbCommand.ExecuteReader();
		if (dataReader.Read()) {
			if (dataReader.IsDBNull(0)) {
				return null;
			}
			return dataReader.GetString(0);
		}
		return null;
	}
	private sealed partial class LogInitContext {
		public AppEventLog owner;
		public IApplicationSession session;

		// The session starts once the database can take its events; in UTC, as the events are dated.
		internal void OnDatabaseInitialized()
		{
			owner.sessionTimeStamp = DateTime.UtcNow;
		}
	}
	private sealed class BoundedQueue<T> : IEnumerable<RalroLin.Api.LogEvent>, IEnumerable {
		private readonly Queue<T> queue;
		private readonly int capacity;
		internal BoundedQueue(int capacity)
		{
			queue = new Queue<T>();
			this.capacity = capacity;
		}
		private int GetCapacity()
		{
			return capacity;
		}
		internal void AddEvent(T item)
		{
			// Dequeuing before enqueuing keeps Count at capacity: with 10000 events held, adding
			// one more drops the oldest and leaves 10000.
			if (queue.Count == GetCapacity()) {
				queue.Dequeue();
			}
			queue.Enqueue(item);
		}
		IEnumerator<RalroLin.Api.LogEvent> IEnumerable<RalroLin.Api.LogEvent>.GetEnumerator()
		{
			return ((IEnumerable<RalroLin.Api.LogEvent>)queue).GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return queue.GetEnumerator();
		}
	}
}
