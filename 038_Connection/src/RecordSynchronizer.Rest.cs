// The halves of RecordSynchronizer's partial classes that no part holds, written from its calls:
// the compare and resolve passes of the change resolver, and the status and update commands'
// parameters (device, group, record index).
using System;
using System.ComponentModel;

internal sealed partial class RecordSynchronizer
{
	internal sealed partial class ChangeResolverTask
	{
		/// <summary>
		/// A record changed both in the panel and in the database keeps only the change its operation
		/// takes: the other is reported.
		/// </summary>
		private void CompareIndex(int index, PendingMessageQueue pending)
		{
			if (owner.databaseChanged[index] && owner.panelChanged[index] && owner.operations[index] != null)
			{
				owner.ErrorHandler(new WarningException(owner.GetTargetName() + " " + index + ": changed in the panel and in the database"));
			}
		}

		/// <summary>
		/// Where the panel takes a bulk send, a record's writes are queued for it instead of being
		/// sent one by one.
		/// </summary>
		private void ResolveIndex(int index, PendingMessageQueue pending)
		{
			RecordOperation operation = owner.operations[index];
			if (pending != null && operation != null)
			{
				operation.Enqueue(index, pending);
			}
		}
	}

	private abstract partial class RangeCommandBase
	{
		internal void SetDevice(int device)
		{
			deviceParameter.Value = device;
		}

		internal void SetGroup(int group)
		{
			groupParameter.Value = group;
		}

		internal void SetIndex(int index)
		{
			indexParameter.Value = index;
		}
	}

	private sealed partial class StatusCommand
	{
		/// <summary>
		/// True when the record's status row was there to update.
		/// </summary>
		internal bool TryExecute()
		{
			return GetCommand().ExecuteNonQuery() > 0;
		}
	}
}
