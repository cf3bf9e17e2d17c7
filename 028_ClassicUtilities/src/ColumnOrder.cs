using System;

namespace Classic.Utilities
{
	/// <summary>
	/// Column order.
	/// </summary>
	[Serializable]
	public class ColumnOrder
	{
		#region Constructors
		/// <summary>
		/// Constructs.
		/// </summary>
		/// <param name="index">Original index.</param>
		/// <param name="dispIndex">Output order.</param>
		public ColumnOrder(int index, int dispIndex)
		{
			this.DisplayOrder = dispIndex;
			this.Index = index;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Display order.
		/// </summary>
		public int DisplayOrder { get; set; }

		/// <summary>
		/// Original index.
		/// </summary>
		public int Index { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// Compare by DisplayOrder.
		/// </summary>
		/// <param name="x">First ColumnOrder.</param>
		/// <param name="y">Second ColumnOrder.</param>
		public static int Compare(ColumnOrder x, ColumnOrder y)
		{
			// Subtraction can overflow for extreme DisplayOrder values; it is exact for ordinary
			// column indexes.
			return x.DisplayOrder - y.DisplayOrder;
		}
		#endregion
	}
}
