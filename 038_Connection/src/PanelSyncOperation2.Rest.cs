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
		internal void aps(int index)
		{
			this.indexParameter.Value = index;
		}
	}

	private sealed partial class ResetStatement
	{
		internal void apt()
		{
			this.bdv().ExecuteNonQuery();
		}
	}

	private sealed partial class SlotUpdateCommand
	{
		internal void apz(int item) { this.itemParameter.Value = item; }
		internal void aqa(int mode) { this.firstModeParameter.Value = mode; }
		internal void aqb(int mode) { this.secondModeParameter.Value = mode; }
		internal void apz(int? limit) { this.firstLimitParameter.Value = (object)limit ?? System.DBNull.Value; }
		internal void aqa(int? limit) { this.secondLimitParameter.Value = (object)limit ?? System.DBNull.Value; }

		internal void aps()
		{
			this.bdv().ExecuteNonQuery();
		}
	}

	private sealed partial class ItemStatusQuery
	{
		internal IDataReader aqc()
		{
			return this.bdv().ExecuteReader();
		}
	}

	private sealed partial class ItemStoreCommand
	{
		internal void aqj(int type) { this.itemParameter.Value = type; }
		internal void aqk(int value) { this.ownerParameter.Value = value; }
		internal void aqk(bool groupStart) { this.groupStartParameter.Value = groupStart; }
		internal void aqj(bool groupContinued) { this.groupContinuedParameter.Value = groupContinued; }
		internal void aql(int area) { this.areaParameter.Value = area; }
		internal void aqm(int optional) { this.optionalParameter.Value = optional; }

		internal void aps()
		{
			this.bdv().ExecuteNonQuery();
		}
	}

	private sealed partial class ItemPropertyQuery
	{
		internal IDataReader aqn()
		{
			return this.bdv().ExecuteReader();
		}
	}
}
