namespace Scheduler.Config
{
	/// <summary>
	/// The task runner's names shared with the log readers.
	/// </summary>
	internal static class TaskWorker
	{
		/// <summary>
		/// Log.StatusEvents event name of a device whose actions failed.
		/// </summary>
		internal const string fs = "Failed";
	}
}
