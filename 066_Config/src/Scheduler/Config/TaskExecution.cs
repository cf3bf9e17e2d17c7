/*
 * Plain holder for one execution record (row identifier, UTC date, status and enabled flag) that
 * GetExecutionList fills from Tasks.Executions rows; it checks none of the values.
 */
using System;

namespace Scheduler.Config
{
	public class TaskExecution
	{
		private int id;

		private DateTime date;

		private TaskExecutionStatus status;

		private bool enabled;

		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		public DateTime Date
		{
			get
			{
				return date;
			}
			set
			{
				date = value;
			}
		}

		public TaskExecutionStatus Status
		{
			get
			{
				return status;
			}
			set
			{
				status = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		public TaskExecution(int id, DateTime date, TaskExecutionStatus status, bool enabled)
		{
			Id = id;
			Date = date;
			Status = status;
			Enabled = enabled;
		}
	}
}
