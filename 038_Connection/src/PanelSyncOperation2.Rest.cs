// The command halves of PanelSyncOperation2 (its partial command classes' setters and executions),
// written from PanelSyncOperation2's calls: each setter fills the parameter its call passes, in the
// order the command declares them.
using System.Data;

internal abstract partial class PanelSyncOperation2
{
	internal partial class IndexedCommandBase
	{
		/// <summary>
		/// The row's item or slot number.
		/// </summary>
		internal void SetIndex(int index)
		{
			this.indexParameter.Value = index;
		}
	}

	private sealed partial class ResetStatement
	{
		internal void Execute()
		{
			this.GetDbCommand().ExecuteNonQuery();
		}
	}

	private sealed partial class SlotUpdateCommand
	{
		internal void SetItem(int item) { this.itemParameter.Value = item; }
		internal void SetFirstMode(int mode) { this.firstModeParameter.Value = mode; }
		internal void SetSecondMode(int mode) { this.secondModeParameter.Value = mode; }
		internal void SetFirstLimit(int? limit) { this.firstLimitParameter.Value = (object)limit ?? System.DBNull.Value; }
		internal void SetSecondLimit(int? limit) { this.secondLimitParameter.Value = (object)limit ?? System.DBNull.Value; }

		internal void Execute()
		{
			this.GetDbCommand().ExecuteNonQuery();
		}
	}

	private sealed partial class ItemStatusQuery
	{
		internal IDataReader ExecuteReader()
		{
			return this.GetDbCommand().ExecuteReader();
		}
	}

	private sealed partial class ItemStoreCommand
	{
		internal void SetItemType(int type) { this.itemParameter.Value = type; }
		internal void SetOwner(int value) { this.ownerParameter.Value = value; }
		internal void SetGroupStart(bool groupStart) { this.groupStartParameter.Value = groupStart; }
		internal void SetGroupContinued(bool groupContinued) { this.groupContinuedParameter.Value = groupContinued; }
		internal void SetArea(int area) { this.areaParameter.Value = area; }
		internal void SetOptional(int optional) { this.optionalParameter.Value = optional; }

		internal void Execute()
		{
			this.GetDbCommand().ExecuteNonQuery();
		}
	}

	private sealed partial class ItemPropertyQuery
	{
		internal IDataReader ExecuteReader()
		{
			return this.GetDbCommand().ExecuteReader();
		}
	}
}
