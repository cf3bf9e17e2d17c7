// The task framework the record synchronizer and the status session run on (RecordSynchronizer's
// tasks, PanelConnectionSession, PanelPropertySync, ProgressReporter), which no family holds:
// written from their calls. A task has a weight in steps; the operation that runs a list of tasks
// (RecordSyncOperation) turns the steps they report into its progress.
using System;
using System.Collections.Generic;
using Ace;

/// <summary>
/// One step of a synchronisation: it reports up to its weight in steps while it works.
/// </summary>
internal abstract class PanelTaskBase
{
	private readonly int weight;
	private readonly string description;
	private Action<int, string> report;

	protected PanelTaskBase(int weight, string description)
	{
		this.weight = weight;
		this.description = description;
	}

	internal string GetDescription()
	{
		return description;
	}

	/// <summary>
	/// The steps the task reports when it is done.
	/// </summary>
	internal int GetWeight()
	{
		return weight;
	}

	internal abstract void ExecuteWorker();

	/// <summary>
	/// Runs the task; report gets each increase in steps, with the text to show (or null).
	/// </summary>
	internal void Run(Action<int, string> report)
	{
		this.report = report;
		ExecuteWorker();
	}

	protected internal void _AddStep(int steps)
	{
		_AddStep(steps, null);
	}

	protected internal void _AddStep(int steps, string text)
	{
		report?.Invoke(steps, text);
	}
}

/// <summary>
/// Turns a count of things done out of a total into the steps of a task: each call with the count
/// done so far reports the steps gained since the last call.
/// </summary>
internal sealed class PollScheduler
{
	private readonly Action<int> addSteps;
	private readonly int total;
	private readonly int steps;
	private int reported;

	/// <summary>
	/// One step per thing done.
	/// </summary>
	internal PollScheduler(Action<int> addSteps) : this(addSteps, 1, 1)
	{
	}

	internal PollScheduler(Action<int> addSteps, int total, int steps)
	{
		this.addSteps = addSteps;
		this.total = total;
		this.steps = steps;
	}

	internal void Advance(int done)
	{
		int now = total > 0 ? (int)((long)done * steps / total) : done;
		if (now > reported)
		{
			addSteps(now - reported);
			reported = now;
		}
	}
}

/// <summary>
/// The records a panel sends on its own during a status session (PanelConnectionSession): the
/// record synchronizer reads a record from here before it asks the panel.
/// </summary>
internal sealed class PanelLink
{
	private readonly int expected;
	private readonly Dictionary<int, IMessage> received = new Dictionary<int, IMessage>();

	internal PanelLink(int expected)
	{
		this.expected = expected;
	}

	internal static bool IsUnavailable(PanelLink link)
	{
		return link == null || link.GetReceivedCount() == 0;
	}

	/// <summary>
	/// The records the session is to bring.
	/// </summary>
	internal int GetExpectedCount()
	{
		return expected;
	}

	internal int GetReceivedCount()
	{
		lock (received)
		{
			return received.Count;
		}
	}

	/// <summary>
	/// A record the panel sent, kept under its index.
	/// </summary>
	internal void Add(IMessage message)
	{
		int index = (int)message.GetProperty(StringResolver.Lookup(1061049575), 0, typeof(int));
		lock (received)
		{
			received[index] = message;
		}
	}

	/// <summary>
	/// The record the request asks for (by its index), when the panel sent it; null otherwise.
	/// </summary>
	internal IMessage TrySend(IMessage request)
	{
		int index = (int)request.GetProperty(StringResolver.Lookup(1061049575), 0, typeof(int));
		lock (received)
		{
			IMessage reply;
			return received.TryGetValue(index, out reply) ? reply : null;
		}
	}
}
