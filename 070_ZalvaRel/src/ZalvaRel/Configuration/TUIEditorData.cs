using System.Collections.Generic;

namespace ZalvaRel.Configuration
{
	/// <summary>
	/// This is a mutable struct, so setters act on a copy unless called on the stored field itself.
	/// </summary>
	public struct TUIEditorData
	{
		private IList<TWriteSQLData> editWriteSql;

		private int selectCount;

		internal string editorName;

		internal IList<UIDeviceData> devices;

		/// <summary>
		/// The form the editor shows its data in.
		/// </summary>
		internal string showInForm;

		private short treeLevel;

		private string extEditWritePropId;

		/// <summary>
		/// The level of the device tree the editor picks its items from.
		/// </summary>
		public short TreeLevel
		{
			get { return this.treeLevel; }
		}

		internal void SetTreeLevel(short value) { this.treeLevel = value; }

		/// <summary>
		/// The query that reads the items of the editor's sub-table; null when there is none.
		/// </summary>
		public string ExtEditWritePropId
		{
			get { return this.extEditWritePropId; }
		}

		public IList<TWriteSQLData> EditWriteSQL
		{
			get { return this.editWriteSql; }
		}

		private void SetEditWriteSql(IList<TWriteSQLData> value) { this.editWriteSql = value; }

		public int SelectCount
		{
			get { return this.selectCount; }
		}

		internal void SetSelectCount(int value) { this.selectCount = value; }

		/// <summary>
		/// Copies the items into a new list and wraps it read-only, so later changes to the source
		/// sequence are not seen.
		/// </summary>
		/// <summary>
		/// Appends the statements to those already read.
		/// </summary>
		internal void AddWriteSqlCollection(IEnumerable<TWriteSQLData> items)
		{
			var all = new List<TWriteSQLData>();
			if (this.editWriteSql != null)
			{
				all.AddRange(this.editWriteSql);
			}
			all.AddRange(items);
			this.SetEditWriteSqlRange(all);
		}

		internal void SetEditWriteSqlRange(IEnumerable<TWriteSQLData> items)
		{
			this.SetEditWriteSql(new List<TWriteSQLData>(items).AsReadOnly());
		}
	}
}
