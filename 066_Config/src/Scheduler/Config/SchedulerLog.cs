/*
 * Defines the numeric codes for scheduler log messages, plus a lookup that reads the logged
 * message codes for one task run. The lookup is an iterator: it opens a connection from the
 * supplied provider factory, runs a query filtered by the run's Guid, and yields one integer per
 * row. No database work happens until the caller starts enumerating.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZalvaRel.Extensions;

namespace Scheduler.Config
{
	#region Enums

	/// <summary>
	/// None of the members has an explicit value, so each one's integer is its position, starting
	/// with None at 0; inserting or reordering members changes the numbers of every member after
	/// it.
	/// </summary>
	public enum SchedulerMessageCode
	{
		None,
		ErrorActionTimeout,
		ErrorActionError,
		ErrorConnectionRetry,
		ErrorTaskError,
		BufferingTask,
		CommunicationException,
		Exception,
		ErrorCommunicationServiceNotFound,
		ErrorConnectionFailed,
		ErrorPanelAlreadyInUse,
		ErrorNoOHServerDefined,
		ErrorNoDefaultConnection,
		TerminatingTask,
		ErrorUnlockingDevice,
		TaskWarning,
		ActionFinished,
		ActionCompletedSuccessfully,
		CallbackRetryRequest,
		ConnectionRetry,
		StartingAction,
		TaskCompleted,
		TaskInfo,
		CancelingTask,
		DisconnectingDevice,
		TaskCompletedSuccessfully,
		LockFailed,
		SuccessfullyLocked,
		ActionFailedToComplete,
		CheckingPSTNLimit,
		Connected,
		Disconnecting,
		Unlocking,
		StartingTask,
		ErrorTaskDefinitionDevices,
		ErrorTaskDefinitionTriggers,
		ErrorTaskDefinitionActions,
		ErrorPanelLimitsIncomingRun,
		SchedulerStarted,
		SchedulerFailedToStart,
		ErrorSchedulerRunning,
		TaskAlreadyRunningWarning,
		ErrorConnectionNotPossible,
		ErrorReportSaving, ReportSaved, ErrorTaskExecution,
		WaitingForIncomingModemConnection,
		ErrorEndpointNotFound,
		WaitingForIncommingOHConnection,
		ErrorNoAvailableModem,
		ErrorOHServer
	}

	#endregion Enums

	public class TaskLog
	{
		/// <summary>
		/// Loads all message codes from database for given task execution.
		/// </summary>
		/// <param name="factory">Factory creating the database connection</param>
		/// <param name="taskRunId">Identifier of the task run</param>
		/// <returns>All message codes for provided task run</returns>
		private IEnumerable<int> ParseMessagesForCompletedTask(DbProviderFactory factory, Guid taskRunId)
		{
			// Because of yield return, the connection and reader stay open between yields. The
			// using blocks release them when enumeration finishes or when the caller disposes the
			// enumerator early.
			using (var connection = factory.CreateConnection())
			using (var command = connection.CreateCommand())
			{
				// The run identifier is bound as a typed parameter, while the other filter value
				// is concatenated into the text as a fixed literal.
				command.CommandText =
					@"SELECT log_message_code, log_message FROM runnedTasksLog WHERE database_connection_id=" +
					16 + @" AND connection_id=@connection_id";
				// The resolved parameter name has to match the @connection_id placeholder for
				// taskRunId to be bound to the query.
				command.AddParameter(StringResolver.Resolve(-3138040), DbType.Guid).Value = taskRunId;
				connection.Open();
				using (var reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						// Each row yields one code, and a run with no rows yields an empty
						// sequence; Convert.ToInt32 throws InvalidCastException if the column
						// holds DBNull.
						yield return Convert.ToInt32(reader[StringResolver.Resolve(-3143664)]);
					}
					reader.Close();
				}
				command.Dispose();
			}
		}
	}
}
