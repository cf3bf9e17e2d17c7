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
		internal void SetEditWriteSqlRange(IEnumerable<TWriteSQLData> items)
		{
			this.SetEditWriteSql(new List<TWriteSQLData>(items).AsReadOnly());
		}
	}
}
