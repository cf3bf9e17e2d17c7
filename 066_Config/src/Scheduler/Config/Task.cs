namespace Scheduler.Config
{
	/// <summary>
	/// The reader's SQL. Column names and aliases are those of DatabaseRecord; TaskTableQuery
	/// ends open so that the reader can append its WHERE and ORDER BY clauses on alias t.
	/// </summary>
	internal static class Task
	{
		internal const string TaskTableQuery =
			"SELECT t.tskNumber, t.tskName, t.tskDescription, t.dtterror, t.tskAuthor, t.tskEnabled, t.tskDocumentation, t.tskSource, t.tskVersion, t.tskType, t.tskPluginType, " +
			"e.Date AS ExecutionTime, e.Status AS ExecutionStatus, a.tskNumber AS AutoDeleteKey, a.tskName AS AutoDeleteValue " +
			"FROM tasks t LEFT JOIN autoDelete a ON a.tskNumber = t.tskNumber " +
			"LEFT JOIN Tasks.Executions e ON e.Id = (SELECT MAX(x.Id) FROM Tasks.Executions x WHERE x.TaskId = t.tskNumber) ";

		internal const string ActionTableQuery = "SELECT tskNumber AS TaskIdentifier, actNumber AS ActionIdentifier, actParameters AS ActionState FROM taskActions WHERE tskNumber = @tskNumber ORDER BY actPosition";

		internal const string DeviceTableQuery = "SELECT prcDbId AS DeviceId, prcPanelId AS PanelId, prcPanelType AS ConnectionParams FROM taskProcesses WHERE tskNumber = @tskNumber";

		internal const string TriggerTableQuery = "SELECT g.trgNumber AS tskNumber, g.tskNumber AS TaskIdentifier, g.trgStartDate AS StartDate, g.trgEndDate AS EndDate, g.trgEnabled AS tskEnabled, g.trgType AS tskType, g.trgEnabledEndDate AS EnabledEndDate FROM taskTriggers g WHERE g.tskNumber = @tskNumber ORDER BY g.trgNumber";

		// The schedule queries take the trigger id in @tskNumber.
		internal const string ScheduleByDaysOfMonthQuery = "SELECT trgNumber AS tskNumber, trgDay AS DayOfMonth FROM taskTriggerMonthDays WHERE trgNumber = @tskNumber ORDER BY trgDay";

		internal const string ScheduleByDaysOfWeekQuery = "SELECT trgNumber AS tskNumber, trgWeekDay AS Weekday FROM taskTriggerWeekDays WHERE trgNumber = @tskNumber ORDER BY trgWeekDay";

		internal const string ScheduleByMonthsQuery = "SELECT trgNumber AS tskNumber, trgMonth AS Month FROM taskTriggerMonths WHERE trgNumber = @tskNumber ORDER BY trgMonth";

		// A row means another task (another id) already has the name.
		internal const string CountTaskWithIdQuery = "SELECT tskNumber FROM tasks WHERE tskName = @tskName AND tskNumber <> @tskNumber";

		internal const string TaskByNameQuery = "SELECT tskNumber FROM tasks WHERE tskName = @tskName";

		// {0}: the device parameter names, comma separated.
		internal const string ActionStatusQuery = "SELECT DeviceId, Status, LastExecTime FROM requiredActions WHERE ActionId = @ActionId AND DeviceId IN ({0})";
	}
}
