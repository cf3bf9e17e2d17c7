/*
 * Reads task log data and writes it out. A static query lists the devices recorded at one event
 * timestamp of an execution, using the event name from TaskWorker.fs. LoadEvents forwards to the
 * injected event storage, and SaveToFile writes events to an indented XML file. The task and panel
 * code given to the constructor only label that file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using RalroLin.Api;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

namespace Scheduler.Config
{
	public class TaskLog
	{
		private readonly ILogEventStorage logEventStorage;

		private readonly TaskData task;

		private string panelCode;

		/// <summary>
		/// Works as an iterator: no connection opens until enumeration starts, and it stays open
		/// until enumeration ends or the enumerator is disposed. One timestamp is taken from a row
		/// with this execution and event name, then every DeviceId recorded at exactly that
		/// timestamp for the execution is returned.
		/// </summary>
		public static IEnumerable<int> GetFailedDevices(IUdDbConnectionFactory appDbFactory, Guid executionIdentifier)
		{
			using (IDbConnection dbConnection = appDbFactory.CreateConnection())
			{
				using (IDbCommand dbCommand = dbConnection.CreateCommand())
				{
					dbCommand.CommandText = "SELECT DeviceId FROM Log.StatusEvents WHERE ExecutionIdentifier = @ExecutionIdentifier AND Timestamp = (SELECT TOP 1 S.Timestamp FROM Log.StatusEvents S WHERE S.ExecutionIdentifier = @ExecutionIdentifier AND EventName = @EventName)";
					dbCommand.AddParameter("@ExecutionIdentifier", DbType.Guid).Value = executionIdentifier;
					dbCommand.AddParameter("@EventName", DbType.String).Value = TaskWorker.fs;
					using (IDataReader dataReader = dbCommand.ExecuteReader())
					{
						while (dataReader.Read())
						{
							yield return Convert.ToInt32(dataReader["DeviceId"]);
						}
					}
				}
			}
		}

		public TaskLog(ILogEventStorage logEventStorage, TaskData task, string panelCode)
		{
			this.logEventStorage = logEventStorage;
			this.task = task;
			this.panelCode = panelCode;
		}

		public IEnumerable<LogEvent> LoadEvents(DateTime fromDate, int taskIdentifier, int deviceIdentifier)
		{
			return logEventStorage.LoadTaskEvents(fromDate, taskIdentifier, deviceIdentifier);
		}

		/// <summary>
		/// File.Create replaces any existing file. The root Events element carries the task name,
		/// and each event becomes an Event element with the panel code, severity, a millisecond
		/// timestamp and the message as escaped text.
		/// </summary>
		public void SaveToFile(IEnumerable<LogEvent> items, string fileName)
		{
			try
			{
				XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
				xmlWriterSettings.Indent = true;
				xmlWriterSettings.IndentChars = "  ";
				using (FileStream output = File.Create(fileName))
				{
					using (XmlWriter xmlWriter = XmlWriter.Create(output, xmlWriterSettings))
					{
						xmlWriter.WriteStartDocument(standalone: true);
						xmlWriter.WriteStartElement("Events");
						xmlWriter.WriteAttributeString("Name", task.Name);
						foreach (LogEvent item in items)
						{
							xmlWriter.WriteStartElement("Event");
							xmlWriter.WriteAttributeString("Panel", panelCode);
							xmlWriter.WriteAttributeString("Severity", item.Severity.ToString());
							xmlWriter.WriteAttributeString("Timestamp", item.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff"));
							xmlWriter.WriteValue(item.Message);
							xmlWriter.WriteEndElement();
						}
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndDocument();
					}
				}
			}
			catch
			{
				throw;
			}
		}
	}
}
