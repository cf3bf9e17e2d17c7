/*
 * Reads and writes task execution records in the Tasks.Executions table and computes a task's next
 * run time. Each method opens its own connection from the injected factory and disposes it before
 * returning, so calls are independent and need no order. Failures reach the failure log only when
 * LogOn is set. After a failure the read methods return an empty, partial or zero result, while
 * the write methods rethrow the SqlException. GetNextRunTime dispatches on task type to the
 * trigger rule classes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

namespace Scheduler.Config
{
	public class TaskExecutionHelper
	{
		private readonly IUdFailureLog _failureLog;

		private readonly IUdEnvironmentInfo _enviromentInfo;

		private readonly IUdDbConnectionFactory _appDbFactory;

		public TaskExecutionHelper(IUdFailureLog failureLog, IUdEnvironmentInfo enviromentInfo, IUdDbConnectionFactory appDbFactory)
		{
			_failureLog = failureLog;
			_enviromentInfo = enviromentInfo;
			_appDbFactory = appDbFactory;
		}

		/// <summary>
		/// Rows come back newest first. A row that fails to convert is logged and skipped so the
		/// rest still load, and a failure of the query itself returns whatever was read so far.
		/// </summary>
		public List<TaskExecution> GetExecutionList()
		{
			List<TaskExecution> list = new List<TaskExecution>();
			using (IDbConnection dbConnection = _appDbFactory.CreateConnection())
			{
				using (IDbCommand dbCommand = dbConnection.CreateCommand())
				{
					dbCommand.CommandText = "SELECT * FROM Tasks.Executions ORDER BY Date DESC";
					try
					{
						using (IDataReader dataReader = dbCommand.ExecuteReader())
						{
							while (dataReader.Read())
							{
								try
								{
									int id = Convert.ToInt32(dataReader["Id"]);
									// A null Date stays DateTime.MinValue; a stored date is
									// relabelled as UTC without shifting its clock time.
									DateTime date = DateTime.MinValue;
									bool enabled = Convert.ToBoolean(dataReader["Enabled"]);
									if (dataReader["Date"] != DBNull.Value)
									{
										date = DateTime.SpecifyKind(Convert.ToDateTime(dataReader["Date"]), DateTimeKind.Utc);
									}
									TaskExecutionStatus status = (TaskExecutionStatus)Convert.ToInt32(dataReader["Status"]);
									list.Add(new TaskExecution(id, date, status, enabled));
								}
								catch (Exception ex)
								{
									if (_failureLog.LogOn)
									{
										_failureLog.Write(string.Format("Error getting execution list {0}", ex));
									}
								}
							}
							return list;
						}
					}
					catch (Exception ex2)
					{
						if (_failureLog.LogOn)
						{
							_failureLog.Write(string.Format("Error getting execution list {0}", ex2));
						}
						return list;
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 when no row matches, because ExecuteScalar yields null for an empty result and
		/// Convert.ToInt32(null) is 0. A database error is logged and also gives 0, so the caller
		/// sees the same value in both cases.
		/// </summary>
		public int GetIncomingTaskIdentifier(string code)
		{
			int result = 0;
			using (IDbConnection dbConnection = _appDbFactory.CreateConnection())
			{
				using (IDbCommand dbCommand = dbConnection.CreateCommand())
				{
					dbCommand.CommandText = "SELECT TaskId FROM Tasks.Activators WHERE PanelId = (SELECT PanelId FROM Panels.Panel WHERE Code = @Code) AND TaskType = 3";
					dbCommand.AddParameter("@Code", DbType.String).Value = code;
					try
					{
						return Convert.ToInt32(dbCommand.ExecuteScalar());
					}
					catch (Exception ex)
					{
						if (_failureLog.LogOn)
						{
							_failureLog.Write(string.Format("Error getting identifier for code {0}: {1}", code, ex));
						}
						return result;
					}
				}
			}
		}

		/// <summary>
		/// Writes status value 2 to every row, with no filter on task or current status; Cancel
		/// does the same for one row by Id.
		/// </summary>
		public void CancelAll()
		{
			using (IDbConnection dbConnection = _appDbFactory.CreateConnection())
			{
				using (IDbCommand dbCommand = dbConnection.CreateCommand())
				{
					dbCommand.CommandText = "UPDATE Tasks.Executions SET Status = @Status";
					dbCommand.AddParameter("@Status", DbType.Int32).Value = 2;
					try
					{
						dbCommand.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						if (_failureLog.LogOn)
						{
							_failureLog.Write(string.Format("Error cancelling all {0}", ex));
						}
						throw ex;
					}
				}
			}
		}

		public void Cancel(int id)
		{
			using (IDbConnection dbConnection = _appDbFactory.CreateConnection())
			{
				using (IDbCommand dbCommand = dbConnection.CreateCommand())
				{
					dbCommand.CommandText = "UPDATE Tasks.Executions SET Status = @Status WHERE Id = @Id";
					dbCommand.AddParameter("@Id", DbType.Int64).Value = id;
					dbCommand.AddParameter("@Status", DbType.Int32).Value = 2;
					try
					{
						dbCommand.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						if (_failureLog.LogOn)
						{
							_failureLog.Write(string.Format("Error cancelling {0} {1}", id, ex));
						}
						throw ex;
					}
				}
			}
		}

		public void UpdateExecutionStatus(int id, TaskExecutionStatus status)
		{
			using (IDbConnection dbConnection = _appDbFactory.CreateConnection())
			{
				using (IDbCommand dbCommand = dbConnection.CreateCommand())
				{
					dbCommand.CommandText = "UPDATE Tasks.Executions SET Status = @Status WHERE Id = @Id";
					dbCommand.AddParameter("@Id", DbType.Int64).Value = id;
					dbCommand.AddParameter("@Status", DbType.Int32).Value = (int)status;
					try
					{
						dbCommand.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						if (_failureLog.LogOn)
						{
							_failureLog.Write(string.Format("Error updating execution status {0} {1} {2}", id, status, ex));
						}
						throw ex;
					}
				}
			}
		}

		/// <summary>
		/// Loads the task through TaskReader, then runs a conditional batch. The batch inserts a
		/// row with a null Date and status 3 only if the task has no such row yet, so repeated
		/// calls for one task add at most one.
		/// </summary>
		public void AddIncomingExecutionInfo(IRunningPlugins plugins, int id)
		{
			TaskData taskData = new TaskReader(_failureLog, _enviromentInfo, _appDbFactory).GetTasksList(plugins, new int[1]
			{
				id
			}).TaskList[0];
			if (taskData == null)
			{
				return;
			}
			using (IDbConnection dbConnection = _appDbFactory.CreateConnection())
			{
				using (IDbCommand dbCommand = dbConnection.CreateCommand())
				{
					dbCommand.CommandText = " BEGIN IF NOT EXISTS (SELECT 0 FROM Tasks.Executions WHERE TaskId = @TaskId AND Date IS Null AND Status = @Status) BEGIN INSERT INTO Tasks.Executions (Date, TaskId, Status) OUTPUT INSERTED.TaskId VALUES (@Date, @TaskId, @Status) END ELSE BEGIN SELECT 0 END END ";
					dbCommand.AddParameter("@Date", DbType.DateTime).Value = DBNull.Value;
					dbCommand.AddParameter("@TaskId", DbType.Int64).Value = taskData.Identifier;
					dbCommand.AddParameter("@Status", DbType.Int32).Value = 3;
					try
					{
						dbCommand.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						if (_failureLog.LogOn)
						{
							_failureLog.Write(string.Format("Error adding incoming execution info {0} {1}", id, ex));
						}
						throw ex;
					}
				}
			}
		}

		/// <summary>
		/// With no time given, first reads the latest status-3 row for the task and returns early
		/// if the scalar converts to 1. Otherwise a status-1 row is inserted, stamped with the
		/// given time or the environment's current time.
		/// </summary>
		public void AddExecutionTime(TaskData task, DateTime? execTime)
		{
			using (IDbConnection dbConnection = _appDbFactory.CreateConnection())
			{
				using (IDbCommand dbCommand = dbConnection.CreateCommand())
				{
					if (!execTime.HasValue)
					{
						dbCommand.CommandText = "SELECT Top 1 Status FROM Tasks.Executions WHERE TaskId = @TaskId AND Status = @TaskType order by Date DESC";
						dbCommand.AddParameter("@TaskId", DbType.Int64).Value = task.Identifier;
						dbCommand.AddParameter("@TaskType", DbType.Int32).Value = 3;
						// Convert.ToUInt32 turns a null scalar, meaning no matching row, into 0,
						// so the insert goes ahead.
						if (Convert.ToUInt32(dbCommand.ExecuteScalar()) == 1)
						{
							return;
						}
						// The command is reused for the insert, so the lookup's parameters must be
						// removed before @TaskId is added again.
						dbCommand.Parameters.Clear();
					}
					dbCommand.CommandText = "INSERT INTO Tasks.Executions (Date, TaskId, Status) VALUES (@Date, @TaskId, @Status)";
					if (!execTime.HasValue)
					{
						execTime = _enviromentInfo.GetCurrentTime();
					}
					// The task receives the time before the insert runs, so it keeps the new value
					// even when the insert fails and the exception is rethrown.
					task.ExecutionTime = execTime;
					dbCommand.AddParameter("@Date", DbType.DateTime).Value = execTime;
					dbCommand.AddParameter("@TaskId", DbType.Int64).Value = task.Identifier;
					dbCommand.AddParameter("@Status", DbType.Int32).Value = 1;
					try
					{
						dbCommand.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						if (_failureLog.LogOn)
						{
							_failureLog.Write(string.Format("Error adding execution time for\r\n\tTask:{0}\r\n\r\n\tTime:{1}\r\n\r\n\tError:{2}", task, execTime, ex));
						}
						throw ex;
					}
				}
			}
		}

		/// <summary>
		/// Runs one T-SQL batch against Tasks.Executions, keyed by the task's identifier; a
		/// SqlException is logged together with the task and rethrown.
		/// </summary>
		internal void ResetExecutionTime(TaskData task)
		{
			using (IDbConnection dbConnection = _appDbFactory.CreateConnection())
			{
				using (IDbCommand dbCommand = dbConnection.CreateCommand())
				{
					dbCommand.CommandText = "SET NOCOUNT ON DECLARE @StartDate DATETIMEOFFSET(7) DECLARE @FlagID INT SET @FlagID = 0 WHILE NOT EXISTS (SELECT 0 FROM Tasks.Executions WHERE TaskId = @TaskId AND Status = " + Convert.ToString(0) + " AND Date = @Date) BEGIN SET @Date = @Date + '00:00:00.0000000' SET @StartDate = @Date PRINT('ENTROU ' + CONVERT(VARCHAR(50), @Date) + ' ' + CONVERT(VARCHAR(50), @TaskId)) INSERT INTO Tasks.Executions (Date, TaskId, Status) VALUES (@Date, @TaskId, @Status) SET @Date = @Date + '00:00:00.0000003' END IF ((SELECT MAX(ID) FROM Tasks.Executions HAVING COUNT(0) > 100) > 0) BEGIN SELECT @FlagID = (MIN(ID)-1) FROM Tasks.Executions END ELSE BEGIN SET @FlagID = 0 END ";
					dbCommand.AddParameter("@TaskId", DbType.Int64).Value = task.Identifier;
					try
					{
						dbCommand.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						if (_failureLog.LogOn)
						{
							_failureLog.Write(string.Format("Error adding default next execution time on logon {0} {1}", task, ex));
						}
						throw ex;
					}
				}
			}
		}

		/// <summary>
		/// Only DateTime and IncomingPanelConnection tasks are dispatched, and any other type gives
		/// null. A result is converted with ToUniversalTime, which treats a Kind Unspecified value
		/// as local time.
		/// </summary>
		internal DateTime? GetNextRunTime(TaskData task)
		{
			DateTime? result = null;
			switch (task.TaskType)
			{
			case TaskType.DateTime:
				result = GetNextDateTimeRunTime(task);
				break;
			case TaskType.IncomingPanelConnection:
				result = GetNextIncomingRunTime(task);
				break;
			}
			if (result.HasValue)
			{
				return result.Value.ToUniversalTime();
			}
			return result;
		}

		/// <summary>
		/// Only the first trigger is used, so the list must hold at least one entry; a Daily
		/// trigger goes to HourlyRule. A null list, a null first trigger or an unlisted trigger
		/// type falls through to a DateTime of zero ticks.
		/// </summary>
		private DateTime? GetNextDateTimeRunTime(TaskData task)
		{
			if (task.TriggerList != null)
			{
				Trigger trigger = task.TriggerList[0];
				if (trigger != null)
				{
					DateTime currentTime = _enviromentInfo.GetCurrentTime();
					switch (trigger.Type)
					{
					case TriggerType.Daily:
						return new HourlyRule(trigger, currentTime).ComputeNextRun();
					case TriggerType.Monthly:
						return new MonthlyRule(trigger, currentTime).ComputeNextRun();
					case TriggerType.OneTime:
						return new OnceRule(trigger, currentTime).ComputeNextRun();
					case TriggerType.Weekly:
						return new WeeklyRule(trigger, currentTime).ComputeNextRun();
					}
				}
			}
			return new DateTime(0L);
		}

		/// <summary>
		/// Incoming-connection tasks have no scheduled time, so GetNextRunTime gives null for them.
		/// </summary>
		private DateTime? GetNextIncomingRunTime(TaskData task)
		{
			return null;
		}
	}
}
