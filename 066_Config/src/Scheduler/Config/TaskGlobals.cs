/*
 * Shared constants: the task version text and the panel and task count limits.
 */
namespace Scheduler.Config
{
	public class TaskGlobals
	{
		public const string TASK_VERSION = "1.0";

		public const int MAX_TASK_PANELS = 100;

		public const int MAX_TASKS = 1000;
	}
}
