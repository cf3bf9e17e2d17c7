/*
 * A checkable list of locations with select-all and unselect-all buttons. UpdateList fills the box
 * and keeps the source list. The ids of checked items live in currentSelectedDevices: the
 * ItemCheck handler updates it one item at a time, and a selection change or a bulk change
 * rebuilds it from the check states. Positions in the list box must match positions in
 * locationList, because the handlers map an item index straight into locationList.
 */
namespace SYTELOR.Utilities
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Windows.Forms;

	public partial class ToolStripCheckList : UserControl
	{
		private readonly CheckedListBox listBox;
		private readonly List<int> currentSelectedDevices;
		/// <summary>
		/// Set by UpdateList; it stays null until then.
		/// </summary>
		private List<LocationItemData> locationList;

		public ToolStripCheckList()
		{
			InitializeComponent();

			this.listBox = new CheckedListBox();
			this.currentSelectedDevices = new List<int>();

			this.listBox.SelectedIndexChanged += new EventHandler(this.OnIndexChanged_Event);
			this.listBox.ItemCheck += new ItemCheckEventHandler(this.OnItemCheck_Event);
			this.listBox.CheckOnClick = true;

			// Needs InitializeComponent to have run first, since that creates and positions the
			// select-all button the list box is placed under.
			System.Drawing.Point containerLocation = this.btnSelectAll.Location;

			this.listBox.Location = new System.Drawing.Point(containerLocation.X, containerLocation.Y + this.btnSelectAll.Height + 2);
			this.listBox.Width = 200;
			this.listBox.Height = 200;

			this.Controls.Add(this.listBox);
		}

		/// <summary>
		/// Returns the live list rather than a copy, so callers see later changes and can alter the
		/// selection.
		/// </summary>
		public List<int> SelectedItems
		{
			get
			{
				return this.currentSelectedDevices;
			}
		}

		/// <summary>
		/// Maps each selected id to its location in selection order; an id not found in
		/// locationList yields Find's default value in that slot.
		/// </summary>
		public LocationItemData[] GetSelectedItems
		{
			get
			{
				LocationItemData[] result = new LocationItemData[this.currentSelectedDevices.Count];
				
				int i = 0;
				foreach (int selectedDevice in this.currentSelectedDevices)
				{
					result[i++] = this.locationList.Find(loc => loc.Id == selectedDevice);
				}

				return result;
			}
		}

		/// <summary>
		/// Joins the captions of checked items with a comma and space, then trims the trailing
		/// separator; items A and C checked give A, C and none checked gives an empty string.
		/// </summary>
		public string GetSelectedCaptions()
		{
			StringBuilder builder = new StringBuilder();

			for (int i = 0; i < this.listBox.Items.Count; i++)
			{
				if (this.listBox.GetItemCheckState(i) == CheckState.Checked)
				{
					builder.Append(this.listBox.Items[i].ToString());
					builder.Append(", ");
				}
			}

			if (builder.Length > 2)
			{
				builder.Remove(builder.Length - 2, 2);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Empties only the visible box; currentSelectedDevices and locationList keep their
		/// contents.
		/// </summary>
		public void Clear()
		{
			this.listBox.Items.Clear();
		}

		public void UpdateList(List<LocationItemData> checkList)
		{
			this.listBox.Items.Clear();

			this.locationList = checkList;

			foreach (LocationItemData locData in checkList)
			{
				this.listBox.Items.Add(locData);
			}

			// Cleared after refilling because the newly added items all start unchecked.
			this.currentSelectedDevices.Clear();
			this.listBox.Refresh();
		}

		/// <summary>
		/// Each SetItemCheckState raises ItemCheck, which adjusts the selection per item; the final
		/// rebuild then reads the settled check states.
		/// </summary>
		public void ChangeSelectedList(CheckState state)
		{
			for (int i = 0; i < this.listBox.Items.Count; i++)
			{
				this.listBox.SetItemCheckState(i, state);
			}

			this.OnIndexChanged_Event();
		}

		/// <summary>
		/// Rebuilds the selected ids from scratch by scanning check states, so the result does not
		/// depend on earlier per-item updates.
		/// </summary>
		private void OnIndexChanged_Event()
		{
			this.currentSelectedDevices.Clear();

			for (int i = 0; i < this.listBox.Items.Count; i++)
			{
				if (this.listBox.GetItemCheckState(i) == CheckState.Checked)
				{
					LocationItemData locData = this.locationList[i];
					this.currentSelectedDevices.Add(locData.Id);
				}
			}
		}

		private void OnIndexChanged_Event(object sender, EventArgs e)
		{
			this.OnIndexChanged_Event();
		}

		/// <summary>
		/// ItemCheck fires before the check state changes, so the new state comes from e.NewValue;
		/// removing first keeps each id in the list at most once.
		/// </summary>
		private void OnItemCheck_Event(object sender, ItemCheckEventArgs e)
		{
			LocationItemData locData = this.locationList[e.Index];
			this.currentSelectedDevices.Remove(locData.Id);
			if (e.NewValue == CheckState.Checked)
				this.currentSelectedDevices.Add(locData.Id);
		}

		private void OnSelectAll_Event(object sender, EventArgs e)
		{
			this.ChangeSelectedList(CheckState.Checked);
		}

		private void OnUnselectAll_Event(object sender, EventArgs e)
		{
			this.ChangeSelectedList(CheckState.Unchecked);
			this.OnIndexChanged_Event();
		}
	}
}
