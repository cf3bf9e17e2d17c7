// SearchForItem, the base form of SearchForUser, which no part holds: written from its subclass (a window
// that searches a collection of items by name; the two constructors it calls).
using System;
using System.Collections;
using System.Windows.Forms;

namespace ZalvaRel.Configuration {
	/// <summary>
	/// A window that lists the items of a collection whose name (ToString) holds the typed text, in
	/// any case; with no text every item is listed.
	/// </summary>
	public class SearchForItem : Form {
		private readonly IList _items;
		private readonly TextBox _tboxSearch = new TextBox();
		private readonly ListBox _listResult = new ListBox();

		/// <summary>A window over an empty collection.</summary>
		public SearchForItem()
			: this(new ArrayList()) {
		}

		/// <summary>A window over the given items.</summary>
		public SearchForItem(IList items) {
			_items = items;
			_tboxSearch.Dock = DockStyle.Top;
			_tboxSearch.TextChanged += (sender, e) => ShowMatches();
			_listResult.Dock = DockStyle.Fill;
			Controls.Add(_listResult);
			Controls.Add(_tboxSearch);
			ShowMatches();
		}

		private void ShowMatches() {
			_listResult.BeginUpdate();
			_listResult.Items.Clear();
			foreach (object item in _items) {
				if (item != null && item.ToString().IndexOf(_tboxSearch.Text, StringComparison.CurrentCultureIgnoreCase) >= 0) {
					_listResult.Items.Add(item);
				}
			}
			_listResult.EndUpdate();
		}
	}
}
