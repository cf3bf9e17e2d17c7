namespace Scheduler.Config
{
	/// <summary>
	/// Column names (and aliases) the reader reads; Identifier and Name are also its parameter
	/// names.
	/// </summary>
	internal static class DatabaseRecord
	{
		internal const string Identifier = "tskNumber";
		internal const string Name = "tskName";
		internal const string Description = "tskDescription";
		internal const string Date = "dtterror";
		internal const string Author = "tskAuthor";
		internal const string Enabled = "tskEnabled";
		internal const string Documentation = "tskDocumentation";
		internal const string Source = "tskSource";
		internal const string Version = "tskVersion";
		internal const string Type = "tskType";
		internal const string PluginId = "tskPluginType";
		internal const string ExecutionTime = "ExecutionTime";
		internal const string ExecutionStatus = "ExecutionStatus";
		internal const string AutoDeleteKey = "AutoDeleteKey";
		internal const string AutoDeleteValue = "AutoDeleteValue";
		internal const string TaskIdentifier = "TaskIdentifier";
		internal const string ActionIdentifier = "ActionIdentifier";
		internal const string ActionState = "ActionState";
		internal const string DeviceId = "DeviceId";
		internal const string PanelId = "PanelId";
		internal const string ConnectionParams = "ConnectionParams";
		internal const string StartDate = "StartDate";
		internal const string EndDate = "EndDate";
		internal const string EnabledEndDate = "EnabledEndDate";
		internal const string ScheduleByDayOfMonth = "DayOfMonth";
		internal const string Weekday = "Weekday";
		internal const string Month = "Month";
		internal const string ActionId = "ActionId";
		internal const string Status = "Status";
		internal const string LastExecTime = "LastExecTime";
	}
}
