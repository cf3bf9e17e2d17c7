/*
 * Moves scheduler tasks between files, the UI and the application database. Import loads tasks
 * from a file, checks each one, writes the valid ones through an instance of the class, and
 * reports the count in the log and in message boxes. Writing one task runs ordered steps: insert
 * the task row to get its identifier, then store its execution time, triggers, actions and device
 * rows. Each of these steps opens its own connection from the factory. A database failure
 * therefore leaves in place any rows written by earlier steps, and the SqlException is re-thrown.
 * Update, delete, enable and disable apply the same per-connection pattern to tasks that are
 * already stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RalroLin.Api;
using Scheduler.Config.Properties;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

namespace Scheduler.Config
{
	/// <summary>
	/// Writes, updates and deletes scheduler tasks and their child rows. The static members take
	/// their database factory and logs as arguments instead of using an instance.
	/// </summary>
	public class TaskWriter
	{
		/// <summary>
		/// Failure log, written to only when its LogOn flag is set and a SqlException is caught.
		/// </summary>
		private readonly IUdFailureLog log;
		/// <summary>
		/// Passed on to TaskExecutionHelper when next run times are computed.
		/// </summary>
		private readonly IUdEnvironmentInfo enviromentInfo;
		/// <summary>
		/// Every database method opens a fresh connection from this factory and disposes it before
		/// returning.
		/// </summary>
		private readonly IUdDbConnectionFactory appDbFactory;

		public TaskWriter(IUdFailureLog failureLog, IUdEnvironmentInfo enviromentInfo, IUdDbConnectionFactory appDbFactory)
		{
			this.log = failureLog;
			this.enviromentInfo = enviromentInfo;
			this.appDbFactory = appDbFactory;
		}

		/// <summary>
		/// Writes the tasks in list order through the per-task AddTask. A SqlException from one
		/// task stops the loop, and tasks written before it stay stored.
		/// </summary>
		public void AddTask(Tasks tasks)
		{
			foreach (var task in tasks.TaskList)
				AddTask(task);
		}

		/// <summary>
		/// Returns the number of tasks written, or 0 when nothing was imported. With cmdLine false,
		/// each valid task is written as soon as it passes its checks. With cmdLine true, the
		/// import is all-or-nothing: any task that fails a check aborts the import before anything
		/// is written. A SqlException thrown while writing is not caught here and leaves Import.
		/// </summary>
		public static int Import(IRunningPlugins plugins, IUdFailureLog failureLog, IUdEnvironmentInfo environmentInfo, IUdDbConnectionFactory appDbFactory, string fileName, ILog log, bool cmdLine)
		{
			// A missing file is logged, and only in command-line mode is a message box also shown.
			if (File.Exists(fileName))
			{
				Tasks newTasks;
				// Deserialises the file using the running plugins, so each task's plugin data can
				// be resolved.
				newTasks = TaskSerializer.Load(plugins, failureLog, environmentInfo, fileName);

				// An empty file counts as a failed import and is only logged; no message box is
				// shown on this path.
				if (newTasks.TaskList.Count == 0)
				{
					log.Add(new LogEvent(983084, log.DefaultComponent, UdLogSeverity.Error, string.Format(LocalizedStrings.StringResource03(), fileName)));

					return 0;
				}

				// The limit is exclusive: a file with 999 tasks passes, and one with 1000 is
				// rejected.
				if (newTasks.TaskList.Count >= 1000)
				{
					log.Add(new LogEvent(983083, log.DefaultComponent, UdLogSeverity.Error, string.Format(LocalizedStrings.StringResource05(), 1000)));
					return 0;
				}

				// Set only for the special single-task case below. It is checked again later so
				// the start time can be rewritten just before the write.
				Trigger dummyTrigger = null;

				// A file holding exactly one DateTime task with one device and no triggers
				// receives a placeholder trigger at the current time. Without it, the trigger
				// check in the loop would reject the task.
				if (newTasks.TaskList.Count == 1)
				{
					TaskData dummyTask = newTasks.TaskList[0];
					if (dummyTask.TaskType == TaskType.DateTime && dummyTask.DeviceList.Count == 1)
					{
						if (dummyTask.TriggerList == null || dummyTask.TriggerList.Count == 0)
						{
							// A non-blank AutoDelete makes AddSchedulerTask also insert a row into
							// the autoDelete table for the new task.
							dummyTask.AutoDelete = "Renrilin SO User Permissions";
							dummyTrigger = new Trigger(environmentInfo.GetCurrentTime());
							var list = new List<Trigger>();
							list.Add(dummyTrigger);
							dummyTask.TriggerList = list;
						}
					}
				}

				// One writer serves every task in this import, in both modes.
				var writer = new TaskWriter(failureLog, environmentInfo, appDbFactory);
				var error = false;

				// Counts tasks whose AddTask call returned, which is the number reported and
				// returned.
				int noOfTasks = 0;
				// Counts tasks that passed every check. In command-line mode it must equal
				// initialNoOfTasks before anything is written.
				int noOfValidTasks = 0;
				// Captured before validation, so it includes tasks that later fail their checks.
				int initialNoOfTasks = newTasks.TaskList.Count;
				bool validTask = true;

				foreach (var task in newTasks.TaskList)
				{
					// Each task is judged on its own. All four checks below run even after an
					// earlier one has failed, so every problem with the task is logged.
					error = false;

					// if we don't have triggers for the datetime tasks, cancel the import for this task
					if (task.TaskType == TaskType.DateTime)
						if (task.TriggerList == null || task.TriggerList.Count == 0)
						{
							log.Add(new LogEvent(983082, log.DefaultComponent, UdLogSeverity.Error, string.Format(LocalizedStrings.StringResource13(), task.Name)) { ExecutionIdentifier = Guid.Empty, TaskName = task.Name, TaskIdentifier = task.Identifier });
							error = true;
						}

					// check if the task name is valid. (e.g contains same name as existing task)
					if (!TaskReader.ValidName(appDbFactory, task.Name, task.Identifier))
					{
						log.Add(new LogEvent(983081, log.DefaultComponent, UdLogSeverity.Error, string.Format(LocalizedStrings.StringResource14(), task.Name)) { ExecutionIdentifier = Guid.Empty, TaskName = task.Name, TaskIdentifier = task.Identifier });
						error = true;
					}

					// if a task doesn't have at least one device, cancel the import for this task
					task.DeviceList.RemoveAll(props => props.Status == TaskNodeStatus.Invalid);
					// Devices with Invalid status are removed first, so a task whose devices are
					// all invalid is rejected the same way as one with none.
					if (task.DeviceList == null || task.DeviceList.Count == 0)
					{
						log.Add(new LogEvent(983080, log.DefaultComponent, UdLogSeverity.Error, string.Format(LocalizedStrings.StringResource12(), task.Name)) { ExecutionIdentifier = Guid.Empty, TaskName = task.Name, TaskIdentifier = task.Identifier });
						error = true;
					}

					// if a task doesn't have at least one action, cancel the import for this task
					task.ActionList.RemoveAll(props => props.Type == TaskActionType.Invalid);
					// Actions of type Invalid are dropped first. The actions that remain are what
					// AddActions stores, numbered by position.
					if (task.ActionList == null || task.ActionList.Count == 0)
					{
						log.Add(new LogEvent(983079, log.DefaultComponent, UdLogSeverity.Error, string.Format(LocalizedStrings.StringResource11(), task.Name)) { ExecutionIdentifier = Guid.Empty, TaskName = task.Name, TaskIdentifier = task.Identifier });
						error = true;
					}

					// validTask is used in conjunction with "cmdLine"
					if (!error)
					{
						// Reset for this task so the panel check below decides its outcome.
						validTask = true; // re-initialize to true for this new task

						// also check if we try to add/update a panel
						if (task.TaskType == TaskType.IncomingPanelConnection)
						{
							// get the list of all panelId used in other tasks

							var usedPanelIdList = PanelReader.GetUsedPanelList(failureLog, appDbFactory, 0L);

							// The used-panel list is read from the database once for each
							// incoming-panel task. The first of its devices whose PanelId is
							// already in use ends the whole import.
							foreach (var deviceString in task.DeviceList)
							{
								string panelId = deviceString.PanelId;

								// check if panelId is already used in another tasks
								if (usedPanelIdList.Contains(panelId))
								{
									log.Add(new LogEvent(983078, log.DefaultComponent, UdLogSeverity.Error, string.Format(LocalizedStrings.StringResource04(), panelId)) { ExecutionIdentifier = Guid.Empty, TaskName = task.Name, TaskIdentifier = task.Identifier });

									validTask = false;
									// Returns 0 at once for the whole import. In non-command-line
									// mode, tasks written earlier in the loop stay stored.
									return 0;// on first error, exit and return.
								}
							}
						}

						if (validTask)
							noOfValidTasks++;

						// not cmdLine => we write the task normally. (cmdLine => we will double check aftewards)
						if (!cmdLine)
							if (validTask)
								if (writer.AddTask(task))
									noOfTasks++; // we count the number of successful inserts
					}
				}

				// Command-line mode writes only after every task has passed, so one bad task
				// leaves the database untouched.
				if (cmdLine)
				{
					// Example: a file of 3 tasks where one has no actions gives 2 valid against 3
					// initial, so nothing is written.
					if (noOfValidTasks != initialNoOfTasks)
					{
						MessageBox.Show(string.Format(LocalizedStrings.StringResource03(), fileName), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return 0;
					}
					else
					{
						// overrides the trigger so that it starts in 3s
						if (dummyTrigger != null)
							if (newTasks.TaskList.Count == 1)
							{
								// The checks are repeated so the rewrite applies only if the
								// placeholder is still that task's only trigger.
								TaskData dummyTask = newTasks.TaskList[0];

								// Requires the list's single trigger to be the same object created
								// earlier, not just an equal one.
								if (dummyTask.TaskType == TaskType.DateTime && dummyTask.DeviceList.Count == 1 && dummyTask.TriggerList != null && dummyTask.TriggerList.Count == 1 && dummyTask.TriggerList[0] == dummyTrigger)
								{
									// Example: a current time of 10:00:00 becomes 10:00:03 before
									// the conversion with ToUniversalTime.
									DateTime date = environmentInfo.GetCurrentTime();
									date = date.AddSeconds(3);
									DateTime utcDate = date.ToUniversalTime();
									// Start and end are the same instant and the end date is
									// switched off. With type OneTime and empty schedule lists,
									// the trigger stores no month, weekday or day rows.
									dummyTrigger.Enabled = true;
									dummyTrigger.StartDate = utcDate;
									dummyTrigger.EnabledEndDate = false;
									dummyTrigger.EndDate = utcDate;
									dummyTrigger.Type = TriggerType.OneTime;
									dummyTrigger.ScheduleByMonths = new List<int>();
									dummyTrigger.ScheduleByDaysOfWeek = new List<int>();
									dummyTrigger.ScheduleByDaysOfMonth = new List<int>();
									dummyTrigger.TaskIdentifier = 0;
								}
							}

						// Each task is written here; AddTask either returns true or throws.
						foreach (var task in newTasks.TaskList)
						{
							if (writer.AddTask(task))
								noOfTasks++; // we count the number of successful inserts
						}
					}
				}

				// now write summary message

				if (noOfTasks == 1)
				{
					// Singular summary. Command-line runs only log it, without a message box.
					log.Add(new LogEvent(983077, log.DefaultComponent, UdLogSeverity.Success, string.Format(LocalizedStrings.StringResource20(), fileName)));
					if (!cmdLine)
						MessageBox.Show(string.Format(LocalizedStrings.StringResource20(), fileName), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else if (noOfTasks == 0)
				{
					// Both modes show this error box when no task was written. Examples: every
					// task failed a check in non-command-line mode, or the file held no valid
					// writes.
					MessageBox.Show(string.Format(LocalizedStrings.StringResource03(), fileName), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return 0;
				}
				else
				{
					// Plural summary with the count formatted as text for the log. The message box
					// receives the integer.
					log.Add(new LogEvent(983076, log.DefaultComponent, UdLogSeverity.Success, string.Format(LocalizedStrings.StringResource21(), noOfTasks.ToString(), fileName)));
					if (!cmdLine)
						MessageBox.Show(string.Format(LocalizedStrings.StringResource21(), noOfTasks, fileName), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}

				// Returns the number of tasks whose write returned, which can be lower than the
				// number in the file.
				return noOfTasks;
			}
			else
			{
				// Logs the missing file, then falls through to the command-line-only message box.
				log.Add(new LogEvent(983075, log.DefaultComponent, UdLogSeverity.Error, string.Format(LocalizedStrings.StringResource15(), fileName)));
				if (cmdLine)
					MessageBox.Show(string.Format(LocalizedStrings.StringResource15(), fileName), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 0;
			}
		}

		/// <summary>
		/// Saves the tasks to the file and returns their count, or returns 0 when SaveToFile
		/// reports failure; nothing is logged on failure. On success, a log entry and a message box
		/// are produced, singular for one task and plural otherwise.
		/// </summary>
		public static int Export(IUdFailureLog failureLog, Tasks tasks, string fileName, ILog log)
		{
			// The count is read only after a successful save, so a failed save never reports
			// tasks.
			if (tasks.SaveToFile(failureLog, fileName))
			{
				int noOfTasks = tasks.TaskList.Count;
				if (noOfTasks == 1)
				{
					log.Add(new LogEvent(983074, log.DefaultComponent, UdLogSeverity.Success, string.Format(LocalizedStrings.StringResource17(), fileName)));
					MessageBox.Show(string.Format(LocalizedStrings.StringResource17(), fileName), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else
				{
					log.Add(new LogEvent(983073, log.DefaultComponent, UdLogSeverity.Success, string.Format(LocalizedStrings.StringResource18(), noOfTasks.ToString(), fileName)));
					MessageBox.Show(string.Format(LocalizedStrings.StringResource18(), noOfTasks, fileName), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				return noOfTasks;
			}
			else
				return 0;
		}

		/// <summary>
		/// Returns true or throws; it never returns false. Any SqlException is logged when logging
		/// is on and then re-thrown unchanged.
		/// </summary>
		public bool AddTask(TaskData task)
		{
			try
			{
				// Must run first: it fills task.Identifier from the database, and every later step
				// stores rows keyed by that identifier.
				AddSchedulerTask(task);

				// Needs the new identifier and the task's trigger list to compute and store the
				// first run time.
				UpdateExecutionTime(task);

				AddTriggers(task);

				AddActions(task);

				AddProcesses(task);

				// There is no transaction across the steps, so an exception in a later step leaves
				// rows from earlier steps stored.
				return true;
			}
			catch (SqlException ex)
			{
				// Logs under the task's identifier, which is still the file's value if the task
				// row itself failed to insert.
				if (this.log.LogOn)
				{
					this.log.Write(string.Format(Resources.AddTaskFailed, task.Identifier, ex));
				}
				throw;
			}
		}

		/// <summary>
		/// Deletes the required-action rows for one action and the given devices in batches of up
		/// to 1000 device parameters. Example: 2500 devices run three statements covering 1000,
		/// 1000 and 500 devices. An empty sequence runs no statement.
		/// </summary>
		public static void RemoveRequiredAction(IUdDbConnectionFactory appDbFactory, int actionIdentifier, IEnumerable<int> deviceIdentifiers)
		{
			using (var conn = appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				// The action id parameter is shared by every statement, so it is added again after
				// each batch is cleared.
				cmd.AddParameter(Resources.ParamActionIdField, DbType.Int32).Value = actionIdentifier;
				var parameterNames = new List<string>();
				foreach (var deviceIdentifier in deviceIdentifiers)
				{
					// Device parameter names are numbered from the current batch size. Numbering
					// restarts at 0 for each batch because the name list is cleared.
					var deviceIdentifeierName = string.Format(Resources.ParamDeviceIdField, parameterNames.Count);
					parameterNames.Add(deviceIdentifeierName);
					cmd.AddParameter(deviceIdentifeierName, DbType.Int32).Value = deviceIdentifier;
					// Runs a full batch. Each command carries at most 1001 parameters: the action
					// id plus 1000 device ids.
					if (parameterNames.Count >= 1000)
					{
						cmd.CommandText = string.Format(Resources.RequiredActionDeleteQuery, string.Join(Resources.ParameterSeparator, parameterNames));
						cmd.ExecuteNonQuery();
						// Clearing both lists lets the next device start a new IN-list rather than
						// extend the one just executed.
						cmd.Parameters.Clear();
						parameterNames.Clear();
						cmd.AddParameter(Resources.ParamActionIdField, DbType.Int32).Value = actionIdentifier;
					}
				}
				// Runs the remaining partial batch; nothing runs when the device count was an
				// exact multiple of 1000.
				if (parameterNames.Count > 0)
				{
					cmd.CommandText = string.Format(Resources.RequiredActionDeleteQuery, string.Join(Resources.ParameterSeparator, parameterNames));
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Sets the status of one action/device row. The enum is stored as its integer value.
		/// </summary>
		public static void UpdateRequiredActionStatus(IUdDbConnectionFactory appDbFactory, int actionIdentifier, int deviceIdentifier, RequiredActionStatus status)
		{
			using (var conn = appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.RequiredActionUpdateStatusQuery;

				cmd.AddParameter(Resources.ParamActionIdField, DbType.Int32).Value = actionIdentifier;
				cmd.AddParameter(Resources.ParamDeviceId, DbType.Int32).Value = deviceIdentifier;
				cmd.AddParameter(Resources.ParamStatus, DbType.Int32).Value = (int)status;

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Inserts one required-action row per device for the action, each with the same initial
		/// status. It builds multi-row inserts of up to 1000 value groups per statement. An empty
		/// sequence runs nothing.
		/// </summary>
		public static void AddRequiredAction(IUdDbConnectionFactory appDbFactory, int actionIdentifier, RequiredActionStatus initialStatus, IEnumerable<int> deviceIdentifiers)
		{
			using (var conn = appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				// Starts from the insert header. Each device appends a value group formatted with
				// its own parameter name.
				var sql = new System.Text.StringBuilder(Resources.RequiredActionInsertQuery);

				cmd.AddParameter(Resources.ParamActionIdField, DbType.Int32).Value = actionIdentifier;
				cmd.AddParameter(Resources.ParamStatus, DbType.Int32).Value = initialStatus;
				var parameterNames = new List<string>();
				foreach (var deviceIdentifier in deviceIdentifiers)
				{
					var deviceIdentifeierName = string.Format(Resources.ParamDeviceIdField, parameterNames.Count);
					// A comma goes before every value group except the first in a batch, so the
					// first group follows the header directly.
					if (parameterNames.Count > 0)
					{
						sql.Append(',');
					}
					sql.AppendFormat(Resources.RequiredActionInsertValuesQuery, deviceIdentifeierName);
					parameterNames.Add(deviceIdentifeierName);
					cmd.AddParameter(deviceIdentifeierName, DbType.Int32).Value = deviceIdentifier;
					// Example: device 1000 completes the first batch, which is ended with a
					// semicolon and run. Device 1001 then starts a new statement as parameter 0.
					if (parameterNames.Count >= 1000)
					{
						sql.Append(';');
						cmd.CommandText = sql.ToString();
						cmd.ExecuteNonQuery();
						cmd.Parameters.Clear();
						parameterNames.Clear();
						// A new builder starts the next statement from the header. The action id
						// and status parameters are added again because the clear removed them.
						sql = new System.Text.StringBuilder(Resources.RequiredActionInsertQuery);
						cmd.AddParameter(Resources.ParamActionIdField, DbType.Int32).Value = actionIdentifier;
						cmd.AddParameter(Resources.ParamStatus, DbType.Int32).Value = initialStatus;
					}
				}
				// Runs the final partial batch without a trailing semicolon.
				if (parameterNames.Count > 0)
				{
					cmd.CommandText = sql.ToString();
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Deletes each task with one prepared command whose single parameter is reassigned for
		/// each id. The first failure is logged and re-thrown, so later ids are not processed and
		/// earlier deletes stay.
		/// </summary>
		public void DeleteTask(long[] identifiers)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.TaskDeleteAction;
				// The parameter object is kept so the loop can change its value without rebuilding
				// the command.
				var taskParameter = cmd.AddParameter(ParameterNames.TaskID, DbType.Int64);
				cmd.Prepare();

				foreach (var taskId in identifiers)
				{
					taskParameter.Value = taskId;
					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						if (this.log.LogOn)
						{
							this.log.Write(string.Format(Resources.TaskDeleteFailed, identifiers, ex));
						}
						throw ex;
					}
				}
			}
		}

		/// <summary>
		/// Convenience form that deletes one task through the array version.
		/// </summary>
		public void DeleteTask(long taskIdentifier)
		{
			this.DeleteTask(new long[] { taskIdentifier });
		}

		/// <summary>
		/// Same prepared-command loop as DeleteTask, running the enable statement once for each id.
		/// It stops at the first SqlException.
		/// </summary>
		public void EnableTask(long[] identifiers)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.TaskEnableAction;

				var taskParameter = cmd.AddParameter(ParameterNames.TaskID, DbType.Int64);

				cmd.Prepare();

				foreach (var taskId in identifiers)
				{
					taskParameter.Value = taskId;

					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						if (this.log.LogOn)
						{
							this.log.Write(string.Format(Resources.TaskEnabledFailed, identifiers, ex));
						}
						throw ex;
					}
				}
			}
		}

		/// <summary>
		/// Clears the tasks' enabled flag, as EnableTask sets it; the rest of each task is left as stored.
		/// </summary>
		public void DisableTask(long[] identifiers)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.TaskDisableAction;
				var taskParameter = cmd.AddParameter(ParameterNames.TaskID, DbType.Int64);
				foreach (var taskId in identifiers)
				{
					taskParameter.Value = taskId;
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Asks the helper for the task's next run time. When there is none, the stored execution
		/// time is reset; otherwise the computed time is stored.
		/// </summary>
		public void UpdateExecutionTime(TaskData task)
		{
			var helper = new TaskExecutionHelper(log, enviromentInfo, appDbFactory);
			// A null result means the task has no upcoming run, for example when every trigger has
			// already passed or is disabled.
			var firstExecution = helper.GetNextRunTime(task);
			if (firstExecution == null)
			{
				helper.ResetExecutionTime(task);
			}
			else
			{
				helper.AddExecutionTime(task, firstExecution.Value);
			}
		}

		/// <summary>
		/// Overwrites the stored task row, matched by task.Identifier, with the task's current
		/// fields. Dates are stored in UTC, and null text fields are stored as empty strings.
		/// </summary>
		public void UpdateSchedulerTask(TaskData task)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.UpdateSchedulerTask;

				cmd.AddParameter(ParameterNames.TaskName, DbType.String, 256).Value = task.Name;
				cmd.AddParameter(ParameterNames.TaskDescription, DbType.String).Value = task.Description;
				cmd.AddParameter(ParameterNames.TaskDate, DbType.DateTime).Value = task.Date.ToUniversalTime();
				cmd.AddParameter(ParameterNames.TaskEnabled, DbType.Boolean).Value = task.Enabled;
				cmd.AddParameter(ParameterNames.TaskSource, DbType.String).Value = task.Source ?? string.Empty;
				cmd.AddParameter(ParameterNames.TaskAuthor, DbType.String).Value = task.Author ?? string.Empty;
				cmd.AddParameter(ParameterNames.TaskVersion, DbType.String).Value = task.Version ?? string.Empty;
				cmd.AddParameter(ParameterNames.TaskType, DbType.Int32).Value = task.TaskType;
				cmd.AddParameter(ParameterNames.TaskPluginType, DbType.Guid).Value = task.PluginType;
				cmd.AddParameter(ParameterNames.TaskDocumentation, DbType.String).Value = task.Documentation ?? string.Empty;

				// The identifier goes only in the WHERE match; it is not one of the updated
				// columns.
				cmd.AddParameter(ParameterNames.TaskID, DbType.Int64).Value = task.Identifier;

				try
				{
					cmd.ExecuteNonQuery();

					// Any non-null AutoDelete, even an empty one, runs a second statement on the
					// same command. That statement sets the autoDelete column to 0 for this task.
					if (task.AutoDelete != null)
					{
						cmd.Parameters.Clear();
						cmd.CommandText = "UPDATE tasks SET autoDelete = 0 WHERE tskNumber = @" + ParameterNames.TaskID;
						cmd.AddParameter(ParameterNames.TaskID, DbType.Int32).Value = task.Identifier;
						cmd.ExecuteNonQuery();
					}
				}
				catch (SqlException ex)
				{
					if (this.log.LogOn)
						this.log.Write(string.Format(Resources.AddTaskFailed, task.Identifier, ex));
					throw ex;
				}
			}
		}

		/// <summary>
		/// Updates the task row, recomputes its execution time, replaces actions and device rows by
		/// delete-then-insert, and reconciles triggers. A SqlException is logged and shown to the
		/// user. The method returns true in every case.
		/// </summary>
		public bool UpdateTask(TaskData task)
		{
			try
			{
				// The row update comes first so the execution time is computed against the stored
				// task.
				this.UpdateSchedulerTask(task);
				this.UpdateExecutionTime(task);
				DeleteActionsForTask(task);
				AddActions(task);
				DeleteProcessesForTask(task);
				AddProcesses(task);
				UpdateTriggers(task);
			}
			catch (SqlException ex)
			{
				// Steps after the failing one are skipped, and steps already done stay applied.
				if (this.log.LogOn)
					this.log.Write(string.Format(Resources.UpdateTaskFailed, task.Identifier, ex));

				MessageBox.Show(ex.Message);
			}

			// Returns true after a caught failure as well, so callers cannot tell from the result
			// whether the update succeeded.
			return true;
		}

		/// <summary>
		/// Inserts the task row, reads back its generated id into task.Identifier, and records the
		/// task in the autoDelete table when AutoDelete is set.
		/// </summary>
		private void AddSchedulerTask(TaskData task)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.AddTaskAction;

				cmd.AddParameter(ParameterNames.TaskName, DbType.String, 256).Value = task.Name;
				cmd.AddParameter(ParameterNames.TaskDescription, DbType.String).Value = task.Description;
				cmd.AddParameter(ParameterNames.TaskDate, DbType.DateTime).Value = task.Date.ToUniversalTime();
				cmd.AddParameter(ParameterNames.TaskEnabled, DbType.Boolean).Value = task.Enabled;
				cmd.AddParameter(ParameterNames.TaskSource, DbType.String).Value = task.Source ?? string.Empty;
				cmd.AddParameter(ParameterNames.TaskAuthor, DbType.String).Value = task.Author ?? string.Empty;
				cmd.AddParameter(ParameterNames.TaskVersion, DbType.String).Value = task.Version;
				cmd.AddParameter(ParameterNames.TaskType, DbType.Int32).Value = task.TaskType;
				cmd.AddParameter(ParameterNames.TaskPluginType, DbType.Guid).Value = task.PluginType;
				cmd.AddParameter(ParameterNames.TaskDocumentation, DbType.String).Value = task.Documentation ?? string.Empty;

				try
				{
					cmd.ExecuteNonQuery();
					// Clears the insert parameters before the id query so that query runs with
					// none.
					cmd.Parameters.Clear();

					// Reads the id on the same connection right after the insert. Every later step
					// in AddTask depends on it.
					cmd.CommandText = Resources.TaskCreateId;
					object taskId = cmd.ExecuteScalar();

					// The generated id replaces whatever identifier the task had, including the
					// value loaded from an import file.
					task.Identifier = Convert.ToInt32(taskId);

					// Whitespace-only names are skipped. When set, the task's number is inserted
					// only if no autoDelete row already has that name.
					if (!string.IsNullOrWhiteSpace(task.AutoDelete))
					{
						cmd.CommandText = "INSERT INTO autoDelete (tskNumber) SELECT @" + ParameterNames.TaskID + " WHERE NOT EXISTS(SELECT * FROM autoDelete WHERE tskName = @" + ParameterNames.TaskName + ")";
						cmd.AddParameter(ParameterNames.TaskID, DbType.Int32).Value = task.Identifier;
						cmd.AddParameter(ParameterNames.TaskName, DbType.String, 50).Value = task.AutoDelete;
						cmd.ExecuteNonQuery();
					}
				}
				catch (SqlException ex)
				{
					if (this.log.LogOn)
						this.log.Write(string.Format(Resources.SchedulerTaskNotAdded, task.Identifier, ex));
					throw;
				}
			}
		}

		/// <summary>
		/// Inserts one process row per device for the task, each linked to its panel's database id
		/// when one is found. It returns true or throws on the first failed insert.
		/// </summary>
		private bool AddProcesses(TaskData task)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.AddTaskProcessAction;

				var taskParameter = cmd.AddParameter(ParameterNames.TaskID, DbType.Int64);
				var panelIdParameter = cmd.AddParameter(ParameterNames.PanelId, DbType.String, 16);
				var panelTypeParameter = cmd.AddParameter(ParameterNames.PanelType, DbType.String, 256);
				var panelDbIdParameter = cmd.AddParameter(ParameterNames.DbId, DbType.Int64);

				cmd.Prepare();

				// The full panel list is loaded once and searched in memory for every device.
				var allPanelList = PanelReader.GetFullPanelList(this.log, this.appDbFactory, true, -1, 0);

				foreach (var device in task.DeviceList)
				{
					taskParameter.Value = task.Identifier;
					panelIdParameter.Value = device.PanelId;
					panelTypeParameter.Value = device.ConnectionParameters;

					// Matches on panel code, taking the first panel with that code. A device with
					// no matching panel is stored with a database NULL id.
					var panel = allPanelList.FirstOrDefault(p => p.PanelCode == device.PanelId);
					panelDbIdParameter.Value = panel == null ? DBNull.Value : (object)panel.Id;

					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						if (this.log.LogOn)
							this.log.Write(string.Format(Resources.AddTaskFailed, task.Identifier, ex));
						throw ex;
					}
				}
			}

			// Only reached once every device row is inserted, since failures throw.
			return true;
		}

		private void DeleteProcessesForTask(TaskData task)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.TaskProcessesDeleteAction;
				cmd.AddParameter(ParameterNames.TaskID, DbType.Int64).Value = task.Identifier;

				try
				{
					cmd.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					if (this.log.LogOn)
						this.log.Write(string.Format(Resources.DeleteTaskProcessFailed, task.Identifier, ex));

					throw ex;
				}
			}
		}

		/// <summary>
		/// Inserts the task's actions with 1-based positions that follow the list order. Example:
		/// actions [A, B] are stored at positions 1 and 2.
		/// </summary>
		private bool AddActions(TaskData task)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.AddTaskActionAction;

				var taskParameter = cmd.AddParameter(ParameterNames.TaskID, DbType.Int64);
				var actionParameter = cmd.AddParameter(ParameterNames.ActionID, DbType.Int32);
				var positionParameter = cmd.AddParameter("@position", DbType.Int32);
				var parametersParameter = cmd.AddParameter("@parameters", DbType.Binary, 8000);

				cmd.Prepare();

				// Incremented before each insert, so the first action gets position 1.
				int actionPosition = 0;
				foreach (var action in task.ActionList)
				{
					// The position depends only on list order, so removing Invalid actions
					// beforehand closes any gaps.
					actionPosition++;
					try
					{
						taskParameter.Value = task.Identifier;
						actionParameter.Value = action.Identifier;
						positionParameter.Value = actionPosition;
						// if we have no parameters, we must write DBNULL
						parametersParameter.Value = (object)action.Parameters ?? System.DBNull.Value; // we can have null parameters in some cases
						cmd.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						if (this.log.LogOn)
							this.log.Write(string.Format(Resources.AddTaskFailed, task.Identifier, ex));
						throw ex;
					}
				}
			}

			return true;
		}

		private void DeleteActionsForTask(TaskData task)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.TaskActionsDeleteAction;
				cmd.AddParameter(ParameterNames.TaskID, DbType.Int64).Value = task.Identifier;

				try
				{
					cmd.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					if (this.log.LogOn)
						this.log.Write(string.Format(Resources.TaskActionDeleteFailed, task.Identifier, ex));
					throw ex;
				}
			}
		}

		/// <summary>
		/// Stores one row per day-of-month for the trigger, keyed by trigger.Identifier, so the
		/// trigger must already have its database id. An empty day list writes nothing.
		/// </summary>
		private void AddTrigger(Trigger trigger)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.AddTaskTriggerMonthDay;
				// The TaskID-named parameter carries the trigger's id in this method.
				cmd.AddParameter(ParameterNames.TaskID, DbType.Int64).Value = trigger.Identifier;
				var dayParameter = cmd.AddParameter(ParameterNames.TaskTriggerDay, DbType.Int32);
				cmd.Prepare();
				foreach (var day in trigger.ScheduleByDaysOfMonth)
				{
					dayParameter.Value = day;
					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						if (this.log.LogOn)
							this.log.Write(string.Format(Resources.AddTaskTriggerFailed, trigger.Identifier, ex));
						throw ex;
					}
				}
			}
		}

		/// <summary>
		/// Stores one row per weekday for the trigger, keyed by the trigger's id.
		/// </summary>
		private void AddTriggerWeekDay(Trigger trigger)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.AddTaskTriggerWeekDay;
				cmd.AddParameter(ParameterNames.TaskID, DbType.Int64).Value = trigger.Identifier;
				var dayParameter = cmd.AddParameter(ParameterNames.TaskTriggerDay, DbType.Int32);
				cmd.Prepare();
				foreach (var day in trigger.ScheduleByDaysOfWeek)
				{
					dayParameter.Value = day;
					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						if (this.log.LogOn)
							this.log.Write(string.Format(Resources.AddTaskTriggerWeDayFailed, trigger.Identifier, ex));
						throw ex;
					}
				}
			}
		}

		/// <summary>
		/// Stores one row per month for the trigger, keyed by the trigger's id.
		/// </summary>
		private void AddTriggerMonth(Trigger trigger)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.AddTaskTriggerMonth;
				cmd.AddParameter(ParameterNames.TaskID, DbType.Int64).Value = trigger.Identifier;
				var monthParameter = cmd.AddParameter("@month", DbType.Int32);
				cmd.Prepare();
				foreach (var month in trigger.ScheduleByMonths)
				{
					monthParameter.Value = month;
					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						if (this.log.LogOn)
							this.log.Write(string.Format(Resources.AddTaskTriggerMonthFailed, trigger.Identifier, ex));
						throw ex;
					}
				}
			}
		}

		/// <summary>
		/// Replaces a trigger's schedule detail rows: all three detail tables are cleared first,
		/// then only those that fit the trigger type are refilled.
		/// </summary>
		private void AddTriggerWeekMonthDay(Trigger trigger)
		{
			// Clearing first makes repeated saves idempotent. It also removes stale rows when a
			// trigger changes type, for example from Weekly to Daily.
			this.DeleteTriggerNode(trigger);

			// Monthly stores months plus days of month, and Weekly stores weekdays. OneTime, Daily
			// and any other type store no detail rows.
			switch (trigger.Type)
			{
				case TriggerType.Monthly:
					this.AddTriggerMonth(trigger);
					this.AddTrigger(trigger);
					break;
				case TriggerType.Weekly:
					this.AddTriggerWeekDay(trigger);
					break;
				case TriggerType.OneTime:
				case TriggerType.Daily:
					// nothing special to save
					break;
			}
		}

		/// <summary>
		/// Removes all weekday rows for the trigger's id.
		/// </summary>
		private void DeleteTriggerWeekDay(Trigger trigger)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.TaskTriggerWeekDayDelete;
				cmd.AddParameter(ParameterNames.TaskID, DbType.Int64).Value = trigger.Identifier;
				try
				{
					cmd.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					if (this.log.LogOn)
						this.log.Write(string.Format(Resources.TaskTriggerWeekDayDeleteFailed, trigger.Identifier, ex));
					throw ex;
				}
			}
		}

		/// <summary>
		/// Removes all month rows for the trigger's id.
		/// </summary>
		private void DeleteTriggerMonth(Trigger trigger)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.TaskTriggerMonthDelete;
				cmd.AddParameter(ParameterNames.TaskID, DbType.Int64).Value = trigger.Identifier;
				try
				{
					cmd.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					if (this.log.LogOn)
						this.log.Write(string.Format(Resources.TaskTriggerMonthDeleteFailed, trigger.Identifier, ex));
					throw ex;
				}
			}
		}

		/// <summary>
		/// Inserts every trigger of the task, reads back each new trigger id into the trigger, then
		/// writes that trigger's detail rows. The trigger list must not be null.
		/// </summary>
		private bool AddTriggers(TaskData task)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.AddTaskTriggerAction;

				var taskParameter = cmd.AddParameter(ParameterNames.TaskID, DbType.Int64);
				var startDateParameter = cmd.AddParameter(ParameterNames.TaskTriggerStartDate, DbType.DateTime);
				var endDateParameter = cmd.AddParameter(ParameterNames.TaskTriggerEndDate, DbType.DateTime);
				var enabledParameter = cmd.AddParameter(ParameterNames.TaskEnabled, DbType.Boolean);
				var typeParameter = cmd.AddParameter(ParameterNames.TaskType, DbType.Int32);
				var enabledEndDateParameter = cmd.AddParameter(ParameterNames.TaskTriggerEnabledEndDate, DbType.Boolean);

				cmd.Prepare();

				// Dates are converted to UTC before they are stored. Detail rows are written only
				// after the trigger's id is known.
				foreach (var trigger in task.TriggerList)
				{
					taskParameter.Value = task.Identifier;
					startDateParameter.Value = trigger.StartDate.ToUniversalTime();
					endDateParameter.Value = trigger.EndDate.ToUniversalTime();
					enabledParameter.Value = trigger.Enabled;
					typeParameter.Value = trigger.Type;
					enabledEndDateParameter.Value = trigger.EnabledEndDate;

					try
					{
						// The command text is set again each time because the id query replaces it
						// within the same iteration.
						cmd.CommandText = Resources.AddTaskTriggerAction;
						cmd.ExecuteNonQuery();

						cmd.CommandText = Resources.TaskCreateId;
						object triggerId = cmd.ExecuteScalar();

						// The new id is written into the trigger object, so later saves through
						// UpdateTriggers can match it.
						trigger.Identifier = Convert.ToInt32(triggerId);
					}
					catch (SqlException ex)
					{
						if (this.log.LogOn)
							this.log.Write(string.Format(Resources.AddTaskTriggerIdFailed, task.Identifier, ex));
						throw ex;
					}

					// Runs outside the try, so detail-row failures are logged by the helper
					// methods themselves.
					AddTriggerWeekMonthDay(trigger);
				}
			}

			return true;
		}

		/// <summary>
		/// Removes all day-of-month rows for the trigger's id.
		/// </summary>
		private void DeleteTriggerDayMonth(Trigger trigger)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = Resources.TaskTriggerMonthDayDelete;
				cmd.AddParameter(ParameterNames.TaskID, DbType.Int64).Value = trigger.Identifier;
				try
				{
					cmd.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					if (this.log.LogOn)
						this.log.Write(string.Format(Resources.TaskTriggerMonthDayDeleteFailed, trigger.Identifier, ex));
					throw ex;
				}
			}
		}

		/// <summary>
		/// Clears the day-of-month, weekday and month rows of one trigger.
		/// </summary>
		private void DeleteTriggerNode(Trigger trigger)
		{
			this.DeleteTriggerDayMonth(trigger);
			this.DeleteTriggerWeekDay(trigger);
			this.DeleteTriggerMonth(trigger);
		}

		/// <summary>
		/// Brings the stored triggers in line with task.TriggerList. Triggers whose id is already
		/// stored are updated, stored triggers missing from the list are deleted, and the others
		/// are inserted with new ids. Example: stored {5, 6, 7} and a list holding 5, 7 and a new
		/// trigger give updates to 5 and 7, a delete of 6, and one insert.
		/// </summary>
		private bool UpdateTriggers(TaskData task)
		{
			using (var conn = this.appDbFactory.CreateConnection())
			using (var cmd = conn.CreateCommand())
			using (var newTriggerCmd = conn.CreateCommand())
			{
				// A second command on the same connection fetches each new trigger id, leaving the
				// main command's parameters untouched.
				newTriggerCmd.CommandText = Resources.TaskCreateId;
				var initialTriggerIdList = new HashSet<long>();
				IDataReader reader;
				var updatedTriggerIdList = new HashSet<long>();

				// create the initial list by using a datareader from here	
				cmd.CommandText = Resources.TaskListTriggerByTsame;
				cmd.AddParameter(ParameterNames.TaskID, DbType.Int32).Value = task.Identifier;
				// Collects the ids of the triggers currently stored for this task.
				reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					initialTriggerIdList.Add(reader.GetInt32(0));
				}
				// The reader is disposed before the command is reused; an open reader on the
				// connection would block the statements that follow.
				reader.Dispose();

				// The query's parameter is removed before the update statement's parameters are
				// added.
				cmd.Parameters.Clear();
				cmd.CommandText = Resources.TaskTriggerUpdate;
				cmd.AddParameter(ParameterNames.TaskTriggerID, DbType.Int32).Value = task.Identifier;

				var taskParameter = cmd.AddParameter(ParameterNames.TaskID, DbType.Int64);
				var startDateParameter = cmd.AddParameter(ParameterNames.TaskTriggerStartDate, DbType.DateTime);
				var endDateParameter = cmd.AddParameter(ParameterNames.TaskTriggerEndDate, DbType.DateTime);
				var enabledParameter = cmd.AddParameter(ParameterNames.TaskEnabled, DbType.Boolean);
				var typeParameter = cmd.AddParameter(ParameterNames.TaskType, DbType.Int32);
				var enabledEndDateParameter = cmd.AddParameter(ParameterNames.TaskTriggerEnabledEndDate, DbType.Boolean);

				// we update the exisiting triggers
				cmd.Prepare();

				// Removing each matched id from the initial set leaves only ids that no longer
				// appear in the list. Duplicate ids in the list are updated only once.
				foreach (var trigger in task.TriggerList)
				{
					var triggerId = trigger.Identifier;
					if (initialTriggerIdList.Contains(triggerId))
					{
						initialTriggerIdList.Remove(triggerId);
						// The TaskID-named parameter carries the trigger's id in this statement.
						taskParameter.Value = triggerId;
						startDateParameter.Value = trigger.StartDate.ToUniversalTime();
						endDateParameter.Value = trigger.EndDate.ToUniversalTime();
						enabledParameter.Value = trigger.Enabled;
						typeParameter.Value = trigger.Type;
						enabledEndDateParameter.Value = trigger.EnabledEndDate;


						cmd.ExecuteNonQuery();
						// The trigger's detail rows are rebuilt from its current schedule lists.
						AddTriggerWeekMonthDay(trigger);
						updatedTriggerIdList.Add(triggerId);
					}
				}

				// if the initialTriggerIdList is not empty, it means some triggers are missing
				// so we delete them
				cmd.Parameters.Clear();
				// Every id still in the initial set belongs to a trigger no longer in the list and
				// is deleted.
				cmd.CommandText = Resources.TaskTriggerDelete;
				taskParameter = cmd.AddParameter(ParameterNames.TaskID, DbType.Int64);

				cmd.Prepare();

				foreach (var triggerId in initialTriggerIdList)
				{
					taskParameter.Value = triggerId;
					cmd.ExecuteNonQuery();
				}
				// finally we add the news ones
				cmd.Parameters.Clear();
				// The insert is bound to the task's id once; the other parameters are then
				// refreshed for each new trigger.
				cmd.CommandText = Resources.AddTaskTriggerAction;
				cmd.AddParameter(ParameterNames.TaskID, DbType.Int64).Value = task.Identifier;

				startDateParameter = cmd.AddParameter(ParameterNames.TaskTriggerStartDate, DbType.DateTime);
				endDateParameter = cmd.AddParameter(ParameterNames.TaskTriggerEndDate, DbType.DateTime);
				enabledParameter = cmd.AddParameter(ParameterNames.TaskEnabled, DbType.Boolean);
				typeParameter = cmd.AddParameter(ParameterNames.TaskType, DbType.Int32);
				enabledEndDateParameter = cmd.AddParameter(ParameterNames.TaskTriggerEnabledEndDate, DbType.Boolean);

				cmd.Prepare();

				foreach (var trigger in task.TriggerList)
				{
					// Any trigger not updated above is treated as new, including one whose id is
					// unknown for this task. It receives a new id.
					if (!updatedTriggerIdList.Contains(trigger.Identifier))
					{
						startDateParameter.Value = trigger.StartDate.ToUniversalTime();
						endDateParameter.Value = trigger.EndDate.ToUniversalTime();
						enabledParameter.Value = trigger.Enabled;
						typeParameter.Value = trigger.Type;
						enabledEndDateParameter.Value = trigger.EnabledEndDate;

						cmd.ExecuteNonQuery();
						// The id is read right after the insert on the same connection and is
						// stored before the detail rows that are keyed by it.
						var triggerId = newTriggerCmd.ExecuteScalar();
						trigger.Identifier = Convert.ToInt32(triggerId);

						AddTriggerWeekMonthDay(trigger);
					}
				}
			}

			return true;
		}
	}
}
