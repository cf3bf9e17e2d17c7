/*
 * Holds the XML-serializable collection of TaskData, written under a Tasks root with one Task
 * element per entry, along with the numeric enums that tasks use. Callers add tasks with Add and
 * fetch them by identifier through a linear-search indexer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Scheduler.Config
{
	#region Enums

	/// <summary>
	/// XmlEnum makes XmlSerializer write and read the numeric text "0", "1" or "2" instead of the
	/// member names.
	/// </summary>
	public enum TaskType
	{
		[XmlEnum("0")]
		None = 0,
		[XmlEnum("1")]
		DateTime = 1,
		[XmlEnum("2")]
		IncomingPanelConnection = 2
	}

	public enum TaskError
	{
		CallbackError = 0,
		TaskTimeoutError = 1,
		ActionTimeoutError = 2,
		ActionError = 3,
		TaskRetryError = 4,
		TaskPrepareError = 5,
		ConnectionError = 6,
		ConnectionRetryError = 7,
		Error = 8
	}

	public enum TaskExecutionStatus
	{
		None = 0,
		Active = 1,
		Canceling = 2,
		Running = 3,
		Starting = 4,
		Waiting = 5
	}

	public enum TaskStatus
	{
		None = 0,
		Active = 1,
		Inactive = 2,
		Expired = 3,
		Running = 4,
		Canceling = 5
	}

	#endregion Enums

	[XmlRoot("Tasks")]
	public class Tasks : TaskSerializer
	{
		#region Variables

		private List<TaskData> taskList;

		#endregion Variables

		#region Constructors

		public Tasks()
		{
			// Starting with an empty list lets Add and the indexer work on a new instance;
			// deserialization can replace it through the setter. If TaskList is set to null, both
			// of them throw NullReferenceException.
			TaskList = new List<TaskData>();
		}

		#endregion Constructors

		#region Properties

		[XmlElement(ElementName = "Task", IsNullable = false)]
		public List<TaskData> TaskList
		{
			get
			{
				return taskList;
			}
			set
			{
				taskList = value;
			}
		}

		/// <summary>
		/// Scans the list in order and returns the first task whose Identifier matches, so a
		/// duplicate identifier returns only its first occurrence; returns null when nothing
		/// matches.
		/// </summary>
		[XmlIgnore]
		public TaskData this[Int64 id]
		{
			get
			{
				foreach (var task in TaskList)
				{
					if (task.Identifier == id)
					{
						return task;
					}
				}
				return null;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Appends without checking for duplicate identifiers.
		/// </summary>
		public void Add(TaskData task)
		{
			TaskList.Add(task);
		}

		#endregion Methods
	}
}
