// Joined from EvteTix 014 (IJobStep.cs) into the IXRIREL family for PanelConnection's upload, panel-master synchronization and log upload.
internal abstract class IJobStep
{
	private readonly int _id;
	private readonly string _name;
	private int _progress;

	private event ProgressHandler _changed;

	internal abstract void Execute();

	internal IJobStep(int id, string name)
	{
		_id = id;
		_name = name;
	}

	internal void AddChangeHandler(ProgressHandler handler)
	{
		_changed += handler;
	}

	internal void RemoveChangeHandler(ProgressHandler handler)
	{
		_changed -= handler;
	}

	internal int GetId()
	{
		return _id;
	}

	internal string GetName()
	{
		return _name;
	}

	internal void Report(int value)
	{
		ReportWithMessage(value, null);
	}

	internal void ReportWithMessage(int value, string message)
	{
		// _progress accumulates the increments, but handlers receive only this call's value, not
		// the total.
		_progress += value;

		// The local copy keeps a concurrent unsubscribe from nulling the handler between the check
		// and the call.
		ProgressHandler _handler = _changed;
		if (_handler != null)
		{
			_handler(this, new ProgressEventArgs(value, message));
		}
	}

	protected internal virtual void Reset()
	{
		// Only the total is cleared; handlers stay attached.
		_progress = 0;
	}
}
