using System;
using System.Threading;
using SYTELOR.Panel.Connection;
using SYTELOR.Utilities;
using UdPluginApi.Utilities;

// The halves of ControlHandle's nested classes that are missing from ControlHandle.cs, written from their calls there.
internal abstract partial class ControlHandle
{
	/// <summary>
	/// Ends the session: stops the worker and releases its resource.
	/// </summary>
	internal void EndControl()
	{
		Shutdown();
	}

	private sealed partial class ThreadErrorHolder
	{
		/// <summary>
		/// The worker's start-up report: stores the error (null on success), frees the start slot and
		/// wakes the caller waiting in RunOnWorker.
		/// </summary>
		public void SetResult(Exception exception)
		{
			error = exception;
			lock (owner.startCallback)
			{
				owner.startCallback.Value = null;
				Monitor.PulseAll(owner.startCallback);
			}
		}
	}

	private sealed partial class ProgressIndicatorAdapter
	{
		public void Attach(ControlHandle handle)
		{
			owner = handle;
		}
	}

	private sealed partial class PanelStatusLogger : IPanelStatusObserver
	{
		public void Warn(Exception warning)
		{
			if (failureLog != null && failureLog.LogOn)
				failureLog.Write(warning.ToString());
			inner?.Warn(warning);
		}

		public void UpdateTime(TimeSpan timeSpan)
		{
			inner?.UpdateTime(timeSpan);
		}
	}
}
