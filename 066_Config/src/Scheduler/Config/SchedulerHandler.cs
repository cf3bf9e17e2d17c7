using System;
using System.Windows.Forms;

namespace Scheduler.Config
{
	/// <summary>
	/// Callback delegate to be implemented by user (SIM Unlock Plugin) of Scheduler for editing Task information.
	/// If called with task == null, created new Task should be persisted on the target, otherwise existing Task should be altered.
	/// </summary>
	/// <returns>DialogResult.OK if user wants to save changes, DialogResult.Cancel otherwise</returns>
	public delegate DialogResult EditTaskDelegate(TaskData task);

	/// <summary>
	/// Callback delegate to be implemented inside SIM Unlock Plugin. It is called before unlocking panel with given unlock code.
	/// </summary>
	/// <returns>True if code is valid, false otherwise</returns>
	public delegate bool PanelCodeValidator(string code);

	/// <summary>
	/// Receives the existing configuration bytes plus optional arguments and returns the
	/// configuration bytes to store.
	/// </summary>
	public delegate byte[] ActionConfigurationDelegate(Byte[] input, params object[] args);

	/// <summary>
	/// Type of Scheduler Action to execute
	/// </summary>
	public enum RunActionType
	{
		Execute,
		Cancel,
		CancelAll
	}

	/// <summary>
	/// Designation of required status of specific Action (i.e. is new instance of Action
	/// automatically run or it is requested to wait on previous status)  from certain run
	/// </summary>
	public enum RequiredActionStatus
	{
		None,
		Succeeded,
		Pending,
		Failed,
		Scheduled
	}
}
