namespace Scheduler.Config
{
	/// <summary>
	/// Element names of a trigger in a task file, as Trigger's XmlSerializer attributes write
	/// them.
	/// </summary>
	internal static class DataFormat
	{
		internal const string TriggerRootElement = "Trigger";
		internal const string TriggerElementEnabled = "Enabled";
		internal const string TriggerElementStartDate = "StartDate";
		internal const string TriggerElementEndDate = "EndDate";
		internal const string TriggerElementType = "TriggerType";
		internal const string TriggerElementDaysOfMonth = "ScheduleByDaysOfMonth";
		internal const string TriggerElementDaysOfWeek = "ScheduleByDaysOfWeek";
		internal const string TriggerELementMonth = "ScheduleByMonths";
	}
}
