/*
 * Loads scheduled tasks from the application database into TaskData objects, either as a list (all
 * tasks or a chosen set of ids) or one task at a time for editing in a modal dialog. Each task's
 * main row is read first, and LoadPluginComponents then fills its devices, actions and triggers
 * with separate queries; each trigger in turn loads its month, day-of-month and weekday lists.
 * Every query opens its own connection from the factory, so these nested loads run on new
 * connections while the outer reader is still open. Static helpers read per-device action status
 * in batches, test whether a task name is free, look up a task id by name and build a numbered
 * name that is not yet taken.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

namespace Scheduler.Config
{

	/// <summary>
	/// Load all the data from the tables, when we want to edit a task or Export the lists
	/// </summary>
	public class TaskReader
	{		
		/// <summary>
		/// The failure log is only handed on to TaskWriter after an edit; the environment info goes
		/// into every TaskData and gives triggers their current time.
		/// </summary>
		private readonly IUdFailureLog m_failureLog;
		private readonly IUdEnvironmentInfo m_environmentInfo;
		private readonly IUdDbConnectionFactory m_appDbFactory; 

		public TaskReader(IUdFailureLog failureLog, IUdEnvironmentInfo environmentInfo, IUdDbConnectionFactory appDbFactory)
		{
			m_failureLog = failureLog;
			m_environmentInfo = environmentInfo;
			m_appDbFactory = appDbFactory;
		}

		/// <summary>
		/// Returns the status and last execution time recorded for one action on each given device,
		/// keyed by device id. When several rows share a device id, the last row read wins. An
		/// empty device list runs no query and returns an empty dictionary.
		/// </summary>
		public static IDictionary<int, KeyValuePair<RequiredActionStatus, DateTime>> ListRequiredAction(IUdDbConnectionFactory appDbFactory,
			int actionIdentifier, IEnumerable<int> deviceIdentifiers)
		{
			var result = new Dictionary<int, KeyValuePair<RequiredActionStatus, DateTime>>();

			using (IDbConnection connection = appDbFactory.CreateConnection())
			using (IDbCommand queryCommand = connection.CreateCommand())
			{
				// The lambda runs whatever command text and parameters are set when it is called,
				// so it must only be called after both are in place. It adds to the shared result
				// across batches.
				Action internalQuery = () =>
				{
					using (IDataReader actionLogReader = queryCommand.ExecuteReader())
					{
						while (actionLogReader.Read())
						{
							int deviceId = (int)actionLogReader[DatabaseRecord.DeviceId];
							RequiredActionStatus status = (RequiredActionStatus)(int)actionLogReader[DatabaseRecord.Status];
							DateTime lastTime = (DateTime)actionLogReader[DatabaseRecord.LastExecTime];

							result[deviceId] = new KeyValuePair<RequiredActionStatus, DateTime>(status, lastTime);
						}
					}
				};

				const string actionIdentifierParameter = "@" + DatabaseRecord.ActionId;
				queryCommand.AddParameter(actionIdentifierParameter, DbType.Int32).Value = actionIdentifier;

				var deviceParameterList = new List<string>();
				foreach (int deviceId in deviceIdentifiers)
				{
					// Device ids are bound as numbered parameters and joined into a comma list
					// inside ActionStatusQuery. The count restarts at zero after each batch, so
					// each batch names its parameters @dev0 upward.
					string parameter = string.Format(CultureInfo.CurrentCulture, "@dev{0}", deviceParameterList.Count);
					deviceParameterList.Add(parameter);
					queryCommand.AddParameter(parameter, DbType.Int32).Value = deviceId;

					// Devices are sent in batches of 1000: 2500 devices give three queries of
					// 1000, 1000 and 500 ids.
					if (deviceParameterList.Count >= 1000)
					{
						queryCommand.CommandText = string.Format(CultureInfo.CurrentCulture, Task.ActionStatusQuery, string.Join(",", deviceParameterList));

						internalQuery();

						// Clearing the parameters also removes the action id, which is why it is
						// bound again right after.
						queryCommand.Parameters.Clear();
						deviceParameterList.Clear(); 
						queryCommand.AddParameter(actionIdentifierParameter, DbType.Int32).Value = actionIdentifier;
					}
				}
				// Queries the last partial batch. When the device count is an exact multiple of
				// 1000, nothing is left and no extra query runs.
				if (deviceParameterList.Count > 0)
				{
					queryCommand.CommandText = string.Format(CultureInfo.CurrentCulture, Task.ActionStatusQuery, string.Join(",", deviceParameterList));
					internalQuery();
				}
			}
			return result;
		}

		/// <summary>
		/// Load task from the data base. Display the task plugin with the corresponding dialog
		/// </summary>
		/// <param name="plugins">running plugins</param>
		/// <param name="identifier">selected task identifier</param>
		/// <param name="edit">edit delegate</param>
		public void EditTaskWithDialog(IRunningPlugins plugins, int identifier, EditTaskDelegate edit)
		{
			using (IDbConnection connection = m_appDbFactory.CreateConnection())
			using (IDbTransaction transaction = connection.BeginTransaction())
			using (IDbCommand command = connection.CreateCommand())
			{
				var task = new TaskData(m_environmentInfo);

				// The read runs inside this transaction, which stays open while the dialog is
				// shown and is only committed when the user confirms.
				command.Transaction = transaction;

				//create the query get basic task inforamtions
				string whereClause = string.Empty;
				command.CommandText = Task.TaskTableQuery;
				whereClause = string.Format(CultureInfo.CurrentCulture, "WHERE t.{0} = {1}", DatabaseRecord.Identifier, identifier);
				command.CommandText += whereClause;

				try
				{
					//get basic task inforamtions
					using (IDataReader taskReader = command.ExecuteReader())
					{
						// Only the first matching row is used. With no row, the transaction is
						// rolled back and the method returns without showing a dialog.
						if (taskReader.Read())
						{
							task.Name = Convert.ToString(taskReader[DatabaseRecord.Name]);
							task.Description = Convert.ToString(taskReader[DatabaseRecord.Description]);
							task.Date = Convert.ToDateTime(taskReader[DatabaseRecord.Date]);
							task.Author = Convert.ToString(taskReader[DatabaseRecord.Author]);
							task.Enabled = Convert.ToBoolean(taskReader[DatabaseRecord.Enabled]);
							task.Documentation = Convert.ToString(taskReader[DatabaseRecord.Documentation]);
							task.Source = Convert.ToString(taskReader[DatabaseRecord.Source]);
							task.Version = Convert.ToString(taskReader[DatabaseRecord.Version]);
							task.Identifier = Convert.ToInt32(taskReader[DatabaseRecord.Identifier]);
							task.TaskType = (TaskType)Convert.ToInt32(taskReader[DatabaseRecord.Type]);
							task.PluginType = (Guid)taskReader[DatabaseRecord.PluginId];
							if (taskReader[DatabaseRecord.ExecutionTime] != DBNull.Value)
							{
								// SpecifyKind marks the stored value as UTC without shifting its
								// clock time.
								var executionTime = DateTime.SpecifyKind((DateTime)taskReader[DatabaseRecord.ExecutionTime], 
									DateTimeKind.Utc);
								task.ExecutionTime = executionTime;
							}

							// A database error while loading devices, actions or triggers only
							// shows a message. The dialog still opens, with whichever lists were
							// assigned before the error.
							try
							{
								LoadPluginComponents(plugins, task);
							} catch (SqlException ex)
							{
								MessageBox.Show(string.Format(CultureInfo.CurrentCulture, LocalizedStrings.StringResource06(), ex));
							}
							
						}
						else
						{
							transaction.Rollback();
							return;
						}
					}

					//call modal window
					if (edit(task).Equals(DialogResult.OK))
					{
						try
						{
							// The commit happens before UpdateTask runs. TaskWriter is built from
							// the factory and is not given this connection or transaction.
							transaction.Commit();
							//write into the DB
							var writer = new TaskWriter(m_failureLog, m_environmentInfo, m_appDbFactory);
							writer.UpdateTask(task);
						} catch (SqlException ex)
						{
							// For SqlTransaction, Connection becomes null once the transaction has
							// been committed or rolled back. This check keeps a finished
							// transaction from being rolled back a second time.
							if (transaction.Connection != null)
							{
								transaction.Rollback();
							}
							// The rethrow lands in the outer catch, so an update error ends as a
							// message box rather than reaching the caller.
							throw ex;
						}
					}
					else
					{
						transaction.Rollback();
					}
				} catch (SqlException ex)
				{
					if (transaction.Connection != null)
					{
						transaction.Rollback();
					}
					// Error number 1222 gets its own message with a Hand icon; any other SQL error
					// shows the general message. Exceptions that are not SqlException propagate to
					// the caller.
					if (ex.Number == 1222)
					{
						MessageBox.Show(LocalizedStrings.StringResource10(), 
							string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					} else
					{
						MessageBox.Show(LocalizedStrings.StringResource08());
					}
				}
			}
		}
		
		/// <summary>
		/// Load list of Tasks from the database
		/// </summary>
		/// <param name="plugins">running plugins</param>
		/// <returns>list of tasks</returns>
		public Tasks GetTasksList(IRunningPlugins plugins)
		{
			// A null id array leaves out the WHERE clause, so every task is read.
			return GetTasksList(plugins, null);
		}

		/// <summary>
		/// Load list of FilteredTasks from the database
		/// </summary>
		/// <param name="plugins">running plugins</param>
		/// <returns>list of FilteredTasks</returns>
		public Tasks GetTasksList(IRunningPlugins plugins, int[] identifiers)
		{
			var tasks = new Tasks();

			using (IDbConnection connection = m_appDbFactory.CreateConnection())
			using (IDbCommand command = connection.CreateCommand())
			{
				string whereClause = string.Empty;
				command.CommandText = Task.TaskTableQuery;

				if (identifiers != null)
				{
					// The ids are joined into the IN list as text by ToDelimitedString, not bound
					// as parameters.
					whereClause = string.Format(CultureInfo.CurrentCulture, "WHERE t.{0} IN ({1})", DatabaseRecord.Identifier, identifiers.ToDelimitedString());
				}

				command.CommandText += whereClause;
				// Rows come back ordered by the dtterror column, highest first.
				command.CommandText += " ORDER BY t.dtterror DESC";

				try
				{
					//get all basic task inforamtions
					using (IDataReader taskReader = command.ExecuteReader())
					{
						while (taskReader.Read())
						{
							// A row whose values fail to convert is dropped, and reading goes on
							// with the next row.
							try
							{
								var task = new TaskData(m_environmentInfo);
								task.Name = Convert.ToString(taskReader[DatabaseRecord.Name]);
								task.Description = Convert.ToString(taskReader[DatabaseRecord.Description]);
								// A NULL date leaves the TaskData default in place.
								if (taskReader[DatabaseRecord.Date] != DBNull.Value)
								{
									task.Date = Convert.ToDateTime(taskReader[DatabaseRecord.Date]);
								}
								task.Author = Convert.ToString(taskReader[DatabaseRecord.Author]);
								task.Enabled = Convert.ToBoolean(taskReader[DatabaseRecord.Enabled]);
								task.Documentation = Convert.ToString(taskReader[DatabaseRecord.Documentation]);
								task.Source = Convert.ToString(taskReader[DatabaseRecord.Source]);
								task.Version = Convert.ToString(taskReader[DatabaseRecord.Version]);
								task.Identifier = Convert.ToInt32(taskReader[DatabaseRecord.Identifier]);
								task.TaskType = (TaskType)Convert.ToInt32(taskReader[DatabaseRecord.Type]);
								task.PluginType = (Guid)taskReader[DatabaseRecord.PluginId];
								// Using 'SpecifyKind' is a workaround the problem of the driver not setting 'DateTimeKind.Utc' while it should
								if (taskReader[DatabaseRecord.ExecutionTime] != DBNull.Value)
								{
									var executionTime = DateTime.SpecifyKind((DateTime)taskReader[DatabaseRecord.ExecutionTime],
										DateTimeKind.Utc);
									task.ExecutionTime = executionTime;
								}
								if (taskReader[DatabaseRecord.AutoDeleteKey] != DBNull.Value)
								{
									// AutoDelete gets the stored value only when the auto-delete
									// key equals this task's id. For example, task 7 with key 7
									// and value "30" gets "30", while key 9 gives null. A NULL key
									// leaves the default untouched.
									task.AutoDelete = task.Identifier == Convert.ToInt32(taskReader[DatabaseRecord.AutoDeleteKey]) ?
										Convert.ToString(taskReader[DatabaseRecord.AutoDeleteValue]) ?? string.Empty : null;
								}
								if (taskReader[DatabaseRecord.ExecutionStatus] != DBNull.Value)
								{
									// The status column is read as a 64-bit integer and cast to
									// the enum.
									task.ExecutionStatus = (TaskExecutionStatus)Convert.ToInt64(taskReader[DatabaseRecord.ExecutionStatus]);
								}
								tasks.TaskList.Add(task);
							}
							catch (Exception)
							{
							}
						}
					}

					//load plugin informations
					foreach (TaskData task in tasks.TaskList)
					{
						try
						{
							// Components are loaded in a second pass, after the task reader is
							// closed. Each task issues its own device, action and trigger queries.
							LoadPluginComponents(plugins, task);
						}
						catch (SqlException ex)
						{
							// A SQL error stops the whole list and is wrapped with message 06. The
							// outer catch then wraps it again, so callers see two nested inner
							// exceptions.
							throw new Exception(string.Format(CultureInfo.CurrentCulture, LocalizedStrings.StringResource06(), ex.Message), ex);
						}
					}
				}
				catch (Exception ex)
				{
					// Every failure, including the one wrapped above, reaches the caller as an
					// exception carrying message 08; no partial list is returned.
					throw new Exception(LocalizedStrings.StringResource08(), ex);
				}
			}

			return tasks;
		}

		private void LoadPluginComponents(IRunningPlugins plugins, TaskData task)
		{
			// The plugin found by the task's PluginType goes to each device and action; triggers
			// are loaded without it.
			PluginData plugin = plugins.GetPlugin(task.PluginType);
			task.DeviceList = LoadDevices(task.Identifier, plugin);
			task.ActionList = LoadAction(task.Identifier, plugin);
			task.TriggerList = LoadTrigger(task.Identifier);
		}

		/// <summary>
		/// Load task actions
		/// </summary>
		/// <param name="taskId">task identifier</param>
		/// <returns>list of actions</returns>
		private List<TaskAction> LoadAction(long taskId, PluginData plugin)
		{
			// Builds one TaskAction per row of ActionTableQuery, in row order, for the given task
			// id.
			var actionList = new List<TaskAction>();

			using (IDbConnection connection = m_appDbFactory.CreateConnection())
			{
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = Task.ActionTableQuery;
					command.AddParameter(DatabaseRecord.Identifier, DbType.Int32).Value = taskId;

					try
					{
						using (IDataReader actionReader = command.ExecuteReader())
						{
							while (actionReader.Read())
							{
								//load action information
								Convert.ToInt64(actionReader[DatabaseRecord.TaskIdentifier]);  // taskidentifier
								int actionIdentifier = Convert.ToInt32(actionReader[DatabaseRecord.ActionIdentifier]);
								// The 'as' cast yields null when the state column is NULL or not
								// binary, and that null is passed to TaskAction.
								byte[] actionState = actionReader[DatabaseRecord.ActionState] as byte[];

								var action = new TaskAction(actionIdentifier, plugin, actionState);

								actionList.Add(action);
							}
						}
					} catch (SqlException ex)
					{
						throw ex;
					}
				}
			}

			return actionList;
		}

		/// <summary>
		/// Load task devices
		/// </summary>
		/// <param name="taskId">task identifier</param>
		/// <returns>list of devices</returns>
		private List<Device> LoadDevices(long taskId, PluginData plugin)
		{
			// Builds one Device per row of DeviceTableQuery for the task, all sharing the same
			// plugin.
			var deviceList = new List<Device>();

			using (IDbConnection connection = m_appDbFactory.CreateConnection())
			{
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = Task.DeviceTableQuery;
					command.AddParameter(DatabaseRecord.Identifier, DbType.Int32).Value = taskId;

					try
					{
						using (IDataReader deviceReader = command.ExecuteReader())
						{
							while (deviceReader.Read())
							{
								//load device information
								int id = 0;
								// A NULL device id is kept as 0 rather than skipping the row.
								if (deviceReader[DatabaseRecord.DeviceId] != DBNull.Value)
								{
									id = Convert.ToInt32(deviceReader[DatabaseRecord.DeviceId]);
								}
								string panelId = Convert.ToString(deviceReader[DatabaseRecord.PanelId]);
								string connectionParameters = Convert.ToString(deviceReader[DatabaseRecord.ConnectionParams]);

								deviceList.Add(new Device(plugin) { Id = id, PanelId = panelId, ConnectionParameters = connectionParameters });
							}
						}
					} catch (SqlException ex)
					{
						throw ex;
					}
				}
			}

			return deviceList;
		}

		/// <summary>
		/// Load task triggers
		/// </summary>
		/// <param name="taskId">task identifier</param>
		/// <returns>list of date - time</returns>
		private List<Trigger> LoadTrigger(long taskId)
		{
			// Builds the task's triggers. For each trigger it then runs three more queries for its
			// months, days of month and weekdays.
			var triggerList = new List<Trigger>();

			using (IDbConnection connection = m_appDbFactory.CreateConnection())
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = Task.TriggerTableQuery;
				command.AddParameter(DatabaseRecord.Identifier, DbType.Int32).Value = taskId;

				try
				{
					using (IDataReader triggerReader = command.ExecuteReader())
					{
						while (triggerReader.Read())
						{
							try
							{
								// Each trigger is created with the current time from the
								// environment info.
								var trigger = new Trigger(m_environmentInfo.GetCurrentTime());

								trigger.StartDate = Convert.ToDateTime(triggerReader[DatabaseRecord.StartDate]);
								trigger.EndDate = Convert.ToDateTime(triggerReader[DatabaseRecord.EndDate]);
								trigger.Enabled = Convert.ToBoolean(triggerReader[DatabaseRecord.Enabled]);
								trigger.Type = (TriggerType)Convert.ToInt32(triggerReader[DatabaseRecord.Type]);
								trigger.Identifier = Convert.ToInt64(triggerReader[DatabaseRecord.Identifier]);
								trigger.TaskIdentifier = Convert.ToInt64(triggerReader[DatabaseRecord.TaskIdentifier]);
								trigger.EnabledEndDate = Convert.ToBoolean(triggerReader[DatabaseRecord.EnabledEndDate]);

								// The trigger joins the list before its schedules load. If one of
								// those queries fails with a SQL error, it stays in the list with
								// the schedule lists set so far, a message is shown, and the next
								// row is read.
								triggerList.Add(trigger);

								trigger.ScheduleByMonths = LoadSchedulByMonths(trigger.Identifier);
								trigger.ScheduleByDaysOfMonth = LoadSchedulByDaysOfMonth(trigger.Identifier);
								trigger.ScheduleByDaysOfWeek = LoadSchedulByDaysOfWeek(trigger.Identifier);
							}
							catch (SqlException ex)
							{
								MessageBox.Show(string.Format(CultureInfo.CurrentCulture, LocalizedStrings.StringResource09(), ex));
							}
						}
					}
				} catch (SqlException ex)
				{
					throw ex;
				}
			}

			return triggerList;
		}

		private List<int> LoadSchedulByDaysOfMonth(long triggerId)
		{
			// Returns the day-of-month numbers stored for the trigger id, in the order the query
			// returns them.
			var dayOfMonthList = new List<int>();

			using (IDbConnection connection = m_appDbFactory.CreateConnection())
			{
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = Task.ScheduleByDaysOfMonthQuery;
					command.AddParameter(DatabaseRecord.Identifier, DbType.Int32).Value = triggerId;

					try
					{
						using (IDataReader dataReader = command.ExecuteReader())
						{
							while (dataReader.Read())
							{
								Convert.ToInt64(dataReader[DatabaseRecord.Identifier]);
								int dayOfMonth = Convert.ToInt32(dataReader[DatabaseRecord.ScheduleByDayOfMonth]);
								dayOfMonthList.Add(dayOfMonth);
							}
						}
					} catch (SqlException ex)
					{
						throw ex;
					}
				}
			}

			return dayOfMonthList;
		}

		/// <summary>
		/// Returns true if name and id are not alreay used in the DB, and fals otherwise.
		/// </summary>
		public static bool ValidName(IUdDbConnectionFactory appDbFactory, string name, int id)
		{
			using (IDbConnection connection = appDbFactory.CreateConnection())
			using (IDbCommand command = connection.CreateCommand())
			{
				// The id and the name (bound as a string of length 255) both go to
				// CountTaskWithIdQuery; how the id narrows the match is decided inside that query.
				command.CommandText = Task.CountTaskWithIdQuery;
				command.AddParameter(DatabaseRecord.Identifier, DbType.Int32).Value = id;
				command.AddParameter(DatabaseRecord.Name, DbType.String, 255).Value = name;

				try
				{
					using (IDataReader reader = command.ExecuteReader())
					{
						// The name counts as valid only when the query returns no row at all. A
						// query error is passed on to the caller.
						return !reader.Read();
					}
				} catch (SqlException)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Returns 0 alike for no match, for two or more tasks with the name and for a SQL error.
		/// </summary>
		public static int GetTaskIdByName(IUdDbConnectionFactory appDbFactory, string name)
		{
			using (IDbConnection connection = appDbFactory.CreateConnection())
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = Task.TaskByNameQuery;
				command.AddParameter(DatabaseRecord.Name, DbType.String, 255).Value = name;

				try
				{
					using (IDataReader reader = command.ExecuteReader())
					{
						if (reader.Read())
						{
							// Reads the first column of the query, which must be an int.
							int id = reader.GetInt32(0);
							//if there is a second result to the query, there are two tasks having the same name and we cannot determine which one
							//to select : return 0
							if (!reader.Read())
							{
								return id;
							}
						}
					}
				} 
				catch (SqlException)
				{
					// Ignore error and return 0
				}
			}
			return 0;
		}

		/// <summary>
		/// Captures the text before a space and parenthesised number in group 1 and the number in
		/// group 2. Because the first group is greedy, "A (1) (2)" gives base "A (1)" and number 2.
		/// </summary>
		private static readonly Regex NameExtract = new Regex(@"(.+) \(([0-9]+)\)",
			RegexOptions.Compiled | RegexOptions.CultureInvariant);

		//<summary> Auto changes the name with a index after to avoid doubling </summary>
		//<return> The new name founded </return>
		public static string GetFailedTaskName(IUdDbConnectionFactory appDbFactory, string name, int id)
		{
			// Without a match, numbering starts at 1: "Backup" first tries "Backup (1)", then
			// "Backup (2)" and so on. With "Backup (4)", the base is "Backup" and the number 4 is
			// tried first.
			Match matchResult = NameExtract.Match(name);

			int index = 1;
			if (matchResult.Success)
			{
				name = matchResult.Groups[1].Value;
				// If parsing fails, for example on digits beyond int range, TryParse leaves index
				// at 0, so "Backup (0)" is tried first.
				int.TryParse(matchResult.Groups[2].Value, out index);
			}

			string autoNamePattern = name + " ({0})";

			name = string.Format(CultureInfo.CurrentCulture, autoNamePattern, index);

			//find the best task's name for fix the schedule task
			while (!ValidName(appDbFactory, name, id))
			{
				// Each attempt calls ValidName, which opens a new connection; the loop ends at the
				// first free name.
				index++;
				name = string.Format(CultureInfo.CurrentCulture, autoNamePattern, index);
			}

			return name;
		}

		/// <summary>
		/// Load the scheduling in days of week of a trigger
		/// </summary>
		private List<int> LoadSchedulByDaysOfWeek(long triggerId)
		{
			// Returns the weekday numbers stored for the trigger id, in query order.
			var dayOfWeekList = new List<int>();

			using (IDbConnection connection = m_appDbFactory.CreateConnection())
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = Task.ScheduleByDaysOfWeekQuery;
				command.AddParameter(DatabaseRecord.Identifier, DbType.Int32).Value = triggerId;

				try
				{
					using (IDataReader dataReader = command.ExecuteReader())
					{
						while (dataReader.Read())
						{
							Convert.ToInt64(dataReader[DatabaseRecord.Identifier]);
							int dayOfWeek = Convert.ToInt32(dataReader[DatabaseRecord.Weekday]);
							dayOfWeekList.Add(dayOfWeek);
						}
					}
				} catch (SqlException ex)
				{
					throw ex;
				}
			}

			return dayOfWeekList;
		}

		/// <summary>
		/// Load the scheduling in months of a trigger
		/// </summary>
		private List<int> LoadSchedulByMonths(long triggerId)
		{
			// Returns the month numbers stored for the trigger id, in query order.
			var monthList = new List<int>();

			using (IDbConnection connection = m_appDbFactory.CreateConnection())
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = Task.ScheduleByMonthsQuery;
				command.AddParameter(DatabaseRecord.Identifier, DbType.Int32).Value = triggerId;

				try
				{
					using (IDataReader dataReader = command.ExecuteReader())
					{
						while (dataReader.Read())
						{
							Convert.ToInt64(dataReader[DatabaseRecord.Identifier]);
							int month = Convert.ToInt32(dataReader[DatabaseRecord.Month]);
							monthList.Add(month);
						}
					}
				} catch (SqlException ex)
				{
					throw ex;
				}
			}
			return monthList;
		}
	}
}
