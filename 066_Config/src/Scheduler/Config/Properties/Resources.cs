namespace Scheduler.Config.Properties
{
	/// <summary>
	/// The task writer's SQL statements and parameter names, and the failure-log texts of the
	/// writer and the task file serializer (the resource table itself is not in the tree).
	/// Parameter names follow ParameterNames.
	/// </summary>
	internal static class Resources
	{
		#region Tasks

		internal const string AddTaskAction = "INSERT INTO tasks (tskName, tskDescription, dtterror, tskEnabled, tskSource, tskAuthor, tskVersion, tskType, tskPluginType, tskDocumentation) VALUES (@tskName, @tskDescription, @dtterror, @tskEnabled, @tskSource, @tskAuthor, @tskVersion, @tskType, @tskPluginType, @tskDocumentation)";
		internal const string UpdateSchedulerTask = "UPDATE tasks SET tskName = @tskName, tskDescription = @tskDescription, dtterror = @dtterror, tskEnabled = @tskEnabled, tskSource = @tskSource, tskAuthor = @tskAuthor, tskVersion = @tskVersion, tskType = @tskType, tskPluginType = @tskPluginType, tskDocumentation = @tskDocumentation WHERE tskNumber = @tskNumber";
		internal const string TaskCreateId = "SELECT SCOPE_IDENTITY()";
		internal const string TaskDeleteAction = "DELETE FROM taskActions WHERE tskNumber = @tskNumber; DELETE FROM taskProcesses WHERE tskNumber = @tskNumber; DELETE FROM taskTriggers WHERE tskNumber = @tskNumber; DELETE FROM autoDelete WHERE tskNumber = @tskNumber; DELETE FROM tasks WHERE tskNumber = @tskNumber";
		internal const string TaskEnableAction = "UPDATE tasks SET tskEnabled = 1 WHERE tskNumber = @tskNumber";
		internal const string TaskDisableAction = "UPDATE tasks SET tskEnabled = 0 WHERE tskNumber = @tskNumber";

		#endregion Tasks

		#region Actions and devices

		internal const string AddTaskActionAction = "INSERT INTO taskActions (tskNumber, actNumber, actPosition, actParameters) VALUES (@tskNumber, @actNumber, @position, @parameters)";
		internal const string TaskActionsDeleteAction = "DELETE FROM taskActions WHERE tskNumber = @tskNumber";
		internal const string AddTaskProcessAction = "INSERT INTO taskProcesses (tskNumber, prcPanelId, prcPanelType, prcDbId) VALUES (@tskNumber, @prcPanelId, @prcPanelType, @prcDbId)";
		internal const string TaskProcessesDeleteAction = "DELETE FROM taskProcesses WHERE tskNumber = @tskNumber";

		#endregion Actions and devices

		#region Triggers

		internal const string AddTaskTriggerAction = "INSERT INTO taskTriggers (tskNumber, trgStartDate, trgEndDate, trgEnabled, trgType, trgEnabledEndDate) VALUES (@tskNumber, @trgStartDate, @trgEndDate, @tskEnabled, @tskType, @trgEnabledEndDate)";
		internal const string TaskListTriggerByTsame = "SELECT trgNumber FROM taskTriggers WHERE tskNumber = @tskNumber";
		// The writer binds the trigger id to @tskNumber and the task id to @trgNumber here.
		internal const string TaskTriggerUpdate = "UPDATE taskTriggers SET trgStartDate = @trgStartDate, trgEndDate = @trgEndDate, trgEnabled = @tskEnabled, trgType = @tskType, trgEnabledEndDate = @trgEnabledEndDate WHERE trgNumber = @tskNumber AND tskNumber = @trgNumber";
		internal const string TaskTriggerDelete = "DELETE FROM taskTriggers WHERE trgNumber = @tskNumber";
		internal const string AddTaskTriggerMonth = "INSERT INTO taskTriggerMonths (trgNumber, trgMonth) VALUES (@tskNumber, @month)";
		internal const string AddTaskTriggerWeekDay = "INSERT INTO taskTriggerWeekDays (trgNumber, trgWeekDay) VALUES (@tskNumber, @trgDay)";
		internal const string AddTaskTriggerMonthDay = "INSERT INTO taskTriggerMonthDays (trgNumber, trgDay) VALUES (@tskNumber, @trgDay)";
		internal const string TaskTriggerMonthDelete = "DELETE FROM taskTriggerMonths WHERE trgNumber = @tskNumber";
		internal const string TaskTriggerWeekDayDelete = "DELETE FROM taskTriggerWeekDays WHERE trgNumber = @tskNumber";
		internal const string TaskTriggerMonthDayDelete = "DELETE FROM taskTriggerMonthDays WHERE trgNumber = @tskNumber";

		#endregion Triggers

		#region Required actions

		internal const string ParamActionIdField = "@ActionId";
		internal const string ParamDeviceId = "@DeviceId";
		internal const string ParamDeviceIdField = "@dev{0}";
		internal const string ParamStatus = "@Status";
		internal const string ParameterSeparator = ", ";
		internal const string RequiredActionDeleteQuery = "DELETE FROM requiredActions WHERE ActionId = @ActionId AND DeviceId IN ({0})";
		internal const string RequiredActionInsertQuery = "INSERT INTO requiredActions (ActionId, DeviceId, Status, LastExecTime) VALUES ";
		internal const string RequiredActionInsertValuesQuery = "(@ActionId, {0}, @Status, GETDATE())";
		internal const string RequiredActionUpdateStatusQuery = "UPDATE requiredActions SET Status = @Status, LastExecTime = GETDATE() WHERE ActionId = @ActionId AND DeviceId = @DeviceId";

		#endregion Required actions

		#region Failure log

		internal const string AddTaskFailed = "Adding task {0} failed: {1}";
		internal const string AddTaskTriggerFailed = "Adding the days of month of trigger {0} failed: {1}";
		internal const string AddTaskTriggerIdFailed = "Adding a trigger of task {0} failed: {1}";
		internal const string AddTaskTriggerMonthFailed = "Adding the months of trigger {0} failed: {1}";
		internal const string AddTaskTriggerWeDayFailed = "Adding the days of week of trigger {0} failed: {1}";
		internal const string DeleteTaskProcessFailed = "Deleting the devices of task {0} failed: {1}";
		internal const string SchedulerTaskNotAdded = "Task {0} was not added: {1}";
		internal const string TaskActionDeleteFailed = "Deleting the actions of task {0} failed: {1}";
		internal const string TaskDeleteFailed = "Deleting tasks {0} failed: {1}";
		internal const string TaskEnabledFailed = "Enabling tasks {0} failed: {1}";
		internal const string TaskTriggerMonthDayDeleteFailed = "Deleting the days of month of trigger {0} failed: {1}";
		internal const string TaskTriggerMonthDeleteFailed = "Deleting the months of trigger {0} failed: {1}";
		internal const string TaskTriggerWeekDayDeleteFailed = "Deleting the days of week of trigger {0} failed: {1}";
		internal const string UpdateTaskFailed = "Updating task {0} failed: {1}";

		internal const string ErrMessageLoadFile = "Loading task file {0} failed: {1}";
		internal const string ErrMessageSave = "Saving task file {0} failed: {1}";
		internal const string ErrMessageSerialize = "Reading task file {0} failed: {1}";

		#endregion Failure log
	}
}
